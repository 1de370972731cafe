namespace Brireria.Base.Log
{
    /// <summary>
    /// The lowest level that the log writes.
    /// </summary>
    public enum NLogDevel
    {
        DEBUG,
        INFO,
        WARN,
        ERROR
    }
}
