using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.Model.Upgrade;
using System;
using System.Threading.Tasks;

namespace Brireria.Core.Device.Control.Upgrade.Local
{
    /// <summary>
    /// Every callback method reports its outcome only through onResult, so callers must not expect
    /// a return value or exception for failure.
    /// </summary>
    public interface IUpgradeRepository
    {
        /// <summary>
        /// 升级可行性验证
        /// </summary>
        /// <param name="upgradePageInfo"></param>
        /// <returns></returns>
        public Task<ResultData<bool>> FeasibilityVerification(string upgradePageInfo);

        /// <summary>
        /// 文件检查
        /// </summary>
        /// <param name="onResult"></param>
        public void FileIsExist(string fileName, string fileMd5, Action<ResultData<bool>> onResult);

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="onResult"></param>
        public void DeleteFile(string fileName, Action<ResultData<bool>> onResult);
               
        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="localPath"></param>
        /// <param name="onResult"></param>
        /// <param name="onProgress"></param>
        public void UploadFile(string fileName, string localPath, Action<ResultData<bool>> onResult, Action<long, long> onProgress);

        /// <summary>
        /// 下发升级
        /// </summary>
        public void SendUpgrade(UpgradeParameter upgradeParameter, UpgradeTask task, Action<ResultData<bool>> onResult);
    }
}
