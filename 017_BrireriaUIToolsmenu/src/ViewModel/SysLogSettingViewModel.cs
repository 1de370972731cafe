/*
 * Lets the user read and change a device's system log configuration from a dialog. When the view's
 * Loaded command fires, OnLoad keeps the window and asks LogService for the current config. The
 * reply callback copies the path, mode, level and size limits into bindable properties. The
 * Confirm command rebuilds Mode from the two checkboxes and validates the input. Only input that
 * passes is sent to LogService as a SetSysLogConfigPara, and the reply is shown as a success or
 * error toast. Tree selection changes update CurrentDeviceModel when a device node is picked.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device.Log;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Device.Log.Model;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;


namespace Brireria.UI.Toolsmenu.ViewModel
{
    public class SysLogSettingViewModel  : UiDeviceSelectedViewModel
    {
        #region 设备相关属性
        /// <summary>
        /// Replaced only when a device node is selected in the tree.
        /// </summary>
        private DeviceModel _currentDeviceModel;

        /// <summary>
        /// 当前选中设备的数据模型
        /// </summary>
        public DeviceModel CurrentDeviceModel
        {
            get => _currentDeviceModel;
            set => this.SetProperty(ref _currentDeviceModel, value);
        }

        #endregion


        private int _batchCount;
        public string _sn;

        private Window _win;
        private bool _isOperateComplete;
        /// <summary>
        /// Only device nodes change CurrentDeviceModel; any other tree item is logged and leaves
        /// the previously selected device in place.
        /// </summary>
        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {
            if (model is TreeDeviceItemModel deviceModel)
            {
                NLogHelper.LogDebug("设备切换为" + deviceModel.Name);
                CurrentDeviceModel = deviceModel.DeviceModel;

            }
            else
            {
                NLogHelper.LogDebug("非设备不处理");
            }
        }

        /// <summary>
        /// All three commands can always execute. The level list is built once here, so setproperty
        /// can later match a level code read from the device against its entries.
        /// </summary>
        public SysLogSettingViewModel():base()
        {
            Loaded = new DelegateCommand<object>(OnLoad, (arg) =>
            {
                return true;
            });
            ConfirmCmd = new DelegateCommand<object>(OnConfirm, (arg) =>
            {
                return true;
            });
            CancelCmd = new DelegateCommand<object>(OnCancel, (arg) =>
            {
                return true;
            });

            _levelList = new ObservableCollection<MemberValue>(GetSysLogLevel());
        }

        /// <summary>
        /// Each entry pairs a localized label with the single-letter code that setproperty matches
        /// on load and SetSysLogSetting sends on confirm.
        /// </summary>
        public ObservableCollection<MemberValue> GetSysLogLevel()
        {
            return new ObservableCollection<MemberValue> {
                new MemberValue(){Member = $"V({ResourceDictionaryManager.GetResource("TX_Detailed")})",Svalue="V"},
                new MemberValue(){Member = $"D({ResourceDictionaryManager.GetResource("TX_Debugging")})",Svalue="D"},
                new MemberValue(){Member = $"I({ResourceDictionaryManager.GetResource("TX_Info")})",Svalue="I"},
                new MemberValue(){Member = $"W({ResourceDictionaryManager.GetResource("DialogTitle_Warning")})",Svalue="W"},
                new MemberValue(){Member = $"E({ResourceDictionaryManager.GetResource("DialogTitle_Error")})",Svalue="E"},
                new MemberValue(){Member = $"F({ResourceDictionaryManager.GetResource("TX_FatalError")})",Svalue="F"},
                new MemberValue(){Member = $"S({ResourceDictionaryManager.GetResource("TX_Silent")})",Svalue="S"},
                };
        }

        /// <summary>
        /// 确认设置
        /// </summary>
        public ICommand ConfirmCmd { get; set; }
        /// <summary>
        /// 取消
        /// </summary>
        public ICommand CancelCmd { get; set; }
        /// <summary>
        /// 加载完成事件
        /// </summary>
        public ICommand Loaded { get; set; }
        /// <summary>
        /// A missing SFConfig or ZipRunningLog gives false, and so does a null sysLog value;
        /// otherwise the device's own sysLog flag is returned.
        /// </summary>
        private bool IsSupport(DeviceModel screenProtoModel)
        {
            var isSupportSysLog = false;
            if (screenProtoModel.SFConfig == null || screenProtoModel.SFConfig.ConfigInfo.ZipRunningLog == null)
            {
                isSupportSysLog = false;
            }
            else if (screenProtoModel.SFConfig.ConfigInfo.ZipRunningLog.sysLog != null)
            {
                isSupportSysLog = screenProtoModel.SFConfig.ConfigInfo.ZipRunningLog.sysLog;
            }
           
            return isSupportSysLog;
        }

        /// <summary>
        /// When validation fails, nothing is sent and no message is shown. CheckUserInput also
        /// rewrites Mode, so it must run before SetSysLogSetting reads Mode.
        /// </summary>
        public void OnConfirm(object obj)
        {
            
                if (CheckUserInput())
                {
                    SetSysLogSetting();

                }
        }
        public void OnCancel(object obj)
        {
            if (obj != null)
            {
                (obj as Window).Close();
            }
        }
        /// <summary>
        /// The command parameter is taken to be the hosting window and is kept in _win. The config
        /// request is made whether or not a window was passed.
        /// </summary>
        public void OnLoad(object obj)
        {
            if (obj != null)
            {
                var win = obj as Window;
                _win = win;
            }
            GetSysLogSetting();
        }
        /// <summary>
        /// A null config leaves every property unchanged. Mode is matched by substring, so
        /// "android,kernel" ticks both boxes. A level code that is not in LevelList makes Level
        /// null, which CheckUserInput then rejects.
        /// </summary>
        private void setproperty(SysLogConfigPara config)
        {
            if (config == null)
            {
                return;
            }
            BasePath = config.BasePath;
            Mode = config.Mode;
            if (Mode.Contains("android"))
            {
                IsAndroidChecked = true;
            }
            if (Mode.Contains("kernel"))
            {
                IsKernalChecked = true;
            }
            Level = LevelList.FirstOrDefault(t => t.Svalue == config.Level);
            TotalLimitSize = config.TotalLimitSize;
            SingleLimitSize = config.SingleLimitSize;

        }
        /// <summary>
        /// Rebuilds Mode from the checkboxes. It returns false if no box is ticked, no level is
        /// chosen, either size is above 1024, or the single size is above the total. For example, a
        /// total of 500 with a single size of 600 fails, while 1024 with 512 passes.
        /// </summary>
        private bool CheckUserInput()
        {
            Mode = "";
            if (IsAndroidChecked)
            {
                Mode = "android";
            }
            if (IsKernalChecked)
            {
                Mode = "kernel";
            }
            // Checked last so that, when both boxes are ticked, the combined value replaces the
            // single value set just above.
            if (IsKernalChecked && IsAndroidChecked)
            {
                Mode = "android,kernel";
            }
            if(Mode == "")
            {
                return false;
            }
            if(Level == null || Level.Svalue =="")
            {
                return false;
            }
            if(TotalLimitSize>1024)
            {
                return false;
            }
            if(SingleLimitSize>1024)
            {
                return false;
            }
            if(SingleLimitSize>TotalLimitSize)
            {
                return false;
            }


            return true;
        }
        /// <summary>
        /// The properties are filled in from the callback, not when this method returns. On failure
        /// they keep their current values and only a debug line is logged.
        /// </summary>
        private void GetSysLogSetting()
        {
            LogService.Instance.GetSysLogConfig((result) => {
                if (result.IsSuccess)
                {
                    NLogHelper.LogDebug("获取日志配置成功");
                    var data = result.Data;
                    setproperty(data);
                }
                else
                {
                    NLogHelper.LogDebug("获取日志配置失败");
                }
            });
        }
        /// <summary>
        /// Level.Svalue is read without a null check, so this relies on CheckUserInput having
        /// already rejected a null Level.
        /// </summary>
        private void SetSysLogSetting()
        {
            var config = new SetSysLogConfigPara()
            {
                BasePath = BasePath,
                Mode = Mode,
                Level = Level.Svalue,
                TotalLimitSize=TotalLimitSize,
                SingleLimitSize=SingleLimitSize
            };
            LogService.Instance.SetSysLogConfig(config,(result) => {
                if (result.IsSuccess)
                {
                    NLogHelper.LogDebug("设置日志配置成功");
                    ResultBox.Instance.ShowResult("设置日志配置成功", ResultType.Success, 3);
                }
                else
                {
                    ResultBox.Instance.ShowResult("设置日志配置失败", ResultType.Error, 3);
                    NLogHelper.LogDebug("设置日志配置失败");
                }
            });
        }

        #region 属性
      private string _basePath;

        public string BasePath
        {
            get { return _basePath; }
            set { SetProperty<string>(ref _basePath, value); }
        }

        private string _mode;

        public string Mode
        {
            get { return _mode; }
            set { SetProperty<string>(ref _mode, value); }
        }

        private ObservableCollection<MemberValue> _levelList;

        public ObservableCollection<MemberValue> LevelList
        {
            get { return _levelList; }
            set { SetProperty<ObservableCollection<MemberValue>>(ref _levelList, value); }
        }

        /// <summary>
        /// Starts as an empty MemberValue rather than null, so bindings have an object before
        /// setproperty picks a list entry.
        /// </summary>
        private MemberValue _level = new MemberValue();

        public MemberValue Level
        {
            get { return _level; }
            set { SetProperty<MemberValue>(ref _level, value); }
        }

        private int _totalLimitSize;

        public int TotalLimitSize
        {
            get { return _totalLimitSize; }
            set { SetProperty<int>(ref _totalLimitSize, value); }
        }

        private int _singleLimitSize;

        public int SingleLimitSize
        {
            get { return _singleLimitSize; }
            set { SetProperty<int>(ref _singleLimitSize, value); }
        }

        private bool _isAndroidChecked;

        public bool IsAndroidChecked
        {
            get { return _isAndroidChecked; }
            set { SetProperty<bool>(ref _isAndroidChecked, value); }
        }

        private bool _isKernalChecked;

        public bool IsKernalChecked
        {
            get { return _isKernalChecked; }
            set { SetProperty<bool>(ref _isKernalChecked, value); }
        }

        #endregion
    }

}
