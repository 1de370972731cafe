/*
 * Keeps device-monitoring and program-abnormality lists for a settings page, each with a snapshot
 * copy that is rebuilt when its expander opens. Every collection property replaces the whole
 * instance and raises a change notification under its own name. When a program or device expander
 * opens, its command handler copies the current live list into the matching Temp list. If that
 * list is null or empty, the handler instead sets the expander flag back to false. The live lists
 * are filled by callers, so the Temp lists only show what they held at the last opening.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Uitls.Models;
using Brireria.UI.MonitorControl.Models;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.ViewModel.Home.SettingItem
{
    public class ErrorInfoViewModelBase : ViewModelBase
    {
        #region 属性
        /// <summary>
        /// Starts as an empty collection, so OnDeviceOpened sees a count of zero, not null, before
        /// anything is assigned.
        /// </summary>
        private ObservableCollection<MonitorDeviceInfo> _monitorDeviceInfos = new ObservableCollection<MonitorDeviceInfo>();
        /// <summary>
        /// 监测设备msg
        /// </summary>
        public ObservableCollection<MonitorDeviceInfo> MonitorDeviceInfos
        {
            get { return _monitorDeviceInfos; }
            // Replaces the reference and raises the notification even when the same instance is
            // assigned again; items later added to a replaced instance are no longer shown.
            set
            {
                _monitorDeviceInfos = value;
                RaisePropertyChanged("MonitorDeviceInfos");
            }
        }

        /// <summary>
        /// 监测设备临时数据（进入界面获取数据）
        /// </summary>
        private ObservableCollection<MonitorDeviceInfo> _tempMonitorDeviceInfos = new ObservableCollection<MonitorDeviceInfo>();
        /// <summary>
        /// Holds a separate instance built by OnDeviceOpened, so items added to or removed from
        /// MonitorDeviceInfos afterwards do not appear here until the next opening.
        /// </summary>
        public ObservableCollection<MonitorDeviceInfo> TempMonitorDeviceInfos
        {
            get { return _tempMonitorDeviceInfos; }
            set
            {
                _tempMonitorDeviceInfos = value;
                RaisePropertyChanged("TempMonitorDeviceInfos");
            }
        }

        private ObservableCollection<ProgramAbnormalInfo> _programAbnormalInfos = new ObservableCollection<ProgramAbnormalInfo>();
        /// <summary>
        /// 程序 msg
        /// </summary>
        public ObservableCollection<ProgramAbnormalInfo> ProgramAbnormalInfos
        {
            get { return _programAbnormalInfos; }
            set
            {
                _programAbnormalInfos = value;
                RaisePropertyChanged("ProgramAbnormalInfos");
            }
        }

        /// <summary>
        /// Program-side snapshot, rebuilt by OnProgramOpened from ProgramAbnormalInfos in the same
        /// way as the device snapshot.
        /// </summary>
        private ObservableCollection<ProgramAbnormalInfo> _tempProgramAbnormalInfos = new ObservableCollection<ProgramAbnormalInfo>();
        /// <summary>
        /// 程序 临时数据（进入界面获取数据）
        /// </summary>
        public ObservableCollection<ProgramAbnormalInfo> TempProgramAbnormalInfos
        {
            get { return _tempProgramAbnormalInfos; }
            set
            {
                _tempProgramAbnormalInfos = value;
                RaisePropertyChanged("TempProgramAbnormalInfos");
            }
        }


        /// <summary>
        /// 首次启用的数据
        /// </summary>
        private MonitorInfo _firstMonitorInfo;
        public MonitorInfo FirstMonitorInfo
        {
            get { return _firstMonitorInfo; }
            set { SetProperty(ref _firstMonitorInfo, value); }
        }




        private ProgramAbnormalMode _firstAbnormal;
        /// <summary>
        /// 程序页面--- 异常项（数据库）
        /// </summary>
        public ProgramAbnormalMode FirstAbnormal
        {
            get { return _firstAbnormal; }
            set
            {
                _firstAbnormal = value;
                RaisePropertyChanged("FirstAbnormal");
            }
        }

        private ProgramAbnormalMode _secondAbnormal;
        /// <summary>
        /// 程序页面--- 异常项（数据库）
        /// </summary>
        public ProgramAbnormalMode SecondAbnormal
        {
            get { return _secondAbnormal; }
            set
            {
                _secondAbnormal = value;
                RaisePropertyChanged("SecondAbnormal");
            }
        }



        /// <summary>
        /// 程序页面--- 是否显示第3个异常项（数据库）
        /// </summary>
        private bool isShowThirdAbnormal;
        /// <summary>
        /// Defaults to false until a caller sets it.
        /// </summary>
        public bool IsShowThirdAbnormal
        {
            get { return isShowThirdAbnormal; }
            set
            {
                isShowThirdAbnormal = value;
                RaisePropertyChanged("IsShowThirdAbnormal");
            }
        }

        private ObservableCollection<ProgramAbnormalMode> _programAbnormal = new ObservableCollection<ProgramAbnormalMode>();
        /// <summary>
        /// 程序页面---- 异常项
        /// </summary>
        public ObservableCollection<ProgramAbnormalMode> ProgramAbnormals
        {
            get { return _programAbnormal; }
            set
            {
                _programAbnormal = value;
                RaisePropertyChanged("ProgramAbnormals");
            }
        }

        private ProgramMode _selectProgrom;
        /// <summary>
        /// 程序页面 - 当前选中的程序
        /// </summary>
        public ProgramMode SelectProgrom
        {
            get { return _selectProgrom; }
            set
            {
                // A new selection whose Id equals the current non-null Id is ignored, so the old
                // instance stays and no notification is raised. For example, current Id 5 and a
                // different object with Id 5 changes nothing, while assigning null is always
                // stored and raised.
                if (value != null && _selectProgrom != null && _selectProgrom.Id != null && _selectProgrom.Id == value.Id)
                {
                    return;
                }
                _selectProgrom = value;
                RaisePropertyChanged("SelectProgrom");
            }
        }


        private string _firstErrinfo;
        /// <summary>
        /// 首次启用的提示信息
        /// </summary>
        public string FirstErrinfo
        {
            get { return _firstErrinfo; }
            set
            {
                _firstErrinfo = value;
                RaisePropertyChanged("FirstErrinfo");
            }
        }



        /// <summary>
        /// Two-way state of the program expander; OnProgramOpened writes false here to collapse it
        /// again when there is nothing to list.
        /// </summary>
        private bool _programIsOpen;
        /// <summary>
        /// 程序Expander是否展开
        /// </summary>
        public bool ProgramIsOpen
        {
            get { return _programIsOpen; }
            set
            {
                _programIsOpen = value;
                RaisePropertyChanged("ProgramIsOpen");
            }
        }

        /// <summary>
        /// Device expander state, reset to false by OnDeviceOpened when MonitorDeviceInfos is null
        /// or empty.
        /// </summary>
        private bool _deviceIsOpen;
        /// <summary>
        /// 设备Expander是否展开
        /// </summary>
        public bool DeviceIsOpen
        {
            get { return _deviceIsOpen; }
            set
            {
                _deviceIsOpen = value;
                RaisePropertyChanged("DeviceIsOpen");
            }
        }


        #endregion

        #region 命令
        private ICommand _programOpenedCommand;
        /// <summary>
        /// 程序展开时处理命令
        /// </summary>
        public ICommand ProgramOpenedCommand
        {
            get
            {
                // Created lazily on first read and cached, so every read returns the same command
                // instance bound to OnProgramOpened.
                if (_programOpenedCommand == null)
                {
                    _programOpenedCommand = new DelegateCommand<object>(OnProgramOpened);
                }

                return _programOpenedCommand;
            }
        }

        private ICommand _deviceOpenedCommand;
        /// <summary>
        /// 设备展开时处理命令
        /// </summary>
        public ICommand DeviceOpenedCommand
        {
            get
            {
                // Same lazy caching as the program command, bound to OnDeviceOpened.
                if (_deviceOpenedCommand == null)
                {
                    _deviceOpenedCommand = new DelegateCommand<object>(OnDeviceOpened);
                }

                return _deviceOpenedCommand;
            }
        }


        /// <summary>
        /// Ignores its argument and works only from ProgramAbnormalInfos.
        /// </summary>
        public void OnProgramOpened(object obj)
        {
            // With nothing to show, the expander is closed and TempProgramAbnormalInfos keeps
            // whatever the previous opening copied.
            if (ProgramAbnormalInfos == null || ProgramAbnormalInfos.Count == 0)
            {
                ProgramIsOpen = false;
                return;
            }

            // ToArray copies the current item references into a new collection, so three live
            // entries give a snapshot of those same three objects. Later list changes leave the
            // snapshot alone, but edits to a shared item show in both.
            TempProgramAbnormalInfos = new ObservableCollection<ProgramAbnormalInfo>(ProgramAbnormalInfos.ToArray());
        }

        /// <summary>
        /// Device counterpart of OnProgramOpened; its argument is unused.
        /// </summary>
        public void OnDeviceOpened(object obj)
        {

            // A null or empty device list closes the device expander and leaves the previous
            // snapshot unchanged.
            if (MonitorDeviceInfos == null || MonitorDeviceInfos.Count == 0)
            {
                DeviceIsOpen = false;
                return;
            }

            // Builds a new collection from the current item references; assigning it raises
            // TempMonitorDeviceInfos so bindings switch to the new instance.
            TempMonitorDeviceInfos = new ObservableCollection<MonitorDeviceInfo>(MonitorDeviceInfos.ToArray());

        }
        #endregion

    }
}
