/*
 * A dialog view model that reads and writes a public SDK endpoint: an IP, a port and a
 * server/client mode chosen from a two-entry list. Loading the window stores it and fetches the
 * current values through PartialUpdateService. The fetched values go into both the editable
 * properties and their "Back" copies. Property-change handling compares the two sets to enable the
 * button, and Confirm sends the edited values back. On success it shows a result message and
 * closes the window kept from the load.
 */
using brireria.Core.Device.Model.Device;
using Brireria.Core.Device.Model.JTTraffic;
using brireria.Core.Device.Model.Protocol;
using Brireria.Bll.JTTraffic;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.Core.Program.Models.JsonModel;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Log;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace Brireria.UI.Toolsmenu.ViewModel
{
	public class PublicSDKViewModel : UiDeviceSelectedViewModel
    {
        #region Fields

        private DeviceModel _currentDeviceModel;
        private int _batchCount;
        public string _sn;
        private Window _win;
        private bool _isOperateComplete;

        #endregion Fields

        #region Properties

        public DeviceModel CurrentDeviceModel
        {
            get => _currentDeviceModel;
            set => SetProperty(ref _currentDeviceModel, value);
        }

        #endregion Properties

        /// <summary>
        /// Only tree nodes that are devices replace CurrentDeviceModel; selecting any other node
        /// logs and keeps the previous device.
        /// </summary>
        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {
            if (model is TreeDeviceItemModel device)
            {
                NLogHelper.LogDebug("设备切换为" + device.Name);
                CurrentDeviceModel = device.DeviceModel;
            }
            else
            {
                NLogHelper.LogDebug("非设备不处理");
            }
        }

        public PublicSDKViewModel() : base(true)
        {

            this.Loaded = new DelegateCommand<object>(p => OnLoad(p), (p) => true);

            this.ConfirmCmd = new DelegateCommand<object>(p => OnConfirm(p), p => true);

            this.CancelCmd = new DelegateCommand<object>(p => OnCancel(p), p => true);
            // Besides filling the list, GetSysLogLevel writes _level directly to the client entry
            // ("1"), so Level starts on client without raising a change notification.
            _levelList = new ObservableCollection<MemberValue>(GetSysLogLevel());



        }

        private bool isBtnEnabled;

        public bool IsbtnEnabled
        {
            get { return this.isBtnEnabled; }
            set
            {
                this.SetProperty(ref isBtnEnabled, value);
            }
        }

        /// <summary>
        /// Runs after the base notification for every property, but only edits of IPstr, Port or
        /// Level re-evaluate the button; assigning a Back property alone does not.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == nameof(IPstr) || e.PropertyName == nameof(Port) || e.PropertyName == nameof(Level))
            {
                // The button is enabled while any edited value differs from the copy taken at
                // load. After GetSetting, Level and LevelBack hold the same list entry. Picking
                // server and then client again therefore disables the button once more.
                if (this.IPBack != this.IPstr || this.PortBack != this.Port || this.LevelBack != this.Level)
                {
                    IsbtnEnabled = true;
                }
                else
                {
                    IsbtnEnabled = false;
                }
            }
        }

        private string _iPstr;

        public string IPstr
        {
            get { return this._iPstr; }
            set
            {
                this.SetProperty(ref _iPstr, value);
            }
        }

        private string _iPBack;
        public string IPBack
        {
            get { return this._iPBack; }
            set
            {
                this.SetProperty(ref _iPBack, value);
            }
        }

        private int _port;

        public int Port
        {
            get { return this._port; }
            set
            {
                this.SetProperty(ref _port, value);
            }
        }
        private int _portBack;

        public int PortBack
        {
            get { return this._portBack; }
            set
            {
                this.SetProperty(ref _portBack, value);
            }
        }


        private ObservableCollection<MemberValue> _levelList;

        public ObservableCollection<MemberValue> LevelList
        {
            get { return _levelList; }
            set
            {
                this.SetProperty(ref this._levelList, value);
            }
        }

        private MemberValue _level = new MemberValue();

        public MemberValue Level
        {
            get { return _level; }
            set
            {
                this.SetProperty(ref this._level, value);
            }
        }

        private MemberValue _levelBack = new MemberValue();

        public MemberValue LevelBack
        {
            get { return _levelBack; }
            set
            {
                this.SetProperty(ref this._levelBack, value);
            }
        }

        /// <summary>
        /// Svalue is the wire value later parsed into PublicSdk.IsClient: "0" for server, "1" for
        /// client. The display text comes from resources.
        /// </summary>
        public ObservableCollection<MemberValue> GetSysLogLevel()
        {
            ObservableCollection<MemberValue> memberValues = new ObservableCollection<MemberValue>();
            memberValues.Add(new MemberValue() { Member = ResourceDictionaryManager.GetResource("Debugging_Server"), Svalue = "0" });
            memberValues.Add(new MemberValue() { Member = ResourceDictionaryManager.GetResource("Debugging_Client"), Svalue = "1" });

            _level = memberValues.FirstOrDefault(t => t.Svalue == "1");
            return memberValues;
        }

        public ICommand ConfirmCmd { get; set; }
        public ICommand CancelCmd { get; set; }

        /// <summary>
        /// 窗口加载完毕时
        /// </summary>
        public ICommand Loaded { get; set; }

        /// <summary>
        /// Returns false when SFConfig or ZipRunningLog is missing; otherwise it returns the sysLog
        /// flag of ZipRunningLog.
        /// </summary>
        private bool IsSupport(DeviceModel screenProtoModel)
        {
            bool result = false;
            if (screenProtoModel.SFConfig == null || null == screenProtoModel.SFConfig.ConfigInfo.ZipRunningLog)
            {
                result = false;
            }
            else
            {
                if (screenProtoModel.SFConfig.ConfigInfo.ZipRunningLog.sysLog != null)
                {
                    result = screenProtoModel.SFConfig.ConfigInfo.ZipRunningLog.sysLog;
                }
            }

            return result;
        }

        public void OnConfirm(object obj)
        {

            // CheckUserInput returns true unconditionally, so every confirm sends the current
            // values.
            if (CheckUserInput())
            {
                SetSetting();
            }
        }
        /// <summary>
        /// The command parameter is expected to be the dialog window; with null nothing is closed.
        /// </summary>
        public void OnCancel(object obj)
        {
            if (obj != null)
            {
                Window win = obj as Window;
                win.Close();
            }
        }
        /// <summary>
        /// The window is kept in _win so a successful SetSetting can close it from its callback.
        /// </summary>
        public void OnLoad(object obj)
        {
            if (obj != null)
            {
                Window win = obj as Window;
                _win = win;
            }

            GetSetting();
        }
        private bool CheckUserInput()
        {

            return true;
        }

        private void GetSetting()
        {
            // The result arrives through a callback; a null result, a failed result or empty Data
            // all fall through to the failure log.
            PartialUpdateService.Instance.GetPublicSDK((result) =>
            {
                if (result != null && result.IsSuccess)
                {
                    var recvData = result.Data;
                    if (recvData != null)
                    {
                        // The bound properties are set through Dispatcher.Invoke so the UI thread
                        // applies them. Invoke waits, so the log below already sees the new
                        // values.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Each pair gets the same value, so the button logic sees no
                            // difference right after loading. IsClient is matched by its text
                            // form: IsClient 1 gives "1" and selects the client entry.
                            LevelBack = Level = LevelList.FirstOrDefault(t => t.Svalue == recvData.IsClient.ToString());
                            IPstr= IPBack = recvData.IP;
                            Port = PortBack = recvData.Port;

                        });

                        NLogHelper.LogDebug($"获取公共SDK配置成功{IPstr};{Port};");
                        return;
                    }

                }

                NLogHelper.LogDebug("获取公共SDK配置失败");

            });
        }
        private void SetSetting()
        {

            PublicSdk publicSdk = new PublicSdk()
            {
                IsClient= int.Parse(Level.Svalue),
                IP = IPstr, 
                Port = Port,
            };

            PartialUpdateService.Instance.SetPublicSDK(publicSdk, (result) =>
            {
                if (result != null && result.IsSuccess)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), UI.Common.Enum.ResultType.Success);
                    // Closes the window stored by OnLoad. If the load received no window, _win is
                    // null and the dialog stays open.
                    OnCancel(_win);

                    return ;
                }
                //设置失败
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetFailedTip"), UI.Common.Enum.ResultType.Error);

            });
        }




    }
}
