/*
 * Declares the operations used to check a player-management server, get a login token, look up
 * players and read or set the device's bind state, plus the status codes those replies are
 * compared against. The factory gives virtual devices the demo repository and devices whose HTTPS
 * entrance port is 16674 the real one, and returns null for anything else.
 */
using Brireria.Base.Network.Http.Interface;
using Brireria.Core.Device.Control.ServerConfig.Model;
using brireria.Core.Device.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;

namespace Brireria.Core.Device.Control.ServerConfig
{
    public interface IServerConfigRepository
    {
        /// <summary>
        /// These values are compared with the first element of a reply's status array;
        /// ServerConfigRepository also reuses RequestFail_PwdFail as the error code it returns for
        /// rejected credentials.
        /// </summary>
        public static int RequestOk = 10000;
        public static int RequestFail_PwdFail = 10001;
        public static int RequestFail_OrgFail = 10002;
        public static int RequestFail_TokenFail = 10202;
        public static int RequestFail_PlayerNameFail = 10209;
        public static int RequestFail_PlayerNameExsit = 10210;

        bool CheckServerEnable(string url);

        ResultData<string> GetPlayerToken(string url, GetPlayerInfo info);
        HttpResponseData<StandardStatus> GetPlayerExist(string baseUrl,string payerName,string token);

        HttpResponseData<PlayerIdentifierData> GetPlayerIdentifierList(string baseUrl, string token, int number = 1);

        ResultData<CalranoConfigModel> GetBindStatus();

        ResultData<MessData.PlayerListData>BindServer(MessData info);
    }
    

    internal static class IServerConfigRepositoryFactory
    {
        /// <summary>
        /// The checks run in order, so a virtual device gets the demo repository whatever its port.
        /// A model that is not a DeviceModel, or a real device on another port, gets null, which
        /// callers must handle.
        /// </summary>
        public static IServerConfigRepository Create(BaseDeviceModel baseDeviceModel)
        {
            if (baseDeviceModel is DeviceModel deviceModel)
            {
                if (deviceModel.DeviceType == DeviceType.VirtualDevice)
                 {
                    return new DemoServerConfigRepository( deviceModel);
                }
                if (deviceModel.TerminalEntrancePortHttps == 16674)
                {
                    return new ServerConfigRepository(deviceModel);
                }
            }
            return null;
        }
    }
}
