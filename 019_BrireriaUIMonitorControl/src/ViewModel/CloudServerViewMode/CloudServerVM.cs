/*
 * Drives the cloud-server binding form for whichever device is selected in the device tree.
 * Selecting a device runs init, which resets the form, loads the server list, subscribes to
 * binding-progress messages and reads the device's saved binding in the background. The server
 * list is filled at once from a cached JSON file, then refreshed from an HTTPS download that
 * rewrites the cache, and is merged with user-defined servers from the device database into
 * ServerComboBoxList. Every input setter re-runs CheckCanBind, which enables binding only when the
 * form is complete and valid and no request is pending. Progress from the Bind callback and from
 * WebSocket messages both goes through UpdateBindingStage, which uses _currentStage and
 * _isCheckBindStep to drop stale updates.
 */
using Brireria.Base.Log;
using Brireria.Base.Network.Http.Interface;
using Brireria.Base.Network.WebSocket;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device;
using Brireria.Bll.Device.Monitor;
using Brireria.Bll.Model.Control.ServerBind;
using Brireria.Core.Device.Control.ServerConfig.Model;
using Brireria.Core.Device.Control.TimeManager.Model;
using brireria.Core.Device.DAL.DBModel;
using Brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Protocol;
using Brireria.Core.Device.WebSocketChannel.Model;
using Brireria.Core.Program;
using Brireria.UI.Common.Component.Controls;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Config;
using Microsoft.Practices.Composite;
using Brireria.Bll.Device.Monitor;
using Brireria.Bll.Model.Device;
using Brireria.UI.MonitorControl.View;
using Brireria.UI.MonitorControl.View.CloudServer;

namespace Brireria.UI.MonitorControl.ViewModel.CloudServerViewMode
{
    /// <summary>
    /// Holds the form state for one device at a time. Re-selecting a device runs init again, which
    /// replaces the rules, lists and config model. _isSubscribed is not reset, so the message
    /// handler is registered only once unless OnUnLoad has cleared the flag.
    /// </summary>
    public class CloudServerVM : UiDeviceSelectedViewModel
    {
        /// <summary>
        /// Registration pages opened by OnGotoRegistCommon: registUrl when the UI language is
        /// Chinese, registUrlOther for every other language.
        /// </summary>
        private const string registUrlOther = "https://www.register.example/?l=en";
        private const string registUrl = "https://www.register.example/";

        /// <summary>
        /// Help pages opened by OnOpenNotMineAccountDialog when its argument is not true: helpUrlZH
        /// for Chinese, helpUrlOther for every other language.
        /// </summary>
        private const string helpUrlZH = "https://calrano-help.calrano.com/standard-cn/doc/CALRANO/CN/CALRANO_03_02.html";
        private const string helpUrlOther = "https://docs.calrano.com/pages/viewpage.action?pageId=60293426";

        public CloudServerVM() : base(true)
        {
        }

        /// <summary>
        /// 由于更新操作比较费时 所以外界可能需要关闭更新 如果关闭 就要在该action 中进行提示
        /// </summary>
        public Action AfterInitAction { get; set; }

        /// <summary>
        /// Device from the last selected device tree item. It supplies the default player name
        /// (AliasName) and the serial number used to filter WebSocket messages. It is null until
        /// the first device is selected, which is why the message handler reads it with ?.
        /// </summary>
        DeviceModel _deviceMode;

        /// <summary>
        /// Only device items trigger a reload. Selecting any other kind of tree item leaves the
        /// previous device and its form state in place.
        /// </summary>
        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {
            if (model is TreeDeviceItemModel deviceItemModel)
            {
                _deviceMode = deviceItemModel.DeviceModel;
                init();
                return;
            }
        }

        /// <summary>
        /// The order of steps matters. SeverConfigInfo must exist before RefreshServerList, because
        /// that call selects a server and the SelectedServer setter writes into SeverConfigInfo and
        /// reads _deviceMode.AliasName.
        /// </summary>
        private void init()
        {
            // Set before anything else, because only a later assignment of false fires
            // AfterInitAction. That happens once the background read has been applied.
            IsReading = true;
            IsShowLoadingPic = false;
            NtpServerList = new List<ServerAddress>();
            SeverConfigInfo = new CalranoConfigModel();
            PlayerName = _deviceMode.AliasName;
            BtName = ResourceDictionaryManager.GetResource("CloudServer_Bind");
            // Starts disabled. The property setters called below re-evaluate it through
            // CheckCanBind.
            CanBind = false;

            // User name rules: 3 to 64 characters of any kind, and an ASCII letter followed by at
            // least one letter, digit or underscore. Example: "a1" passes the second rule but
            // fails the first because its length is 2. "_abc" fails the second rule.
            List<CheckResultData> usernameRegex = new List<CheckResultData>()
            {
                new CheckResultData() { RegexInfo = @"^.{3,64}$", TipsInfo =ResourceDictionaryManager.GetResource("CloudServer_Bind_userName_Check_length") },
                new CheckResultData() { RegexInfo = @"^[a-zA-Z][a-zA-Z0-9_]+$", TipsInfo = ResourceDictionaryManager.GetResource("CloudServer_Bind_userName_Check_Char") }
            };

            // These collections only carry patterns and tip texts. Nothing in this class evaluates
            // them; CheckCanBind only consults the UserNameError, PasswordError and
            // PlayerNameError flags.
            UserNameCheckInfo = new ObservableCollection<CheckResultData>(usernameRegex);

            // Player name rules: 1 to 128 characters, made of Unicode letters, digits, combining
            // marks, spaces or the listed punctuation. Example: "Lobby 1" passes, while "a/b"
            // fails because '/' is not in the set.
            List<CheckResultData> playernameRegex = new List<CheckResultData>()
            {
                new CheckResultData() { RegexInfo = @"^.{1,128}$", TipsInfo =ResourceDictionaryManager.GetResource("DeviceName_Check_Length") },
                new CheckResultData() { RegexInfo = @"^[\p{L}\p{N}\p{M} ~!@#\$^&\-_+=.]+$", TipsInfo = ResourceDictionaryManager.GetResource("DeviceName_Check_Char") }
            };
            PlayerNameCheckInfo = new ObservableCollection<CheckResultData>(playernameRegex);

            // Passwords are checked for length only, 1 to 64 characters of any kind.
            List<CheckResultData> passwordRegex = new List<CheckResultData>()
            {
                new CheckResultData() { RegexInfo = @"^.{1,64}$", TipsInfo =ResourceDictionaryManager.GetResource("Password_Check_Length") },
            };
            PasswordCheckInfo = new ObservableCollection<CheckResultData>(passwordRegex);

            // RefreshServerList fills ServerComboBoxList from the cache synchronously and picks a
            // default server. SetBindStatus later re-runs the selection using the saved BaseUrl.
            RefreshServerList();
            RegisterBindingMessage();
            // The device query goes through TaskAsyncHelper.Run and its result is handed to the
            // second delegate. IsReading is cleared only after SetBindStatus, so AfterInitAction
            // sees the loaded state.
            TaskAsyncHelper.Run(() =>
            {
                return GetBindInfo();
            }, (info) =>
            {
                SetBindStatus(info);
                IsReading = false;
            });
        }

        private bool _isReading;
        /// <summary>
        /// True while the device's saved binding is loading. Every assignment of false fires
        /// AfterInitAction, even when the value was already false, because the SetProperty result
        /// is not checked.
        /// </summary>
        public bool IsReading
        {
            get => _isReading;
            set
            {
                SetProperty(ref _isReading, value);
                if (!value)
                {
                    AfterInitAction?.Invoke();
                }
            }
        }

        private string _serverText;
        public string ServerText
        {
            get => _serverText;
            set => SetProperty(ref _serverText, value);
        }

        /// <summary>
        /// Language-filtered list from the download or the cache. RefreshServerList's ?? fallback
        /// keeps it non-null, which UpdateServerList needs for AddRange.
        /// </summary>
        private List<ServerAddress> _cloudServerList;
        public List<ServerAddress> CloudServerList
        {
            get => _cloudServerList;
            set => SetProperty(ref _cloudServerList, value);
        }

        /// <summary>
        /// Combined cloud and database list. UpdateServerList rebuilds it in place with Clear and
        /// AddRange, so those changes raise no property-changed notification for NtpServerList
        /// itself.
        /// </summary>
        private List<ServerAddress> _ntpServerList;
        public List<ServerAddress> NtpServerList
        {
            get => _ntpServerList;
            set => SetProperty(ref _ntpServerList, value);
        }

        /// <summary>
        /// UpdateServerList replaces this collection with a new one each time. UpdateSelectServer
        /// may append an entry for a bound node that is not listed, and OnServesDeleted removes
        /// entries.
        /// </summary>
        ObservableCollection<ComboBoxMenuItem> _serverComboBoxList;
        public ObservableCollection<ComboBoxMenuItem> ServerComboBoxList
        {
            get => _serverComboBoxList;
            set => SetProperty(ref _serverComboBoxList, value);
        }

        private string _bindStatus;
        public string BindStatus
        {
            get => _bindStatus;
            set => SetProperty(ref _bindStatus, value);
        }

        ComboBoxMenuItem _selectedServer;

        /// <summary>
        /// Every assignment, including null, resets SeverConfigInfo.SelectedPlayer and sets
        /// PlayerName back to the device alias, so a player name typed before choosing a server is
        /// lost. BaseUrl becomes the item's Value, or "" for null. It needs SeverConfigInfo and
        /// _deviceMode to be non-null.
        /// </summary>
        public ComboBoxMenuItem SelectedServer
        {
            get => _selectedServer;
            set
            {
                SetProperty(ref _selectedServer, value);
                SeverConfigInfo.SelectedPlayer = new PlayerModel();
                SeverConfigInfo.BaseUrl = value?.Value ?? "";
                SeverConfigInfo.SelectedPlayer.Name = _deviceMode.AliasName;
                PlayerName = _deviceMode.AliasName;
                CheckCanBind();
            }
        }

        /// <summary>
        /// False while a bind request is in flight and after the device reports it is bound.
        /// Re-enabling it re-runs CheckCanBind, so the bind button state catches up with the
        /// current inputs.
        /// </summary>
        private bool _isCalranoGridEnabled;
        public bool IsCalranoGridEnabled
        {
            get => _isCalranoGridEnabled;
            set
            {
                SetProperty(ref _isCalranoGridEnabled, value);
                CheckCanBind();
            }
        }

        public string BtName
        {
            get => _btName;
            set => SetProperty(ref _btName, value);
        }
        private string _btName;

        /// <summary>
        /// Spinner flag for a running bind request. While it is true, CheckCanBind keeps CanBind
        /// false, so a second request cannot start.
        /// </summary>
        bool _isShowLoadingPic;
        public bool IsShowLoadingPic
        {
            get => _isShowLoadingPic;
            set
            {
                SetProperty(ref _isShowLoadingPic, value);
                CheckCanBind();
            }
        }

        /// <summary>
        /// SetBindStatus replaces this with the device's saved config, or a fresh model when none
        /// was read. Bind does not use it and builds its own model from the input properties.
        /// </summary>
        private CalranoConfigModel _serverConfigInfo;
        public CalranoConfigModel SeverConfigInfo
        {
            get => _serverConfigInfo;
            set => SetProperty(ref _serverConfigInfo, value);
        }

        /// <summary>
        /// Validation results that CheckCanBind consults. Setting any of them to true disables
        /// binding while the form is enabled.
        /// </summary>
        bool _userNameError = false;
        public bool UserNameError
        {
            get => _userNameError;
            set
            {
                SetProperty(ref _userNameError, value);
                CheckCanBind();
            }
        }

        bool _passwordError = false;
        public bool PasswordError
        {
            get => _passwordError;
            set
            {
                SetProperty(ref _passwordError, value);
                CheckCanBind();
            }
        }

        bool _playerNameError = false;
        public bool PlayerNameError
        {
            get => _playerNameError;
            set
            {
                SetProperty(ref _playerNameError, value);
                CheckCanBind();
            }
        }

        string _userName = "";

        public string UserName
        {
            get => _userName;
            set
            {
                SetProperty(ref _userName, value);
                CheckCanBind();
            }
        }

        string _userPassword = "";
        public string UserPassword
        {
            get => _userPassword;
            set
            {
                SetProperty(ref _userPassword, value);
                CheckCanBind();
            }
        }
        string _playerName = "";
        public string PlayerName
        {
            get => _playerName;
            set
            {
                SetProperty(ref _playerName, value);
                CheckCanBind();
            }
        }
        /// <summary>
        /// Assigned only by init, SetBindStatus, SetBindStatusSuccess and CheckCanBind. The bind
        /// button's availability follows this flag, not the command's CanExecute.
        /// </summary>
        bool _canBind = false;
        public bool CanBind
        {
            get => _canBind;
            set
            {
                SetProperty(ref _canBind, value);
            }
        }

        private ObservableCollection<CheckResultData> _playerNameCheckInfo = new ObservableCollection<CheckResultData>();
        public ObservableCollection<CheckResultData> PlayerNameCheckInfo
        {
            get => _playerNameCheckInfo;
            set => SetProperty(ref _playerNameCheckInfo, value);
        }

        private ObservableCollection<CheckResultData> _userNameCheckInfo = new ObservableCollection<CheckResultData>();
        public ObservableCollection<CheckResultData> UserNameCheckInfo
        {
            get => _userNameCheckInfo;
            set => SetProperty(ref _userNameCheckInfo, value);
        }

        private ObservableCollection<CheckResultData> _passwordCheckInfo = new ObservableCollection<CheckResultData>();
        public ObservableCollection<CheckResultData> PasswordCheckInfo
        {
            get => _passwordCheckInfo;
            set => SetProperty(ref _passwordCheckInfo, value);
        }

        /// <summary>
        /// Each read of these command properties builds a new DelegateCommand whose CanExecute
        /// always returns true.
        /// </summary>
        public ICommand AddServerCommon
        {
            get => new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(OnAddServerCommon, (arg) =>
            {
                return true;
            });
        }

        public ICommand DeleteServerCommand
        {
            get => new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(OnServesDeleted, (arg) =>
            {
                return true;
            });
        }

        public ICommand GotoRegistCommon
        {
            get => new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(OnGotoRegistCommon, (arg) =>
            {
                return true;
            });
        }

        public ICommand ApplyCommand
        {
            get => new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(OnApplyCommand, (arg) =>
            {
                return true;
            });
        }

        /// <summary>
        /// UseShellExecute hands the address to the shell, which opens it in the default handler.
        /// Failures are logged and the user sees no message.
        /// </summary>
        private void OnGotoRegistCommon(object obj)
        {
            var addr = CommonAppConfig.AppCurrentLanguage == LanguageType.ZH ? registUrl : registUrlOther;
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = addr,
                    UseShellExecute = true
                };
                Process.Start(psi);
            }
            catch (Exception ex)
            {

                NLogHelper.LogError(Base.Log.LogModuleType.Common, ex.Message, ex);
            }
        }

        public ICommand OpenNotMineAccountDialog
        {
            get => new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(OnOpenNotMineAccountDialog, (arg) =>
            {
                return true;
            });
        }

        /// <summary>
        /// An argument of boxed true opens the modal notice window. false, null or any non-bool
        /// value opens the help page for the current language instead.
        /// </summary>
        private void OnOpenNotMineAccountDialog(object obj)
        {
            if (obj is bool && (bool)obj)
            {
                new NoticeNotMineAccountWindow().ShowDialog();
            }
            else
            {
                var addr = CommonAppConfig.AppCurrentLanguage == LanguageType.ZH ? helpUrlZH : helpUrlOther;
                try
                {
                    ProcessStartInfo psi = new ProcessStartInfo
                    {
                        FileName = addr,
                        UseShellExecute = true
                    };
                    Process.Start(psi);
                }
                catch (Exception ex)
                {

                    NLogHelper.LogError(Base.Log.LogModuleType.Common, ex.Message, ex);
                }
            }

        }

        private void OnApplyCommand(object obj)
        {
            Bind();
        }

        /// <summary>
        /// Runs the bind request synchronously up to the service call. Progress and results then
        /// arrive through the callback, and the form stays disabled until the Bind stage or a
        /// failure is reported.
        /// </summary>
        void Bind()
        {
            IsShowLoadingPic = true;
            try
            {
                // This check rejects a null Value as well as an empty one. The spinner is cleared
                // here because it was already switched on above.
                if (SelectedServer == null || string.IsNullOrEmpty(SelectedServer.Value))
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("CloudServer_ServerNodeEmpty"), ResultType.Error);
                    IsShowLoadingPic = false;
                    return;
                }

                // Credentials come from the bound input properties, not from SeverConfigInfo. The
                // server address is normalised with a scheme by ProcessUrl.
                CalranoConfigModel calranoConfig = new CalranoConfigModel();
                calranoConfig.Password = UserPassword;
                calranoConfig.UserName = UserName;
                calranoConfig.ServerPlayerName = PlayerName;
                calranoConfig.BaseUrl = ProcessUrl(SelectedServer.Value);
                calranoConfig.SelectedPlayer = new PlayerModel();

                // The inputs are disabled and _currentStage is reset to the enum's zero value.
                // Without the reset, UpdateBindingStage would compare incoming stages against the
                // Bind value left by the last load and drop them.
                IsCalranoGridEnabled = false;
                _isCheckBindStep = true;
                _currentStage = default;

                CloudServerConfigService cloudServerConfigService = new CloudServerConfigService(SelectedTreeItemModel);
                // Both intermediate and final stages come through this callback. Only the Bind
                // stage re-enables the form and clears the spinner; at earlier stages only a
                // failure ends the attempt.
                cloudServerConfigService.Bind(calranoConfig, (statusCode, currentStage) =>
                {
                    UpdateBindingStage((int)statusCode, currentStage);
                    if (currentStage == ServerBindingState.Bind)
                    {
                        IsCalranoGridEnabled = true;
                        if (statusCode == ServerBindingStatusCode.Success)
                        {
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("CloudServer_BindSuccess"), ResultType.Success);
                            SetBindStatusSuccess();
                        }
                        else if (statusCode == ServerBindingStatusCode.ServerError)
                        {
                            BindStatus = ResourceDictionaryManager.GetResource("CloudServer_Bind_Saved");
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("CloudServer_Bind_Saved_Tips"), ResultType.Success);
                        }
                        else
                        {
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("CloudServer_BindFail"), ResultType.Error);
                        }
                        IsShowLoadingPic = false;
                    }
                    else
                    {
                        // Success at an intermediate stage leaves the spinner and the disabled
                        // form as they are and waits for further stages.
                        if (statusCode != ServerBindingStatusCode.Success)
                        {
                            ResultBox.Instance.ShowResult(GetErrorTips(currentStage), ResultType.Error);
                            IsShowLoadingPic = false;
                            IsCalranoGridEnabled = true;
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                // Handles exceptions thrown while creating the service or starting Bind. Status -1
                // with stage Bind is routed through UpdateBindingStage so the status text is
                // updated as well as the result box.
                UpdateBindingStage(-1, ServerBindingState.Bind);
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("CloudServer_BindFail"), ResultType.Error);
                IsShowLoadingPic = false;
                NLogHelper.LogError("Bind error ", ex);
            }
        }

        /// <summary>
        /// CanBind is cleared before the inputs are disabled. Once IsCalranoGridEnabled is false,
        /// CheckCanBind returns early and would leave CanBind as it was.
        /// </summary>
        private void SetBindStatusSuccess()
        {
            BindStatus = ResourceDictionaryManager.GetResource("CloudServer_BeBind");
            IsShowLoadingPic = false;
            CanBind = false;
            IsCalranoGridEnabled = false;
        }

        /// <summary>
        /// 处理URL格式
        /// TP-1709 代码里默认将地址最前面的 https://，但是用户如果已经输入https，就会出现错误。
        /// 增加对URL的解析，如果包含https等字样，就不加，没有就加https。
        /// </summary>
        private string ProcessUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }
            if (url.Contains("http://") || url.Contains("https://"))
            {
                return url;
            }
            return "https://" + url;
        }
        /// <summary>
        /// The _isSubscribed guard keeps repeated init calls from adding more handlers to the same
        /// topic.
        /// </summary>
        private void RegisterBindingMessage()
        {
            if (_isSubscribed)
            {
                return;
            }
            _isSubscribed = true;
            var actionTopic = MessageTopic.bind_calrano_status_result;
            DeviceWebSocketService.Instance.Subscribe(actionTopic, false, (topic, sn, data) =>
            {
                // Drops messages for other devices. It compares against the device selected at the
                // moment the message arrives, not the one selected when the handler subscribed.
                if (_deviceMode?.Sn != sn)
                {
                    return;
                }
                // The incoming topic string is compared with the enum member's name.
                if (topic != actionTopic.ToString())
                {
                    return;
                }
                // The payload is UTF-8 JSON holding a WSMessage whose data is a
                // ServerBindingResult. Messages that do not deserialize or have no data are
                // ignored.
                var str = Encoding.UTF8.GetString(data.Span);
                var message = iJsonConvert.DeserializeObject<WSMessage<ServerBindingResult>>(str);
                if (message == null || message.data == null)
                {
                    return;
                }

                var result = message.data;
                NLogHelper.LogInfo("收到绑定消息：" + str);
                // Pushed updates always go through the stale-stage filter in UpdateBindingStage.
                _isCheckBindStep = true;
                UpdateBindingStage(result.StatusCode, result.CurrentStage);
            }, "");
        }

        /// <summary>
        /// Filters out stale progress once _isCheckBindStep is set. A success is applied only when
        /// its stage is above _currentStage, while a failure or ServerError is also applied at the
        /// same stage. Example: with _currentStage at CheckPlayerName, a repeated success for
        /// CheckPlayerName is dropped, but a failure for CheckPlayerName still sets the error text.
        /// After a load, _currentStage is Bind, so success messages at Bind or below are ignored
        /// until Bind() resets it.
        /// </summary>
        private void UpdateBindingStage(int statusCode, ServerBindingState currentStage)
        {
            if (statusCode == (int)ServerBindingStatusCode.Success)
            {
                if (_isCheckBindStep && _currentStage >= currentStage)
                {
                    return;
                }
                _currentStage = currentStage;
                if (currentStage == ServerBindingState.Bind)
                {
                    SetBindStatusSuccess();
                }
                else if (currentStage >= ServerBindingState.CheckSupportTcard)
                {
                    BindStatus = ResourceDictionaryManager.GetResource("CloudServer_Binding");
                }
                else
                {
                    BindStatus = ResourceDictionaryManager.GetResource("CloudServer_Binging_Checking");
                }
            }
            else if (statusCode != (int)ServerBindingStatusCode.ServerError)
            {
                if (_isCheckBindStep && _currentStage > currentStage)
                {
                    return;
                }
                BindStatus = GetErrorTips(currentStage);
            }
            else
            {
                if (_isCheckBindStep && _currentStage > currentStage)
                {
                    return;
                }
                BindStatus = ResourceDictionaryManager.GetResource("CloudServer_Bind_Saved");
            }
        }

        /// <summary>
        /// Maps the stage at which binding failed to its message. Any stage not listed falls back
        /// to the saved-but-not-bound text.
        /// </summary>
        private string GetErrorTips(ServerBindingState currentStage)
        {
            switch (currentStage)
            {
                case ServerBindingState.GetToken:
                    return ResourceDictionaryManager.GetResource("CloudServer_Bind_Fail_Token");
                case ServerBindingState.CheckPlayerName:
                    return ResourceDictionaryManager.GetResource("CloudServer_Bind_Fail_PlayerName");
                case ServerBindingState.GetSN:
                    return ResourceDictionaryManager.GetResource("CloudServer_Bind_Fail_SN");
                case ServerBindingState.CheckSupportTcard:
                    return ResourceDictionaryManager.GetResource("CloudServer_Bind_Fail_ServerVersionLower");
                case ServerBindingState.GetWebSocketAddress:
                    return ResourceDictionaryManager.GetResource("CloudServer_Bind_Fail_Address");
                case ServerBindingState.CreateWebSocket:
                    return ResourceDictionaryManager.GetResource("CloudServer_Bind_Fail_Websocket");
                case ServerBindingState.Bind:
                    return ResourceDictionaryManager.GetResource("CloudServer_BindFail");
                default:
                    return ResourceDictionaryManager.GetResource("CloudServer_Bind_Saved");
            }
        }

        /// <summary>
        /// Only clears _isSubscribed, so the next RegisterBindingMessage call subscribes again.
        /// </summary>
        private void UnRegisterBindingMessage()
        {
            if (!_isSubscribed)
            {
                return;
            }
            _isSubscribed = false;
        }

        public override void OnUnLoad()
        {
            base.OnUnLoad();
            UnRegisterBindingMessage();
        }

        /// <summary>
        /// BaseUrl from the device's saved config. UpdateSelectServer matches it against the combo
        /// entries.
        /// </summary>
        string _bindedNode;
        bool _isSubscribed;
        /// <summary>
        /// While false, UpdateBindingStage applies every update regardless of stage. It becomes
        /// true after the first load, after Bind starts and when any message arrives.
        /// </summary>
        bool _isCheckBindStep = false;
        private bool inputHasErr;
        /// <summary>
        /// Highest stage accepted so far by UpdateBindingStage. GetBindStatusString and Bind reset
        /// it.
        /// </summary>
        private ServerBindingState _currentStage = ServerBindingState.Bind;

        /// <summary>
        /// _bindedNode is set first because UpdateSelectServer reads it. A null info gives empty
        /// credentials, the not-bound text, a fresh model and an enabled form. GetBindStatusString
        /// also resets _currentStage to Bind.
        /// </summary>
        private void SetBindStatus(CalranoConfigModel info)
        {
            _bindedNode = info?.BaseUrl;
            CanBind = false;
            UserName = info?.UserName ?? "";
            UserPassword = info?.Password ?? "";
            BindStatus = GetBindStatusString(info);
            SeverConfigInfo = info ?? new CalranoConfigModel();
            // A device that reports it is bound keeps the form disabled. CanBind was cleared above
            // because CheckCanBind does nothing while the form is disabled.
            IsCalranoGridEnabled = !(info?.IsBind ?? false);
            // Selecting a server also resets PlayerName to the device alias through the
            // SelectedServer setter.
            UpdateSelectServer();

            _isCheckBindStep = true;
        }

        private void UpdateSelectServer()
        {
            NLogHelper.LogDebug("UpdateSelectServer _bindedInfo " + _bindedNode);
            if (string.IsNullOrEmpty(_bindedNode))
            {
                NLogHelper.LogDebug("UpdateSelectServer GetDefalutServer");
                SelectedServer = GetDefalutServer();
            }
            else
            {
                ComboBoxMenuItem selectComboxItem = ServerComboBoxList.FirstOrDefault(x => x.Value.Contains(_bindedNode) || _bindedNode.Contains(x.Value));
                if (selectComboxItem != null)
                {
                    NLogHelper.LogDebug("UpdateSelectServer bindServer " + selectComboxItem.Name);
                    SelectedServer = selectComboxItem;
                }
                else
                {
                    // A bound node missing from the list is added as a fixed entry that cannot be
                    // edited or deleted, shown with the raw saved address.
                    selectComboxItem = new ComboBoxMenuItem() { Name = _bindedNode, Value = _bindedNode, IsCustom = false, CanEdit = false, CanDelete = false };
                    ServerComboBoxList.Add(selectComboxItem);
                    SelectedServer = selectComboxItem;
                }
            }
        }

        /// <summary>
        /// Prefers the first entry whose Value contains the language's region marker. Otherwise it
        /// takes the first entry, or returns null when the list is empty.
        /// </summary>
        private ComboBoxMenuItem GetDefalutServer()
        {
            if (CommonAppConfig.AppCurrentLanguage == LanguageType.ZH)
            {
                return ServerComboBoxList.FirstOrDefault(x => x.Value.Contains("api-cn")) ?? ServerComboBoxList.FirstOrDefault();
            }
            return ServerComboBoxList.FirstOrDefault(x => x.Value.Contains("api-us")) ?? ServerComboBoxList.FirstOrDefault();
        }

        /// <summary>
        /// Besides choosing the text, it resets _currentStage to Bind. The result is bound when
        /// IsBind is set; saved but not bound when the address, user name and password are all
        /// present; otherwise not bound.
        /// </summary>
        private string GetBindStatusString(CalranoConfigModel info)
        {
            _currentStage = ServerBindingState.Bind;
            if (info?.IsBind ?? false)
            {
                return ResourceDictionaryManager.GetResource("CloudServer_BeBind");
            }

            if (string.IsNullOrEmpty(info?.BaseUrl) || string.IsNullOrEmpty(info?.UserName) || string.IsNullOrEmpty(info?.Password))
            {
                return ResourceDictionaryManager.GetResource("CloudServer_NotBind");
            }

            return ResourceDictionaryManager.GetResource("CloudServer_Bind_Saved");
        }

        /// <summary>
        /// Returns null when no tree item is selected, and SetBindStatus treats that the same as a
        /// device with no saved binding.
        /// </summary>
        CalranoConfigModel GetBindInfo()
        {
            if (SelectedTreeItemModel == null)
            {
                return null;
            }

            CloudServerConfigService cloudServerConfigService = new CloudServerConfigService(SelectedTreeItemModel);
            return cloudServerConfigService.GetBindStatus();
        }

        /// <summary>
        /// Checks run in a fixed order and the first failing check clears CanBind. While the form
        /// is disabled, CanBind is left exactly as it was.
        /// </summary>
        void CheckCanBind()
        {
            if (IsCalranoGridEnabled == false)
            {
                return;
            }

            if (SelectedServer == null || SelectedServer.Value == "")
            {
                CanBind = false;
                return;
            }
            if (string.IsNullOrEmpty(UserName))
            {
                CanBind = false;
                return;
            }
            if (string.IsNullOrEmpty(UserPassword))
            {
                CanBind = false;
                return;
            }
            if (string.IsNullOrEmpty(PlayerName))
            {
                CanBind = false;
                return;
            }
            if (UserNameError || PasswordError || PlayerNameError)
            {
                CanBind = false;
                return;
            }
            if (IsShowLoadingPic)
            {
                CanBind = false;
                return;
            }
            CanBind = true;
        }
                /// <summary>
        /// 执行粘贴按钮操作
        /// </summary>
        /// <param name="pastedText">粘贴的文本,返回值为true时粘贴则正常粘贴,否则不会粘贴剪切板中的文本</param>
        /// <returns></returns>
        public bool OnPaste(string pastedText)
        {
            if (string.IsNullOrEmpty(pastedText)) return false;
            // Removing carriage returns lets Windows line endings split cleanly on "\n".
            pastedText = pastedText.Replace("\r", "");
            string[] pasteArray = pastedText.Split("\n");
            if (pasteArray.Length < 3) return false;

            string url = pasteArray[0];
            string name = pasteArray[1];
            string password = pasteArray[2];

            // 验证格式
            if (!url.Contains(':') || !name.Contains(':') || !password.Contains(':'))
                return false;

            // 提取值
            string serverUrl = url.Substring(url.IndexOf(':') + 1);
            string userName = name.Substring(name.IndexOf(':') + 1);
            string userPassword = password.Substring(password.IndexOf(':') + 1);

            if (string.IsNullOrEmpty(serverUrl) || string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(userPassword))
                return false;

            // 更新UI
            var found = ServerComboBoxList.FirstOrDefault(x => x.Value.Contains(serverUrl) || serverUrl.Contains(x.Value));
            // If no entry matches the pasted address, the selection is left unchanged but the
            // credentials below are still applied, and the method still returns true.
            if (found != null)
            {
                SelectedServer = found;
            }

            // The credentials are set after the server because the SelectedServer setter resets
            // PlayerName but not these values. Each setter re-runs CheckCanBind.
            UserName = userName;
            UserPassword = userPassword;
            return true;
        }
        /// <summary>
        /// Parses the text the same way as OnPaste but changes nothing. It is stricter, because it
        /// also requires the address to match an existing combo entry.
        /// </summary>
        public bool CheckPasteData(string pastedText)
        {
            if (string.IsNullOrEmpty(pastedText)) return false;
            pastedText = pastedText.Replace("\r", "");
            string[] pasteArray = pastedText.Split("\n");
            if (pasteArray.Length < 3) return false;

            string url = pasteArray[0];
            string name = pasteArray[1];
            string password = pasteArray[2];

            // 验证格式
            if (!url.Contains(':') || !name.Contains(':') || !password.Contains(':'))
                return false;

            // 提取值
            string serverUrl = url.Substring(url.IndexOf(':') + 1);
            string userName = name.Substring(name.IndexOf(':') + 1);
            string userPassword = password.Substring(password.IndexOf(':') + 1);

            if (string.IsNullOrEmpty(serverUrl) || string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(userPassword))
                return false;
            var found = ServerComboBoxList.FirstOrDefault(x => x.Value.Contains(serverUrl) || serverUrl.Contains(x.Value));
            if (found == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The cache file is read right after the download is started, so the list appears without
        /// waiting for the network. When a successful response is handled, the cache is rewritten
        /// and the list rebuilt, and whichever path runs last decides the list.
        /// </summary>
        private void RefreshServerList()
        {
            string bindServerFilePath = CommonFolderHelper.GetConfigPath("BindServerNode.json", "JsonFile");
            HttpsProtocol.Instance.GetAsync<ServerAddressList>((resultData) =>
            {
                // Only status 200 with data updates the cache and the list. Any other response is
                // logged and the cached list stays.
                if (resultData.Code == 200 && resultData.Data != null)
                {
                    FileManager.WriteToFile(bindServerFilePath, iJsonConvert.SerializeObject(resultData.Data));
                    CloudServerList = GetServerListForCurrentLanguage(resultData.Data) ?? new List<ServerAddress>();
                    UpdateServerList();
                }
                else
                {
                    NLogHelper.LogError("GetCloudNTPServerList error");
                }
            }, "https://download.calrano.com/calrano_api_host/host.json", null);
            // A null result from reading the cache becomes an empty cloud list through the ??
            // fallback. The list then holds only database servers.
            var cloudNTPServerList = FileManager.ObjectFromFile<ServerAddressList>(bindServerFilePath);
            CloudServerList = GetServerListForCurrentLanguage(cloudNTPServerList) ?? new List<ServerAddress>();
            UpdateServerList();
        }

        /// <summary>
        /// Cloud servers come first and database servers follow. Only user-defined entries are
        /// marked custom and deletable, and the selection is then re-resolved against the rebuilt
        /// list.
        /// </summary>
        private void UpdateServerList()
        {
            var dbServer = new TimeManagerService((SelectedTreeItemModel as TreeDeviceItemModel)?.DeviceModel).GetServerListFromDB();
            NtpServerList.Clear();
            NtpServerList.AddRange(CloudServerList);
            NtpServerList.AddRange(dbServer);
            // A new collection is created each time, so entries added by UpdateSelectServer are
            // dropped. They are added back only if the bound node is still missing from the list.
            ServerComboBoxList = new ObservableCollection<ComboBoxMenuItem>();
            {
                ServerComboBoxList.AddRange(NtpServerList.Select(x => new ComboBoxMenuItem() { Name = x.Name, Data = x, Value = x.Url, IsCustom = x.IsUserDefined, CanEdit = false, CanDelete = x.IsUserDefined }));
            }
            NLogHelper.LogDebug("UpdateServerList ");
            UpdateSelectServer();
        }

        // 根据当前语言获取服务器列表
        private List<ServerAddress> GetServerListForCurrentLanguage(ServerAddressList cloudServerList)
        {
            // Chinese uses the Chinese list with no fallback. Japanese, Spanish, French and Korean
            // fall back to the English list when their own list is null, and any other language
            // gets the English list. The lookup key is the language enum's name from ToString, so
            // the keys must match those names exactly.
            if (cloudServerList == null)
            {
                return null;
            }

            // 创建语言代码到服务器地址列表的映射
            var serverListMap = new Dictionary<string, List<ServerAddress>>
            {
                { "ZH", cloudServerList.CnAddressList },
                { "JP", cloudServerList.JPAddressList ?? cloudServerList.EnAddressList },
                { "ES", cloudServerList.ESAddressList ?? cloudServerList.EnAddressList },
                { "FR", cloudServerList.FRAddressList ?? cloudServerList.EnAddressList },
                { "KR", cloudServerList.KRAddressList ?? cloudServerList.EnAddressList }
            };

            // 尝试获取当前语言的服务器列表，默认返回英文列表
            if (!serverListMap.TryGetValue(CommonAppConfig.AppCurrentLanguage.ToString(), out var serverList))
            {
                return cloudServerList.EnAddressList;
            }

            return serverList;
        }

        /// <summary>
        /// Only entries that carry a ServerAddress in Data can be deleted. The entry leaves the
        /// combo list only after the service reports success through the callback.
        /// </summary>
        private void OnServesDeleted(object parameter)
        {
            if (SelectedTreeItemModel == null)
            {
                return;
            }

            if (parameter is ComboBoxMenuItem menuItem)
            {
                if (menuItem.Data is ServerAddress serverAddress)
                {
                    new TimeManagerService((SelectedTreeItemModel as TreeDeviceItemModel)?.DeviceModel).DeletedServers(serverAddress, (result) =>
                    {
                        if (result)
                        {
                            ServerComboBoxList.Remove(menuItem);
                            // If the selection is null at this point, the language default is
                            // chosen so the form still has a server.
                            if (SelectedServer == null)
                            {
                                SelectedServer = GetDefalutServer();
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Opens the add-server dialog without blocking. The confirm callback stores the address as
        /// a custom server for the selected device, then closes the dialog, rebuilds the list and
        /// selects the new entry.
        /// </summary>
        void OnAddServerCommon(object obj)
        {
            if (SelectedTreeItemModel == null)
            {
                return;
            }

            AddCustomServer addCustomServerView = new AddCustomServer();
            // The dialog's DataContext is cast directly, so any other view model type throws
            // InvalidCastException here.
            AddServerViewModel addServerViewModel = (AddServerViewModel)addCustomServerView.DataContext;

            addServerViewModel.ConfirmCallback = ((newAddress) =>
            {
                // An empty address does nothing, and the dialog stays open.
                if (!string.IsNullOrEmpty(newAddress))
                {
                    CustomServerEntity customServer = new CustomServerEntity(newAddress, DateTime.Now, null, NTPServiceType.Service);
                    if (new TimeManagerService((SelectedTreeItemModel as TreeDeviceItemModel)?.DeviceModel).AddCustomServer(customServer))
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("CloudServer_AddSuccess"), ResultType.Success);
                        addCustomServerView.Close();
                        UpdateServerList();
                        ComboBoxMenuItem findMenuItem = ServerComboBoxList.FirstOrDefault(x =>
                        {
                            // Matching uses exact equality, unlike the substring matching used
                            // elsewhere. The new entry is selected only if its stored Url equals
                            // the address as typed.
                            return x.Value == newAddress;
                        });
                        if (findMenuItem != null)
                        {
                            SelectedServer = findMenuItem;
                        }
                    }
                    else
                    {
                        // When the add fails, the dialog stays open with the failure text, so the
                        // address can be corrected and confirmed again.
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("CloudServer_AddFail"), ResultType.Success);
                    }
                }
            });
            addCustomServerView.Show();
        }
    }
}
