/*
 * Loads a device's stored cloud server binding, offers a list of server nodes, validates the
 * account form and runs a staged bind through CloudServerConfigService. OnTreeItemModelChanged or
 * OnReadBack calls init. init resets the form, builds the node list from a cached JSON file, a
 * remote host list and user-defined entries from the database, subscribes to bind-progress
 * WebSocket messages, and fetches the current binding in the background. Progress arrives both
 * through the service callback and through that subscription, and both feed UpdateBindingStage,
 * which uses _currentStage and _isCheckBindStep to drop repeated or older stage reports. Status
 * text is kept as a resource key so it can be resolved again when the language changes, and most
 * form setters call CheckCanBind to recompute CanBind.
 */
using Config;
using Brireria.Base.Log;
using Brireria.Base.Network.WebSocket;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device;
using Brireria.Bll.Device.Monitor;
using Brireria.Bll.Model.Control.ServerBind;
using Brireria.Bll.Model.Device;
using Brireria.Core.Device.Control.ServerConfig.Model;
using Brireria.Core.Device.Control.TimeManager.Model;
using Brireria.Core.Device.Model.Device;
using Brireria.Core.Device.WebSocketChannel.Model;
using Brireria.Core.Program;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.Component.Controls;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.MonitorControl.View;
using Brireria.UI.MonitorControl.View.CloudServer;
using Brireria.UI.MonitorControl.ViewModel.Home;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Composite;
using Microsoft.Practices.Composite.Presentation.Commands;
using brireria.Core.Device.Protocol;
using brireria.Core.Device.DAL.DBModel;

namespace Brireria.UI.MonitorControl.ViewModel.ControlChildVM
{
    /// <summary>
    /// The hosting settings page drives this view model through the overrides:
    /// OnTreeItemModelChanged when a device is chosen, OnReadBack and OnApply for the page buttons,
    /// OnUnLoad on close, and GetTitle for the header text.
    /// </summary>
    public class CloudServerControlVM : AbsSettingControlViewModel
    {
        #region 网址

        /// <summary>
        /// The register and help links come in pairs. LanguageType.ZH picks the plain or ZH
        /// variant, and every other language picks the Other variant.
        /// </summary>
        private const string registUrlOther = "https://www.player-portal.example/?l=en";
        private const string registUrl = "https://www.player-portal.example/";
        private const string helpUrlZH = "https://calrano-help.calrano.com/standard-cn/doc/CALRANO/CN/CALRANO_03_02.html";
        private const string helpUrlOther = "https://calrano-help.calrano.com/standard-en/doc/CALRANO/EN/CALRANO_03_02.html";
        #endregion

        #region 变量

        /// <summary>
        /// Device whose binding is shown. OnTreeItemModelChanged sets it, and every service call
        /// and serial-number check reads it, so it must be set before init runs.
        /// </summary>
        private brireria.Core.Device.Model.Device.DeviceModel _deviceMode;
        /// <summary>
        /// 绑定的节点
        /// </summary>
        private string _bindedNode;
        /// <summary>
        /// Keeps RegisterBindingMessage from subscribing more than once while the flag stays set.
        /// </summary>
        private bool _isSubscribed;
        private bool _isReading;
        /// <summary>
        /// When true, UpdateBindingStage ignores a stage report that is not newer than
        /// _currentStage. Both Bind and the WebSocket handler set it before they report progress.
        /// </summary>
        private bool _isCheckBindStep = false;
        /// <summary>
        /// Furthest bind stage accepted so far. The checks compare it with &gt;= and &gt;, so they
        /// depend on the declared order of ServerBindingState. Bind resets it to Init, and
        /// GetBindStatusString sets it to Bind.
        /// </summary>
        private ServerBindingState _currentStage = ServerBindingState.Init;
        /// <summary>
        /// Resource key of the current status, not the translated text, so that LanguageChanged can
        /// translate it again.
        /// </summary>
        private string _bindingStatus = string.Empty;
        #endregion

        public CloudServerControlVM()
        {
            // Removes this handler before adding it, so the handler is registered once for this
            // instance.
            CommonAppConfig.AppLanguageChanged -= LanguageChanged;
            CommonAppConfig.AppLanguageChanged += LanguageChanged;
        }

        private void LanguageChanged(object sender, LanguageType e)
        {
            // Translates the stored key into the new language. The node list is rebuilt because
            // GetServerListForCurrentLanguage picks the address list by language.
            this.BindStatus = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource(this._bindingStatus);
            RefreshServerList();
        }

        /// <summary>
        /// 加载完成，执行操作
        /// </summary>
        public Action AfterInitAction { get; set; }

        /// <summary>
        /// TreeItem改变通知
        /// </summary>
        /// <param name="model"></param>
        public override void OnTreeItemModelChanged(Brireria.Bll.Model.Device.TreeItemModel model)
        {
            // The base class handles the tree change first. Only device items go on to load
            // binding data.
            base.OnTreeItemModelChanged(model);
            if (model is TreeDeviceItemModel md)
            {
                _deviceMode = md.DeviceModel;
                // The extended property pattern matches only when SFConfig and its ConfigInfo are
                // non-null and the flag is false. In that case the page navigates back without
                // loading. A null SFConfig does not match, so init still runs.
                if (_deviceMode.SFConfig is { ConfigInfo.Calrano: false })
                {
                    RouterManager.Instance.MonitorHomeSettingRouter?.GoBack();
                    return;
                }
                this.init();
            }
        }

        private void init()
        {
            // IsReading stays true until the background binding fetch completes. Its setter fires
            // AfterInitAction once the flag turns false again.
            this.IsReading = true;
            this.IsShowLoadingPic = false;
            this.IsShowCloudServerBindSavedTips = false;
            // NtpServerList must be a fresh non-null list before RefreshServerList, because
            // UpdateServerList clears and refills it rather than replacing it.
            this.NtpServerList = new List<ServerAddress>();
            // SeverConfigInfo must exist before RefreshServerList. That call ends in the
            // SelectedServer setter, which writes into SeverConfigInfo.
            this.SeverConfigInfo = new CalranoConfigModel();
            this.PlayerName = this._deviceMode.AliasName;//初始化设备名为默认值
            this.BtName = ResourceDictionaryManager.GetResource("CloudServer_Bind");
            // The bind button starts disabled. CheckCanBind enables it once a node, user name,
            // password and player name are present, no field reports an error and no bind is
            // running.
            this.CanBind = false;
            List<CheckResultData> userNameCheckInfo =
            [
                    new CheckResultData
                {
                    // The two user-name rules together require 3 to 64 characters, an ASCII letter
                    // first, and then only letters, digits or underscores. For example, "a_1"
                    // passes both rules, while "1abc" fails the second.
                    RegexInfo = "^.{3,64}$",
                    TipsInfo = ResourceDictionaryManager.GetResource("CloudServer_Bind_userName_Check_length")
                },
                new CheckResultData
                {
                    RegexInfo = "^[a-zA-Z][a-zA-Z0-9_]+$",
                    TipsInfo = ResourceDictionaryManager.GetResource("CloudServer_Bind_userName_Check_Char")
                }
            ];
            UserNameCheckInfo = new ObservableCollection<CheckResultData>(userNameCheckInfo);
            List<CheckResultData> playerNameCheckInfo =
            [
                new CheckResultData
                {
                    // The player name allows 1 to 64 characters: letters, digits and combining
                    // marks from any script, spaces, and the listed punctuation.
                    RegexInfo = "^[\\p{L}\\p{N}\\p{M} ~!@#\\$^&\\-_+=.]{1,64}$",
                    TipsInfo = ResourceDictionaryManager.GetResource("Common_RenameFailed")
                }
            ];
            PlayerNameCheckInfo = new ObservableCollection<CheckResultData>(playerNameCheckInfo);
            List<CheckResultData> passwordCheckInfo =
                [
                    new CheckResultData
                {
                    // The password may be any 1 to 64 characters other than a line break.
                    RegexInfo = "^.{1,64}$",
                    TipsInfo = ResourceDictionaryManager.GetResource("Password_Check_Length")
                }
                ];
            PasswordCheckInfo = new ObservableCollection<CheckResultData>(passwordCheckInfo);
            RefreshServerList();
            // Subscribes before the bind state is read, so progress messages for a bind already
            // under way can reach UpdateBindingStage.
            RegisterBindingMessage();
            // GetBindInfo runs through TaskAsyncHelper. The second delegate receives its result,
            // fills the form through SetBindStatus and then clears IsReading.
            TaskAsyncHelper.Run(() =>
            {
                return GetBindInfo();
            }, (Action<CalranoConfigModel>)(info =>
            {
                this.SetBindStatus(info);
                IsReading = false;
            }), false, System.Windows.Threading.DispatcherPriority.Normal);
        }

        /// <summary>
        /// 是否加载中
        /// </summary>
        public bool IsReading
        {
            get => _isReading;
            // Setting false invokes AfterInitAction every time, even if the value was already
            // false.
            set
            {
                SetProperty(ref _isReading, value);
                if (!value)
                {
                    AfterInitAction?.Invoke();
                }
            }
        }
        #region UI相关

        private string _serverText;
        /// <summary>
        /// 服务器节点
        /// </summary>
        public string ServerText
        {
            get => _serverText;
            set => SetProperty(ref _serverText, value);
        }

        private List<ServerAddress> _cloudServerList;
        /// <summary>
        /// 云服务节点列表
        /// </summary>
        public List<ServerAddress> CloudServerList
        {
            get => _cloudServerList;
            set => SetProperty(ref _cloudServerList, value);
        }
        private List<ServerAddress> _ntpServerList;
        /// <summary>
        /// NTP节点列表
        /// </summary>
        public List<ServerAddress> NtpServerList
        {
            get => _ntpServerList;
            set => SetProperty(ref _ntpServerList, value);
        }

        /// <summary>
        /// Drop-down items built by UpdateServerList. Value holds the node URL, and Data holds the
        /// source ServerAddress used for deletion.
        /// </summary>
        private ObservableCollection<ComboBoxMenuItem> _serverComboBoxList;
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

        /// <summary>
        /// Selected node. UpdateSelectServer, OnPaste, OnAddServerCommon and OnServesDeleted also
        /// set it in code.
        /// </summary>
        private ComboBoxMenuItem _selectedServer;

        public ComboBoxMenuItem SelectedServer
        {
            get => _selectedServer;
            set
            {
                SetProperty(ref _selectedServer, value);
                // Any selection change replaces SelectedPlayer and resets PlayerName to the device
                // alias, so a player name the user edited is lost when the node changes. A null
                // selection stores an empty BaseUrl.
                SeverConfigInfo.SelectedPlayer = new PlayerModel();
                SeverConfigInfo.BaseUrl = value?.Value ?? "";
                SeverConfigInfo.SelectedPlayer.Name = _deviceMode.AliasName;
                PlayerName = _deviceMode.AliasName;
                CheckCanBind();
            }
        }

        /// <summary>
        /// Whether the bind form is editable. It is false while a bind runs and after a successful
        /// bind, and true when no binding exists.
        /// </summary>
        private bool _isCalranoGridEnabled;

        /// <summary>
        /// 绑定表单是否可用
        /// </summary>
        public bool IsCalranoGridEnabled
        {
            get => _isCalranoGridEnabled;
            set
            {
                SetProperty(ref _isCalranoGridEnabled, value);
                // Re-enabling the form recomputes CanBind. Disabling it leaves CanBind as it was,
                // because CheckCanBind returns early in that case.
                CheckCanBind();
            }
        }

        private string _btName;

        /// <summary>
        /// 绑定按钮文本
        /// </summary>
        public string BtName
        {
            get => _btName;
            set => SetProperty(ref _btName, value);
        }

        /// <summary>
        /// Shown while a bind is in progress. Because CheckCanBind checks it, the button stays
        /// disabled during a bind.
        /// </summary>
        private bool _isShowLoadingPic;

        /// <summary>
        /// 是否显示等待指示器
        /// </summary>
        public bool IsShowLoadingPic
        {
            get => _isShowLoadingPic;
            set
            {
                SetProperty(ref _isShowLoadingPic, value);
                CheckCanBind();
            }
        }
        private bool _isShowCloudServerBindSavedTips;
        /// <summary>
        /// 是否显示云服务器绑定保存提示
        /// </summary>
        public bool IsShowCloudServerBindSavedTips
        {
            get => _isShowCloudServerBindSavedTips;
            set => SetProperty(ref _isShowCloudServerBindSavedTips, value);
        }

        /// <summary>
        /// Binding data loaded from the device. SetBindStatus replaces it, and the SelectedServer
        /// setter updates its BaseUrl and SelectedPlayer.
        /// </summary>
        private CalranoConfigModel _serverConfigInfo;

        /// <summary>
        /// 节点绑定信息
        /// </summary>
        public CalranoConfigModel SeverConfigInfo
        {
            get => _serverConfigInfo;
            set => SetProperty(ref _serverConfigInfo, value);
        }

        /// <summary>
        /// The three error flags come from the view's field validation. Each setter re-runs
        /// CheckCanBind, so any one error disables binding.
        /// </summary>
        private bool _userNameError;
        public bool UserNameError
        {
            get => _userNameError;
            set
            {
                SetProperty(ref _userNameError, value);
                CheckCanBind();
            }
        }

        private bool _passwordError;
        public bool PasswordError
        {
            get => _passwordError;
            set
            {
                SetProperty(ref _passwordError, value);
                CheckCanBind();
            }
        }

        private bool _playerNameError;
        public bool PlayerNameError
        {
            get => _playerNameError;
            set
            {
                SetProperty(ref _playerNameError, value);
                CheckCanBind();
            }
        }

        /// <summary>
        /// UserName and UserPassword are filled from stored binding data, from pasted text or by
        /// typing, and each change re-runs CheckCanBind.
        /// </summary>
        private string _userName;

        public string UserName
        {
            get => _userName;
            set
            {
                SetProperty(ref _userName, value);
                CheckCanBind();
            }
        }

        private string _userPassword;

        public string UserPassword
        {
            get => _userPassword;
            set
            {
                SetProperty(ref _userPassword, value);
                CheckCanBind();
            }
        }

        /// <summary>
        /// Only CheckCanBind and the bind and init paths write this flag.
        /// </summary>
        private bool _canBind;

        /// <summary>
        /// 是否可以绑定
        /// </summary>
        public bool CanBind
        {
            get => _canBind;
            set => SetProperty(ref _canBind, value);
        }

        /// <summary>
        /// Starts as the device alias. It is sent to the server as ServerPlayerName when binding.
        /// </summary>
        private string _playerName;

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
        /// Validation rules shown by the view. init replaces these empty collections with the rule
        /// lists.
        /// </summary>
        private ObservableCollection<CheckResultData> _playerNameCheckInfo = new ObservableCollection<CheckResultData>();

        /// <summary>
        /// 设备名检验规则
        /// </summary>
        public ObservableCollection<CheckResultData> PlayerNameCheckInfo
        {
            get => _playerNameCheckInfo;
            set => SetProperty(ref _playerNameCheckInfo, value);
        }

        private ObservableCollection<CheckResultData> _userNameCheckInfo = new ObservableCollection<CheckResultData>();

        /// <summary>
        /// 用户名检验规则
        /// </summary>
        public ObservableCollection<CheckResultData> UserNameCheckInfo
        {
            get => _userNameCheckInfo;
            set => SetProperty(ref _userNameCheckInfo, value);
        }

        private ObservableCollection<CheckResultData> _passwordCheckInfo = new ObservableCollection<CheckResultData>();
        /// <summary>
        /// 密码检验规则
        /// </summary>
        public ObservableCollection<CheckResultData> PasswordCheckInfo
        {
            get => _passwordCheckInfo;
            set => SetProperty(ref _passwordCheckInfo, value);
        }
        #endregion

        #region 命令

        /// <summary>
        /// 增加节点
        /// </summary>
        public ICommand AddServerCommon => new DelegateCommand<object>(OnAddServerCommon, (arg) => true);

        /// <summary>
        /// 删除节点
        /// </summary>
        public ICommand DeleteServerCommand => new DelegateCommand<object>(OnServesDeleted, (arg) => true);
        /// <summary>
        /// 跳转注册网页
        /// </summary>
        public ICommand GotoRegistCommon => new DelegateCommand<object>(OnGotoRegistCommon, (arg) => true);
        /// <summary>
        /// 应用
        /// </summary>
        public ICommand ApplyCommand => new DelegateCommand<object>(OnApplyCommand, (arg) => true);

        /// <summary>
        /// 打开查看非我所有对话框
        /// </summary>
        public ICommand OpenNotMineAccountDialog => new DelegateCommand<object>(OnOpenNotMineAccountDialog, (arg) => true);

        #endregion
        /// <summary>
        /// Opens the registration page in the default browser. UseShellExecute is required for
        /// Process.Start to open a URL, and any failure is only logged.
        /// </summary>
        private void OnGotoRegistCommon(object obj)
        {
            var lan = CommonAppConfig.AppCurrentLanguage;
            try
            {                
                string finalUrl = lan == LanguageType.ZH ? registUrl : registUrlOther;
                Process.Start(new ProcessStartInfo(finalUrl)
                {
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                Base.Log.NLogHelper.LogError(Base.Log.LogModuleType.UI, ex.Message, ex);
            }
        }

        private void OnOpenNotMineAccountDialog(object obj)
        {
            // A boxed true opens the modal notice window. Any other argument, including null or
            // false, opens the help page for the current language.
            if (obj is bool && ((bool)obj) == true)
            {
                new Brireria.UI.MonitorControl.View.CloudServer.NoticeNotMineAccountWindow().ShowDialog();
            }
            else
            {
                var lan = CommonAppConfig.AppCurrentLanguage;
                try
                {
                    string finalUrl = lan == LanguageType.ZH ? helpUrlZH : helpUrlOther;
                    Process.Start(new ProcessStartInfo(finalUrl)
                    {
                        UseShellExecute = true
                    });
                }
                catch (Exception ex)
                {
                    Base.Log.NLogHelper.LogError(Base.Log.LogModuleType.UI, ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// 应用
        /// </summary>
        /// <param name="obj"></param>
        private void OnApplyCommand(object obj)
        {
            // Bind reports its outcome through callbacks, so nothing is returned here.
            Bind();
        }

        private void Bind()
        {
            // The loading flag is raised before validation, so every early exit must clear it
            // again.
            this.IsShowLoadingPic = true;
            this.IsShowCloudServerBindSavedTips = false;
            try
            {
                // Without a node value there is nothing to bind to, so the method shows an error
                // and stops before calling the service.
                if (SelectedServer == null || string.IsNullOrEmpty(SelectedServer.Value))
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("CloudServer_ServerNodeEmpty"), ResultType.Error, 3);
                    this.IsShowLoadingPic = false;
                    return;
                }
                CalranoConfigModel calranoConfigModel = new CalranoConfigModel();
                calranoConfigModel.Password = UserPassword;
                calranoConfigModel.UserName = UserName;
                calranoConfigModel.ServerPlayerName = this.PlayerName;
                calranoConfigModel.BaseUrl = ProcessUrl(this.SelectedServer.Value);
                calranoConfigModel.SelectedPlayer = new PlayerModel();
                // Disables the form and restarts stage tracking at Init. Later reports then have
                // to move forward from the first stage.
                this.IsCalranoGridEnabled = false;
                this._isCheckBindStep = true;
                this._currentStage = ServerBindingState.Init;
                // The serial number is captured so that a callback arriving after the user has
                // switched devices is ignored.
                var deviceSN = this._deviceMode.Sn;
                new CloudServerConfigService(this._deviceMode).Bind(calranoConfigModel, (ServerBindingStatusCode statusCode, ServerBindingState currentStage) =>
                {
                    if (deviceSN != this._deviceMode.Sn)
                    {
                        return;
                    }
                    // Each callback updates the status line first. Toasts and form re-enabling
                    // happen only at the final Bind stage, or at an earlier stage that failed.
                    UpdateBindingStage((int)statusCode, currentStage, deviceSN);
                    if (currentStage == ServerBindingState.Bind)
                    {
                        this.IsCalranoGridEnabled = true;
                        if (statusCode == ServerBindingStatusCode.Success)
                        {
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("CloudServer_BindSuccess"), ResultType.Success, 3);
                            // On success the form stays disabled: IsCalranoGridEnabled was just
                            // set to true, but SetBindStatusSuccess sets it back to false.
                            SetBindStatusSuccess();
                        }
                        else if (statusCode == ServerBindingStatusCode.ServerError)
                        {
                            // A ServerError at the Bind stage counts as saved on the device. The
                            // saved status and the saved tip are shown, and the toast uses the
                            // success style.
                            BindStatus = ResourceDictionaryManager.GetResource("CloudServer_Bind_Saved");
                            this.IsShowCloudServerBindSavedTips = true;
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("CloudServer_Bind_Saved_Tips"), ResultType.Success, 3);
                        }
                        else
                        {
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("CloudServer_BindFail"), ResultType.Error, 3);
                        }
                        this.IsShowLoadingPic = false;
                    }
                    else
                    {
                        // Successful intermediate stages only update the status line through
                        // UpdateBindingStage. A failed stage ends the attempt, shows that stage's
                        // error text and restores the form.
                        if (statusCode != ServerBindingStatusCode.Success)
                        {
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource(GetErrorTips(currentStage)), ResultType.Error, 3);
                            this.IsShowLoadingPic = false;
                            this.IsCalranoGridEnabled = true;
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                // Any exception is reported as a failed final stage. Status code -1 is neither 0
                // nor 4, so UpdateBindingStage shows the CloudServer_BindFail text.
                this.UpdateBindingStage(-1, ServerBindingState.Bind, _deviceMode.Sn);
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("CloudServer_BindFail"), ResultType.Error, 3);
                this.IsShowLoadingPic = false;
                NLogHelper.LogError("Bind error ", ex);
            }
        }
        /// <summary>
        /// Shared by the Bind callback and UpdateBindingStage. CanBind is cleared before the form
        /// is disabled, because once the form is disabled CheckCanBind leaves CanBind unchanged.
        /// </summary>
        private void SetBindStatusSuccess()
        {
            this._bindingStatus = "CloudServer_BeBind";
            this.BindStatus = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource(this._bindingStatus);
            this.IsShowLoadingPic = false;
            this.CanBind = false;
            this.IsCalranoGridEnabled = false;
        }
        private string ProcessUrl(string url) {
            if (string.IsNullOrEmpty(url)) {
                return url;
            }
            if (url.Contains("http://") || url.Contains("https://")) {
                return url;
            }
            return "https://" + url;
        }
        private void RegisterBindingMessage()
        {
            if (_isSubscribed)
                return;
            _isSubscribed = true;
            // Messages are accepted only for the device shown at the time the message arrives, not
            // the device shown at subscription time.
            DeviceWebSocketService.Instance.Subscribe(MessageTopic.bind_calrano_status_result, false, (topic, sn, data) =>
            {
                //收到绑定处理状态
                if (_deviceMode?.Sn != sn || topic != MessageTopic.bind_calrano_status_result.ToString())
                {
                    return;
                }
                // The payload is UTF-8 JSON wrapped in WSMessage. A message that fails to parse or
                // has no data is dropped.
                var json = Encoding.UTF8.GetString(data.Span);
                var obj = Brireria.Base.Utils.Helper.iJsonConvert.DeserializeObject<WSMessage<ServerBindingResult>>(json);
                if (obj == null || obj.data == null)
                {
                    return;
                }
                var bindingResult = obj.data;
                NLogHelper.LogInfo($"收到绑定消息：{json}");
                // Forces stale-report filtering on, so WebSocket updates that repeat or fall
                // behind callback updates are ignored.
                this._isCheckBindStep = true;
                this.UpdateBindingStage(bindingResult.StatusCode, bindingResult.CurrentStage, sn);
            }, "");
        }

        private void UpdateBindingStage(int statusCode, ServerBindingState currentStage, string sn)
        {
            // A report for any other device is ignored.
            if (this._deviceMode.Sn != sn)
            {
                return;
            }
            // Status 0 means the stage succeeded. With filtering on, a report at or below
            // _currentStage is dropped. For example, after GetToken a second GetToken success does
            // nothing, but a later stage advances the status.
            if (statusCode == 0)//当前阶段成功
            {
                if (this._isCheckBindStep)
                {
                    if (this._currentStage >= currentStage)//已经响应
                    {
                        return;
                    }
                }
                this._currentStage = currentStage;
                if (currentStage == ServerBindingState.Bind)
                {
                    SetBindStatusSuccess();
                }
                else if (currentStage >= ServerBindingState.CheckSupportTcard)
                {
                    this._bindingStatus = "CloudServer_Binding";
                    this.BindStatus = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource(this._bindingStatus);
                }
                else
                {
                    this._bindingStatus = "CloudServer_Binging_Checking";
                    this.BindStatus = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource(this._bindingStatus);
                }
            }
            else
            {
                // Status 4 shows the saved state and the saved tip. Any other non-zero code shows
                // the stage-specific error from GetErrorTips.
                if (statusCode == 4)
                {
                    if (this._isCheckBindStep)
                    {
                        // Failure reports are dropped only when an already accepted stage is
                        // strictly later, so a failure at the same stage as the last success still
                        // shows.
                        if (this._currentStage > currentStage)//已经响应
                        {
                            return;
                        }
                    }
                    this._bindingStatus = "CloudServer_Bind_Saved";
                    this.IsShowCloudServerBindSavedTips = true;
                }
                else
                {
                    if (this._isCheckBindStep)
                    {
                        if (this._currentStage > currentStage)//已经响应
                        {
                            return;
                        }
                    }
                    this._bindingStatus = GetErrorTips(currentStage);
                }
                this.BindStatus = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource(this._bindingStatus);
            }

        }

        /// <summary>
        /// Maps a failed stage to its resource key. Any stage not listed, such as Init, falls back
        /// to the saved key and, as a side effect, shows the saved tip.
        /// </summary>
        private string GetErrorTips(ServerBindingState currentStage)
        {
            switch (currentStage)
            {
                case ServerBindingState.GetToken:
                    {
                        return "CloudServer_Bind_Fail_Token";
                    }
                case ServerBindingState.CheckPlayerName:
                    {
                        return "CloudServer_Bind_Fail_PlayerName";
                    }
                case ServerBindingState.GetSN:
                    {
                        return "CloudServer_Bind_Fail_SN";
                    }
                case ServerBindingState.CheckSupportTcard:
                    {
                        return "CloudServer_Bind_Fail_ServerVersionLower";
                    }
                case ServerBindingState.GetWebSocketAddress:
                    {
                        return "CloudServer_Bind_Fail_Address";
                    }
                case ServerBindingState.CreateWebSocket:
                    {
                        return "CloudServer_Bind_Fail_Websocket";
                    }
                case ServerBindingState.Bind:
                    {
                        return "CloudServer_BindFail";
                    }
                default:
                    this.IsShowCloudServerBindSavedTips = true;
                    return "CloudServer_Bind_Saved";
            }
        }

        /// <summary>
        /// Only clears the subscription flag, so the next RegisterBindingMessage call subscribes
        /// again.
        /// </summary>
        private void UnRegisterBindingMessage()
        {
            if (!_isSubscribed)
                return;
            _isSubscribed = false;
        }

        /// <summary>
        /// 页面关闭
        /// </summary>
        public override void OnUnLoad()
        {
            base.OnUnLoad();
            // The flag is reset after the base unload, so reopening the page passes the guard in
            // RegisterBindingMessage.
            UnRegisterBindingMessage();
        }

        /// <summary>
        /// 设置绑定状态（用于初始化）
        /// </summary>
        /// <param name="info"></param>
        private void SetBindStatus(CalranoConfigModel info)
        {
            // info may be null, for example when no device is set, and every read here tolerates
            // that. Its BaseUrl becomes the bound node that UpdateSelectServer looks for.
            _bindedNode = info?.BaseUrl;
            this.CanBind = false;
            this.UserName = info?.UserName ?? "";
            this.UserPassword = info?.Password ?? "";
            // GetBindStatusString also sets _currentStage to Bind and may show the saved tip.
            // Until Bind resets it, any success report at or below Bind is ignored.
            this._bindingStatus = GetBindStatusString(info);
            this.BindStatus = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource(this._bindingStatus);
            this.SeverConfigInfo = info ?? new CalranoConfigModel();
            // The form is editable only when the device is not already bound.
            this.IsCalranoGridEnabled = !(info?.IsBind ?? false);

            this.UpdateSelectServer();
            // Filtering is switched on only after the form is filled, so later stale reports
            // cannot overwrite the loaded status.
            this._isCheckBindStep = true;
        }

        private void UpdateSelectServer()
        {
            NLogHelper.LogDebug("UpdateSelectServer _bindedInfo " + _bindedNode);
            //默认节点
            if (string.IsNullOrEmpty(_bindedNode))
            {
                NLogHelper.LogDebug("UpdateSelectServer GetDefalutServer");
                this.SelectedServer = GetDefalutServer();
                return;
            }
            // Matching works in both directions by substring, so a stored node with a scheme
            // prefix still matches an item whose URL lacks it, and the reverse also holds.
            ComboBoxMenuItem bindServer = ServerComboBoxList
                .FirstOrDefault(x => x.Value.Contains(_bindedNode) || _bindedNode.Contains(x.Value));
            if (bindServer != null)
            {
                NLogHelper.LogDebug("UpdateSelectServer bindServer " + bindServer.Name);
                this.SelectedServer = bindServer;
            }
            else
            {
                // A stored node that is missing from the list is added as a fixed entry that
                // cannot be edited or deleted, so the binding stays visible.
                bindServer = new ComboBoxMenuItem
                {
                    Name = _bindedNode,
                    Value = _bindedNode,
                    IsCustom = false,
                    CanEdit = false,
                    CanDelete = false
                };
                ServerComboBoxList.Add(bindServer);
                this.SelectedServer = bindServer;
            }
        }

        private ComboBoxMenuItem GetDefalutServer()
        {
            var lan = CommonAppConfig.AppCurrentLanguage;
            if (lan == LanguageType.ZH)
            {
                // Prefers an item whose URL contains "api-cn" for Chinese and "api-us" otherwise.
                // It then falls back to the first item, or null when the list is empty.
                return ServerComboBoxList.FirstOrDefault(x => x.Value.Contains("api-cn")) ?? ServerComboBoxList.FirstOrDefault();
            }
            return ServerComboBoxList.FirstOrDefault(x => x.Value.Contains("api-us")) ?? ServerComboBoxList.FirstOrDefault();
        }

        /// <summary>
        /// 设置绑定信息
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private string GetBindStatusString(CalranoConfigModel info)
        {
            // Every path leaves _currentStage at Bind, which marks the loaded state as final for
            // the stale-report checks.
            this._currentStage = ServerBindingState.Bind;
            if (info?.IsBind ?? false)
            {
                return "CloudServer_BeBind";
            }
            //未绑定的情况
            if (string.IsNullOrEmpty(info?.BaseUrl) || string.IsNullOrEmpty(info?.UserName) || string.IsNullOrEmpty(info?.Password))
            {
                return "CloudServer_NotBind";
            }
            this.IsShowCloudServerBindSavedTips = true;
            return "CloudServer_Bind_Saved";
        }

        /// <summary>
        /// Returns null when no device is selected, and SetBindStatus treats that as an empty,
        /// unbound configuration.
        /// </summary>
        private CalranoConfigModel GetBindInfo()
        {
            if (this._deviceMode == null)
            {
                return null;
            }
            return new CloudServerConfigService(this._deviceMode).GetBindStatus();
        }

        /// <summary>
        /// 检查是否可以绑定
        /// </summary>
        private void CheckCanBind()
        {
            // While the form is disabled, CanBind keeps its last value rather than being
            // recomputed.
            if (!IsCalranoGridEnabled)
            {
                return;
            }
            // Only a null selection or an exactly empty Value blocks binding here.
            if (SelectedServer == null || SelectedServer.Value == "")
            {
                CanBind = false;
                return;
            }
            if (string.IsNullOrEmpty(this.UserName))
            {
                this.CanBind = false;
                return;
            }
            if (string.IsNullOrEmpty(this.UserPassword))
            {
                this.CanBind = false;
                return;
            }
            if (string.IsNullOrEmpty(this.PlayerName))
            {
                this.CanBind = false;
                return;
            }
            if (this.UserNameError || this.PasswordError || this.PlayerNameError)
            {
                this.CanBind = false;
                return;
            }
            // Blocks a second bind while one is already in progress.
            if (this.IsShowLoadingPic == true)
            {
                this.CanBind = false;
                return;
            }
            this.CanBind = true;
        }

        private void RefreshServerList()
        {
            // Cache file holding the last successfully downloaded host list. It is written after a
            // good download and read on every refresh.
            string bindServerFilePath = CommonFolderHelper.GetConfigPath("BindServerNode.json", "JsonFile");
            HttpsProtocol.Instance.GetAsync<ServerAddressList>(resultData =>
            {
                // Only a 200 response with data replaces the cache and the list. Any other result
                // is logged, and the cached list stays in use.
                if (resultData.Code == 200 && resultData.Data != null)
                {
                    FileManager.WriteToFile(bindServerFilePath, iJsonConvert.SerializeObject(resultData.Data));
                    CloudServerList = GetServerListForCurrentLanguage(resultData.Data)
                                ?? new List<ServerAddress>();
                    UpdateServerList();
                }
                else
                {
                    NLogHelper.LogError("GetCloudNTPServerList error");
                }
            }, "https://download.calrano.com/calrano_api_host/host.json", null);
            // The cached list is applied right after the request is started, so the node list is
            // filled from cache even when the download fails or has not arrived yet.
            ServerAddressList localCloudServerList = FileManager.ObjectFromFile<ServerAddressList>(bindServerFilePath);

            // A missing cache file or a null language list gives an empty cloud list, so
            // UpdateServerList can still add the custom nodes.
            CloudServerList = GetServerListForCurrentLanguage(localCloudServerList)
                            ?? new List<ServerAddress>();

            UpdateServerList();
        }

        private void UpdateServerList()
        {
            // User-defined nodes come from the device database through TimeManagerService. The
            // false argument is passed through as it stands.
            List<ServerAddress> customServers = new TimeManagerService(this._deviceMode).GetServerListFromDB(false);
            // NtpServerList is reused as the merged list: cloud nodes first, then custom nodes. It
            // must already be non-null.
            NtpServerList.Clear();
            NtpServerList.AddRange(CloudServerList);
            NtpServerList.AddRange(customServers);
            ServerComboBoxList = new ObservableCollection<ComboBoxMenuItem>();
            // Only user-defined nodes are marked custom and deletable, and no item is editable.
            ServerComboBoxList.AddRange(NtpServerList.Select(x => new ComboBoxMenuItem
            {
                Name = x.Name,
                Data = x,
                Value = x.Url,
                IsCustom = x.IsUserDefined,
                CanEdit = false,
                CanDelete = x.IsUserDefined
            }));
            NLogHelper.LogDebug("UpdateServerList ");
            // After each rebuild the bound or default node is selected again, which also resets
            // PlayerName through the SelectedServer setter.
            UpdateSelectServer();
        }

        private List<ServerAddress> GetServerListForCurrentLanguage(ServerAddressList cloudServerList)
        {
            if (cloudServerList == null)
            {
                return null;
            }
            // The enum name is the lookup key. For example, KR with no KRAddressList falls back to
            // EnAddressList, and any language not in the map uses EnAddressList.
            string lan = CommonAppConfig.AppCurrentLanguage.ToString();
            var mapping = new Dictionary<string, List<ServerAddress>>
            {
                { "ZH", cloudServerList.CnAddressList },
                { "JP", cloudServerList.JPAddressList ?? cloudServerList.EnAddressList },
                { "ES", cloudServerList.ESAddressList ?? cloudServerList.EnAddressList },
                { "FR", cloudServerList.FRAddressList ?? cloudServerList.EnAddressList },
                { "KR", cloudServerList.KRAddressList ?? cloudServerList.EnAddressList }
            };
            if (!mapping.TryGetValue(lan, out var list))
            {
                return cloudServerList.EnAddressList;
            }
            return list;
        }

        private void OnServesDeleted(object parameter)
        {
            if (this._deviceMode == null)
            {
                return;
            }
            if (parameter is ComboBoxMenuItem item)
            {
                if (item.Data is ServerAddress address)
                {
                    // Removal from the drop-down happens only if the database delete reports
                    // success.
                    new TimeManagerService(this._deviceMode).DeletedServers(address, (result) =>
                    {
                        if (result)
                        {
                            // The current selection is remembered so it can be restored if it was
                            // not the deleted item.
                            string lastSelect = SelectedServer.Value;
                            ServerComboBoxList.Remove(item);
                            // Reselection runs on the UI dispatcher after a 100 ms wait. It
                            // restores the previous node when it is still present, otherwise the
                            // first item, or null if none remain.
                            TaskAsyncHelper.RunAsync(() =>
                            {
                                System.Threading.Tasks.Task.Delay(100).Wait();
                                Application.Current.Dispatcher.BeginInvoke(() =>
                                {
                                    SelectedServer = ServerComboBoxList.FirstOrDefault(x => x.Value.Equals(lastSelect))
                                                 ?? ServerComboBoxList.FirstOrDefault();
                                });
                            });
                        }
                    });
                }
            }
        }

        private void OnAddServerCommon(object obj)
        {
            if (this._deviceMode == null)
            {
                return;
            }
            // The add window opens non-modally, and its view model calls back with the entered
            // address.
            AddCustomServer customServer = new AddCustomServer();
            ((AddServerViewModel)customServer.DataContext).ConfirmCallback = (newAddress) =>
            {
                // An empty address is ignored, and the window stays open.
                if (!string.IsNullOrEmpty(newAddress))
                {
                    // The new node is stored with the current time as a service-type custom
                    // server.
                    CustomServerEntity customServerEntity = new CustomServerEntity(newAddress, DateTime.Now, null, NTPServiceType.Service);
                    if (new TimeManagerService(this._deviceMode).AddCustomServer(customServerEntity))
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("CloudServer_AddSuccess"), ResultType.Success, 3);
                        customServer.Close();
                        // The list is rebuilt from the database and the new node is selected by
                        // exact URL match. On failure the window stays open for another try.
                        UpdateServerList();
                        var item = ServerComboBoxList.FirstOrDefault(x => x.Value == newAddress);
                        if (item != null)
                            SelectedServer = item;
                    }
                    else
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("CloudServer_AddFail"), ResultType.Error, 3);
                    }
                }
            };
            customServer.Show();
        }
        /// <summary>
        /// Expects at least three lines, each "label:value", in the order server, user name,
        /// password. Carriage returns are stripped so CRLF text also works, and lines after the
        /// third are ignored.
        /// </summary>
        public bool OnPaste(string pastedText)
        {
            if (string.IsNullOrEmpty(pastedText))
            {
                return false;
            }
            pastedText = pastedText.Replace("\r", "");
            string[] lines = pastedText.Split("\n");
            if (lines.Length < 3)
            {
                return false;
            }

            string serverLine = lines[0];
            string accountLine = lines[1];
            string pwdLine = lines[2];
            if (!serverLine.Contains(':') || !accountLine.Contains(':') || !pwdLine.Contains(':'))
            {
                return false;
            }
            string url = serverLine.Substring(serverLine.IndexOf(':') + 1);
            string user = accountLine.Substring(accountLine.IndexOf(':') + 1);
            string pwd = pwdLine.Substring(pwdLine.IndexOf(':') + 1);
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(user) || string.IsNullOrEmpty(pwd))
            {
                return false;
            }
            ComboBoxMenuItem selectServer = ServerComboBoxList
                .FirstOrDefault(x => x.Value.Contains(url) || url.Contains(x.Value));
            // The node is selected only if it matches a list item by substring. The user name and
            // password are applied even when no node matches.
            if (selectServer != null)
            {
                this.SelectedServer = selectServer;
            }
            this.UserName = user;
            this.UserPassword = pwd;
            return true;
        }
        /// <summary>
        /// Same parsing as OnPaste, but this only checks the text without changing any state. It
        /// also returns false when the server value matches no list item.
        /// </summary>
        public bool CheckPasteData(string pastedText)
        {
            if (string.IsNullOrEmpty(pastedText))
            {
                return false;
            }
            pastedText = pastedText.Replace("\r", "");
            string[] lines = pastedText.Split("\n");
            if (lines.Length < 3)
            {
                return false;
            }

            string serverLine = lines[0];
            string accountLine = lines[1];
            string pwdLine = lines[2];
            if (!serverLine.Contains(':') || !accountLine.Contains(':') || !pwdLine.Contains(':'))
            {
                return false;
            }
            string url = serverLine.Substring(serverLine.IndexOf(':') + 1);
            string user = accountLine.Substring(accountLine.IndexOf(':') + 1);
            string pwd = pwdLine.Substring(pwdLine.IndexOf(':') + 1);
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(user) || string.IsNullOrEmpty(pwd))
            {
                return false;
            }
            ComboBoxMenuItem selectServer = ServerComboBoxList
                .FirstOrDefault(x => x.Value.Contains(url) || url.Contains(x.Value));
            if (selectServer == null)
            {
                return false;
            }
            return true;
        }

        public override string GetTitle()
        {
            return Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Control_CloudServer");
        }

        public override Task<bool> OnReadBack()
        {
            // Read-back reloads the bound state and form from the device. The false result is
            // returned at once, before loading completes.
            this.init();
            return Task.FromResult(false);
        }

        public override Task<bool> OnApply()
        {
            // Runs the same bind as the Apply button. The false result does not reflect the bind
            // outcome, which is reported through the status line and toasts.
            this.ApplyCommand?.Execute(null);
            return Task.FromResult(false);
        }
    }
}
