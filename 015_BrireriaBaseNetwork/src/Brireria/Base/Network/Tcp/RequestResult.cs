namespace Brireria.Base.Network.Tcp
{
    /// <summary>
    /// Receives the terminal's reply to a Request.
    /// </summary>
    public delegate void RequestResult(NetworkResponse response);
}
