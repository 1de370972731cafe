using brireria.Core.Device.Control.ScreenStatus.Model;
using brireria.Core.Device.Model.Protocol;

namespace brireria.Core.Device.Control.ScreenStatus
{
	/// <summary>
	/// Screen work mode, current power state, and timed on/off schedules. The timed setter returns
	/// only an untyped object, so the saved schedule must be read back.
	/// </summary>
	public interface IScreenStatusRepository
	{
		/// <summary>
		/// 屏幕工作模式的读取
		/// </summary>
		/// <param name="onResult"></param>
		void GetModel(Action<ResultData<ScreenStatusMode>> onResult);

		/// <summary>
		/// 屏幕工作模式的设置
		/// </summary>
		/// <param name="model"></param>
		/// <param name="onResult"></param>
		void SetModel(ScreenStatusMode model, Action<ResultData<ScreenStatusMode>> onResult);

		/// <summary>
		/// 屏幕开机/关机状态读取
		/// </summary>
		/// <param name="onResult"></param>
		void GetScreenState(Action<ResultData<ScreenStatusData>> onResult);

		/// <summary>
		/// 屏幕开机/关机状态设置
		/// </summary>
		/// <param name="state"></param>
		/// <param name="onResult"></param>
		void SetScreenState(ScreenStatusData state, Action<ResultData<ScreenStatusData>> onResult);

		/// <summary>
		/// 定时开关读取
		/// </summary>
		/// <param name="onResult"></param>
		void GetTimingScreenState(Action<ResultData<ScreenStatusSolution>> onResult);

		/// <summary>
		/// 定时开关设置
		/// </summary>
		/// <param name="solution"></param>
		/// <param name="onResult"></param>
		void SetTimingScreenState(ScreenStatusSolution solution, Action<ResultData<object>> onResult);
	}
}
