/*
 * Sends HttpClient traffic through one lazily created instance that owns two named clients. The
 * transfer client has no timeout and serves uploads and downloads. The default client has a
 * 15-second timeout and serves POST, GET, PUT and DELETE. Each method that takes a resourcePath
 * first checks it with ParameterVerification, and an empty or null path becomes a 400 response.
 * The Async variants hand that response to the callback, and the blocking variants return it. The
 * blocking variants wait on the client's Task through Result, while the Async variants pass the
 * callback on to the client.
 */
using Microsoft.Extensions.DependencyInjection;
using Brireria.Base.Network.Http;
using Brireria.Base.Network.Http.Interface;
using Brireria.Base.Utils.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

/*****
 * 所有关于HttpClient网络模块的请求都应该通过此接口发送
 * 不允许在HttpsProcotol中使用事件、MessageCenter等被动通知方式 若有需要 请在Manager中完成通知
*/
namespace brireria.Core.Device.Protocol;

public class HttpsProtocol
{
    #region Instance

    /// <summary>
    /// Created on the first access of Instance and never reset in this class.
    /// </summary>
    private static HttpsProtocol? _httpsProtocol;
    private static readonly object SyncRoot = new();

    /// <summary>
    /// Double-checked locking: the outer check skips the lock once the instance exists, and ??=
    /// inside the lock stops two threads that both saw null from building two instances.
    /// </summary>
    public static HttpsProtocol Instance
    {
        get
        {
            if (_httpsProtocol != null)
                return _httpsProtocol;
            lock (SyncRoot)
            {
                _httpsProtocol ??= new HttpsProtocol();
            }

            return _httpsProtocol;
        }
    }

    #endregion

    /// <summary>
    /// Supplies the service collection the named clients are registered on and the factory that
    /// builds them.
    /// </summary>
    private readonly HttpClientServices _services;

    private readonly IHttpClient _transferHttpClient;
    /// <summary>
    /// Each name constant is used both for its AddHttpClient registration and for the matching
    /// CreateClient call, so the two must stay identical for the created client to get that
    /// configuration.
    /// </summary>
    private const string TransferHttpclient = "HttpsTransferHttpClient";

    private readonly IHttpClient _defaultHttpClient;
    private const string DefaultHttpclient = "HttpsDefaultHttpClient";

    /// <summary>
    /// Registers both named clients before creating them, and keeps each created client for the
    /// life of this instance.
    /// </summary>
    private HttpsProtocol()
    {
        _services = new HttpClientServices();
        RegisterTransferHttpClient();
        RegisterDefaultHttpClient();
        _transferHttpClient = new NetHttpClient(_services.HttpClientFactory.CreateClient(TransferHttpclient));
        _defaultHttpClient = new NetHttpClient(_services.HttpClientFactory.CreateClient(DefaultHttpclient));
    }

    private void RegisterTransferHttpClient()
    {
        _services.ServiceCollection.AddHttpClient(TransferHttpclient, httpClient =>
        {
            // No timeout, so long transfers are not cut off by HttpClient's default 100-second
            // limit; a stalled transfer is not ended by a timeout here either.
            httpClient.Timeout = System.Threading.Timeout.InfiniteTimeSpan;
            // Asks the server to keep the connection open for reuse across requests.
            httpClient.DefaultRequestHeaders.Connection.Add("keep-alive");
            httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
        }).ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler
        {
            UseProxy = false //不使用系统代理
        });
    }

    private void RegisterDefaultHttpClient()
    {
        _services.ServiceCollection.AddHttpClient(DefaultHttpclient, httpClient =>
        {
            // TimeSpan(days, hours, minutes, seconds, milliseconds) with 15000 ms gives 15
            // seconds, and HttpClient cancels a request still running after that.
            httpClient.Timeout = new TimeSpan(0, 0, 0, 0, 15000);
            httpClient.DefaultRequestHeaders.Connection.Add("keep-alive");
            httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
        }).ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler
        {
            UseProxy = false //不使用系统代理
        });
    }

    /// <summary>
    /// Returns null when the path is usable and a 400 error response otherwise, so callers test for
    /// non-null; a whitespace-only path such as " " passes the check.
    /// </summary>
    private static HttpResponseData<T>? ParameterVerification<T>(string? resourcePath)
    {
        if (string.IsNullOrEmpty(resourcePath))
            return HttpResponseData<T>.Error(400, "resourcePath is null");
        return null;
    }
    /// <summary>
    /// On a bad path the callback runs synchronously on the calling thread and nothing is sent;
    /// with a null callback that error is dropped.
    /// </summary>
    public void PostAsync<T>(HttpResponseCallback<T>? responseCallBack, string resourcePath, Dictionary<string, string>? headers, Dictionary<string, string>? parameter = null, object? content = null)
    {
        var errorModel = ParameterVerification<T>(resourcePath);
        if (errorModel != null)
        {
            responseCallBack?.Invoke(errorModel);
            return;
        }

        // The result reaches the caller only through responseCallBack, which is passed to the
        // client.
        _defaultHttpClient.PostAsync(resourcePath, headers, parameter, content, responseCallBack);
    }

    public HttpResponseData<T> Post<T>(string resourcePath, Dictionary<string, string>? headers, Dictionary<string, string>? parameter = null,
        object? content = null)
    {
        var errorModel = ParameterVerification<T>(resourcePath);
        if (errorModel != null)
            return errorModel;

        var responseTask = _defaultHttpClient.Post<T>(resourcePath, headers, parameter, content);
        // Result blocks the calling thread until the request completes or the 15-second timeout
        // ends it; a faulted task surfaces as an AggregateException.
        return responseTask.Result;
    }

    /// <summary>
    /// Same flow as PostAsync, issuing GET through the default client.
    /// </summary>
    public void GetAsync<T>(HttpResponseCallback<T>? responseCallBack, string resourcePath, Dictionary<string, string>? headers, Dictionary<string, string>? parameter = null, object? content = null)
    {
        var errorModel = ParameterVerification<T>(resourcePath);
        if (errorModel != null)
        {
            responseCallBack?.Invoke(errorModel);
            return;
        }

        _defaultHttpClient.GetAsync(resourcePath, headers, parameter, content, responseCallBack);
    }

    /// <summary>
    /// Unlike the other blocking verbs, headers may be omitted here and default to null.
    /// </summary>
    public HttpResponseData<T> Get<T>(string resourcePath, Dictionary<string, string>? headers = null, Dictionary<string, string>? parameter = null, object? content = null)
    {
        var errorModel = ParameterVerification<T>(resourcePath);
        if (errorModel != null)
            return errorModel;

        var responseTask = _defaultHttpClient.Get<T>(resourcePath, headers, parameter, content);
        return responseTask.Result;
    }

    /// <summary>
    /// Same flow as PostAsync, issuing PUT.
    /// </summary>
    public void PutAsync<T>(HttpResponseCallback<T>? responseCallBack, string resourcePath, Dictionary<string, string>? headers, Dictionary<string, string>? parameter = null, object? content = null)
    {
        var errorModel = ParameterVerification<T>(resourcePath);
        if (errorModel != null)
        {
            responseCallBack?.Invoke(errorModel);
            return;
        }

        _defaultHttpClient.PutAsync(resourcePath, headers, parameter, content, responseCallBack);
    }

    public HttpResponseData<T> Put<T>(string resourcePath, Dictionary<string, string>? headers, Dictionary<string, string>? parameter = null, object? content = null)
    {
        var errorModel = ParameterVerification<T>(resourcePath);
        if (errorModel != null)
            return errorModel;

        var responseTask = _defaultHttpClient.Put<T>(resourcePath, headers, parameter, content);
        return responseTask.Result;
    }

    /// <summary>
    /// Same flow as PostAsync, issuing DELETE.
    /// </summary>
    public void DeleteAsync<T>(HttpResponseCallback<T>? responseCallBack, string resourcePath, Dictionary<string, string>? headers, Dictionary<string, string>? parameter = null, object? content = null)
    {
        var errorModel = ParameterVerification<T>(resourcePath);
        if (errorModel != null)
        {
            responseCallBack?.Invoke(errorModel);
            return;
        }

        _defaultHttpClient.DeleteAsync(resourcePath, headers, parameter, content, responseCallBack);
    }

    public HttpResponseData<T> Delete<T>(string resourcePath, Dictionary<string, string>? headers, Dictionary<string, string>? parameter = null, object? content = null)
    {
        var errorModel = ParameterVerification<T>(resourcePath);
        if (errorModel != null)
            return errorModel;

        var responseTask = _defaultHttpClient.Delete<T>(resourcePath, headers, parameter, content);
        return responseTask.Result;
    }

    /// <summary>
    /// Uses the transfer client, so the upload has no timeout; progress reports go to
    /// httpProgressCallback and the final result goes to responseCallBack.
    /// </summary>
    public void UploadAsync<T>(HttpResponseCallback<T>? responseCallBack, string resourcePath, Dictionary<string, string>? headers, string localPath, string remotePath, HttpProgressCallback? httpProgressCallback)
    {
        var errorModel = ParameterVerification<T>(resourcePath);
        if (errorModel != null)
        {
            responseCallBack?.Invoke(errorModel);
            return;
        }

        _transferHttpClient.UploadAsync(resourcePath, headers, localPath, remotePath, httpProgressCallback, responseCallBack);
    }

    /// <summary>
    /// Blocks the caller until the whole upload finishes, with no timeout to bound the wait.
    /// </summary>
    public HttpResponseData<T> Upload<T>(string resourcePath, Dictionary<string, string>? headers, string localPath, string remotePath, HttpProgressCallback? httpProgressCallback)
    {
        var errorModel = ParameterVerification<T>(resourcePath);
        if (errorModel != null)
            return errorModel;

        var responseTask = _transferHttpClient.Upload<T>(resourcePath, headers, localPath, remotePath, httpProgressCallback);
        return responseTask.Result;
    }

    /// <summary>
    /// Download through the transfer client with the same path check; the response goes to the
    /// callback.
    /// </summary>
    public void DownloadAsync<T>(HttpResponseCallback<T>? responseCallBack, string resourcePath, Dictionary<string, string>? headers, string localPath, string remotePath, HttpProgressCallback? httpProgressCallback)
    {
        var errorModel = ParameterVerification<T>(resourcePath);
        if (errorModel != null)
        {
            responseCallBack?.Invoke(errorModel);
            return;
        }

        _transferHttpClient.DownloadAsync(resourcePath, headers, localPath, remotePath, httpProgressCallback, responseCallBack);
    }

    /// <summary>
    /// Skips ParameterVerification, so the url reaches the client unchecked, and blocks on Result
    /// until the client's task completes.
    /// </summary>
    public byte[] DownloadBytes(string url)
    {
        return _transferHttpClient.DownloadBytes(url).Result;
    }

    /// <summary>
    /// Also skips the path check and blocks on Result; the returned response wraps the Stream.
    /// </summary>
    public HttpResponseData<Stream> DownloadStream(string url)
    {
        return _transferHttpClient.DownloadStream(url).Result;
    }

    /// <summary>
    /// Hands the blocking DownloadStream to TaskAsyncHelper.Run and forwards its result to the
    /// callback; a null callback discards the result.
    /// </summary>
    public void DownloadStreamAsync(string url, HttpResponseCallback<Stream>? responseCallBack)
    {
        TaskAsyncHelper.Run(() => DownloadStream(url), result =>
        {
            responseCallBack?.Invoke(result);
        });
    }
}
