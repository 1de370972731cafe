using brireria.Core.Device.Control.Reboot.Model;
using brireria.Core.Device.Model.Protocol;

namespace brireria.Core.Device.Control.Reboot
{
	/// <summary>
	/// Immediate, emergency and scheduled reboots for a device.
	/// </summary>
	public interface IRebootRepository
	{
		/// <summary>
		/// 重启
		/// </summary>
		/// <param name="rebootData"></param>
		/// <param name="onResult"></param>
		void Reboot(RebootData rebootData, Action<ResultData<object>> onResult);

		/// <summary>
		/// 重启
		/// </summary>
		/// <param name="onResult"></param>
		void Reboot(Action<ResultData<object>> onResult);

		/// <summary>
		/// 紧急启动
		/// </summary>
		/// <param name="onResult"></param>
		void EmergencyReboot(Action<ResultData<object>> onResult);

		/// <summary>
		/// 定时重启读取
		/// </summary>
		/// <param name="onResult"></param>
		void GetRebootSolution(Action<ResultData<RebootData>> onResult);

		/// <summary>
		/// 定时重启设置
		/// </summary>
		/// <param name="rebootData"></param>
		/// <param name="onResult"></param>
		void SetRebootSolution(RebootData rebootData, Action<ResultData<RebootData>> onResult);
	}
}
