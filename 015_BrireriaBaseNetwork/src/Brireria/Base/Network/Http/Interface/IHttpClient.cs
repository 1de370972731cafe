using System.IO;

namespace Brireria.Base.Network.Http.Interface
{
    /// <summary>
    /// HTTP client used for the terminal and cloud calls. The *Async methods report through a
    /// callback, the others return the response; failures come back as a Code, not an exception.
    /// </summary>
    public interface IHttpClient
    {
        /// <summary>
        /// Used when a call passes no timeout.
        /// </summary>
        public static readonly TimeSpan TimeoutDefault = TimeSpan.FromSeconds(15);

        void GetAsync<T>(string url, Dictionary<string, string> headers, Dictionary<string, string> parameter, object content, HttpResponseCallback<T> httpCallback, TimeSpan? timeout = null);

        Task GetAsyncV2<T>(string url, Dictionary<string, string> headers, Dictionary<string, string> parameter, object content, HttpResponseCallback<T> httpCallback, TimeSpan? timeout = null);

        void PostAsync<T>(string url, Dictionary<string, string> headers, Dictionary<string, string> parameter, object content, HttpResponseCallback<T> httpCallback, TimeSpan? timeout = null);

        void PutAsync<T>(string url, Dictionary<string, string> headers, Dictionary<string, string> parameter, object content, HttpResponseCallback<T> httpCallback, TimeSpan? timeout = null);

        void DeleteAsync<T>(string url, Dictionary<string, string> headers, Dictionary<string, string> parameter, object content, HttpResponseCallback<T> httpCallback, TimeSpan? timeout = null);

        void DownloadAsync<T>(string url, Dictionary<string, string> headers, string localPath, string remotePath, HttpProgressCallback progressAction, HttpResponseCallback<T> httpCallback, TimeSpan? timeout = null, CancellationToken? cancellationToken = null);

        void UploadAsync<T>(string url, Dictionary<string, string> header, string localPath, string remotePath, HttpProgressCallback progressAction, HttpResponseCallback<T> httpCallback, TimeSpan? timeout = null, CancellationToken? cancellationToken = null);

        Task<HttpResponseData<T>> Get<T>(string url, Dictionary<string, string> headers, Dictionary<string, string> parameter, object content, TimeSpan? timeout = null);

        Task<HttpResponseData<T>> Post<T>(string url, Dictionary<string, string> headers, Dictionary<string, string> parameter, object content, TimeSpan? timeout = null);

        Task<HttpResponseData<T>> Put<T>(string url, Dictionary<string, string> headers, Dictionary<string, string> parameter, object content, TimeSpan? timeout = null, CancellationToken? cancellationToken = null);

        Task<HttpResponseData<T>> Delete<T>(string url, Dictionary<string, string> headers, Dictionary<string, string> parameter, object content, TimeSpan? timeout = null);

        Task<HttpResponseData<Stream>> DownloadStream(string url, TimeSpan? timeout = null);

        Task<byte[]> DownloadBytes(string url, Dictionary<string, string> headers = null, string remotePath = "", TimeSpan? timeout = null);

        Task<HttpResponseData<T>> Download<T>(string url, Dictionary<string, string> headers, string localPath, string remotePath, HttpProgressCallback progressAction, TimeSpan? timeout = null);

        Task<HttpResponseData<T>> Upload<T>(string url, Dictionary<string, string> headers, string localPath, string remotePath, HttpProgressCallback progressAction, TimeSpan? timeout = null, CancellationToken? cancellationToken = null);
    }
}
