/*
 * Carries out the upgrade steps against a real device through the shared GatewayProtocol instance:
 * delete a cached file, verify feasibility, compare a cached file's key with a hash, submit an
 * upgrade task, and upload a file with progress. Each call targets a fixed terminal endpoint for
 * DeviceModel and maps the protocol response to ResultData<bool>. Remote paths are FILE_PATHPRE
 * plus a bare file name, so callers pass names, not full paths.
 */
using brireria.Core.Device.Control;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.Model.Upgrade;
using brireria.Core.Device.Protocol;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Brireria.Base.Log;

namespace Brireria.Core.Device.Control.Upgrade.Local
{
    public class GatewayUpgradeRepository : BaseRepository, IUpgradeRepository
    {
        public GatewayUpgradeRepository(DeviceModel deviceModel) : base(deviceModel)
        {
        }

        /// <summary>
        /// The prefix ends with a slash, so plain concatenation with a file name gives the full
        /// remote path.
        /// </summary>
        public const string FILE_PATHPRE = "/sdcard/nova/viplex_terminal/cache/";

        public void DeleteFile(string fileName, Action<ResultData<bool>> onResult)
        {
            GatewayProtocol.Instance.DeleteAsync<string>(new GatewayProtocolCallBack<string>(res =>
            {
                if (res.IsSuccess)
                    onResult?.Invoke(ResultData<bool>.Success(true));
                else
                    onResult?.Invoke(ResultData<bool>.Error(res.Code, res.OriginalMessage));
            }), DeviceModel, "/terminal/tools/v1/file", new Dictionary<string, string>() { { "filePath", FILE_PATHPRE + fileName } });
        }

        public async Task<ResultData<bool>> FeasibilityVerification(string upgradePageInfo)
        {
            // Sends the caller's string unchanged as the PUT body; success maps to true, and
            // failure to an error carrying the response code and message.
            var res = await GatewayProtocol.Instance.PutTask<object>(DeviceModel, $"/terminal/core/v1/upgrade/verify/feasibility", content: upgradePageInfo);
            if (res.IsSuccess)
                return ResultData<bool>.Success(true);
            else
                return ResultData<bool>.Error(res.Code, res.OriginalMessage);
        }


        public void FileIsExist(string fileName, string fileMd5, Action<ResultData<bool>> onResult)
        {
            GatewayProtocol.Instance.GetAsync<string>(new GatewayProtocolCallBack<string>(res =>
            {
                // A successful call returns Success(false) when the device's key differs from
                // fileMd5; string equality is ordinal and case-sensitive, so "ABC" and "abc" do
                // not match.
                if (res.IsSuccess)
                    onResult?.Invoke(ResultData<bool>.Success(res.Data == fileMd5));
                else
                    onResult?.Invoke(ResultData<bool>.Error(res.Code, res.OriginalMessage));
            }), DeviceModel, "/terminal/tools/v1/file/download/quick/key", new Dictionary<string, string>() { { "filePath", FILE_PATHPRE + fileName } });


        }

        public void SendUpgrade(UpgradeParameter upgradeParameter, UpgradeTask task, Action<ResultData<bool>> onResult)
        {
            // Changes the caller's objects: SourcePath "a.zip" becomes the prefix plus "a.zip" and
            // the task is appended to Tasks, so passing the same objects again adds the prefix and
            // the task a second time.
            task.SourcePath = FILE_PATHPRE + task.SourcePath;
            upgradeParameter.Tasks.Add(task);
            GatewayProtocol.Instance.PutAsync<object>(new GatewayProtocolCallBack<object>(res =>
            {
                // Response code 4 is also reported as success; other failures carry a null message
                // and the original response data.
                if (res.IsSuccess || res.Code == 4)
                    onResult?.Invoke(ResultData<bool>.Success(true));
                else
                    onResult?.Invoke(ResultData<bool>.Error(res.Code, null, res.OriginalData));
            }), DeviceModel, $"/terminal/emergency/v1/upgrade", content: upgradeParameter);
        }

        public void UploadFile(string fileName, string localPath, Action<ResultData<bool>> onResult, Action<long, long> onProgress)
        {
            // Unlike the other methods, this one invokes onResult and onProgress without null
            // checks, so both callbacks must be non-null.
            GatewayProtocol.Instance.UploadAsync(new GatewayProtocolCallBack<GatewayFilePath>(res =>
            {
                // A completed upload reports Success(true).
                if (res.IsSuccess)
                    onResult.Invoke(ResultData<bool>.Success(true));
                else
                {
                    // Logs the device serial, file name, local path, code and data before
                    // reporting failure.
                    NLogHelper.LogInfo(LogModuleType.Device, $"{DeviceModel.Sn} {fileName} {localPath} {res.Code} {res.OriginalData}");
                    onResult.Invoke(ResultData<bool>.Error(res.Code, res.OriginalData));
                }
            }), DeviceModel, $"/terminal/tools/v1/file/uploadUseBinary", localPath, FILE_PATHPRE + fileName, (transferred, total) => { onProgress.Invoke(transferred, total); });
        }
    }
}
