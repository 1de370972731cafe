/*
 * Holds one selected device and its program repository, and forwards program list, count and
 * delete requests to that repository. A caller must first pass a device to SetDeviceModel, either
 * directly or as a device tree item. That call stores the device and builds the repository from
 * it, and every later request uses that shared pair. Until then the list request reports error -1,
 * while the count and delete requests return without calling their callbacks. Program lists that
 * come back with code 0 have each relative thumbnail address turned into a full one through the
 * stored device before the caller sees them.
 */
using brireria.Core.Device;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Model.Publish;
using Brireria.Core.Device.Program;
using Brireria.Core.Device.Program.Model;
using Brireria.Base.Log;
using Brireria.Base.Utils.Models;
using Brireria.Bll.Model.Device;

namespace Brireria.Bll.Program
{
    public class DeviceProgramService : NormalSingleton<DeviceProgramService>
    {
        IDeviceProgramRepository _deviceProgram;
        DeviceModel _deviceModel;

        public void SetDeviceModel(TreeItemModel treeItemModel)
        {
            // Items that are not device items are ignored, so the previously selected device and
            // repository stay in place.
            if(treeItemModel is TreeDeviceItemModel deviceModel)
            {
                NLogHelper.LogInfo("ProgramDownloadService 设置设备："+deviceModel.Name);
                _deviceModel = deviceModel.DeviceModel;

                // The repository is rebuilt on every call so it always targets the device just
                // stored.
                DeviceControlRepositories deviceControlRepositories = new DeviceControlRepositories(_deviceModel);
                _deviceProgram = deviceControlRepositories.DeviceProgramRepository;
            }
        }

        public void SetDeviceModel(DeviceModel deviceModel)
        {
            NLogHelper.LogInfo("ProgramDownloadService 设置设备：" + deviceModel.Sn);
            _deviceModel = deviceModel;

            DeviceControlRepositories deviceControlRepositories = new DeviceControlRepositories(_deviceModel);
            _deviceProgram = deviceControlRepositories.DeviceProgramRepository;
        }
        Dictionary<string,string> _deviceProgramListParamInfo = new Dictionary<string ,string>(){
            { "page", "1" },
            { "pageSize", "30" },
            { "sourceList", "0,1,3,4,5,6,7" },
            { "sortType", "0" },
            { "sortOrder", "DESC" },
        };
        public void GetDeviceProgramList(Action<ResultData<DevicePlayListData>> onResult, Dictionary<string, string> paramInfo)
        {
            if (_deviceProgram == null)
            {
                NLogHelper.LogInfo("ProgramDownloadService 获取设备节目列表信息");
                onResult(ResultData<DevicePlayListData>.Error(-1, "deviceProgram is null"));
                return;
            }
            _deviceProgram.GetDeviceProgramList((result) =>
            {
                if (result.Code == 0)
                {
                    // A missing Data or programInfos list is treated as empty, so the callback
                    // still runs with the original result.
                    foreach (var item in result.Data?.programInfos ?? new List<ProgramInfo>())
                    {
                        CheckThumbnailUrl(item);
                    }
                }
                onResult(result);
            }, paramInfo);
        }

        /// <summary>
        /// 检查缩略图URL是否完整，不完整则添加IP:port
        /// </summary>
        private void CheckThumbnailUrl(ProgramInfo program)
        {
            string thumbnailUrl = program.thumbnailUrl ?? "";
            if (string.IsNullOrEmpty(thumbnailUrl))
                return;

            // 检查是否以https://开头
            if (!thumbnailUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                // 添加IP:port前缀
                program.thumbnailUrl = _deviceModel?.GetImageUrl(thumbnailUrl) ?? thumbnailUrl;
            }
        }

        public void GetDeviceProgramCounts(Action<ResultData<ProgramCountInfo>> onResult, DeviceProgramCountRequest request)
        {
            // Unlike the list request, no result is reported here when no device has been set.
            if (_deviceProgram == null)
                return;
            _deviceProgram.GetDeviceProgramCounts(onResult.Invoke, request);
        }

        public void Delete(SolutionListData solutionListData, Action<ResultData<object>> onSuccess)
        {
            // With no device set this is a no-op and onSuccess is never called; the same holds for
            // both delete-all methods below.
            _deviceProgram?.Delete(solutionListData, onSuccess);
        }

        public void DeleteAllMedia(Action<ResultData<object>> onSuccess)
        {
            _deviceProgram?.DeleteAllMedia(onSuccess);
        }

        public void DeleteDeviceAllMediaNotContainPlay(Action<ResultData<object>> onSuccess)
        {
            _deviceProgram?.DeleteAllMediaNotContainPlay(onSuccess);
        }
    }

}
