using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Device.Control.ServerConfig.Model
{
    /// <summary>
    /// Only Name raises change notifications; edits to the other properties do not refresh the UI.
    /// </summary>
    public class PlayerModel : ViewModelBase
    {
        /// <summary>
        /// 播放器编码。
        /// 赋值同PlayerIdentifier
        /// </summary>
        private string _identifier;
        [JsonProperty("identifier")]
        public string Identifier { get => _identifier; set => _identifier = value; } //播放器编码

        /// EB-1449 播放器需要绑定后才能接入，播放器首次绑定后该字段值设置为 true ， 播放器绑定后不可更换，当前播放器用在其他服务端需要把服务端上的
        ///  记录删除，才能以新播放器接入服务端。
        private bool _isUsed;
        [JsonProperty("isUsed")]
        public bool IsUsed { get => _isUsed; set => _isUsed = value; }

        /// The name of the player.
        /// //播放器名称。
        private string _name;
        [JsonProperty("name")]
        public string Name { get => _name ; set => SetProperty(ref _name,value) ; } //播放器名称。播放器playerName

        /// The identifier of the player.
        /// 摘要:
        ///     播放器编码。
        ///     赋值同Identifier
        private string _playerIdentifier;
        [JsonProperty("playerIdentifier")]
        public string PlayerIdentifier { get => _playerIdentifier; set => _playerIdentifier = value; }//播放器编码。

        //
        // 摘要:
        //     EB-13398 EasyPlayer Lite 是otg播放器
        [JsonProperty("litePlayerRegister")]
        public bool LitePlayerRegister { get; set; }//播放器Lite标识

        public PlayerModel() { }

        /// <summary>
        /// Leaves LitePlayerRegister at false.
        /// </summary>
        public PlayerModel(string identifier, bool isUsed, string name, string playerIdentifier)
        {
            Identifier = identifier;
            IsUsed = isUsed;
            Name = name;
            PlayerIdentifier = playerIdentifier;
        }
    }
}
