namespace Brireria.Base.Network.Tcp
{
    /// <summary>
    /// A request handed to a RequestQueue: the queue gives it a sequence, times it out and routes
    /// the reply back through the wrapped Request.
    /// </summary>
    public interface IRequest
    {
        Request Request { get; }

        int Sequence { get; set; }

        /// <summary>
        /// Milliseconds before the queue drops the request; 0 keeps it until cancelled.
        /// </summary>
        long Timeout { get; }

        /// <summary>
        /// True delivers the reply on the WPF dispatcher, false on a pool thread.
        /// </summary>
        bool IsResultInMain { get; }

        void Cancel();
    }
}
