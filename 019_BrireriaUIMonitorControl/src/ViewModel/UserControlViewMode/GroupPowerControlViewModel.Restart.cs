using brireria.Core.Device;
using brireria.Core.Device.Control.Reboot.Model;
using brireria.Core.Device.Model.Device;

namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode
{
    public partial class GroupPowerControlViewModel
    {
        /// <summary>
        /// 单台设备立即重启，返回设备与错误码
        /// </summary>
        private static async Task<(DeviceModel, int)> Restart(DeviceModel deviceModel, RebootData rebootData)
        {
            return (deviceModel, await DeviceControlRepositories.Instance.Reboot(deviceModel, rebootData));
        }

        /// <summary>
        /// 单台设备设置定时重启，返回设备与错误码
        /// </summary>
        private static async Task<(DeviceModel, int)> RestartTime(DeviceModel deviceModel, RebootData rebootData)
        {
            return (deviceModel, await DeviceControlRepositories.Instance.SetRebootSolution(deviceModel, rebootData));
        }
    }
}
