/*
 * Plain record of one server player, with the same four fields as PlayerModel but without change
 * notification or JSON names; ServerPlayerList keeps a list of these. Instances can be built empty
 * or filled in one call.
 */
namespace Brireria.Core.Device.Control.ServerConfig.Model
{
    public class PlayerInfo
    {
        public string Identifier { get => _identifier; set => _identifier = value; }
        public bool IsUsed { get => _isUsed; set => _isUsed = value; }
        public string Name { get => _name; set => _name = value; }
        public string PlayerIdentifier { get => _playerIdentifier; set => _playerIdentifier = value; }

        public PlayerInfo() { }
        public PlayerInfo(string identifier, bool isUsed, string name, string playerIdentifier)
        {
            Identifier = identifier;
            IsUsed = isUsed;
            Name = name;
            PlayerIdentifier = playerIdentifier;
        }

        /// <summary>
        /// Meant to hold the same code as _playerIdentifier, yet the four-argument constructor sets
        /// the two from separate arguments and does not copy one into the other.
        /// </summary>
        private string _identifier;
        //
        // 摘要:
        //     播放器编码。
        //     赋值同PlayerIdentifier
        private string _playerIdentifier;
        //
        // 摘要:
        //     播放器名称。
        private string _name;
        //
        // 摘要:
        //     EB-1449 播放器需要绑定后才能接入，播放器首次绑定后该字段值设置为 true ， 播放器绑定后不可更换，当前播放器用在其他服务端需要把服务端上的
        //     记录删除，才能以新播放器接入服务端。
        private bool _isUsed;
    }
}
