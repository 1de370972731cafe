/*
 * SSH connection types built on SSH.NET: settings for the server and credentials, a Connection
 * that opens a client and an xterm shell stream on a worker task, and event args carrying a
 * ConnectionError and message on failure. Callers subscribe to Connected and Failed before calling
 * Connect. Both events are raised on the worker thread, and Stream is set only once the shell is
 * open.
 */
using Renci.SshNet;

namespace Brireria.UI.Toolsmenu.View.SSHResource.Data;

public class ConnectionFailedEventArgs : EventArgs
{
    public ConnectionError Error { get; }
    public string Message { get; }

    public ConnectionFailedEventArgs(ConnectionError error, string message)
    {
        Error = error;
        Message = message;
    }
}

public class ConnectionSettings
{
    public string? ServerAddress { get; set; }
    public int ServerPort { get; set; }
    public string? Username { get; set; }
    public string? Password { get; set; }
    /// <summary>
    /// When this is null or empty, Username and Password are used; otherwise key authentication
    /// with KeyFilePassphrase is chosen and Password is ignored.
    /// </summary>
    public string? KeyFilePath { get; set; }
    public string? KeyFilePassphrase { get; set; }
}

/// <summary>
/// One SSH session with its shell. Connect returns at once; the outcome arrives through
/// Connected or Failed.
/// </summary>
public class Connection
{
    public event EventHandler? Connected;
    public event EventHandler<ConnectionFailedEventArgs>? Failed;

    public ConnectionSettings? Settings { get; private set; }
    private SshClient? _client;
    public ShellStream? Stream { get; private set; }

    public void Connect(ConnectionSettings settings, int terminalCols, int terminalRows)
    {
        // Stored before the worker starts, so it reflects the latest attempt even while that
        // attempt is still running.
        Settings = settings;
        Task.Run(() =>
        {
            try
            {
                AuthenticationMethod method = string.IsNullOrEmpty(settings.KeyFilePath)
                    ? new PasswordAuthenticationMethod(settings.Username, settings.Password)
                    : new PrivateKeyAuthenticationMethod(settings.Username, new PrivateKeyFile(settings.KeyFilePath, settings.KeyFilePassphrase));
                _client = new SshClient(new ConnectionInfo(settings.ServerAddress, settings.ServerPort, settings.Username, method));
                _client.Connect();
                // Shell sized to the given terminal columns and rows, with zero pixel width and
                // height and a 4096-byte buffer.
                Stream = _client.CreateShellStream("xterm", (uint)terminalCols, (uint)terminalRows, 0, 0, 4096);
                Connected?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // A key file that cannot be opened fails before the client exists.
                var error = ex is Renci.SshNet.Common.SshAuthenticationException ? ConnectionError.AuthenticationError
                    : _client == null && !string.IsNullOrEmpty(settings.KeyFilePath) ? ConnectionError.PassphraseIncorrect
                    : ConnectionError.NetError;
                // The error is AuthenticationError for a rejected login. It is PassphraseIncorrect
                // when a key file was configured and the failure came before the client was built,
                // and NetError otherwise. Any client that was created is disposed before Failed is
                // raised.
                _client?.Dispose();
                Failed?.Invoke(this, new ConnectionFailedEventArgs(error, ex.Message));
            }
        });
    }
}
