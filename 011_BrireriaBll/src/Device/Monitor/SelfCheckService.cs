/*
 * Holds the selected device for self-check work and forwards each start, status, result and
 * report-download request to that device's self-check repository. One of the SetDeviceModel
 * overloads must run first; until then the repository is null, every returning call yields null
 * and no callback is invoked.
 */
using Brireria.Bll.Model.Device;
using brireria.Core.Device;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using Brireria.Core.Device.SelfCheck;
using Brireria.Core.Device.SelfCheck.Model;

namespace Brireria.Bll.Device.Monitor
{
    public class SelfCheckService
    {
        private static readonly SelfCheckService _instance = new();

        private ISelfCheckRepository? _selfCheckRepository;

        /// <summary>
        /// Starts as an empty DeviceModel, so it is not null before a device is selected.
        /// </summary>
        public brireria.Core.Device.Model.Device.DeviceModel DeviceModel { get; private set; } = new();

        public static SelfCheckService Instance => _instance;

        private SelfCheckService()
        {
        }

        /// <summary>
        /// A null node, or one that is not a TreeDeviceItemModel, leaves both the device and the
        /// repository unchanged.
        /// </summary>
        public void SetDeviceModel(TreeItemModel? treeItemModel)
        {
            if (treeItemModel is TreeDeviceItemModel treeDeviceItemModel)
            {
                DeviceModel = treeDeviceItemModel.DeviceModel;
                // A new DeviceControlRepositories is built on each selection, so the repository
                // always belongs to the current DeviceModel.
                DeviceControlRepositories deviceControlRepositories = new DeviceControlRepositories(DeviceModel);
                _selfCheckRepository = deviceControlRepositories.SelfCheckRepository;
            }
        }

        public void SetDeviceModel(DeviceModel deviceModel)
        {
            DeviceModel = deviceModel;
            DeviceControlRepositories deviceControlRepositories = new DeviceControlRepositories(deviceModel);
            _selfCheckRepository = deviceControlRepositories.SelfCheckRepository;
        }


        public ResultData<TestStarOrStoptResult>? StartTestCore()
        {
            return _selfCheckRepository?.StartTestCore();
        }

        public ResultData<TestInfoResult>? GetTestStatusCore()
        {
            return _selfCheckRepository?.GetTestStatusCore();
        }

        /// <summary>
        /// The result arrives through onResult rather than a return value; with no repository it is
        /// never called.
        /// </summary>
        public void GetCheckInfoCore(Action<ResultData<PdfResult>>? onResult)
        {
            _selfCheckRepository?.DownloadTestResultCore(onResult);
        }

        public void DownloadReport(string localPath, string romatePath, Action<ResultData<GatewayFilePath>>? onResult, Brireria.Base.Network.Http.Interface.HttpProgressCallback? httpProgressCallback = null)
        {
            _selfCheckRepository?.DownloadSelfCheckResult(localPath, romatePath, onResult, httpProgressCallback);
        }
    }
}
