/*
 * Names three ways an SSH connection can fail: wrong passphrase, network error or rejected
 * authentication.
 */
namespace Brireria.UI.Toolsmenu.View.SSHResource.Data
{
    public enum ConnectionError
    {
        PassphraseIncorrect,
        NetError,
        AuthenticationError
    }
}
