namespace Brireria.Base.Network.Tcp
{
    /// <summary>
    /// Receives a reply body decoded as UTF-8 (null when empty) and the reply's argument.
    /// </summary>
    public delegate void StringRequestResult(string text, int code);
}
