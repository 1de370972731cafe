/*
 * Backs a device login page. When the device tree selection changes, it shows, updates or closes a
 * separate login window, depending on whether the chosen item is a device that is online but not
 * logged in and whether that device is auto-logging in. Five commands each set their own check
 * flag true and the other four false, then swap the page image. The login window lives in _win:
 * ShowOrUpdateLoginWindow and UpdateWindow reuse it while loaded or create a new one, and
 * CloseWindow and OnUnLoad dispose of it. Auto-login results arrive through a callback that is
 * marshalled to the UI dispatcher before it touches the window or properties.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Bll;
using Brireria.Bll.Device;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Device.View;
using brireria.Core.Device.Model.Device;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Brireria.UI.Device.ViewModel
{
    /// <summary>
    /// LoginPage2窗口
    /// </summary>
    public class LoginPage2ViewModel : UiDeviceSelectedViewModel
    {
        /// <summary>
        /// 登录界面
        /// </summary>
        public LoginPage _win;
        /// <summary>
        /// Image bound to the page; it stays null until one of the five command handlers assigns a
        /// resource image.
        /// </summary>
        private ImageSource _pagePath;//页面图片
        /// <summary>
        /// The five check flags below act as a radio group for the page's tab-like buttons; each
        /// command handler writes all five together.
        /// </summary>
        private bool _scheduleBtnCheck;
        private bool _monitoringBtnCheck;
        private bool _realTimeDebuggingCheck;
        private bool _protocolDebuggingCheck;
        /// <summary>
        /// Set from the device's product name in OnTreeItemSelectChanged, so the protocol debugging
        /// button is only offered for matching products.
        /// </summary>
        private bool _isShowProtocolDebugging;//是否显示协议调试
        private string _selectedDeviceName;//选中的设备名称
        private bool _isAutoLogining;//自动登录

        public LoginPage2ViewModel()
            : base(true)
        {
        }
        /// <summary>
        /// 页面图片
        /// </summary>
        public ImageSource PagePath
        {
            get
            {
                return _pagePath;
            }
            set
            {
                SetProperty(ref _pagePath, value);
            }
        }
        /// <summary>
        /// Starts true so the terminal management button appears selected before any command has
        /// run, matching the state OnUCTerminalManage would set.
        /// </summary>
        private bool _programBtnCheck = true;
        /// <summary>
        /// 节目按键是否被选中
        /// </summary>
        public bool ProgramBtnCheck
        {
            get
            {
                return _programBtnCheck;
            }
            set
            {
                SetProperty(ref _programBtnCheck, value);
            }
        }
        /// <summary>
        /// 日程按键是否被选中
        /// </summary>
        public bool ScheduleBtnCheck
        {
            get
            {
                return _scheduleBtnCheck;
            }
            set
            {
                SetProperty(ref _scheduleBtnCheck, value);
            }
        }
        /// <summary>
        /// 监控按键是否被选中
        /// </summary>
        public bool MonitoringBtnCheck
        {
            get
            {
                return _monitoringBtnCheck;
            }
            set
            {
                SetProperty(ref _monitoringBtnCheck, value);
            }
        }
        /// <summary>
        /// 实时调试是否被选中
        /// </summary>
        public bool RealTimeDebuggingCheck
        {
            get
            {
                return _realTimeDebuggingCheck;
            }
            set
            {
                SetProperty(ref _realTimeDebuggingCheck, value);
            }
        }
        /// <summary>
        /// 协议调试是否被选中
        /// </summary>
        public bool ProtocolDebuggingCheck
        {
            get
            {
                return _protocolDebuggingCheck;
            }
            set
            {
                SetProperty(ref _protocolDebuggingCheck, value);
            }
        }
        /// <summary>
        /// 控制协议调试界面是否被显示
        /// </summary>
        public bool IsShowProtocolDebugging
        {
            get
            {
                return _isShowProtocolDebugging;
            }
            set
            {
                SetProperty(ref _isShowProtocolDebugging, value);
            }
        }

        /// <summary>
        /// 点击终端管理按钮
        /// </summary>
        public ICommand UCTerminalManage
        {
            get
            {
                // Each read of the property builds a new DelegateCommand whose can-execute check
                // always returns true, so the button is never disabled by this command.
                return new DelegateCommand<object>((obj) =>
                {
                    OnUCTerminalManage(obj);
                }, (arg) => { return true; });
            }
        }
        /// <summary>
        /// Also called directly with null from OnTreeItemSelectChanged as the default page for
        /// devices whose product name does not contain "jt".
        /// </summary>
        private void OnUCTerminalManage(object obj)
        {
            ProgramBtnCheck = true;
            ScheduleBtnCheck = false;
            MonitoringBtnCheck = false;
            RealTimeDebuggingCheck = false;
            ProtocolDebuggingCheck = false;
            //显示页面图片
            PagePath = ResourceDictionaryManager.GetResourceObj<ImageSource>("DefaultLogoImagePath1");
        }
        /// <summary>
        /// 点击日程管理按钮
        /// </summary>
        public ICommand ScheduleManage
        {
            get
            {
                return new DelegateCommand<object>((obj) =>
                {
                    OnScheduleManage(obj);
                }, (arg) => { return true; });
            }
        }
        private void OnScheduleManage(object obj)
        {
            ProgramBtnCheck = false;
            ScheduleBtnCheck = true;
            MonitoringBtnCheck = false;
            RealTimeDebuggingCheck = false;
            ProtocolDebuggingCheck = false;
            //显示页面图片
            PagePath = ResourceDictionaryManager.GetResourceObj<ImageSource>("DefaultLogoImagePath2");
        }
        /// <summary>
        /// 设置
        /// </summary>
        public ICommand UCSettings
        {
            get
            {
                return new DelegateCommand<object>((obj) =>
                {
                    OnUCSettings(obj);
                }, (arg) => { return true; });
            }
        }
        /// <summary>
        /// Despite the settings command name, this selects the monitoring flag and the third logo
        /// image.
        /// </summary>
        private void OnUCSettings(object obj)
        {
            NLogHelper.LogDebug("切换监控");

            ProgramBtnCheck = false;
            ScheduleBtnCheck = false;
            MonitoringBtnCheck = true;
            RealTimeDebuggingCheck = false;
            ProtocolDebuggingCheck = false;
            //显示页面图片
            PagePath = ResourceDictionaryManager.GetResourceObj<ImageSource>("DefaultLogoImagePath3");
        }
        /// <summary>
        ///协议调试命令
        /// </summary>
        public ICommand ProtocolDebuggingCommand
        {
            get
            {
                return new DelegateCommand<object>((obj) =>
                {
                    OnProtocolDebuggingCommand(obj);
                }, (arg) => { return true; });
            }
        }
        /// <summary>
        /// Also called with null from OnTreeItemSelectChanged as the default page for products
        /// whose name contains "jt".
        /// </summary>
        private void OnProtocolDebuggingCommand(object obj)
        {
            NLogHelper.LogDebug("切换协议调试");
            ProgramBtnCheck = false;
            ScheduleBtnCheck = false;
            MonitoringBtnCheck = false;
            RealTimeDebuggingCheck = false;
            ProtocolDebuggingCheck = true;
            //显示页面图片
            PagePath = ResourceDictionaryManager.GetResourceObj<ImageSource>("DefaultLogoImagePath4");
        }
        /// <summary>
        ///实时调试命令
        /// </summary>
        public ICommand RealTimeDebuggingCommand
        {
            get
            {
                return new DelegateCommand<object>((obj) =>
                {
                    OnRealTimeDebuggingCommand(obj);
                }, (arg) => { return true; });
            }
        }
        private void OnRealTimeDebuggingCommand(object obj)
        {
            NLogHelper.LogDebug("切换实时调试");
            ProgramBtnCheck = false;
            ScheduleBtnCheck = false;
            MonitoringBtnCheck = false;
            RealTimeDebuggingCheck = true;
            ProtocolDebuggingCheck = false;
            //显示页面图片
            PagePath = ResourceDictionaryManager.GetResourceObj<ImageSource>("DefaultLogoImagePath5");
        }

        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {
            // The cast yields null for group nodes and any other non-device item, which routes to
            // the else branch that closes the window.
            var currentdeviceModel = model as TreeDeviceItemModel;//点击到的对象是不是设备，如果是设备就弹出登录界面，分组就关掉登录界面
            if (currentdeviceModel != null)
            {
                NLogHelper.LogDebug($"切换到设备{model?.Name},状态:{model?.Status}");
                // Any status other than OnlineNotLogged, for example offline or already logged in,
                // means no login is needed, so the window is closed and nothing else runs.
                if (currentdeviceModel.Status != DeviceStatus.OnlineNotLogged)
                {
                    CloseWindow();
                    return;
                }
                SelectedDeviceName = currentdeviceModel.Name; //选择框显示当前设备名称


                // A false return means no auto-login is in progress, so the window is shown at
                // once. A true return marks IsAutoLogining and defers to the callback: on failure
                // it shows the login window, on success it raises OnLoginSuccess. The "loginPage"
                // argument is passed through unchanged.
                if (!DeviceListService.Instance.CheckDeviceIsAutoLoginingAndCallback(currentdeviceModel.SN, (success) =>
                {
                    NLogHelper.LogDebug($"设备{currentdeviceModel.Name}是自动登录{success}");

                    //在UI线程修改属性，避免页面异常卡顿
                    TaskAsyncHelper.ToUiDispatcher(() =>
                    {
                        if (!success)
                        {
                            ShowOrUpdateLoginWindow(currentdeviceModel);
                        }
                        else
                        {
                            IsAutoLogining = true;
                            OnLoginSuccess?.Invoke();
                        }
                    });


                }, "loginPage"))//获取当前设备是不是正在自动登录
                {
                    NLogHelper.LogDebug("设备" + currentdeviceModel.Name + "不是自动登录，显示登录界面");//可能已经登录过了或者设备已经是登录的自动登录的状态了
                    ShowOrUpdateLoginWindow(currentdeviceModel);
                }
                else
                {
                    IsAutoLogining = true;
                }
                // Runs after either login branch, so the default page is chosen even while
                // auto-login is pending. Contains with OrdinalIgnoreCase means a product name such
                // as "ABC-JT10" selects protocol debugging.
                if (currentdeviceModel.DeviceModel != null && currentdeviceModel.DeviceModel.Status == DeviceStatus.OnlineNotLogged)
                {
                    if (currentdeviceModel.DeviceModel.ProductName.Contains("jt", StringComparison.OrdinalIgnoreCase))
                    {
                        IsShowProtocolDebugging = true;
                        OnProtocolDebuggingCommand(null);//默认显示协议调试
                    }
                    else
                    {
                        IsShowProtocolDebugging = false;
                        OnUCTerminalManage(null);//默认显示终端管理
                    }
                }
            }
            else
            {
                NLogHelper.LogDebug("切换到分组:" + model?.Name);
                CloseWindow();
            }
        }

        /// <summary>
        /// A loaded window is only renamed, so repeated selections never stack windows. Otherwise a
        /// new one is created only if the current selection is still a device, which covers a
        /// deferred auto-login failure arriving after the user moved to a group.
        /// </summary>
        private void ShowOrUpdateLoginWindow(TreeDeviceItemModel currentdeviceModel)
        {
            if (_win != null && _win.IsLoaded)
            {
                _win.UpdateDeviceName(currentdeviceModel.Name);
                return;
            }
            if (!(SelectedTreeItemModel is TreeDeviceItemModel))
            {
                NLogHelper.LogInfo("LoginPage2ViewModel current item is Group");
                return;
            }

            // UpdateWindow names the window from _selectedDeviceName, which
            // OnTreeItemSelectChanged set before this call, rather than from currentdeviceModel.
            UpdateWindow();
        }

        /// <summary>
        /// Closing here keeps the login window from outliving the page that owns it.
        /// </summary>
        public override void OnUnLoad()
        {
            base.OnUnLoad();
            CloseWindow();
        }
        /// <summary>
        /// 当前选中的设备名称
        /// </summary>

        public string SelectedDeviceName
        {
            get { return _selectedDeviceName; }
            set
            {
                SetProperty(ref _selectedDeviceName, value);
            }
        }
        /// <summary>
        /// 是否正在自动登录
        /// </summary>

        public bool IsAutoLogining
        {
            get { return _isAutoLogining; }
            set
            {
                SetProperty(ref _isAutoLogining, value);
            }
        }
        /// <summary>
        /// 登录成功后续进行的操作
        /// </summary>
        public Action OnLoginSuccess { get; set; }




        /// <summary>
        /// 登录界面-更新窗口
        /// </summary>
        public void UpdateWindow()
        {
            // Showing the manual login window means auto-login is no longer in progress, so the
            // flag is cleared first.
            IsAutoLogining = false;
            if (_win != null)
            {
                // A window that was closed by the user is no longer loaded, so it is replaced by a
                // new instance rather than reused. The null and not-loaded branches both create,
                // name, own and show a fresh window.
                if (_win.IsLoaded)
                {
                    _win.UpdateDeviceName(_selectedDeviceName);
                }
                else
                {
                    _win = new LoginPage();
                    _win.UpdateDeviceName(_selectedDeviceName);
                    _win.Owner = Application.Current.MainWindow;
                    _win.Show();
                }
            }
            else
            {
                _win = new LoginPage();
                _win.UpdateDeviceName(_selectedDeviceName);
                _win.Owner = Application.Current.MainWindow;
                _win.Show();
            }
            // 设置登录界面的父窗口为当前UC界面的父窗口
            _win.Owner = Application.Current.MainWindow;
            // 确保新窗口显示在最前面
            _win.Activate();
        }
        /// <summary>
        /// 关闭登录界面
        /// </summary>
        public void CloseWindow()
        {
            // Setting _win to null after Close lets the next ShowOrUpdateLoginWindow create a new
            // window, and a second call to CloseWindow does nothing.
            if (_win != null)
            {
                _win.Close();
                _win = null;
            }
        }

    }
}
