/*
 * Runs the login dialog for a device chosen in the device tree. It turns each connect outcome into
 * button text, error messages and visibility flags for the view to bind to. Selecting a device
 * resets the form and stops any running countdown. OnLogin passes AutoLogin, Password and the
 * device model to DeviceListService.Instance.Connect through TaskAsyncHelper and handles the
 * returned ConnectResult in a callback. A password failure stores its error code on the tree item,
 * where a later ExplosionProofLogin result or a later reselection reads it back. An
 * ExplosionProofLogin result starts a one-second DispatcherTimer that counts down the waiting time
 * and re-enables the button at zero.
 */
using System;
using System.Linq;
using System.Windows;
using Brireria.Bll.Device;
using Brireria.Bll.Model.Device;
using Base.MessageCenter;
using brireria.Core.Device.Control.Auth;
using brireria.Core.Device.Model.Device;
using System.Windows.Input;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Microsoft.Practices.Composite.Presentation.Commands;
using Config;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Common.View;
using Brireria.UI.Common.Enum;
using Brireria.UI.Device.View;
using System.Text.RegularExpressions;
using System.Windows.Threading;

namespace Brireria.UI.Device.ViewModel
{
    /// <summary>
    /// 登录弹窗
    /// </summary>
    public class LoginPageViewModel : UiDeviceSelectedViewModel
    {
        /// <summary>
        /// 密码
        /// </summary>
        private string _password;

        /// <summary>
        /// 密码错误提示
        /// </summary>
        private string _passwordErrorContext;

        /// <summary>
        /// 密码错误提示
        /// </summary>
        private Visibility _passwordVisibility;

        /// <summary>
        /// 错误码
        /// </summary>
        private string _errorCode;

        /// <summary>
        /// 错误码显示隐藏
        /// </summary>
        private Visibility _errorCodeVisibility;

        /// <summary>
        /// 设备名
        /// </summary>
        private string _deviceName;

        /// <summary>
        /// 设备名提示
        /// </summary>
        private string _deviceNameTips;

        /// <summary>
        /// 加载时间
        /// </summary>
        private bool _isShowLoadingPic;

        /// <summary>
        /// 是否可点击
        /// </summary>
        private bool _isClick;

        /// <summary>
        /// 登录按钮文本
        /// </summary>
        private string _btnName;

        /// <summary>
        /// 是否自动登录
        /// </summary>
        private bool _autoLogin;

        /// <summary>
        /// Bound error-image marker: OnLogin clears it to "" when an attempt starts and sets it to
        /// "Error" on any failure result.
        /// </summary>
        private string _pError;

        /// <summary>
        /// 防爆等待倒计时
        /// </summary>
        private DispatcherTimer? _explosionProofTimer;

        /// <summary>
        /// Set only when the selection is a device item; after a successful login its DeviceModel
        /// decides whether the resize dialog is offered.
        /// </summary>
        public TreeDeviceItemModel Device { get; set; }

        /// <summary>
        /// Resets the whole form for a newly selected device, so text, errors and a running
        /// countdown from the previous device do not carry over; group selections only log.
        /// </summary>
        protected override void OnTreeItemSelectChanged(TreeItemModel? model)
        {
            if (model is TreeDeviceItemModel)
            {
                this.Device = model as TreeDeviceItemModel;
                // The name comes from SelectedTreeItemModel, and a null selection gives an empty
                // name, which then also feeds the formatted prompt on the next line.
                this.DeviceName = this.SelectedTreeItemModel == null ? "" : this.SelectedTreeItemModel.Name;
                this.DeviceNameTips = string.Format(ResourceDictionaryManager.GetResource("Text_Device_PleaseInput2"), this.DeviceName);
                this.Password = "";
                this.ErrorCodeVisibility = Visibility.Hidden;
                this.PasswordErrorVisibility = Visibility.Hidden;
                this.BtnName = ResourceDictionaryManager.GetResource("Text_Device_Login");
                // Restores the error code that an earlier PasswordFail stored on this tree item,
                // so it survives switching away and back, but it stays hidden until a failure
                // shows it.
                this.ErrorCode = model?.ErrorCode;
                NLogHelper.LogDebug("设备" + model?.Name + "切换, ErrorCode:" + this.ErrorCode);
                // Without this, a countdown started for the previous device would keep ticking and
                // later re-enable the login button for this one.
                StopExplosionProofTimer();
            }
            else if (model is TreeGroupItemModel)
            {
                NLogHelper.LogDebug("组" + model.Name + "切换,应该关闭登录界面");
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public LoginPageViewModel() : base(true)
        {
            this.ErrorCodeVisibility = Visibility.Hidden;
            this.PasswordErrorVisibility = Visibility.Hidden;
            this.BtnName = ResourceDictionaryManager.GetResource("Text_Device_Login");
            // CanExecute is always true; whether the button can be pressed is driven by the bound
            // IsClick flag instead.
            this.Login = new DelegateCommand<object>(OnLogin, arg => true);
            // Keeps the two locally formatted strings in step with the UI language, since they are
            // stored as finished text rather than looked up by the view.
            CommonAppConfig.AppLanguageChanged += LangChanged;
        }

        public Action CloseAction { get; set; }

        /// <summary>
        /// Rebuilds only the button label and the device prompt; exceptions, such as a format error
        /// from a translated resource, are logged instead of reaching the code that raised the
        /// language event.
        /// </summary>
        private void LangChanged(object sender, LanguageType e)
        {
            try
            {
                this.BtnName = ResourceDictionaryManager.GetResource("Text_Device_Login");
                this.DeviceNameTips = string.Format(ResourceDictionaryManager.GetResource("Text_Device_PleaseInput2"), this.DeviceName);
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("多语言异常", ex);
            }
        }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password
        {
            get
            {
                return _password;
            }

            set
            {
                // Ignores any value containing a character outside printable ASCII (space through
                // tilde), so the stored password is left unchanged; for example "abc1" is
                // accepted, but a value with a Chinese character is dropped.
                if (RegexHelper.IsTryMatch(value, "[^\\u0020-\\u007E]", RegexOptions.None))
                {
                    return;
                }

                this.SetProperty(ref _password, value);

                // The login button is enabled only while a non-empty password is held: "" disables
                // it, and any accepted non-empty value enables it.
                if (string.IsNullOrEmpty(value))
                {
                    IsClick = false;
                }
                else
                {
                    IsClick = true;
                }
            }
        }

        public string PasswordErrorContext
        {
            get
            {
                return _passwordErrorContext;
            }

            set
            {
                this.SetProperty(ref _passwordErrorContext, value);
            }
        }

        /// <summary>
        /// 提示
        /// </summary>
        public Visibility PasswordErrorVisibility
        {
            get
            {
                return _passwordVisibility;

            }

            set
            {
                this.SetProperty(ref _passwordVisibility, value);
            }
        }

        public string ErrorCode
        {
            get
            {
                return _errorCode;
            }

            set
            {
                this.SetProperty(ref _errorCode, value);
            }
        }

        public Visibility ErrorCodeVisibility
        {
            get
            {
                return _errorCodeVisibility;
            }

            set
            {
                this.SetProperty(ref _errorCodeVisibility, value);
            }
        }

        public string DeviceName
        {
            get
            {
                return _deviceName;
            }

            set
            {
                this.SetProperty(ref _deviceName, value);
            }
        }

        public string DeviceNameTips
        {
            get
            {
                return _deviceNameTips;
            }

            set
            {
                this.SetProperty(ref _deviceNameTips, value);
            }
        }

        public bool IsShowLoadingPic
        {
            get
            {
                return _isShowLoadingPic;
            }

            set
            {
                this.SetProperty(ref _isShowLoadingPic, value);
            }
        }

        public bool IsClick
        {
            get
            {
                return _isClick;
            }
            set
            {
                SetProperty(ref _isClick, value);
            }
        }

        public string BtnName
        {
            get
            {
                return _btnName;
            }

            set
            {
                this.SetProperty(ref _btnName, value);
            }
        }

        public bool AutoLogin
        {
            get
            {
                return _autoLogin;
            }

            set
            {
                this.SetProperty(ref _autoLogin, value);
            }
        }

        /// <summary>
        /// 错误图片
        /// </summary>
        public string PError
        {
            get
            {
                return _pError;
            }

            set
            {
                this.SetProperty(ref _pError, value);
            }
        }

        /// <summary>
        /// 登录命令
        /// </summary>
        public ICommand Login { get; set; }
        /// <summary>
        /// 登录事件方法
        /// </summary>
        /// <param name="obj"></param>
        public void OnLogin(object obj)
        {
            NLogHelper.LogDebug("登录开始");
            this.PError = "";
            this.IsShowLoadingPic = true;
            //在是否联网中，点击无效
            IsClick = false;
            // The button is disabled and relabelled before the connect starts, so it cannot be
            // pressed again while Connect is still running.
            BtnName = ResourceDictionaryManager.GetResource("Device_Loading");

            if (!(SelectedTreeItemModel is TreeDeviceItemModel))
            {
                return;
            }

            DeviceModel deviceModel = (SelectedTreeItemModel as TreeDeviceItemModel).DeviceModel;
            DeviceListService controlDevice = DeviceListService.Instance;
            // Connect runs through TaskAsyncHelper with AutoLogin, Password and the captured
            // device model; the last argument to Connect is always false here, and the lambda
            // below receives the ConnectResult.
            TaskAsyncHelper.RunWithParam<ConnectResult, DeviceListService>(
                device => DeviceListService.Instance.Connect(AutoLogin, Password, deviceModel, false),
                controlDevice,
                result =>
                {
                    // On success the form is returned to its idle state, the tree is told to
                    // select this device, and the dialog is closed before any resize prompt opens.
                    if (result is ConnectSuccess)
                    {
                        NLogHelper.LogDebug("登录" + deviceModel.AliasName + "成功，更新界面");

                        // A success with either of these two literal passwords still logs in, but
                        // it also shows a warning resource asking for a password change.
                        if (Password == "123456" || Password == "SN2008@+")
                        {
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("PleaseChangePWD")!, ResultType.Warning);
                        }
                        BtnName = ResourceDictionaryManager.GetResource("Text_Device_Login");
                        this.IsShowLoadingPic = false;
                        PasswordErrorVisibility = Visibility.Hidden;
                        ErrorCodeVisibility = Visibility.Hidden;

                        // Publishes "SelectDeviceTreeItem" with the selected item at DataBind
                        // priority so that subscribers elsewhere can react to the newly logged-in
                        // device.
                        MessageCenter.Instance.Publish(this, new MessageEventArgs("SelectDeviceTreeItem", this.SelectedTreeItemModel, null), DispatcherPriority.DataBind);
                        CloseAction?.Invoke();
                        if (DeviceModelExtension.IsSupport(this.Device.DeviceModel))
                        {
                            ShowResizeView(deviceModel);
                        }
                    }
                    else
                    {
                        // Every failure first re-enables the button and sets a generic
                        // connect-error message; the type checks below then replace the message
                        // for the result kinds they recognise.
                        NLogHelper.LogDebug("登录" + deviceModel.AliasName + "失败，更新界面");
                        IsClick = true;
                        this.IsShowLoadingPic = false;
                        BtnName = ResourceDictionaryManager.GetResource("Text_Device_Login");

                        PasswordErrorContext = ResourceDictionaryManager.GetResource("Device_LoginConnectError");
                        PasswordErrorVisibility = Visibility.Visible;
                        PError = "Error";

                        // The branches are tested in order and only the first matching result type
                        // applies; anything unmatched keeps the generic message and is logged as
                        // unknown.
                        if (result is PasswordFail)
                        {
                            PasswordFail fail = result as PasswordFail;
                            NLogHelper.LogDebug("登录" + deviceModel.AliasName + "失败，显示密码错误，暂存错误码" + fail.ErrorCode);
                            PasswordErrorContext = ResourceDictionaryManager.GetResource("Device_PasswordError");
                            ErrorCode = string.Format(ResourceDictionaryManager.GetResource("Device_PasswordErrorCode"), fail.ErrorCode);
                            // Stores the formatted code on the tree item so that a later
                            // ExplosionProofLogin countdown and a later reselection of this device
                            // can read it back.
                            SelectedTreeItemModel.ErrorCode = this.ErrorCode;
                        }
                        else if (result is ExplosionProofLogin)
                        {
                            ExplosionProofLogin eplosionProof = result as ExplosionProofLogin;
                            NLogHelper.LogDebug("登录" + deviceModel.AliasName + "失败，防爆登录" + eplosionProof.WaitingTime);
                            // Hands over the waiting time from the result; the countdown then
                            // disables the button, shows a ticking message and re-enables the
                            // button at zero.
                            StartExplosionProofTimer(eplosionProof.WaitingTime);
                            //显示倒计时
                        }
                        else if (result is Logined)
                        {
                            NLogHelper.LogDebug("登录失败，其他人登录");
                            PasswordErrorContext = ResourceDictionaryManager.GetResource("Device_LoginedTip");
                        }
                        else if (result is UnSupportRegion)
                        {
                            NLogHelper.LogDebug("登录失败，区域不支持");
                            PasswordErrorContext = ResourceDictionaryManager.GetResource("RegionalRestrictions_ConnectTip1");
                        }
                        else if (result is LowVersion)
                        {
                            NLogHelper.LogDebug("登录失败，屏精灵版本过低");
                            PasswordErrorContext = ResourceDictionaryManager.GetResource("RegionalRestrictions_ConnectTip2");
                        }
                        else if (result is OtherFail)
                        {
                            NLogHelper.LogDebug("登录失败，其他错误" + (result as OtherFail).ErrorCode);
                            PasswordErrorContext = ResourceDictionaryManager.GetResource("Device_LoginConnectError");
                        }
                        else
                        {
                            NLogHelper.LogDebug("登录失败，未知错误" + result);
                            PasswordErrorContext = ResourceDictionaryManager.GetResource("Device_LoginConnectError");
                        }
                    }
                },
                false,
                DispatcherPriority.Normal,
                null);
        }

        /// <summary>
        /// Stops and drops any running countdown so that its Tick handler no longer updates the
        /// form; it is safe to call when no timer exists, in which case it only logs.
        /// </summary>
        private void StopExplosionProofTimer()
        {
            if (_explosionProofTimer != null)
            {
                NLogHelper.LogDebug(SelectedTreeItemModel?.SN + "防爆登录倒计时【停止】");
                _explosionProofTimer.Stop();
                _explosionProofTimer = null;
            }
            else
            {
                NLogHelper.LogDebug(SelectedTreeItemModel?.SN + "防爆登录倒计时【对象为空，不用停止】");
            }
        }

        /// <summary>
        /// Shows a wait message with the remaining seconds, disables login, and replaces any
        /// earlier timer with a new one-second timer. Example: waitingTime 3 shows 3, then 2 and 1
        /// on the first two ticks, and on the third tick reaches 0, clears the message and
        /// re-enables login. A value of 0 or less is cleared on the first tick.
        /// </summary>
        private void StartExplosionProofTimer(int waitingTime)
        {
            NLogHelper.LogDebug($"{SelectedTreeItemModel?.SN}防爆登录倒计时【开始】{waitingTime}");
            int remainingTime = waitingTime;
            PasswordErrorVisibility = Visibility.Visible;
            // Reads the code stored by an earlier PasswordFail; whether it is empty selects
            // between the message with a code and the message without one, and decides whether the
            // code line is shown.
            this.ErrorCode = SelectedTreeItemModel.ErrorCode;
            if (string.IsNullOrEmpty(ErrorCode))
            {
                PasswordErrorContext = string.Format(ResourceDictionaryManager.GetResource("Device_ManyPasswordErrorNoCode"), remainingTime);
                ErrorCodeVisibility = Visibility.Hidden;
            }
            else
            {
                PasswordErrorContext = string.Format(ResourceDictionaryManager.GetResource("Device_ManyPasswordError"), remainingTime);
                ErrorCodeVisibility = Visibility.Visible;
            }
            IsClick = false;
            // The old timer is stopped before it is replaced, so two countdowns never update the
            // same message.
            if (_explosionProofTimer != null)
            {
                _explosionProofTimer.Stop();
            }
            _explosionProofTimer = new System.Windows.Threading.DispatcherTimer();
            _explosionProofTimer.Interval = TimeSpan.FromSeconds(1);
            // remainingTime is a local captured by this handler, so each timer counts its own
            // value down, starting from the waitingTime it was created with.
            _explosionProofTimer.Tick += (sender, args) =>
            {
                remainingTime--;
                NLogHelper.LogDebug($"{SelectedTreeItemModel?.SN}防爆登录倒计时【{remainingTime}】");
                // The test uses <= rather than ==, so a waiting time of zero or less also ends the
                // countdown on the first tick instead of going negative forever.
                if (remainingTime <= 0)
                {
                    NLogHelper.LogDebug($"{SelectedTreeItemModel?.SN}防爆登录倒计时【{remainingTime}】,小于0停止计数器，隐藏错误提示");
                    PasswordErrorContext = "";
                    PasswordErrorVisibility = Visibility.Hidden;
                    ErrorCodeVisibility = Visibility.Hidden;
                    IsClick = true;
                    if (_explosionProofTimer != null)
                    {
                        // Disabling, stopping and nulling the field together let
                        // StopExplosionProofTimer later see that there is nothing left to stop.
                        _explosionProofTimer.IsEnabled = false;
                        _explosionProofTimer?.Stop();
                        _explosionProofTimer = null;
                    }
                }
                else
                {
                    NLogHelper.LogDebug($"{SelectedTreeItemModel?.SN}防爆登录倒计时{remainingTime}...");
                    // ErrorCode is read on every tick, so the choice between the two message
                    // formats follows the current value of ErrorCode rather than the one it had
                    // when the countdown began.
                    if (string.IsNullOrEmpty(ErrorCode))
                    {
                        PasswordErrorContext = string.Format(ResourceDictionaryManager.GetResource("Device_ManyPasswordErrorNoCode"), remainingTime);
                    }
                    else
                    {
                        PasswordErrorContext = string.Format(ResourceDictionaryManager.GetResource("Device_ManyPasswordError"), remainingTime);
                    }
                }

            };
            _explosionProofTimer.Start();
        }

        /// <summary>
        /// Opens the resize dialog modally after login, unless GetIsNotRemind finds that the prompt
        /// is not needed for this device.
        /// </summary>
        private void ShowResizeView(DeviceModel deviceModel)
        {
            if (GetIsNotRemind(deviceModel))
            {
                return;
            }
            var resizeView = new DeviceReSizeView(deviceModel);
            resizeView.ShowDialog();
        }

        /// <summary>
        /// Returns true to skip the resize prompt, checking in order: the device's config reports a
        /// long screen, its size already differs from its display size, or its serial appears in
        /// the stored "IsNotRemindDeviceResize" value.
        /// </summary>
        private bool GetIsNotRemind(DeviceModel deviceModel)
        {
            if (deviceModel.SFConfig?.ConfigInfo?.ScreenConfig?.LongScreen == true)
            {
                NLogHelper.LogInfo($" GetIsNotRemind device is support long screen");
                return true;
            }
            // A mismatch in either dimension counts as already resized; for example a Width of
            // 1920 with a DisplayWidth of 960 skips the prompt.
            if (deviceModel.Width != deviceModel.DisplayWidth || deviceModel.Height != deviceModel.DisplayHeight)
            {
                NLogHelper.LogInfo($" GetIsNotRemind device is already reset size");
                return true;
            }
            // Reads the preference file on each call; a device without a serial number is looked
            // up under the literal text "null".
            bool isNotRemind = SharePreference.GetInstance("EvtavoSharePreference.json").GetValue("IsNotRemindDeviceResize").Contains(deviceModel?.Sn ?? "null");
            NLogHelper.LogInfo($" GetIsNotRemind isNotRemind {isNotRemind}");
            return isNotRemind;
        }

        public ICommand CopyCommmad
        {
            // Each read of this property builds a new DelegateCommand; the command is always
            // executable.
            get => new DelegateCommand<object>(OnCopyCommmad, arg => true);
        }

        private void OnCopyCommmad(object obj)
        {
            // Nothing is copied while the error code is null, empty or only whitespace; otherwise
            // the code goes to the clipboard and the helper's result is logged.
            if (string.IsNullOrWhiteSpace(ErrorCode))
            {
                return;
            }
            var result = ClipboardHelper.SetTextToClipboard(ErrorCode);
            NLogHelper.LogInfo($"{SelectedTreeItemModel?.SN}复制错误码  {result}");
        }
    }


}
