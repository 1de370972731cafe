namespace Brireria.Base.Network
{
    /// <summary>
    /// Receives a parsed search reply and the address it came from.
    /// </summary>
    public delegate void SearchListener(string result, string hostName);
}
