/*
 * Implements IUpgradeRepository with canned answers and no device traffic: delete, upload and send
 * upgrade all report success, the file-exists check reports false, and feasibility returns a
 * completed task holding Success(false). Each callback method passes its result to the inherited
 * ToUiThread rather than invoking the callback directly.
 */
using brireria.Core.Device.Control;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Device.Control.Tools.Model;
using Brireria.Core.Device.Model.Upgrade;//UpgradeParameter
using System;
using System.Threading.Tasks;

namespace Brireria.Core.Device.Control.Upgrade.Local
{
    public class DemoUpgradeRepository : BaseRepository, IUpgradeRepository
    {
        public DemoUpgradeRepository(DeviceModel deviceModel) : base(deviceModel)
        {
        }


        public const string FILE_PATHPRE = "/sdcard/nova/viplex_terminal/cache/";

        public void DeleteFile(string fileName, Action<ResultData<bool>> onResult)
        {
            ToUiThread(onResult, ResultData<bool>.Success(true));
        }

        public Task<ResultData<bool>> FeasibilityVerification(string upgradePageInfo)
        {
            return Task.FromResult(ResultData<bool>.Success(false));
        }

        /// <summary>
        /// Reports that no matching file exists, whatever the name or hash.
        /// </summary>
        public void FileIsExist(string fileName, string fileMd5, Action<ResultData<bool>> onResult)
        {
            ToUiThread(onResult, ResultData<bool>.Success(false));
        }

        public void SendUpgrade(UpgradeParameter upgradeParameter, UpgradeTask task, Action<ResultData<bool>> onResult)
        {
            ToUiThread(onResult, ResultData<bool>.Success(true));
        }

        /// <summary>
        /// Reports success at once and never calls onProgress, so progress displays get no updates
        /// here.
        /// </summary>
        public void UploadFile(string fileName, string localPath, Action<ResultData<bool>> onResult, Action<long, long> onProgress)
        {
            ToUiThread(onResult, ResultData<bool>.Success(true));
        }
    }
}
