namespace Brireria.Base.Network.Http.Interface
{
    /// <summary>
    /// Result of an HTTP call: Code is the HTTP status, or one of NetHttpClient's 5xx codes for a
    /// local failure; Data is the deserialized body on success.
    /// </summary>
    public class HttpResponseData<T>
    {
        public int Code { get; set; }

        public string Message { get; set; }

        public T Data { get; set; }

        /// <summary>
        /// True for an HTTP 200 reply.
        /// </summary>
        public bool IsSuccess => Code == 200;

        public static HttpResponseData<T> Create(int code, T data, string message)
        {
            return new HttpResponseData<T> { Code = code, Data = data, Message = message };
        }

        public static HttpResponseData<T> Error(int code, string message)
        {
            return Create(code, default, message);
        }
    }
}
