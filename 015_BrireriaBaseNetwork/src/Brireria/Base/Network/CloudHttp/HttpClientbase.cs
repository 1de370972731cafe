using System.IO;
using System.Net.Http;
using Brireria.Base.Log;

namespace Brireria.Base.Network.CloudHttp
{
    /// <summary>
    /// Blocking HTTP calls to the cloud services. Failures are logged and come back as an empty
    /// reply or false.
    /// </summary>
    public class HttpClientbase
    {
        private static readonly HttpClient Client = new() { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// Body of a GET; "" on a non-success status or a failure.
        /// </summary>
        public string GetHttpResponse(string url)
        {
            try
            {
                using HttpResponseMessage response = Client.Send(new HttpRequestMessage(HttpMethod.Get, url));
                if (!response.IsSuccessStatusCode)
                {
                    NLogHelper.LogError($"GetHttpResponse {url} status {(int)response.StatusCode}");
                    return string.Empty;
                }
                using var reader = new StreamReader(response.Content.ReadAsStream());
                return reader.ReadToEnd();
            }
            catch (Exception ex)
            {
                NLogHelper.LogError($"GetHttpResponse {url} Exception", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Saves the body of a GET to desFilePath; a partial file is deleted when it fails.
        /// </summary>
        public bool DownLoadFile(string desFilePath, string url)
        {
            try
            {
                using HttpResponseMessage response = Client.Send(new HttpRequestMessage(HttpMethod.Get, url), HttpCompletionOption.ResponseHeadersRead);
                if (!response.IsSuccessStatusCode)
                {
                    NLogHelper.LogError($"DownLoadFile {url} status {(int)response.StatusCode}");
                    return false;
                }
                string folder = Path.GetDirectoryName(desFilePath);
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                using (FileStream fileStream = new FileStream(desFilePath, FileMode.Create, FileAccess.Write))
                {
                    response.Content.ReadAsStream().CopyTo(fileStream);
                }
                return true;
            }
            catch (Exception ex)
            {
                NLogHelper.LogError($"DownLoadFile {url} Exception", ex);
                try
                {
                    File.Delete(desFilePath);
                }
                catch (Exception)
                {
                }
                return false;
            }
        }
    }
}
