/*
 * Wraps the event-based Connection in a task that completes once Connected or Failed fires,
 * turning a failure into an exception carrying its message.
 */
using Brireria.UI.Toolsmenu.View.SSHResource.Data;

namespace Brireria.UI.Toolsmenu.View.SSHResource.Helper;

public class SSHHelper
{
    public const int DefaultTerminalCols = 160;
    public const int DefaultTerminalRows = 40;

    internal async Task<Connection> MakeConnectionAsync(ConnectionSettings settings, int terminalCols, int terminalRows)
    {
        // Handlers are attached before Connect so an early Connected or Failed is not missed, and
        // the event is disposed after the wait.
        using var doneEvent = new ManualResetEvent(false);
        var connection = new Connection();

        string? error = null;
        connection.Connected += (_sender, _e) => { doneEvent.Set(); };
        connection.Failed += (_sender, _e) =>
        {
            error = _e.Message;
            doneEvent.Set();
        };

        connection.Connect(settings, terminalCols, terminalRows);
        // The blocking wait runs on the thread pool so the caller's thread is not held during the
        // SSH handshake.
        await Task.Run(() => doneEvent.WaitOne());
        if (error != null)
        {
            // Only the failure message is passed on, not the ConnectionError kind.
            throw new Exception(error);
        }

        return connection;
    }
}
