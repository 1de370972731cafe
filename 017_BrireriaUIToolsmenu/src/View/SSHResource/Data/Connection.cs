using Renci.SshNet;

namespace Brireria.UI.Toolsmenu.View.SSHResource.Data;

/// <summary>
/// Carries the kind of failure together with the text that is rethrown to the caller.
/// </summary>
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

/// <summary>
/// Every field except the port may be null.
/// </summary>
public class ConnectionSettings
{
    public string? ServerAddress { get; set; }
    public int ServerPort { get; set; }
    public string? Username { get; set; }
    public string? Password { get; set; }
    public string? KeyFilePath { get; set; }
    public string? KeyFilePassphrase { get; set; }
}
