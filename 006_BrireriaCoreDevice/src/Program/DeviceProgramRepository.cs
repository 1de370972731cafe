/*
 * Serves program data for one device by sending gateway requests: listing and counting playing
 * programs, fetching program details and play state, downloading files and JSON, and clearing
 * media. Each call passes the captured DeviceModel and a fixed endpoint path to the
 * GatewayProtocol singleton. Callback-style methods wrap the caller's delegate in a
 * GatewayProtocolCallBack and forward the result unchanged. GetProgramDetailed, GetJsonFile and
 * DownloadFile block until the response arrives, while PutPlaySolution and GetPlayState return the
 * pending Task.
 */
using System.IO;
using System.Text;
using Brireria.Base.Log;
using Brireria.Base.Network.Http.Interface;
using Brireria.Base.Uitls;
using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Control;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.Program.Model;
using brireria.Core.Device.Protocol;

namespace Brireria.Core.Device.Program;

internal class DeviceProgramRepository(DeviceModel deviceModel) : BaseRepository(deviceModel), IDeviceProgramRepository
{
    /// <summary>
    /// No-op progress handler that DownloadFile substitutes when the caller passes none, so the
    /// gateway gets a non-null delegate.
    /// </summary>
    private void defaultHttpProgressCallback(long bytesTransferred, long totalBytes)
    {
        
    }
    
    /// <summary>
    /// 获取设备正在播放的节目列表
    /// </summary>
    /// <param name="onResult"></param>
    /// <param name="paramInfo"></param>
    public void GetDeviceProgramList(Action<ResultData<DevicePlayListData>?> onResult, Dictionary<string, string>? paramInfo)
    {
        // The result, including null, is forwarded as is, and paramInfo may be null and is passed
        // straight through as the page query.
        GatewayProtocol.Instance.GetAsync(new GatewayProtocolCallBack<DevicePlayListData>(result =>
        {
            onResult?.Invoke(result);
        }), DeviceModel, "/terminal/core/v1/play/program/page", paramInfo); //分页获取正在播放的节目集合
    }
    /// <summary>
    /// 获取节目详细信息
    /// </summary>
    /// <param name="programId"></param>
    /// <returns></returns>
    public ResultData<ProgramInfoData>? GetProgramDetailed(string programId)
    {
        var paramInfo = new Dictionary<string, string>()
        {
            { "id", programId }
        };
        // Synchronous request whose only query parameter is the program id.
        return GatewayProtocol.Instance.Get<ProgramInfoData>(DeviceModel, "/terminal/core/v1/play/program/info-id", paramInfo);
    }
    /// <summary>
    /// 远端json文件获取
    /// </summary>
    /// <param name="remotePath"></param>
    /// <param name="folder"></param>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public ResultData<T>? GetJsonFile<T>(string remotePath, string folder)where T : class
    {
        // Blocks on the download task's Result and holds the whole file in memory, and a null byte
        // array is treated as a failed request.
        var getFiles = GatewayProtocol.Instance.DownloadBytes(DeviceModel, remotePath, "/terminal/tools/v1/file/download").Result;
        
        if (getFiles == null)
        {
            return ResultData<T>.Error(ResultDataCode.ERROR_REQUEST);
        }

        var json = Encoding.UTF8.GetString(getFiles);
        try
        {
            // Saves a copy named after the remote file's last path segment, for example remotePath
            // a/b/play.json with folder cache writes cache/play.json, or play.json in the working
            // directory when folder is null. A write failure is only logged, so the parsed result
            // is still returned.
            FileHelper.WriteText($"{Path.Combine(folder??"", Path.GetFileName(remotePath))}", json);
        }
        catch (Exception e)
        {
            NLogHelper.LogError("GetJsonFile write error ", e);
        }
        
        // For any T other than string the text is deserialized, and for string the raw JSON is
        // returned because the as cast then succeeds.
        if (typeof(T) != typeof(string))
        {
            return ResultData<T>.Success(iJsonConvert.DeserializeObject<T>(json));
        }

        return ResultData<T>.Success(json as T);
    }
    /// <summary>
    /// 文件下载
    /// </summary>
    /// <param name="remotePath"></param>
    /// <param name="localPath"></param>
    /// <param name="httpProgressCallback"></param>
    /// <returns></returns>
    public ResultData<GatewayFilePath>? DownloadFile(string remotePath, string localPath, HttpProgressCallback? httpProgressCallback = null)
    {
        return GatewayProtocol.Instance.Download(DeviceModel, $"/terminal/tools/v1/file/download", localPath, remotePath, httpProgressCallback??defaultHttpProgressCallback);
    }
    /// <summary>
    /// 上报本地文件信息主站，删除脏数据
    /// </summary>
    /// <param name="deleteList"></param>
    /// <param name="onResult"></param>
    public void Delete(brireria.Core.Device.Model.Publish.SolutionListData deleteList, Action<ResultData<object?>?> onResult)
    {
        // The delete list is serialized to JSON as the PUT body, with no query parameters.
        GatewayProtocol.Instance.PutAsync(new GatewayProtocolCallBack<object?>(result =>
        {
            onResult?.Invoke(result);
        }), DeviceModel, "/terminal/core/v1/play/program/list/delete/delete", null, iJsonConvert.SerializeObject(deleteList));
    }
    
    /// <summary>
    /// 获取节目数量
    /// </summary>
    /// <param name="onResult"></param>
    /// <param name="request"></param>
    public void GetDeviceProgramCounts(Action<ResultData<ProgramCountInfo>?>? onResult,DeviceProgramCountRequest request)
    {
        // Sent as a PUT whose query comes from ToDictionary, so only the request's non-null fields
        // are included.
        GatewayProtocol.Instance.PutAsync(new GatewayProtocolCallBack<ProgramCountInfo>(result =>
        {
            onResult?.Invoke(result);
        }), DeviceModel, "/terminal/core/v1/play/program/count",DeviceProgramCountRequest.ToDictionary(request));
    }
    
    /// <summary>
    /// 清空全部媒资
    /// </summary>
    /// <param name="onSuccess"></param>
    public void DeleteAllMedia(Action<ResultData<object?>?>? onSuccess)
    {
        // Posts to the clear-all endpoint with no parameters or body, and the callback receives
        // the gateway result unchanged.
        GatewayProtocol.Instance.PostAsync(new GatewayProtocolCallBack<object?>(result =>
        {
            onSuccess?.Invoke(result);
        }), DeviceModel, "/terminal/core/v1/media/clear/all");
    }

    /// <summary>
    /// 清空全部非播放媒资
    /// </summary>
    /// <param name="onSuccess"></param>
    public void DeleteAllMediaNotContainPlay(Action<ResultData<object?>?>? onSuccess)
    {
        // Same shape as DeleteAllMedia, but it targets the clear/unused endpoint.
        GatewayProtocol.Instance.PostAsync(new GatewayProtocolCallBack<object?>(result =>
        {
            onSuccess?.Invoke(result);
        }), DeviceModel, "/terminal/core/v1/media/clear/unused");
    }
    

    /// <summary>
    /// Issues a PUT to the playing-program endpoint and returns the task unawaited, so the caller
    /// decides whether to await it.
    /// </summary>
    public Task<ResultData<ProgramInfo>> PutPlaySolution()
    {
        return GatewayProtocol.Instance.PutTask<ProgramInfo>(DeviceModel, "/terminal/core/v1/play/program/playing/get");
    }

    public Task<ResultData<ProgramInfo>> GetPlayState()
    {
       return GatewayProtocol.Instance.GetTask<ProgramInfo>(DeviceModel, "/terminal/core/v1/play/state");
    }
}
