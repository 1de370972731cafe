/*
 * Stands in for the server-configuration repository on virtual devices, answering most calls with
 * fixed values instead of contacting a server. Token requests always fail, the bind status is a
 * fresh default model, and binding echoes back the player list it was given. GetPlayerExist is the
 * exception, since it sends the same HTTPS POST as the real repository.
 */
using Brireria.Base.Network.Http.Interface;
using brireria.Core.Device.Control;
using Brireria.Core.Device.Control.ServerConfig.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using System.Collections.Generic;

namespace Brireria.Core.Device.Control.ServerConfig
{
    public class DemoServerConfigRepository : BaseRepository, IServerConfigRepository
    {
        public DemoServerConfigRepository(DeviceModel deviceModel) : base(deviceModel)
        {
        }

        public bool CheckServerEnable(string url)
        {
            return true;
        }

        public ResultData<string> GetPlayerToken(string url, GetPlayerInfo info)
        {
            // Always an ERROR_REQUEST result, so a caller's login flow never obtains a token here.
            return ResultData<string>.Error(ResultDataCode.ERROR_REQUEST, " request error");
        }

        public HttpResponseData<StandardStatus> GetPlayerExist(string url, string payerName, string token)
        {
               return  HttpsProtocol.Instance.Post<StandardStatus>(url + "/Rest/playerExist",
                    new Dictionary<string, string>() { { "token", token } },   // Headers
                    new Dictionary<string, string>() { { "playerName", payerName } } // Form
                );
        }

        public HttpResponseData<PlayerIdentifierData> GetPlayerIdentifierList(string url, string token, int number = 1)  
        {
            // Status code 200 with an empty PlayerIdentifierData whose Status and Data stay null,
            // so callers must null-check before reading identifiers.
            var result = HttpResponseData<PlayerIdentifierData>.Create(200, new PlayerIdentifierData(), "");
             
            return result;
        }

        public ResultData<CalranoConfigModel> GetBindStatus()
        {
            return ResultData<CalranoConfigModel>.Success(new CalranoConfigModel());
        }

        public ResultData<MessData.PlayerListData> BindServer(MessData info)
        {
            // Copies info.data.playerList into the result; info.data must be non-null or this
            // throws.
            return ResultData<MessData.PlayerListData>.Success(new MessData.PlayerListData() { playerList = info.data.playerList });
        }
    }
}
