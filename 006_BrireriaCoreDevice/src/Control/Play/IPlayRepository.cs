/*
 * Reads the multi-screen sync-play config either through a callback or synchronously, and reads
 * the player version synchronously; the synchronous calls return ResultData directly.
 */
using brireria.Core.Device.Control.PlayControl.Model;
using brireria.Core.Device.Model.Protocol;

namespace brireria.Core.Device.Control.Play
{
	public interface IPlayRepository
	{
		void GetSyncPlay(Action<ResultData<SyncPlay>> onResult);

		/// <summary>
		/// 同步获取多屏同播配置信息
		/// </summary>
		/// <returns></returns>
		ResultData<SyncPlay> GetSyncPlay();

		/// <summary>
		/// 同步获取播放器版本
		/// </summary>
		ResultData<PlayerVersion> GetPlayVersion();
	}
}
