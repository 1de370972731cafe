/*
 * Talks to a player-management server over HTTPS and to the device over its gateway. Each server
 * call POSTs to the given base URL plus a fixed path. The reply is then reduced to a bool or a
 * ResultData, or passed back as the unchanged HTTP response. The token from GetPlayerToken is what
 * GetPlayerExist and GetPlayerIdentifierList send in their token header. GetBindStatus and
 * BindServer share one device path, reading with GET and writing with POST.
 */
using Newtonsoft.Json;
using Brireria.Base.Network.Http.Interface;
using brireria.Core.Device.Control;
using Brireria.Core.Device.Control.ServerConfig.Model;
using brireria.Core.Device.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using System.Collections.Generic;
using System.Linq;
using static Brireria.Core.Device.Control.ServerConfig.Model.MessData;

namespace Brireria.Core.Device.Control.ServerConfig
{
    public class ServerConfigRepository : BaseRepository, IServerConfigRepository
    {
        public ServerConfigRepository(DeviceModel deviceModel) : base(deviceModel)
        {
        }

        /// <summary>
        /// A reply without data or status yields false, because the null-conditional chain then
        /// compares null with RequestOk.
        /// </summary>
        public bool CheckServerEnable(string url)
        {
            var result = HttpsProtocol.Instance.Post<ServerCheckMode>(url + "/Rest/Host", null);
            if (result.Data?.Status?[0] == IServerConfigRepository.RequestOk )
                return true;
            else
                return false;
        }

        public ResultData<string> GetPlayerToken(string url, GetPlayerInfo info)
        {
            // The login object goes as the request content, with no headers.
            var data = HttpsProtocol.Instance.Post<PlayerToken>(url + "/Rest/Players", null, content: info);
            // Status?.FirstOrDefault() gives null if the reply carries no status array at all.
            if (data != null && data.IsSuccess &&
                data.Data != null && data.Data.Status?.FirstOrDefault() == IServerConfigRepository.RequestOk &&
                data.Data.DataModel != null)
            {
                // Reached only with HTTP success, a first status of RequestOk and a data part
                // present.
                return ResultData<string>.Success(data.Data.DataModel.Token);
            }
            else if (data?.Code == 513)
            {
                // Checked before the credential case, so a 513 reply is reported as a timeout
                // whatever its body says.
                return ResultData<string>.Error(ResultDataCode.ERROR_TIMEOUT, " timeout");
            }
            else if (data?.IsSuccess == true)
            {
                // Reached when HTTP succeeded but the first check failed. A first status of
                // RequestFail_PwdFail or RequestFail_OrgFail means rejected credentials, and both
                // map to one error code, so a reply with status [10002] also returns 10001.
                if (data?.Data?.Status != null && data != null && data.Data?.Status.Count > 0 &&
                    (data?.Data?.Status[0] == IServerConfigRepository.RequestFail_PwdFail || data?.Data?.Status[0] == IServerConfigRepository.RequestFail_OrgFail))
                {
                    return ResultData<string>.Error(IServerConfigRepository.RequestFail_PwdFail, " auth info error");
                }
            }
            // Any other outcome ends here, such as a null response, an HTTP failure other than
            // 513, or an unknown status.
            return ResultData<string>.Error(ResultDataCode.ERROR_REQUEST, " request error");
        }

        public HttpResponseData<StandardStatus> GetPlayerExist(string url, string payerName, string token)
        {
            var data = HttpsProtocol.Instance.Post<StandardStatus>(url + "/Rest/playerExist",
                new Dictionary<string, string>() { { "token", token } },   // Headers
                new Dictionary<string, string>() { { "playerName", payerName } } // Form
            );
            return data;
        }

        public HttpResponseData<PlayerIdentifierData> GetPlayerIdentifierList(string url, string token, int number = 1)
        {

            // The token goes as a header, no form is sent, and number is passed as a separate
            // integer map; the response is returned unchanged for the caller to check.
            var data = HttpsProtocol.Instance.Post<PlayerIdentifierData>(url + "/Rest/playerIdentifier",
                new Dictionary<string, string>() { { "token", token } },   // Headers
                null,
                new Dictionary<string, int>() { { "number", number } }
            );
            return data;
        }

        public ResultData<CalranoConfigModel> GetBindStatus()
        {
            return GatewayProtocol.Instance.Get<CalranoConfigModel>(DeviceModel, "/terminal/core/v1/calrano/bind");
        }

        public ResultData<PlayerListData> BindServer(MessData info)
        {
            // info becomes the body of a POST to the same path that GetBindStatus reads from.
            return GatewayProtocol.Instance.Post<PlayerListData>(DeviceModel, "/terminal/core/v1/calrano/bind", null, info);
        }
    }
}
