/*
 * Defines the JSON shapes for player version and sync-play state, and a repository that reads them
 * from a device through GatewayProtocol.Instance. Each request uses the repository's DeviceModel
 * and a fixed path under /terminal/core/v1/play. GetSyncPlay comes in a callback form and a
 * blocking form that both return the same ResultData type. GetPlayVersion has only the blocking
 * form.
 */
using Newtonsoft.Json;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;

namespace brireria.Core.Device.Control.Play
{
    /// <summary>
    /// 播放器版本
    /// </summary>
    [Serializable]
    public class PlayerVersion
    {
        /// <summary>
        /// Bound to the JSON key "value"; the property starts as an empty string until something
        /// assigns it.
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; } = string.Empty;
    }

    /// <summary>
    /// 同步播放开关状态
    /// </summary>
    [Serializable]
    public class SyncPlay
    {
        /// <summary>
        /// 是否开启同步播放开关
        /// </summary>
        public bool enable { get; set; }
    }  
    
    /// <summary>
    /// 播放仓储
    /// </summary>
    public class PlayRepository : BaseRepository, IPlayRepository
    {
        public PlayRepository(DeviceModel deviceModel)
            : base(deviceModel)
        {
        }

        #region 查询播放器同步播放开关状态
        public void GetSyncPlay(Action<ResultData<SyncPlay>> onResult)
        {
            // The result from GetAsync is forwarded unchanged. Because of the null-conditional
            // invoke, a null onResult simply drops it.
            GatewayProtocol.Instance.GetAsync<SyncPlay>(result => 
            {
                onResult?.Invoke(result);
                return;
            },
                DeviceModel, "/terminal/core/v1/play/sync");
        }

        public ResultData<SyncPlay> GetSyncPlay()
        {
            return GatewayProtocol.Instance.Get<SyncPlay>(DeviceModel, "/terminal/core/v1/play/sync");
        }
        #endregion

        #region 播放器版本查询
        public ResultData<PlayerVersion> GetPlayVersion()
        {
            return GatewayProtocol.Instance.Get<PlayerVersion>(DeviceModel, "/terminal/core/v1/play/version");
        }
        #endregion
    }
}
