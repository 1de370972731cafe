namespace Brireria.Base.Network.Tcp
{
    /// <summary>
    /// The session a RequestQueue sends its requests through.
    /// </summary>
    public interface INetwork
    {
        void performRequest(IRequest jRequest);
    }
}
