namespace Brireria.Base.Network.Http.Interface
{
    /// <summary>
    /// Reports the bytes transferred so far and the total size.
    /// </summary>
    public delegate void HttpProgressCallback(long transferred, long total);
}
