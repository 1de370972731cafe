/*
 * Sends HTTP requests through one injected HttpClient and turns each reply into an
 * HttpResponseData whose Code holds either the HTTP status or one of the local codes listed on the
 * class. The typed Get, Post, Put and Delete methods all go through Request, which appends the
 * query parameters, attaches a JSON body and headers, sends, and deserializes a successful body
 * with iJsonConvert. The callback variants hand the same work to TaskAsyncHelper.Run and pass the
 * result to the callback. Downloads stream the body into localPath plus ".tmp" in 10 KB chunks,
 * report progress after each chunk, and rename the temporary file to localPath once the copy ends.
 * Uploads PUT the local file as an octet stream, with the target directory and file name in the
 * query string. Timeouts come from CreateCancellationTokenSource, which starts counting as soon as
 * it is called.
 */
using System.IO;
using System.Net.Http;
using System.Text;
using Brireria.Base.Network.Http.Interface;
using System.Net.Http.Headers;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Log;
using System.Text.Json;
using Brireria.Base.Uitls;
using System.Web;
using System.Windows.Threading;

namespace Brireria.Base.Network.Http
{
    /// <summary>
    /// This wraps an injected HttpClient. The request, download and upload methods report failures
    /// through HttpResponseData.Code instead of throwing. 512 means any other exception (or a
    /// download reply without Content-Length), 513 a cancellation, 515 a local file I/O error,
    /// 516 a JSON reply to a download, 517 a missing or unavailable upload file, and 518 an
    /// HttpRequestException.
    /// </summary>
    public class NetHttpClient : IHttpClient
    {
        /// <summary>
        /// Injected client that every call here uses; this class never disposes it, so its lifetime
        /// belongs to whoever passed it in.
        /// </summary>
        private readonly HttpClient _httpClient;

        public NetHttpClient(HttpClient httpClient) { _httpClient = httpClient; }

        /// <summary>
        /// Callback form of Get that returns at once. A non-null content is attached as a JSON body
        /// even for GET, because Request calls SetHttpRequestMessage for every method.
        /// </summary>
        public void GetAsync<T>(string url, Dictionary<string, string> headers, Dictionary<string, string> parameter, object content, HttpResponseCallback<T> httpCallback, TimeSpan? timeout = null)
        {
            RequestAsync(HttpMethod.Get, url, headers, parameter, content, httpCallback, timeout);
        }
        /// <summary>
        /// Unlike GetAsync, this awaits the request itself and calls httpCallback on the
        /// continuation of that await, so the caller can await completion; the callback does not
        /// pass through TaskAsyncHelper.
        /// </summary>
        public async Task GetAsyncV2<T>(string url, Dictionary<string, string> headers, Dictionary<string, string> parameter, object content, HttpResponseCallback<T> httpCallback, TimeSpan? timeout = null)
        {
            var result = await this.Get<T>(url, headers, parameter, content, timeout);
            httpCallback(result);
        }

        /// <summary>
        /// Same as GetAsync but with POST; content becomes the JSON body through CreateHttpContent.
        /// </summary>
        public void PostAsync<T>(string url, Dictionary<string, string> headers, Dictionary<string, string> parameter, object content, HttpResponseCallback<T> httpCallback, TimeSpan? timeout = null)
        {
            RequestAsync(HttpMethod.Post, url, headers, parameter, content, httpCallback, timeout);
        }

        /// <summary>
        /// PUT through the callback path; no cancellation token can be given here, so Request falls
        /// back to the timeout token.
        /// </summary>
        public void PutAsync<T>(string url, Dictionary<string, string> headers, Dictionary<string, string> parameter, object content, HttpResponseCallback<T> httpCallback, TimeSpan? timeout = null)
        {
            RequestAsync(HttpMethod.Put, url, headers, parameter, content, httpCallback, timeout);
        }

        /// <summary>
        /// DELETE through the callback path; a non-null content is still sent as a JSON body.
        /// </summary>
        public void DeleteAsync<T>(string url, Dictionary<string, string> headers, Dictionary<string, string> parameter, object content, HttpResponseCallback<T> httpCallback, TimeSpan? timeout = null)
        {
            RequestAsync(HttpMethod.Delete, url, headers, parameter, content, httpCallback, timeout);
        }

        /// <summary>
        /// Runs the cancellable Download overload, which is chosen because a token argument is
        /// passed, inside TaskAsyncHelper.Run, blocking on its Result inside the delegate. It then
        /// passes the HttpResponseData to httpCallback if one is given.
        /// </summary>
        public void DownloadAsync<T>(
            string url,
            Dictionary<string, string> headers,
            string localPath,
            string remotePath,
            HttpProgressCallback progressAction,
            HttpResponseCallback<T> httpCallback,
            TimeSpan? timeout = null,
            CancellationToken? cancellationToken = null)
        {
            TaskAsyncHelper.Run(() => this.Download<T>(url, headers, localPath, remotePath, progressAction, timeout, cancellationToken).Result, result => { httpCallback?.Invoke(result); }, false, DispatcherPriority.Normal, null);
        }

        /// <summary>
        /// Runs Upload through TaskAsyncHelper the same way DownloadAsync runs Download; header is
        /// forwarded as the request headers.
        /// </summary>
        public void UploadAsync<T>(
            string url,
            Dictionary<string, string> header,
            string localPath,
            string remotePath,
            HttpProgressCallback progressAction,
            HttpResponseCallback<T> httpCallback,
            TimeSpan? timeout = null,
            CancellationToken? cancellationToken = null)
        {
            TaskAsyncHelper.Run(() => this.Upload<T>(url, header, localPath, remotePath, progressAction, timeout, cancellationToken).Result, result => { httpCallback?.Invoke(result); }, false, DispatcherPriority.Normal, null);
        }


        public void RequestInterceptor()
        {
        }

        public void ResponseInterceptor()
        {
        }

        /// <summary>
        /// Awaitable GET; the reply's status ends up in Code, and a successful body is deserialized
        /// into Data as T.
        /// </summary>
        public async Task<HttpResponseData<T>> Get<T>(string url, Dictionary<string, string> headers, Dictionary<string, string> parameter, object content, TimeSpan? timeout = null)
        {
            return await Request<T>(HttpMethod.Get, url, headers, parameter, content, timeout);
        }
        /// <summary>
        /// Awaitable POST; a string content is sent verbatim, and any other non-null object is
        /// serialized to JSON first.
        /// </summary>
        public async Task<HttpResponseData<T>> Post<T>(string url, Dictionary<string, string> headers, Dictionary<string, string> parameter, object content, TimeSpan? timeout = null)
        {
            return await Request<T>(HttpMethod.Post, url, headers, parameter, content, timeout);
        }

        /// <summary>
        /// The only awaitable verb that takes a cancellation token. When one is given, Request uses
        /// it instead of the timeout token, so timeout then has no effect on this call.
        /// </summary>
        public async Task<HttpResponseData<T>> Put<T>(string url, Dictionary<string, string> headers, Dictionary<string, string> parameter, object content, TimeSpan? timeout = null,
            CancellationToken? cancellationToken = null)
        {
            return await Request<T>(HttpMethod.Put, url, headers, parameter, content, timeout, cancellationToken);
        }


        /// <summary>
        /// Awaitable DELETE; content, if given, travels as a JSON body.
        /// </summary>
        public async Task<HttpResponseData<T>> Delete<T>(string url, Dictionary<string, string> headers, Dictionary<string, string> parameter, object content, TimeSpan? timeout = null)
        {
            return await Request<T>(HttpMethod.Delete, url, headers, parameter, content, timeout);
        }
        /// <summary>
        /// Opens a GET with ResponseHeadersRead and, on a success status, returns the live body
        /// stream in Data. The response is left undisposed so the stream stays readable, which
        /// makes the caller the owner of that stream and responsible for disposing it.
        /// </summary>
        public async Task<HttpResponseData<Stream>> DownloadStream(string url, TimeSpan? timeout = null)
        {
            var httpResponse = new HttpResponseData<Stream>();
            using var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, url);
            try
            {
                CancellationTokenSource cts = CreateCancellationTokenSource(timeout);
                // Accepts any media type, since the body is handed back unparsed.
                httpRequestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("*/*"));
                // Only the headers are awaited here; the body is read later by the caller through
                // the returned stream.
                var response = await _httpClient.SendAsync(httpRequestMessage, HttpCompletionOption.ResponseHeadersRead, cts.Token);
                // The status is recorded first, so a non-success reply returns with Code set to
                // that status, an empty Message and Data left null.
                UpdateResponse(httpResponse, (int)response.StatusCode);
                if (response.IsSuccessStatusCode)
                {
                    var data = await response.Content.ReadAsStreamAsync(cts.Token);
                    UpdateResponse(httpResponse, (int)response.StatusCode, "", data);
                    return httpResponse;
                }
                // A non-success response is disposed here, since no stream is handed out for it.
                response.Dispose();
            }
            catch (TaskCanceledException e)
            {
                UpdateResponse(httpResponse, 513, e.Message);
            }
            catch (Exception e)
            {
                UpdateResponse(httpResponse, 512, e.Message);
            }
            return httpResponse;
        }   
        
        /// <summary>
        /// Returns the whole body as a byte array on a success status, and null for any other
        /// status, a cancellation or an exception. null is the only failure signal the caller
        /// receives.
        /// </summary>
        public async Task<byte[]> DownloadBytes(string url, Dictionary<string, string> headers = null, string remotePath = "", TimeSpan? timeout = null)
        {
            // Plain concatenation with no separator added: url "base/" and remotePath "a.bin" give
            // "base/a.bin".
            url = url + remotePath;
            var httpResponse = new HttpResponseData<byte[]>();
            try
            {
                CancellationTokenSource cts = CreateCancellationTokenSource(timeout);
                using var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, url);
                // No content argument is passed, so the request Content is set to null and only
                // the headers are applied.
                SetHttpRequestMessage(httpRequestMessage, headers);
                using var response = await _httpClient.SendAsync(httpRequestMessage, HttpCompletionOption.ResponseHeadersRead, cts.Token);
                NLogHelper.LogDebug("Download " + url + " 响应：" + response.ToString());
                UpdateResponse(httpResponse, (int)response.StatusCode);
                if (response.IsSuccessStatusCode)
                {
                    // Reads the rest of the body into memory under the same timeout token that
                    // covered sending.
                    return await response.Content.ReadAsByteArrayAsync(cts.Token);
                }
            }
            catch (TaskCanceledException e)
            {
                UpdateResponse(httpResponse, 513, e.Message);
            }
            catch (Exception e)
            {
                UpdateResponse(httpResponse, 512, e.Message);
            }
            return null;
        }
        /// <summary>
        /// 下载文件，仅为了兼容旧代码
        /// </summary>
        /// <returns></returns>
        public async Task<HttpResponseData<T>> Download<T>(string url, Dictionary<string, string> headers, string localPath, string remotePath, HttpProgressCallback progressAction, TimeSpan? timeout = null)
        {
            // Overload without a cancellation token; a call with exactly six arguments binds here,
            // because the other overload would need its optional token filled in. The timeout
            // covers sending and opening the body, while each chunk read or write gets its own new
            // 5-second token. The body goes to localPath with ".tmp" appended, e.g.
            // "file.zip.tmp", and localPath is only reached through the rename after the copy
            // loop.
            string localTempPath = localPath + ".tmp";
            url = url + remotePath;
            var httpResponse = new HttpResponseData<T>();
            using var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, url);
            try
            {
                SetHttpRequestMessage(httpRequestMessage, headers);
                CancellationTokenSource cts = CreateCancellationTokenSource(timeout);
                using (var response = await _httpClient.SendAsync(httpRequestMessage, HttpCompletionOption.ResponseHeadersRead, cts.Token))
                {
                    NLogHelper.LogDebug("Download响应：" + response.ToString());
                    UpdateResponse(httpResponse, (int)response.StatusCode);
                    if (response.IsSuccessStatusCode)
                    {
                        // A successful reply typed application/json is treated as a server-side
                        // error instead of file data. Its text is logged, no file is created, and
                        // Code becomes 516 with Data cleared.
                        if (response.Content.Headers.ContentType?.MediaType == "application/json")
                        {
                            var responseJson = await response.Content.ReadAsStringAsync();
                            NLogHelper.LogInfo($"download file {remotePath}  响应 JSON 内容: {responseJson}");
                            UpdateResponse(httpResponse, 516);
                            return httpResponse;
                        }
                        else
                        {
                            using (var contentStream = await response.Content.ReadAsStreamAsync(cts.Token))
                            {
                                // Without a Content-Length header this returns 512, and no
                                // file is written.
                                if (!response.Content.Headers.ContentLength.HasValue)
                                {
                                    UpdateResponse(httpResponse, 512, "no Content-Length");
                                    return httpResponse;
                                }
                                // Total size used for progress reporting, taken from
                                // Content-Length; the loop does not compare it with the bytes
                                // actually received.
                                var totleBytes = response.Content.Headers.ContentLength.Value;
                                long receivedBytes = 0;
                                byte[] buffer = new byte[10 * 1024]; // 10KB buffer
                                // FileMode.Create truncates any leftover temp file from an earlier
                                // attempt, and FileShare.ReadWrite lets other handles open the
                                // file while the copy runs.
                                using (FileStream fileStream = new FileStream(localTempPath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                                {
                                    int byteRead;
                                    // Each read gets a newly created 5-second token, and a
                                    // zero-byte read marks the end of the body and ends the loop.
                                    while ((byteRead = await contentStream.ReadAsync(buffer, 0, buffer.Length, CreateCancellationTokenSource(TimeSpan.FromSeconds(5.0)).Token)) > 0)
                                    {
                                        await fileStream.WriteAsync(buffer, 0, byteRead, CreateCancellationTokenSource(TimeSpan.FromSeconds(5.0)).Token);
                                        receivedBytes += byteRead;
                                        // Progress is cumulative. With the 10240-byte buffer, a
                                        // 25600-byte body is reported at least three times, the
                                        // last call being (25600, 25600) once the whole body has
                                        // arrived.
                                        progressAction(receivedBytes, totleBytes);
                                    }

                                    try
                                    {
                                        // The file is closed explicitly before the rename so the
                                        // temp file's handle is released; a failure to close is
                                        // only logged, and the rename still runs.
                                        fileStream.Close();
                                    }
                                    catch (Exception _e)
                                    {
                                        NLogHelper.LogError($"download file close stream Exception", _e);
                                    }

                                    FileHelper.RenameFile(localTempPath, localPath);
                                }
                            }
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException e)
            {
                // Access denied on the temp file or during the rename is reported as 515.
                UpdateResponse(httpResponse, 515, e.Message);
            }
            catch (IOException e)
            {
                // Catches any IOException thrown inside the try, not only those raised by the
                // FileStream.
                UpdateResponse(httpResponse, 515, e.Message);
            }
            catch (TaskCanceledException e)
            {
                // A TaskCanceledException, which HttpClient raises when the timeout token fires
                // during sending, becomes 513.
                UpdateResponse(httpResponse, 513, e.Message);
            }
            catch (Exception e)
            {
                // Anything else becomes 512, including an HttpRequestException, which this method
                // does not single out as Request does.
                UpdateResponse(httpResponse, 512, e.Message);
            }
            // Reached after a completed copy or a non-success status, with Code holding the HTTP
            // status and Data at default.
            return httpResponse;
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <returns></returns>
        public async Task<HttpResponseData<T>> Download<T>(string url, Dictionary<string, string> headers, string localPath, string remotePath, HttpProgressCallback progressAction, TimeSpan? timeout = null, CancellationToken? cancellationToken = null)
        {
            // Cancellable overload used by DownloadAsync, with the same temp-file scheme:
            // "file.zip" is written as "file.zip.tmp" and renamed at the end. Unlike the older
            // overload, it disposes its token source and returns directly from every catch.
            string localTempPath = localPath + ".tmp";
            url = url + remotePath;
            var httpResponse = new HttpResponseData<T>();
            using var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, url);
            SetHttpRequestMessage(httpRequestMessage, headers);
            CancellationTokenSource cts = CreateCancellationTokenSource(timeout);
            // When the caller supplies a token, cts is replaced by a source linked to both that
            // token and the timeout, so either one cancels sending and the opening of the body.
            if (cancellationToken != null && cancellationToken.HasValue)
            {
                cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken.Value, cts.Token);
            }
            try
            {
                // Both the overall timeout and the caller's token govern sending and opening the
                // body. The copy loop links its own per-chunk tokens with the caller's token
                // only, so the overall timeout does not cut a long download short.
                using (var response = await _httpClient.SendAsync(httpRequestMessage, HttpCompletionOption.ResponseHeadersRead, cts.Token))
                {
                    NLogHelper.LogDebug($"Http_Download 响应：{response.ToString()}");
                    UpdateResponse(httpResponse, (int)response.StatusCode);
                    if (response.IsSuccessStatusCode)
                    {
                        // As in the older overload, a successful application/json reply produces
                        // no file: its text is logged and 516 is returned.
                        if (response.Content.Headers.ContentType?.MediaType == "application/json")
                        {
                            var responseJson = await response.Content.ReadAsStringAsync();
                            NLogHelper.LogInfo($"Http_Download file {remotePath}  响应 JSON 内容: {responseJson}");
                            UpdateResponse(httpResponse, 516);
                            return httpResponse;
                        }
                        else
                        {
                            using (var contentStream = await response.Content.ReadAsStreamAsync(cts.Token))
                            {
                                // Without Content-Length there is no total for progress, so the
                                // download stops with 512 before any file is created.
                                if (!response.Content.Headers.ContentLength.HasValue)
                                {
                                    UpdateResponse(httpResponse, 512, "no Content-Length");
                                    return httpResponse;
                                }
                                var totleBytes = response.Content.Headers.ContentLength.Value;
                                NLogHelper.LogInfo($"Http_Download file {remotePath}  totleBytes: {totleBytes}");
                                long receivedBytes = 0;
                                byte[] buffer = new byte[10 * 1024];
                                // Opened only after the length check, so a reply rejected above
                                // leaves no temp file behind.
                                using (FileStream fileStream = new FileStream(localTempPath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                                {
                                    int byteRead;
                                    // Here a single read may take up to 30 s and a single write up
                                    // to 5 s. Each chunk's token is linked to the caller's and
                                    // disposed after the chunk, so no registration piles up on it.
                                    var callerToken = cancellationToken.GetValueOrDefault();
                                    // With no caller token, callerToken is CancellationToken.None,
                                    // and each linked source below then cancels only through its
                                    // own timer.
                                    while (true)
                                    {
                                        // The read source is created and disposed around a single
                                        // ReadAsync, so it is already released when a zero-byte
                                        // result ends the loop.
                                        using (var readCts = CancellationTokenSource.CreateLinkedTokenSource(callerToken))
                                        {
                                            readCts.CancelAfter(TimeSpan.FromSeconds(30.0));
                                            byteRead = await contentStream.ReadAsync(buffer, 0, buffer.Length, readCts.Token);
                                        }
                                        if (byteRead <= 0)
                                        {
                                            break;
                                        }
                                        using (var writeCts = CancellationTokenSource.CreateLinkedTokenSource(callerToken))
                                        {
                                            writeCts.CancelAfter(TimeSpan.FromSeconds(5.0));
                                            await fileStream.WriteAsync(buffer, 0, byteRead, writeCts.Token);
                                        }
                                        receivedBytes += byteRead;
                                        // Called after each written chunk with the running total
                                        // and Content-Length. If every read fills the 10240-byte
                                        // buffer, a 25600-byte body reports 10240, 20480 and
                                        // 25600.
                                        progressAction(receivedBytes, totleBytes);
                                    }
                                    try
                                    {
                                        // Closed before the rename so the temp file is no longer
                                        // held open; a close failure is only logged.
                                        fileStream.Close();
                                    }
                                    catch (Exception _e)
                                    {
                                        NLogHelper.LogError($"Http_Download file close stream Exception", _e);
                                    }
                                    FileHelper.RenameFile(localTempPath, localPath);
                                }
                            }
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException e)
            {
                // Returning inside each catch still runs the finally below, so cts is disposed on
                // every path.
                UpdateResponse(httpResponse, 515, e.Message);
                return httpResponse;
            }
            catch (IOException e)
            {
                UpdateResponse(httpResponse, 515, e.Message);
                return httpResponse;
            }
            catch (TaskCanceledException e)
            {
                UpdateResponse(httpResponse, 513, e.Message);
                return httpResponse;
            }
            catch (Exception e)
            {
                UpdateResponse(httpResponse, 512, e.Message);
                return httpResponse;
            }
            finally { cts.Dispose(); }
            // Reached for a finished copy or a non-success status; Code then holds the HTTP status
            // and Data stays default.
            return httpResponse;
        }
        /// <summary>
        /// 上传文件
        /// </summary>
        /// <returns></returns>
        public async Task<HttpResponseData<T>> Upload<T>(string url, Dictionary<string, string> headers, string localPath, string remotePath, HttpProgressCallback progressAction, TimeSpan? timeout = null, CancellationToken? cancellationToken = null)
        {
            // Checks the local file, builds a PUT to url with targetDir and fileName taken from
            // remotePath, streams the file as application/octet-stream with progress reporting,
            // and deserializes a successful reply into Data.
            var httpResponse = new HttpResponseData<T>();
            // A missing file and a file that FileHelper.WaitForFile reports as not ready both end
            // with 517 before any request is built.
            if (!File.Exists(localPath))
            {
                NLogHelper.LogError($"文件 " + localPath + " 不存在");
                UpdateResponse(httpResponse, 517);
                return httpResponse;
            }
            if (!await FileHelper.WaitForFile(localPath))
            {
                NLogHelper.LogError($"文件 " + localPath + " 被占用");
                UpdateResponse(httpResponse, 517);
                return httpResponse;
            }
            // Path.GetDirectoryName can return Windows separators, so they are turned into forward
            // slashes before encoding. For example, remotePath "a\b\c.txt" gives the query
            // "?targetDir=a%2fb&fileName=c.txt".
            string directory = Path.GetDirectoryName(remotePath)?.Replace("\\", "/");
            // Values are encoded here because BuildQueryString appends keys and values verbatim; a
            // remotePath with no directory part yields an empty targetDir.
            string queryString = BuildQueryString(new Dictionary<string, string>
            {
                {"targetDir", HttpUtility.UrlEncode(directory ?? "") },
                {"fileName", HttpUtility.UrlEncode( Path.GetFileName(remotePath)) }
            });
            url = url + queryString;
            using var httpRequestMessage = new HttpRequestMessage(HttpMethod.Put, url);
            #region Content 中传输文件流
            // This must run before Content is assigned below: with no content argument it sets
            // Content to null, which would otherwise discard the file stream content.
            SetHttpRequestMessage(httpRequestMessage, headers);
            using var fileStream = new FileStream(localPath, FileMode.Open, FileAccess.Read);
            // The wrapper's callback is forwarded to progressAction only when the reported total
            // is positive.
            using var progressStream = new ProgressStream(fileStream, (bytesRead, totalBytes) =>
            {
                if (totalBytes > 0)
                    progressAction(bytesRead, totalBytes);
            });
            // The using declarations dispose the content, the progress wrapper and the file stream
            // when the method returns, after the request has completed.
            using var streamContent = new StreamContent(progressStream);
            streamContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            httpRequestMessage.Content = streamContent;
            // The timeout source is created before the try so the finally can dispose it; a linked
            // source replaces it when the caller passes a token.
            CancellationTokenSource cts = CreateCancellationTokenSource(timeout);
            try
            {
                if (cancellationToken != null)
                {
                    cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken.Value, cts.Token);
                }

                // Sending is bound to the caller's token alone, or to CancellationToken.None when
                // none is given, while the token in cts applies to reading the reply text below.
                // ResponseContentRead buffers the reply before this await returns.
                using (var response = await _httpClient.SendAsync(httpRequestMessage, HttpCompletionOption.ResponseContentRead, cancellationToken.GetValueOrDefault()))
                {
                    UpdateResponse(httpResponse, (int)response.StatusCode);
                    if (response.IsSuccessStatusCode)
                    {
                        var resp = await response.Content.ReadAsStringAsync(cts.Token);
                        httpResponse.Data = iJsonConvert.DeserializeObject<T>(resp);
                        NLogHelper.LogDebug("Upload " + url + "响应：" + resp);
                    }
                }
            }
            catch (HttpRequestException e)
            {
                // Connection and protocol failures surface as HttpRequestException and map to 518,
                // as in Request.
                UpdateResponse(httpResponse, 518, e.Message);
            }
            catch (TaskCanceledException e)
            {
                UpdateResponse(httpResponse, 513, e.Message);
            }
            catch (Exception e)
            {
                UpdateResponse(httpResponse, 512, e.Message);
            }
            finally
            {
                // Disposes whichever source cts holds at this point, which is the linked one if a
                // caller token was given.
                cts.Dispose();
            }
            #endregion
            return httpResponse;
        }
        /// <summary>
        /// Shared body of the callback verbs: the delegate blocks on Request's Result inside
        /// TaskAsyncHelper.Run, and the callback, when non-null, receives the finished
        /// HttpResponseData.
        /// </summary>
        private void RequestAsync<T>(HttpMethod httpMethod, string url, Dictionary<string, string> headers, Dictionary<string, string>? parameter, object? content, HttpResponseCallback<T> httpCallback, TimeSpan? timeout = null)
        {
            TaskAsyncHelper.Run(() =>
            {
                var result = Request<T>(httpMethod, url, headers, parameter, content, timeout);
                return result.Result;
            }, result =>
            {
                httpCallback?.Invoke(result);
            }, true, DispatcherPriority.Normal, null);
        }

        /// <summary>
        /// Overwrites all three fields at once, so a call with only a code also resets Message to
        /// "" and Data to default. For example, after a 404, Code is 404, Message is empty and Data
        /// is null for reference types.
        /// </summary>
        public static void UpdateResponse<T>(HttpResponseData<T> httpResponse, int code, string message = "", T? data = default)
        {
            httpResponse.Code = code;
            httpResponse.Message = message;
            httpResponse.Data = data;
        }
        /// <summary>
        /// Appends the parameters to the URL, attaches content and headers, and sends with the
        /// default buffered completion. On a success status it deserializes the body text into
        /// Data; on a non-success status Data stays at default and Code holds that status.
        /// </summary>
        private async Task<HttpResponseData<T>> Request<T>(HttpMethod httpMethod, string url, Dictionary<string, string> headers, Dictionary<string, string>? parameter, object? content, TimeSpan? timeout = null, CancellationToken? cancellationToken = null)
        {
            url = CreateUrlWithQueryString(url, parameter);
            var httpResponse = new HttpResponseData<T>();
            CancellationTokenSource cts = CreateCancellationTokenSource(timeout);
            using var httpRequestMessage = new HttpRequestMessage(httpMethod, url);
            // The returned string carries header names with masked values and is used only in the
            // log line below, so the header values themselves are not logged.
            var httpRequestHeader = SetHttpRequestMessage(httpRequestMessage, headers, content);
            // A caller token replaces the timeout token entirely; with no caller token, the
            // timeout from cts governs both sending and reading the body.
            CancellationToken cancellationTokenEnsure = cancellationToken ?? cts.Token;
            try
            {
                // Null parameters and null content are replaced by empty placeholders only for
                // logging; the request itself carries no body when content is null.
                NLogHelper.LogInfo($"Httpurl：{url} Request method：{httpMethod}, Request Headers：{httpRequestHeader}, parameter：{iJsonConvert.SerializeObject(parameter ?? new Dictionary<string, string>())} content {iJsonConvert.SerializeObject(content ?? "{}")}");
                using var response = await _httpClient.SendAsync(httpRequestMessage, cancellationTokenEnsure);
                UpdateResponse(httpResponse, (int)response.StatusCode);
                if (response.IsSuccessStatusCode)
                {
                    var resp = await response.Content.ReadAsStringAsync(cancellationTokenEnsure);
                    NLogHelper.LogInfo($"Httpurl：{url} Response method：{httpMethod}, Request response：{resp}");
                    // Deserialization runs inside the try, so if DeserializeObject throws, the
                    // general catch sets 512 and overwrites the status recorded above.
                    httpResponse.Data = iJsonConvert.DeserializeObject<T>(resp);
                }
            }
            catch (HttpRequestException e)
            {
                NLogHelper.LogError($"Httpurl：{url} Response method：{httpMethod}, Request response：httpRequestException:\n{e.Message}", e);
                UpdateResponse(httpResponse, 518, e.Message);
            }
            catch (TaskCanceledException e)
            {
                NLogHelper.LogError($"Httpurl：{url} Response method：{httpMethod}, Request response：taskCanceledException:\n{e.Message}", e);
                UpdateResponse(httpResponse, 513, e.Message);
            }
            catch (Exception e)
            {
                NLogHelper.LogError($"Httpurl：{url} Response method：{httpMethod}, Request response：exception:\n{e.Message}", e);
                UpdateResponse(httpResponse, 512, e.Message);
            }
            return httpResponse;
        }

        /// <summary>
        /// The timer starts when the source is created, not when the request is sent; a null
        /// timeout uses IHttpClient.TimeoutDefault.
        /// </summary>
        public static CancellationTokenSource CreateCancellationTokenSource(TimeSpan? timeout)
        {
            return timeout == null ? new CancellationTokenSource(IHttpClient.TimeoutDefault) : new CancellationTokenSource(timeout.Value);
        }
        /// <summary>
        /// Joins pairs in the dictionary's enumeration order without encoding them, so {a:1, b:2}
        /// gives "?a=1&amp;b=2". A null or empty dictionary gives an empty string, which lets
        /// callers append the result unconditionally.
        /// </summary>
        public static string BuildQueryString(Dictionary<string, string>? parameters)
        {
            if (parameters == null || parameters.Count == 0)
            {
                return string.Empty;
            }
            var queryString = new StringBuilder("?");
            for (var i = 0; i < parameters.Count; ++i)
            {
                var param = parameters.ElementAt(i);
                queryString.Append($"{param.Key}={param.Value}");
                if (i < parameters.Count - 1)
                {
                    queryString.Append('&');
                }
            }
            return queryString.ToString();
        }
        /// <summary>
        /// Produces the same "?k=v&amp;k=v" form as BuildQueryString and appends it to url. Keys
        /// and values are not encoded, and a null or empty dictionary returns url unchanged.
        /// </summary>
        public static string CreateUrlWithQueryString(string url, Dictionary<string, string>? queryParams)
        {
            if (queryParams == null || queryParams.Count == 0)
            {
                return url;
            }
            string queryString = "?" +
                                 string.Join("&", queryParams.Select(kvp => kvp.Key + "=" + kvp.Value));
            return url + queryString;
        }
        /// <summary>
        /// Always assigns Content, so calling this replaces any content set earlier. Headers are
        /// added without validation, and the returned string lists each name with its value masked
        /// as "name:***;".
        /// </summary>
        private static string SetHttpRequestMessage(HttpRequestMessage httpRequestMessage, Dictionary<string, string>? headers = null, object? content = null)
        {
            httpRequestMessage.Content = CreateHttpContent(content);
            var httpHeaderSb = new StringBuilder();
            if (headers != null && headers.Count > 0)
            {
                foreach (var header in headers)
                {
                    httpRequestMessage.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    httpHeaderSb.Append($"{header.Key}:***;");
                }
            }
            return httpHeaderSb.ToString();
        }
        /// <summary>
        /// A string is sent as-is with a UTF-8 application/json type, so JSON that is already
        /// serialized is not serialized again. Any other non-null object is serialized with
        /// iJsonConvert, and null yields no content.
        /// </summary>
        public static StringContent? CreateHttpContent(object? content = null)
        {
            if (content is string contentStr)
            {
                return new StringContent(contentStr, Encoding.UTF8, "application/json");
            }
            return content != null ? new StringContent(iJsonConvert.SerializeObject(content), Encoding.UTF8, "application/json") : null;
        }

    }

}
