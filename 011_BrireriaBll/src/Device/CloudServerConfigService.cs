/*
 * Binds a device to a cloud server and reads the device's current binding status through a
 * server-config repository built from the device model. Bind runs a chain of steps on a background
 * task: it fetches a token, checks that the player name is free, fetches player identifiers, and
 * then builds and sends a bind request. Each step reports its progress through one caller-supplied
 * callback. Progress from the background task is dispatched through the WPF application
 * dispatcher, and a completion callback turns the final result into a status. StartBinding
 * assembles the request, and TransferData reshapes it into the message type that the repository
 * sends.
 */
using Brireria.Base.Log;
using Brireria.Base.Network.Http.Interface;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Model.Control.ServerBind;
using Brireria.Core.Device.Control.ServerConfig;
using Brireria.Core.Device.Control.ServerConfig.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using System;
using System.Collections.Generic;
using System.Web;
using System.Windows;
using System.Windows.Threading;
using PlayerData = Brireria.Core.Device.Control.ServerConfig.Model.MessData.PlayerData;

namespace Brireria.Bll.Device
{
    /// <summary>
    /// 客户端绑定服务器：
    /// 1 获取绑定状态
    /// 2 绑定
    /// </summary>
    public class CloudServerConfigService
    {
        /// <summary>
        /// The device whose SN is written to the bind error log and from which the server-config
        /// repository is built.
        /// </summary>
        private readonly DeviceModel _deviceModel;

        /// <summary>
        /// Every server call goes through this repository with null-conditional calls, so a null
        /// repository yields null results instead of exceptions.
        /// </summary>
        private readonly IServerConfigRepository _serverConfigRepository;

        public CloudServerConfigService(Model.Device.TreeItemModel treeItemModel)
        {
            // Only a TreeDeviceItemModel supplies a device model; for any other tree item,
            // _deviceModel stays null and null is passed to DeviceControlRepositories.
            if (treeItemModel is Model.Device.TreeDeviceItemModel item)
                _deviceModel = item.DeviceModel;
            var deviceControlRepositories = new brireria.Core.Device.DeviceControlRepositories(_deviceModel);
            _serverConfigRepository = deviceControlRepositories.ServerConfigRepository;
        }

        public CloudServerConfigService(DeviceModel model)
        {
            _deviceModel = model;
            var deviceControlRepositories = new brireria.Core.Device.DeviceControlRepositories(_deviceModel);
            _serverConfigRepository = deviceControlRepositories.ServerConfigRepository;
        }

        /// <summary>
        /// 获取绑定状态
        /// </summary>
        /// <returns></returns>
        public CalranoConfigModel GetBindStatus()
        {
            // A null repository, a failed call or missing data all yield a new, empty
            // CalranoConfigModel rather than null.
            var result = _serverConfigRepository?.GetBindStatus();
            if (result is { IsSuccess: true, Data: not null })
                return result.Data;
            return new CalranoConfigModel();
        }

        /// <summary>
        /// 绑定:
        /// 1 获取token 存下来 传给下一步
        /// 2 检查播放器名是否已存在，存在直接返回
        /// - 若存在
        ///     - 获取播放器标识符列表，拿到第一个标识符，传给下一步
        /// - 若不存在
        ///     - 标识符不给
        /// 3 绑定
        /// </summary>
        public void Bind(CalranoConfigModel configModel, Action<Brireria.Bll.Model.Control.ServerBind.ServerBindingStatusCode, Brireria.Bll.Model.Control.ServerBind.ServerBindingState>? onBinding)
        {
            // Init is reported synchronously on the calling thread before any background work
            // starts.
            onBinding?.Invoke(Brireria.Bll.Model.Control.ServerBind.ServerBindingStatusCode.Success, Brireria.Bll.Model.Control.ServerBind.ServerBindingState.Init);

            // The async function returns the bind result, or null when a step has already reported
            // its own error; mainCallback then maps that result to a final Bind state.
            TaskAsyncHelper.Run(asyncFunction: () =>
            {
                var model = configModel;
                // The user name and password come from the config model; the third argument is
                // passed through unchanged.
                var info = new GetPlayerInfo(model.UserName, model.Password, 2);
                // Callbacks raised from the background task are marshalled with
                // Application.Current.Dispatcher.Invoke, which blocks the task until the handler
                // has run.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    onBinding?.Invoke(Brireria.Bll.Model.Control.ServerBind.ServerBindingStatusCode.Success,
                        Brireria.Bll.Model.Control.ServerBind.ServerBindingState.GetToken);
                });
                // The token is stored on the model only when this call succeeds with a non-empty
                // string; the player check and the identifier lookup then read it from
                // model.DataModel.Token.
                var tokenResult = UpdateToken(ref model, info);
                if (tokenResult?.IsSuccess == true && !string.IsNullOrEmpty(tokenResult.Data))
                {
                    model.DataModel.Token = tokenResult.Data;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        onBinding?.Invoke(Brireria.Bll.Model.Control.ServerBind.ServerBindingStatusCode.Success,
                            Brireria.Bll.Model.Control.ServerBind.ServerBindingState.CheckPlayerName);
                    });
                    //入参是播放器名称，而不是playerIdentifier
                    var checkPlayerResult = CheckPlayerExit(model);

                    // A taken name or any failed check stops the chain here, reporting
                    // CheckPlayerName as an error and returning null, so the completion callback
                    // only logs.
                    if (checkPlayerResult.IsSuccess is false)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            onBinding?.Invoke(Brireria.Bll.Model.Control.ServerBind.ServerBindingStatusCode.Error, Brireria.Bll.Model.Control.ServerBind.ServerBindingState.CheckPlayerName);
                        });
                        return null;
                    }

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        onBinding?.Invoke(Brireria.Bll.Model.Control.ServerBind.ServerBindingStatusCode.Success, Brireria.Bll.Model.Control.ServerBind.ServerBindingState.GetSN);
                    });
                    //获取播放器标识符
                    var identifyListResult = _serverConfigRepository?.GetPlayerIdentifierList(model.BaseUrl.Trim(), model.DataModel.Token,1);
                    // A failed call, missing data or an empty identifier list all stop the chain
                    // with a GetSN error.
                    if (identifyListResult?.IsSuccess != true ||
                        identifyListResult?.Data?.Data?.IdentifierList == null || identifyListResult?.Data?.Data?.IdentifierList.Count == 0)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            onBinding?.Invoke(Brireria.Bll.Model.Control.ServerBind.ServerBindingStatusCode.Error, Brireria.Bll.Model.Control.ServerBind.ServerBindingState.GetSN);
                        });
                        return null;
                    }

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        onBinding?.Invoke(Brireria.Bll.Model.Control.ServerBind.ServerBindingStatusCode.Success, Brireria.Bll.Model.Control.ServerBind.ServerBindingState.CheckSupportTcard);
                    });

                    // StartBinding uses only the first identifier from this list.
                    return StartBinding(model, identifyListResult.Data.Data?.IdentifierList);
                }

                //全选密码错误
                if (tokenResult?.Code == IServerConfigRepository.RequestFail_PwdFail)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        onBinding?.Invoke(Brireria.Bll.Model.Control.ServerBind.ServerBindingStatusCode.Error, Brireria.Bll.Model.Control.ServerBind.ServerBindingState.GetToken);
                    });
                    return null;
                }

                // Any other token failure, including a null result from a missing repository,
                // still attempts the bind without identifiers, using whatever token
                // model.DataModel.Token already holds.
                return StartBinding(model, null);
            }, mainCallback: (ResultData<MessData.PlayerListData> result) =>
            {
                // A null result means an earlier step already reported its error or the repository
                // was missing, so nothing more is signalled to the caller.
                if (result == null)
                {
                    NLogHelper.LogInfo($"bind fail on pc");
                    return;
                }
                if (result.IsSuccess && result.Data != null)
                {
                    // A successful response counts as bound only if the returned player list has
                    // at least one entry; an empty list is reported as a Bind error.
                    if (result.Data.playerList.Count != 0)
                        onBinding?.Invoke(Brireria.Bll.Model.Control.ServerBind.ServerBindingStatusCode.Success, Brireria.Bll.Model.Control.ServerBind.ServerBindingState.Bind);
                    else
                        onBinding?.Invoke(Brireria.Bll.Model.Control.ServerBind.ServerBindingStatusCode.Error, Brireria.Bll.Model.Control.ServerBind.ServerBindingState.Bind);
                }
                else
                {
                    // Code -1004 is reported as Timeout; every other failure code is logged with
                    // the device SN, raw data and message, then reported as an Error.
                    if (result.Code == -1004)
                        onBinding?.Invoke(Brireria.Bll.Model.Control.ServerBind.ServerBindingStatusCode.Timeout, Brireria.Bll.Model.Control.ServerBind.ServerBindingState.Bind);
                    else
                    {
                        NLogHelper.LogInfo($"{_deviceModel.Sn} bind error code：{result.Code}，data:{result.OriginalData},msg:{result.OriginalMessage} ");
                        onBinding?.Invoke(Brireria.Bll.Model.Control.ServerBind.ServerBindingStatusCode.Error, Brireria.Bll.Model.Control.ServerBind.ServerBindingState.Bind);
                    }
                }
            });
        }

        /// <summary>
        /// 检查播放器名字是否存在
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private ResultData<bool> CheckPlayerExit(CalranoConfigModel model)
        {
            // The configured player name is sent here, together with the freshly stored token.
            var resp = _serverConfigRepository?.GetPlayerExist(model.BaseUrl, model.ServerPlayerName,
                model.DataModel.Token);
            if (resp == null || resp.Data == null)
                return ResultData<bool>.Error(-1, "check player failed");
            var status = resp.Data;
            if (status == null || status.Status == null || status.Status.Count == 0)
                return ResultData<bool>.Error(-1, ResourceDictionaryManager.GetResource("SC_CheckPlayerNameError"));

            // Only the first status entry is checked: the name-exists code yields an error
            // carrying that same code, RequestOk yields success, and any other value yields a
            // generic error.
            if (status.Status[0] == IServerConfigRepository.RequestFail_PlayerNameExsit)
                return ResultData<bool>.Error(
                    IServerConfigRepository.RequestFail_PlayerNameExsit,
                    ResourceDictionaryManager.GetResource("SC_PlayerNameExist"));
            if (status.Status[0] == IServerConfigRepository.RequestOk)
                return ResultData<bool>.Success(true);
            return ResultData<bool>.Error(-1, ResourceDictionaryManager.GetResource("SC_CheckPlayerNameError"));

        }

        /// <summary>
        /// Returns null when no repository exists, which Bind treats like a token failure that is
        /// not a password failure.
        /// </summary>
        private ResultData<string> UpdateToken(ref CalranoConfigModel model, GetPlayerInfo info)
        {
            return _serverConfigRepository?.GetPlayerToken(model.BaseUrl.Trim(), info);
        }

        /// <summary>
        /// 数据转换
        /// </summary>
        /// <param name="serverMess"></param>
        /// <returns></returns>
        private MessData? TransferData(ServerInfo serverMess)
        {
            try
            {
                // Copies each PlayerInfo field by field into the lower-case PlayerData shape; a
                // missing token becomes an empty string.
                var allPlayerList = new List<PlayerData>(serverMess.ServerMessage.PlayerList.Count);
                foreach (var playerInfo in serverMess.ServerMessage.PlayerList)
                    allPlayerList.Add(new PlayerData
                    {
                        identifier = playerInfo.Identifier,
                        isUsed = playerInfo.IsUsed,
                        name = playerInfo.Name,
                        playerIdentifier = playerInfo.PlayerIdentifier
                    });
                var playerListData = new MessData.PlayerListData
                {
                    token = serverMess.ServerMessage?.Token ?? "",
                    playerList = allPlayerList
                };
                return new MessData
                {
                    baseUrl = serverMess.BaseUrl,
                    data = playerListData,
                    password = serverMess.Password,
                    username = serverMess.Username
                };
            }
            catch (Exception e)
            {
                // Any exception during conversion is logged and turned into null, which
                // StartBinding reports as error -1.
                NLogHelper.LogError(" Cloud server bind TransferData error:", e);
                return null;
            }
        }

        /// <summary>
        /// 开始绑定
        /// </summary>
        /// <param name="model"></param>
        /// <param name="identifyList"></param>
        /// <returns></returns>
        private ResultData<MessData.PlayerListData>? StartBinding(CalranoConfigModel model, List<string?>? identifyList)
        {
            try
            {

                var playerInfo = new PlayerInfo();
                if (identifyList != null && identifyList.Count > 0)
                {
                    // The identifier is the first list entry, then "##", then the URL-encoded
                    // player name; for the entry "abc" and the name "Hall A",
                    // HttpUtility.UrlEncode gives "abc##Hall+A". The same value goes into both
                    // PlayerIdentifier and Identifier.
                    var identifier = identifyList[0] + "##" + HttpUtility.UrlEncode(model.ServerPlayerName);
                    playerInfo.PlayerIdentifier = identifier;
                    playerInfo.Identifier = identifier;
                }

                // Without identifiers, only the name and IsUsed=false are set on the player.
                playerInfo.IsUsed = false;
                playerInfo.Name = model.ServerPlayerName;
                // The request always carries exactly one player, along with the credentials and
                // the current token.
                var serverInfo = new ServerInfo
                {
                    BaseUrl = model.BaseUrl,
                    Username = model.UserName,
                    Password = model.Password,
                    ServerMessage = new ServerPlayerList
                    {
                        Token = model.DataModel.Token,
                        PlayerList = new List<PlayerInfo>
                        {
                            playerInfo
                        }
                    }
                };
                var serverMess = TransferData(serverInfo);
                if (serverMess == null)
                    return ResultData<MessData.PlayerListData>.Error(-1, "Cloud server bind TransferData error");
                // A null repository gives a null result here, which the completion callback treats
                // as a silent failure.
                return _serverConfigRepository?.BindServer(serverMess);
            }
            catch (Exception e)
            {
                // An exception is logged and becomes an error -1 result, which the completion
                // callback reports as a Bind error.
                NLogHelper.LogError(e.Message, e);
                return ResultData<MessData.PlayerListData>.Error(-1, "Cloud server bind error");
            }
        }
    }
}
