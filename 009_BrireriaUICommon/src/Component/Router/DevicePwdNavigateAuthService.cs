/*
 * Supplies a navigation check whose Auth returns an already-completed task holding true. A caller
 * awaiting it continues at once, and navigation is always permitted.
 */
using Brireria.Base.FrameRouter.Service;
using brireria.Core.Device.Model.Device;
using System.Threading.Tasks;

namespace Brireria.UI.Common.Component.Router
{
    public class DevicePwdNavigateAuthService : INavigateAuthService
    {
        public DevicePwdNavigateAuthService(DeviceModel deviceModel)
        {
        }
        /// <summary>
        /// 设备导航权限认证
        /// </summary>
        /// <returns></returns>
        public Task<bool> Auth()
        {
            TaskCompletionSource<bool> devicePwdAuth = new TaskCompletionSource<bool>();
            devicePwdAuth.SetResult(true);
            return devicePwdAuth.Task;
        }
    }
}
