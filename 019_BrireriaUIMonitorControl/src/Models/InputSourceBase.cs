/*
 * Backs a WPF panel that shows a device's video input sources and lets the user pick one, change
 * its resolution, refresh rate and scaling, and apply the result. GetInputSourceMode reads the
 * device's configuration and takes one of two chains of asynchronous VideoSourceService callbacks.
 * The V1 chain reads the HDMI config, the internal resolution and, if present, the EDID, then
 * builds the source list. The V2 chain reads the mode, then the full source list. Editable
 * properties compare themselves against a snapshot taken by UpdateOldSourceConfig to drive
 * ApplyEnable. ApplySendCommand sends the edited values down the internal-resolution or HDMI path,
 * and WebSocket subscriptions tied to TreeDeviceModel keep the source states current.
 */
using NodaTime.Extensions;
using NPOI.Util;
using Brireria.Base.Log;
using Brireria.Base.Network.WebSocket;
using Brireria.Base.TrackingPoint;
using Brireria.Base.TrackingPoint.Helper;
using Brireria.Base.TrackingPoint.Models.Enums;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device.Control;
using Brireria.Bll.Device.Monitor;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.MonitorControl.DataConvert;
using Brireria.UI.MonitorControl.View.UserControlView.ControlChildView;
using Brireria.UI.MonitorControl.ViewModel.ControlChildVM;
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
using brireria.Core.Device;
using brireria.Core.Device.Control.VideoSource.Model;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.WebSocketChannel.Model;
using Brireria.Core.Device.WebSocketChannel.Model.ScreenSource;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.Models
{

    /// <summary>
    /// ViewModelBase supplies SetProperty and RaisePropertyChanged, which every bindable property
    /// here uses. Most service replies arrive in callbacks, so a property's value depends on which
    /// request finished last.
    /// </summary>
    public class InputSourceBase : ViewModelBase
    {
        /// <summary>
        /// Snapshot of resolution, rate, width, height and zoom taken by UpdateOldSourceConfig. It
        /// is null until the first snapshot, so the `?? false` in each editing setter keeps
        /// ApplyEnable off before any data has loaded.
        /// </summary>
        private OldInputSourceConfig _oldInputSourceConfig;

        private InputSourceVersion _version;
        private InputSourceType _isTypeChecked;
        private Visibility _isHDMITypeVisible;
        private Visibility _isSetTimeVisible;
        private bool _controlEnable;
        private bool _inputTypeEnable;
        private bool _applyBtnEnable;
        private ErrorUcvm _errorUCViewMode;
        /// <summary>
        /// Taken from the device's VideoScale.FullScreen flag in GetInputSourceMode.
        /// SetInsideScaleState uses it to decide whether zoom may be shown while the internal
        /// source is checked.
        /// </summary>
        private bool _isSupportInputSourceScale;

        /// <summary>
        /// Last V1 HDMI config returned by the device. SetInputSourceModeV1 overwrites only the
        /// mode, source and zoom fields and sends the whole object back, so the other fields keep
        /// the device's values. If the read never succeeded, an empty object is created instead.
        /// </summary>
        private VideoSourceConfigData tempConfigData;

        /// <summary>
        /// Set by CloseSettingDialog just before the dialog's close action runs. It is true after
        /// an internal resolution is applied and false after an HDMI resolution is applied.
        /// </summary>
        public bool IsNeedReload;

        /// <summary>
        /// Written by GetInputSourceInfoList with a copy of the first polled source that matches
        /// the selected index and reports a nonzero width and height.
        /// </summary>
        private VideoSourceInfo customVideoSource;

        /// <summary>
        /// When true, a successful source-list load continues into GetInputSourceConfig to load
        /// resolution or zoom data. When false, V1 loading enables the controls right after
        /// building the list.
        /// </summary>
        public bool HaveSourceConfig { get; set; }

        #region public Property

        /// <summary>
        /// The setter also resets the frame-rate controls on every assignment, even when the
        /// version is unchanged: the read-only text is hidden and the combo box is shown.
        /// </summary>
        public InputSourceVersion Version
        {
            get { return _version; }
            set
            {
                SetProperty<InputSourceVersion>(ref _version, value, true);
                FramStrVis = Visibility.Collapsed;
                FramComboxVis = Visibility.Visible;
            }
        }

        /// <summary>
        /// 输入源模式
        /// </summary>
        public InputSourceType IsTypeChecked
        {
            get { return _isTypeChecked; }
            // Only Manual mode unlocks the source-type controls. Every other value, including an
            // unexpected number cast from a device reply, disables them.
            set
            {
                SetProperty(ref _isTypeChecked, value, true);
                if (value == InputSourceType.Manual)
                {
                    InputTypeEnable = true;
                }
                else
                {
                    InputTypeEnable = false;
                }
            }
        }

        /// <summary>
        /// 是否显示HDMI可变：true表示HDMI优先显示在左侧
        /// </summary>
        public Visibility IsHDMITypeVisible
        {
            get { return _isHDMITypeVisible; }
            set { SetProperty(ref _isHDMITypeVisible, value, true); }
        }

        /// <summary>
        /// 是否显示定时切换
        /// </summary>
        public Visibility IsSetTimeVisible
        {
            get { return _isSetTimeVisible; }
            set { SetProperty(ref _isSetTimeVisible, value, true); }
        }

        /// <summary>
        /// 控件控制是否可用
        /// </summary>
        public bool ControlEnable
        {
            get { return _controlEnable; }
            set { SetProperty(ref _controlEnable, value, true); }
        }

        // <summary>
        /// 模式选择控件是否可用
        /// </summary>
        public bool InputTypeEnable
        {
            get { return _inputTypeEnable; }
            set { SetProperty(ref _inputTypeEnable, value, true); }
        }

        /// <summary>
        /// 应用按钮是否可用
        /// </summary>
        public bool ApplyBtnEnable
        {
            get { return _applyBtnEnable; }
            set { SetProperty(ref _applyBtnEnable, value, true); }
        }

        /// <summary>
        /// 错误提示控件数据模型
        /// </summary>
        public ErrorUcvm ErrorUCViewMode
        {
            get { return _errorUCViewMode; }
            set { SetProperty(ref _errorUCViewMode, value, true); }
        }

        /// <summary>
        /// 控件所关联的设备信息数据模型
        /// </summary>
        private TreeDeviceItemModel _deviceModel;
        /// <summary>
        /// The old model is unsubscribed before the field changes and the new one is subscribed
        /// after. Unsubscribing removes the handlers registered under the "InputSourceChange" key,
        /// so the handlers of only one device stay active. A null old or new model skips its half.
        /// </summary>
        public TreeDeviceItemModel TreeDeviceModel
        {
            get { return _deviceModel; }
            set
            {
                UnRegisterChangeSourceEvent(_deviceModel);
                SetProperty(ref _deviceModel, value, true);
                RegisterChangeSourceEvent(value);
            }
        }


        /// <summary>
        /// 输入源列表模型
        /// </summary>
        private ObservableCollection<InputSourceModel> _inputSourceModels;
        public ObservableCollection<InputSourceModel> InputSourceModels
        {
            get { return _inputSourceModels; }
            set { SetProperty(ref _inputSourceModels, value, true); }
        }

        /// <summary>
        /// 配置的输入源列表模型，配置页面的时间页面会使用到这个列表。InputSourceModels列表在展示过程中引用属性listener会导致后面setVideSourceState时userInternalSource报错，这里需要展示界面的时候再更新列表，另外缓存一份列表值
        /// </summary>
        private ObservableCollection<InputSourceModel> _configInputSourceModels;
        public ObservableCollection<InputSourceModel> ConfigInputSourceModels
        {
            get { return _configInputSourceModels; }
            set { SetProperty(ref _configInputSourceModels, value, true); }
        }

        /// <summary>
        /// 源选择命令
        /// </summary>
        private ICommand _sourceSelectCommand;
        public ICommand SourceSelectCommand
        {

            get
            {
                // Each command is created once on first access and cached. Its can-execute
                // delegate always returns true, so the buttons are never disabled through the
                // command.
                return _sourceSelectCommand = _sourceSelectCommand ?? new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(SelectCommand, arg => true);
            }
        }

        /// <summary>
        /// 输入源类型选择命令
        /// </summary>
        private ICommand _inputSourceModeSelectCommand;
        public ICommand InputSourceModeSelectCommand
        {
            get
            {
                return _inputSourceModeSelectCommand = _inputSourceModeSelectCommand ?? new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(InputModeSelectCommand, arg => true);
            }
        }

        /// <summary>
        /// 输入源时间配置命令
        /// </summary>
        private ICommand _inputSourceTimeCommand;
        public ICommand InputSourceTimeCommand
        {
            get
            {
                return _inputSourceTimeCommand = _inputSourceTimeCommand ?? new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(TimeCommand, arg => true);
            }
        }

        /// <summary>
        /// VideoSourceTypeV1
        /// </summary>
        private InputSourceV1 _inputSourceV1;
        public InputSourceV1 InputSourceTypeV1
        {
            get
            {
                return _inputSourceV1;
            }

            set
            {
                SetProperty(ref _inputSourceV1, value, true);
            }
        }

        /// <summary>
        /// 输入源分辨率
        /// </summary>
        private string _inSideResolutionStr;
        public string InSideResolutionStr
        {
            get { return _inSideResolutionStr; }
            set { SetProperty(ref _inSideResolutionStr, value, true); }
        }
        /// <summary>
        /// 输入源分辨率
        /// </summary>
        public string InSideResStr { get; set; }

        /// <summary>
        /// HDMI输入源分辨率
        /// </summary>
        public string HdmiResStr { get; set; }

        /// <summary>
        /// HDMI输出源分辨率
        /// </summary>
        private string _hdmiResolutionStr;
        public string HDMIResolutionStr
        {
            get { return _hdmiResolutionStr; }
            set { SetProperty(ref _hdmiResolutionStr, value, true); }
        }

        /// <summary>
        /// Device flag read in GetInputSourceMode. When true, SetCustomize sends the custom
        /// resolution right away through SetCustomizeBase; otherwise the user is first asked to
        /// confirm a change that takes effect after reboot.
        /// </summary>
        private bool _recommendCustomResolution;

        /// <summary>
        /// Device flag under which recommended internal resolutions are applied through the
        /// custom-resolution path, after their width and height are parsed out of the selected
        /// text.
        /// </summary>
        private bool _recommendCustomResolutionReboot;


        /// <summary>
        /// Source last passed to SelectCommand. A second click on the same instance is ignored
        /// unless forceChange is set. The field is updated before the device answers.
        /// </summary>
        private InputSourceModel _checkedSourceModel;

        private InputSourceModel _selectSourceModel;

        /// <summary>
        /// 选中分辨率对应源模型，更新界面展示，整体为推荐分辨率列表，自定义可调节选项
        /// </summary>
        public InputSourceModel SelectSourceModel
        {
            get { return _selectSourceModel; }
            set
            {
                SetProperty(ref _selectSourceModel, value, true);
                SourceChanged?.Invoke();
            }
        }

        private ErrorUcvm _errorViewMode;
        public ErrorUcvm ErrorViewMode
        {
            get { return _errorViewMode; }
            set { SetProperty(ref _errorViewMode, value, true); }
        }


        private bool _controlViewEnable;
        public bool ControlViewEnable
        {
            get { return _controlViewEnable; }
            set { SetProperty(ref _controlViewEnable, value, true); }

        }

        private ICommand _selectChangeCommand;
        public ICommand SelectChangeCommand
        {
            get
            {
                return _selectChangeCommand = _selectChangeCommand ?? new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(SelectConfigCommand, arg => true);
            }
        }

        private ICommand _widthChangeCommand;
        public ICommand WidthChangeCommand
        {
            get
            {
                return _widthChangeCommand = _widthChangeCommand ?? new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(WidthCommand, arg => true);
            }
        }

        private ICommand _heightChangeCommand;
        public ICommand HeightChangeCommand
        {
            get
            {
                return _heightChangeCommand = _heightChangeCommand ?? new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(HeightCommand, arg => true);
            }
        }

        private ICommand _applyCommand;
        public ICommand ApplyCommand
        {
            get
            {
                return _applyCommand = _applyCommand ?? new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(ApplySendCommand, arg => true);
            }
        }

        private ObservableCollection<string> _inRefreshRateList;
        public ObservableCollection<string> InRefreshRateList
        {
            get
            {
                return _inRefreshRateList;
            }
            set
            {
                SetProperty(ref _inRefreshRateList, value, true);
            }
        }

        public List<string> InRefreshRateListTemp { get; set; }

        private ObservableCollection<string> _inResolutionsList;
        public ObservableCollection<string> InResolutionsList
        {
            get
            {
                return _inResolutionsList;
            }
            set
            {
                SetProperty(ref _inResolutionsList, value, true);
            }
        }

        private string _customResolution;

        public string CustomResolution
        {
            get => _customResolution;
            set => SetProperty(ref _customResolution, value, true);
        }

        private string _selectResolution;
        public string SelectResolution
        {
            get
            {
                return _selectResolution;
            }
            set
            {
                // Blank input, such as a combo box clearing its selection, is ignored unless the
                // custom option is offered; in that case it is treated as choosing custom. This
                // keeps a binding reset from wiping the current choice.
                if (string.IsNullOrWhiteSpace(value))
                {
                    if (CustomResolution == Customerstr)
                    {
                        value = Customerstr;
                    }
                    else
                    {
                        return;
                    }
                }
                SetProperty(ref _selectResolution, value, true);

                // Customerstr is the localized custom label used as a sentinel value. Choosing it
                // also makes sure the custom entry exists, and it shows the width and height
                // boxes.
                bool isCustomerMode = value == Customerstr;

                if (isCustomerMode && CustomResolution != Customerstr)
                {
                    CustomResolution = Customerstr;
                }
                CustomResolutionVis = isCustomerMode ?  Visibility.Visible : Visibility.Collapsed;
                // Editing any of the five values re-runs the comparison against the snapshot, so
                // ApplyEnable turns on only while the edit differs from the last loaded or applied
                // state.
                ApplyEnable = _oldInputSourceConfig?.IsConfigChanged(value,FrameRateStr,CustomerWidth,CustomerHeight,ZoomState) ?? false;

                if (value == null)
                {
                    return;
                }

                // Rate lists come from the selected source. Without a selected source, the
                // resolution is stored but the rate list is left as it was.
                if (SelectSourceModel == null)
                {
                    NLogHelper.LogInfo("SelectSourceModel内源对象为空");
                    return;
                }
                if (isCustomerMode)
                {
                    // In custom mode, the rate choices are the source's SourceFPS values. For
                    // example, [30, 60] becomes "30Hz" and "60Hz". CustomRate 59.94 rounds to 60,
                    // so "60Hz" is preselected; if nothing matches, the first entry is used.
                    InRefreshRateList = new ObservableCollection<string>(SelectSourceModel.VideoSourceInfo?.SourceFPS?.Select(x => $"{x}Hz") ?? []);
                    if (InRefreshRateList.Count > 0)
                    {
                        FrameRateStr = InRefreshRateList.FirstOrDefault(x => x.Contains(System.Math.Round(SelectSourceModel.CustomRate).ToString())) ?? InRefreshRateList[0];
                    }

                    return;
                }
                // Recommended entries are matched by exact "WxH" text, so the selected string has
                // to be formatted the same way as the ResolutionStr values built from the source.
                var sorItem = SelectSourceModel.SorResolutionsList.FirstOrDefault(r => r.ResolutionStr == value);
                // With no matching entry or no rates, both lists collapse to a single "---"
                // placeholder. The field is written directly, and a change is raised by hand,
                // because assigning "---" through this setter would run the lookup again.
                if (sorItem == null || sorItem.RefreshRates.Count == 0)
                {
                    // 未找到或者没有刷新率
                    InResolutionsList = [];
                    InRefreshRateList = [];
                    InResolutionsList.Add("---");
                    InRefreshRateList.Add("---");
                    _selectResolution = "---";
                    FrameRateStr = "---";
                    this.RaisePropertyChanged(nameof(SelectResolution));
                    return;
                }
                // Rates are listed in the entry's own order and the first one is selected. For
                // example, RefreshRates [60, 30] yields "60Hz" then "30Hz", and "60Hz" is
                // selected.
                InRefreshRateList = [];

                foreach (var refreshRate in sorItem.RefreshRates)
                    InRefreshRateList.Add($"{refreshRate}Hz");

                if (InRefreshRateList.Count > 0)
                    FrameRateStr = InRefreshRateList[0];

            }
        }

        public bool IsCustomResolution => SelectResolution == Customerstr;
        private Visibility _resolutionVis;
        public Visibility ResolutionVis
        {
            get
            {
                return _resolutionVis;
            }
            set
            {
                SetProperty(ref _resolutionVis, value, true);
                // Hiding the recommended list always reveals the custom width and height inputs,
                // so a source without a list can still be edited.
                if (value != Visibility.Visible)
                {
                    CustomResolutionVis = Visibility.Visible;
                }
            }
        }
        private bool _IsRecommendResolutionEnable;
        public bool IsRecommendResolutionEnable
        {
            get
            {
                return _IsRecommendResolutionEnable;
            }
            set
            {
                SetProperty(ref _IsRecommendResolutionEnable, value, true);
            }
        }

        private bool _isFreshRateEnable;
        public bool IsFreshRateEnable
        {
            get
            {
                return _isFreshRateEnable;
            }
            set
            {
                SetProperty(ref _isFreshRateEnable, value, true);
            }
        }

        private Visibility _customResolutionVis;
        public Visibility CustomResolutionVis
        {
            get
            {
                return _customResolutionVis;
            }
            set
            {
                SetProperty(ref _customResolutionVis, value, true);
            }
        }

        /// <summary>
        /// Looked up from the resource dictionary on every access. All custom-mode comparisons in
        /// this class depend on the localized text matching exactly.
        /// </summary>
        internal static string Customerstr => ResourceDictionaryManager.GetResource("PlayList_CustomerLayout");

        private string _customerWidthPlaceholderText;
        public string CustomerWidthPlaceholderText
        {
            get { return _customerWidthPlaceholderText; }
            set { SetProperty(ref _customerWidthPlaceholderText, value, true); }
        }

        private string _customerHeightPlaceholderText;
        public string CustomerHeightPlaceholderText
        {
            get { return _customerHeightPlaceholderText; }
            set { SetProperty(ref _customerHeightPlaceholderText, value, true); }
        }



        private string _frameRateStr;
        /// <summary>
        /// Held as text such as "60Hz". The apply paths remove "Hz" and parse the rest, so a
        /// placeholder such as "---" fails there rather than here.
        /// </summary>
        public string FrameRateStr
        {
            get
            {
                return _frameRateStr;
            }
            set
            {
                SetProperty(ref _frameRateStr, value, true);
                ApplyEnable = _oldInputSourceConfig?.IsConfigChanged(SelectResolution,value,CustomerWidth,CustomerHeight,ZoomState) ?? false;
            }
        }

        /// <summary>
        /// Width typed for custom mode, also set when a recommended resolution is parsed. The
        /// setter recomputes ApplyEnable against the snapshot.
        /// </summary>
        private int _customerWidth;
        public int CustomerWidth
        {
            get
            {
                return _customerWidth;
            }
            set
            {
                SetProperty(ref _customerWidth, value, true);
                ApplyEnable = _oldInputSourceConfig?.IsConfigChanged(SelectResolution, FrameRateStr, value, CustomerHeight, ZoomState) ?? false;
            }
        }

        private int _customerHeight;
        public int CustomerHeight
        {
            get
            {
                return _customerHeight;
            }
            set
            {
                SetProperty(ref _customerHeight, value, true);

                ApplyEnable = _oldInputSourceConfig?.IsConfigChanged(SelectResolution,FrameRateStr,CustomerWidth,value,ZoomState) ?? false;

            }
        }



        private Visibility _framStrVis;
        public Visibility FramStrVis
        {
            get
            {
                return _framStrVis;
            }
            set
            {
                SetProperty(ref _framStrVis, value, true);
            }
        }


        private Visibility _framComboxVis;
        public Visibility FramComboxVis
        {
            get
            {
                return _framComboxVis;
            }
            set
            {
                SetProperty(ref _framComboxVis, value, true);
            }
        }

        private ICommand _zoomCommand;
        public ICommand ZoomCommand
        {
            get
            {
                return _zoomCommand = _zoomCommand ?? new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(ZoomChageCommand, arg => true);
            }
        }



        private bool _zoomState;
        /// <summary>
        /// True means scaling is on. ReadZoomInfo and the V1 config load set it, and both
        /// SetZoomInfo and the V1 config send read it.
        /// </summary>
        public bool ZoomState
        {
            get
            {
                return _zoomState;
            }

            set
            {
                SetProperty(ref _zoomState, value, true);

                ApplyEnable = _oldInputSourceConfig?.IsConfigChanged(SelectResolution,FrameRateStr,CustomerWidth,CustomerHeight,value) ?? false;

            }
        }

        private bool _zoomVisibility;
        public bool ZoomVisibility
        {
            get
            {
                return _zoomVisibility;
            }
            set
            {
                SetProperty(ref _zoomVisibility, value, true);
            }
        }

        /// <summary>
        /// ApplyEnable follows the snapshot comparison. ApplyBtnEnable is switched off while a
        /// request is in flight and back on by the result handlers.
        /// </summary>
        private bool _applyEnable;
        public bool ApplyEnable
        {
            get { return _applyEnable; }
            set { SetProperty(ref _applyEnable, value, true); }
        }

        private bool _isSupportHdmi;

        public bool IsSupportHdmi
        {
            get { return _isSupportHdmi; }
            set { SetProperty(ref _isSupportHdmi, value, true); }
        }

        private bool _isAutoModel;

        public bool IsAutoModel
        {
            get { return _isAutoModel; }
            set { SetProperty(ref _isAutoModel, value, true); }
        }

        private bool _isDisplayHDMIOutputModel;

        /// <summary>
        /// Raises a change on every assignment, even when the value is the same, unlike the
        /// SetProperty-based properties.
        /// </summary>
        public bool IsDisplayHDMIOutputModel
        {
            get { return _isDisplayHDMIOutputModel; }
            set { _isDisplayHDMIOutputModel = value; RaisePropertyChanged(); }
        }
        #endregion

        #region public Method

        /// <summary>
        /// Entry point for loading. With isInit false, as after an HDMI apply, the busy indicators
        /// are not reset and the panel keeps its state while data reloads.
        /// </summary>
        public void GetInputSourceMode(bool isInit = true)
        {
            // 数据服务异步获取

            if (isInit)
            {
                ControlEnable = false;

                // Both error view models must already be assigned, and TreeDeviceModel with its
                // DeviceModel must be set, before this runs, because they are dereferenced without
                // checks.
                ErrorUCViewMode.SetWorking();
                ControlViewEnable = false;
                ErrorViewMode.SetWorking();
            }

            IsDisplayHDMIOutputModel = _deviceModel.DeviceModel.SFConfig != null && 
                                       _deviceModel.DeviceModel.SFConfig.ConfigInfo.Resolution.CustomVideoSourceModeSwitching;
            if (IsDisplayHDMIOutputModel)
            {
                // The mode is read only when the device supports switching it. The continuation
                // runs on a thread-pool thread and sets IsAutoModel from there. An enum's
                // GetHashCode yields its underlying integer, so the comparison is against the
                // AUTOMODE number.
                VideoSourceService.Instance.GetVideoSouthModeAsync().ContinueWith(result =>
                {
                    if (result.Result.IsSuccess)
                    {
                        IsAutoModel = result.Result.Data == VideoSouthModes.AUTOMODE.GetHashCode();
                    }
                });
            }

            // A device without the full configuration chain falls back to the V1 flow without
            // reading any of the flags below.
            if (DeviceInfoVerify())
            {
                if (_deviceModel.DeviceModel.SFConfig == null)
                    return;

                // HDMI input counts as supported only when both the input-source flag and the
                // video-source flag are set.
                IsSupportHdmi = _deviceModel.DeviceModel.SFConfig.ConfigInfo.VideoSource.InputSource.IsSupport && _deviceModel.DeviceModel.SFConfig.ConfigInfo.VideoSource.IsSupport;

                if (_deviceModel.DeviceModel.SFConfig.ConfigInfo.VideoSource.InputSource.HdmiFirst)
                {
                    IsHDMITypeVisible = Visibility.Visible;
                }
                else
                {
                    IsHDMITypeVisible = Visibility.Collapsed;
                }

                // On V2 devices, the timed-switch entry depends on its own flag. The V1 branch
                // shows it unconditionally.
                if (_deviceModel.DeviceModel.SFConfig.ConfigInfo.VideoSource.VideoVersion2)
                {
                    IsSetTimeVisible = _deviceModel.DeviceModel.SFConfig.ConfigInfo.VideoSource.TimedSwitch ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                {
                    //V1版本都显示
                    IsSetTimeVisible = Visibility.Visible;
                }

                _isSupportInputSourceScale = _deviceModel.DeviceModel.SFConfig.ConfigInfo.VideoSource.VideoScale.FullScreen;

                _recommendCustomResolution = _deviceModel.DeviceModel.SFConfig.ConfigInfo.Resolution.RecommendCustomResolution;

                _recommendCustomResolutionReboot = _deviceModel.DeviceModel.SFConfig.ConfigInfo.Resolution.RecommendCustomResolutionReboot;

                if (_deviceModel.DeviceModel.SFConfig.ConfigInfo.VideoSource.VideoVersion2)
                {
                    VideoSourceInfoV2();
                }
                else
                {
                    VideoSourceInfoV1();
                }
            }
            else
            {
                VideoSourceInfoV1();
            }
        }

        /// <summary>
        /// Second loading stage. It disables the config panel and recomputes zoom availability. V2
        /// then only needs the zoom state, while V1 must fetch and merge the internal resolution
        /// list.
        /// </summary>
        private void GetInputSourceConfig()
        {
            ControlViewEnable = false;

            ErrorViewMode.SetWorking();
            SetInsideScaleState();
            if (Version == InputSourceVersion.V2)
            {
                ReadZoomInfo();
            }
            else
            {
                GetInsideResolutionListV1();
            }
        }

        #endregion

        #region private Method

        /// <summary>
        /// 视频源信息（V2）
        /// </summary>
        private void VideoSourceInfoV2()
        {
            // Version is set before the request, so every callback and handler below sees V2. Mode
            // is read first, and only on success is the source list requested.
            Version = InputSourceVersion.V2;
            VideoSourceService.Instance.GetVideoMode(result =>
            {
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    // The device's mode number is cast directly into InputSourceType, which also
                    // updates InputTypeEnable.
                    IsTypeChecked = (InputSourceType)result.Data.VideoModeType;
                    GetInputSourceTypeV2();
                }
                else
                {
                    ErrorUCViewMode.SetFail();
                    SourceChanged?.Invoke();
                    ControlEnable = false;
                }
            });
        }

        private void GetInputSourceTypeV2()
        {
            VideoSourceService.Instance.GetALLVideoSourceInfo(result =>
            {
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    InitalizeInputSourceModelsV2(result.Data);
                    ErrorUCViewMode.SetSuccess();
                    ControlEnable = true;
                    // Only after a successful list build does loading continue to the config
                    // stage. On failure, SourceChanged still fires so listeners can show the
                    // error.
                    if (HaveSourceConfig)
                    {
                        GetInputSourceConfig();
                    }
                }
                else
                {
                    ErrorUCViewMode.SetFail();
                    SourceChanged?.Invoke();
                    ControlEnable = false;
                }
            });
        }

        /// <summary>
        /// Sends the mode currently chosen in IsTypeChecked. When that mode number is 1 on a V2
        /// device, the source list is re-requested right after the set request is issued, without
        /// waiting for its callback.
        /// </summary>
        private void SetInputSourceModeV2()
        {
            VideoMode data = new VideoMode
            {
                VideoModeType = (int)IsTypeChecked
            };
            VideoSourceService.Instance.SetVideoMode(data, result =>
            {
                if (result != null && result.IsSuccess)
                {
                    NLogHelper.LogInfo("SetInputSourceModeV2 successful");
                }
                else
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_ModeFailedTip"), ResultType.Error);
                }
            });
            if (data.VideoModeType == 1 && _deviceModel?.DeviceModel?.SFConfig?.ConfigInfo.VideoSource.VideoVersion2 is true)
            {
                //获取列表
                GetInputSourceTypeV2();
            }
        }

        /// <summary>
        /// 设置输出源（V2）
        /// </summary>
        private void SetInputSourceTypeV2(int intIndex, Action<bool> resultAction = null)
        {
            // Switches the active V2 source by its index. resultAction receives true or false so
            // SelectCommand can set the checked state once the device has answered.
            VideoSourceService.Instance.SwitchSource(intIndex, result =>
            {
                if (result != null && result.IsSuccess)
                {
                    NLogHelper.LogInfo("SetInputSourceTypeV2 successful");
                    DelayGetInputSourceInfo();
                    resultAction?.Invoke(true);
                }
                else
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip"), ResultType.Error);
                    resultAction?.Invoke(false);
                }
            });
        }

        private void DelayGetInputSourceInfo()
        {
        }

        /// <summary>
        /// 视频源信息（V1）
        /// </summary>
        private void VideoSourceInfoV1()
        {
            // Replies stamped with a different device's SN are dropped, so a late answer for a
            // previously shown device cannot overwrite this one. A reply with no SN is accepted.
            Version = InputSourceVersion.V1;
            VideoSourceService.Instance.GetHDMIConfig(result =>
            {
                if (result?.Sn != null && !result.Sn.Equals(TreeDeviceModel.SN))
                {
                    return;
                }
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    tempConfigData = result.Data;
                    // The mode, active source and zoom come from one config reply. ZoomState's
                    // setter also recomputes ApplyEnable against the existing snapshot.
                    IsTypeChecked = (InputSourceType)result.Data.AdjustMode;
                    InputSourceTypeV1 = (InputSourceV1)result.Data.VideoSource;
                    ZoomState = result.Data.IsScale;
                    GetInsideResolution();
                }
                else
                {
                    // On failure, the fields are reset to manual mode with zoom off, and the
                    // control area is shown as failed.
                    ZoomState = false;
                    IsTypeChecked = InputSourceType.Manual;
                    ErrorUCViewMode.SetFail();
                    SourceChanged?.Invoke();
                    ControlEnable = false;
                }
            });
        }

        /// <summary>
        /// 获取内源分辨率（V1）
        /// </summary>
        private void GetInsideResolution()
        {
            // Reads the internal source's resolution as text in the form "1920x1080p-60". That
            // gives InSideResStr "1920x1080" and InSideResolutionStr "1920x1080p@60Hz".
            VideoSourceService.Instance.GetResolution(result =>
            {
                if (result?.Sn != null && !result.Sn.Equals(TreeDeviceModel.SN))
                {
                    return;
                }
                if (result != null && result.IsSuccess)
                {
                    var data = result.Data;
                    if (data != null)
                    {
                        InSideResStr = data.Split("p-")[0];
                        InSideResolutionStr = data.Replace("-", "@") + "Hz";
                        int width = 1080;
                        int height = 1920;
                        // The locals hold the opposite of their names: height gets the first
                        // number and width the second. The object below swaps them back, so
                        // "1920x1080" ends up as Width 1920 and Height 1080.
                        int.TryParse(InSideResStr.Split('x')[0], out height);
                        if (InSideResStr.Split('x').Length > 1)
                        {
                            int.TryParse(InSideResStr.Split('x')[1], out width);
                        }


                        // With no "p-" part, for example "1280x720", the rate stays 60 because
                        // TryParse is never called.
                        int frameRate = 60;
                        if (data.Split("p-").Length > 1)
                        {
                            int.TryParse(data.Split("p-")[1], out frameRate);
                        }


                        //写死一个data服务没有的内源
                        VideoSourceInfo insideSource = new VideoSourceInfo
                        {
                            Name = "Android",
                            LinkStatus = true,
                            Width = height,
                            Height = width,
                            Rate = frameRate,
                            ParentId = -1,
                            SourceNum = 0,
                            SourceDepth = 0,
                            HDRMode = 0,
                            ColorSpace = 0,
                            SupportCustomResolution = _deviceModel.DeviceModel.SFConfig?.ConfigInfo.CustomResolution ?? false,
                            IsInternalSource = true,
                            SupportResolutions =
                            [
                                new Resolutions()
                                {
                                    Width = height,
                                    Height = width,
                                    Fps = [frameRate]
                                }
                            ],
                            SourceFPS = [60]
                        };

                        // When the device reports HDMI input support, the EDID is fetched and both
                        // sources are built there. Otherwise the list is built from the internal
                        // source alone.
                        if (DeviceInfoVerify() && _deviceModel.DeviceModel.SFConfig.ConfigInfo.VideoSource.InputSource.IsSupport)
                        {
                            GetHDMIResolution(insideSource);
                        }
                        else
                        {
                            InitalizeInputSourceModelsV1(insideSource, null);
                        }
                        return;
                    }
                }
                // Failure covers an unsuccessful reply and a successful reply with null data. In
                // both cases the control area is shown as failed.
                ErrorUCViewMode.SetFail();
                SourceChanged?.Invoke();
                ControlEnable = false;
            });
        }

        /// <summary>
        /// 获取外源格式（V1）
        /// </summary>
        /// <param name="insideSource"></param>
        private void GetHDMIResolution(VideoSourceInfo insideSource)
        {
            // Builds the HDMI entry from the device's EDID. It has SourceNum 1 and an empty
            // supported-resolution list, so its size can only be edited as a custom resolution.
            VideoSourceService.Instance.GetEDIDConfig(result =>
            {
                if (result?.Sn != null && !result.Sn.Equals(TreeDeviceModel.SN))
                {
                    return;
                }
                if (result != null && result.IsSuccess)
                {
                    var data = result.Data;
                    if (data != null)
                    {
                        HDMIResolutionStr = $"{data.EDIDWidth}x{data.EDIDHeight}";
                        // The final text has the form "WxH@RHz", for example 1920, 1080 and 60
                        // give "1920x1080@60Hz".
                        HDMIResolutionStr = $"{data.EDIDWidth}x{data.EDIDHeight}@{data.FieldRate}Hz";

                        VideoSourceInfo outSource = new VideoSourceInfo
                        {
                            Name = "HDMI",
                            LinkStatus = true,
                            Width = data.EDIDWidth,
                            Height = data.EDIDHeight,
                            Rate = data.FieldRate,
                            SourceNum = 1,
                            ParentId = -1,
                            SourceDepth = 0,
                            HDRMode = 0,
                            ColorSpace = 0,
                            SupportCustomResolution = false,
                            IsInternalSource = false,
                            SupportResolutions = []
                        };

                        InitalizeInputSourceModelsV1(insideSource, outSource);
                        return;
                    }
                }
                ErrorUCViewMode.SetFail();
                SourceChanged?.Invoke();
                ControlEnable = false;
            });
        }

        /// <summary>
        /// 设置输入源（V1）
        /// </summary>
        /// <param name="sourceIndex"></param>
        private void SetInputSourceModeV1(int sourceIndex, Action<bool> resultAction = null)
        {
            // Used both for switching the V1 source and for toggling zoom. Each call resends the
            // full config with the current mode, the given source index and the current zoom
            // state.
            tempConfigData ??= new VideoSourceConfigData();
            tempConfigData.AdjustMode = (int)IsTypeChecked;
            tempConfigData.VideoSource = sourceIndex;
            tempConfigData.IsScale = _zoomState;
            VideoSourceService.Instance.SetHDMIConfig(tempConfigData, result =>
            {
                if (result != null && result.IsSuccess)
                {
                    NLogHelper.LogInfo("SetHDMIConfig successful");
                    DelayGetInputSourceInfo();
                    resultAction?.Invoke(true);
                }
                else
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_ModeFailedTip"), ResultType.Error);
                    resultAction?.Invoke(false);
                }
            });
        }
        /// <summary>
        /// 初始化输入源V1（内外）
        /// </summary>
        /// <param name="insideSource"></param>
        /// <param name="outSource"></param>
        private void InitalizeInputSourceModelsV1(VideoSourceInfo insideSource, VideoSourceInfo outSource)
        {
            // The internal entry is always first and marked selected. Its checked state follows
            // InputSourceTypeV1 as read from the device config.
            InputSourceModels =
            [
                new InputSourceModel()
                {
                    Index = insideSource.SourceNum,
                    SourceName = ResourceDictionaryManager.GetResource("Control_InputSourceInside"),
                    IsInside = insideSource.IsInternalSource,
                    ResolutionInfo = InSideResolutionStr,
                    IsChecked = _inputSourceV1 == InputSourceV1.Source_Inside,
                    IsSelected = true,
                    IsLinked = true,
                    VideoSourceInfo = insideSource,
                    SorResolutionsList = insideSource.SupportResolutions.Select(x => new SorResolutions
                    {
                        ResolutionStr = $"{x.Width}x{x.Height}",
                        Width = x.Width,
                        Height = x.Height,
                        RefreshRates = x.Fps?.ToList() ?? []
                    }).ToList()
                }
            ];

            // The HDMI entry copies the EDID size and rate into its Custom fields, which
            // UpdateResolutionListV1 later loads into the width, height and rate inputs.
            if (outSource != null)
            {
                InputSourceModels.Add(new InputSourceModel()
                {
                    Index = outSource.SourceNum,
                    SourceName = outSource.Name,
                    ResolutionInfo = HDMIResolutionStr,
                    IsChecked = _inputSourceV1 == InputSourceV1.Source_Hdmi,
                    IsSelected = false,
                    IsLinked = true,
                    VideoSourceInfo = outSource,
                    CustomWidth = outSource.Width,
                    CustomHeight = outSource.Height,
                    CustomRate = outSource.Rate,
                    SorResolutionsList = outSource.SupportResolutions.Select(x => new SorResolutions
                    {
                        ResolutionStr = $"{x.Width}x{x.Height}",
                        Width = x.Width,
                        Height = x.Height,
                        RefreshRates = x.Fps?.ToList() ?? []
                    }).ToList()
                });
            }
            // Only a checked entry becomes SelectSourceModel. If neither entry matches
            // InputSourceTypeV1, the previous selection object stays in place.
            InputSourceModel inputSourceModel = InputSourceModels.FirstOrDefault(x => x.IsChecked);
            if (inputSourceModel != null)
            {
                SelectSourceChanged(inputSourceModel);
            }
            ErrorUCViewMode.SetSuccess();
            if (HaveSourceConfig)
            {
                GetInputSourceConfig();
            }
            else
            {
                ControlEnable = true;
            }
        }

        /// <summary>
        /// 初始化输入源V2
        /// </summary>
        /// <param name="allVideoSourceInfo"></param>
        private void InitalizeInputSourceModelsV2(AllVideoSourceInfo allVideoSourceInfo)
        {
            // An empty reply keeps the previous model list, and SourceChanged is the only signal
            // to listeners.
            if (allVideoSourceInfo == null || allVideoSourceInfo.VideoSourceList.Count == 0)
            {
                NLogHelper.LogInfo("InitalizeInputSourceModelsV2 获取源列表为空");
                SourceChanged?.Invoke();
                return;
            }

            InputSourceModels = [];
            for (int i = 0; i < allVideoSourceInfo.VideoSourceList.Count; i++)
            {
                var sourceInfoMode = allVideoSourceInfo.VideoSourceList[i];
                // 兼容内源：内源检测异常，ParentId正常，分辨率信息不正常
                if (sourceInfoMode.ParentId >= 0 && sourceInfoMode.Height > 0 && sourceInfoMode.Width > 0 && sourceInfoMode.SupportResolutions.Count == 0)
                {
                    //分辨率为空，刷新率补充添加到SupportResolutions中
                    sourceInfoMode.SupportResolutions.Add(new Resolutions()
                    {
                        Fps = [(int)Math.Round(sourceInfoMode.Rate)],
                        Height = sourceInfoMode.Height,
                        Width = sourceInfoMode.Width
                    });
                }
                //创建对象，支持的分辨率和刷新率
                InputSourceModel sourceModel = new InputSourceModel
                {
                    IsSupportCustomResolution = sourceInfoMode.SupportCustomResolution,
                    SorResolutionsList = []
                };
                // With a null list, the null-conditional Count makes the comparison false, so the
                // loop is skipped and the model gets an empty list.
                for (int j = 0; j < sourceInfoMode.SupportResolutions?.Count; j++)
                {
                    SorResolutions sorItem = GetSupportResolutions(sourceInfoMode.SupportResolutions[j]);
                    sourceModel.SorResolutionsList.Add(sorItem);
                }

                if (sourceInfoMode.IsInternalSource)
                {
                    sourceModel.IsInside = true;
                    sourceModel.SourceName = ResourceDictionaryManager.GetResource("Control_InputSourceInside");
                }
                else
                {
                    sourceModel.SourceName = sourceInfoMode.Name;
                }
                sourceModel.VideoSourceInfo = sourceInfoMode;
                sourceModel.IsLinked = sourceInfoMode.LinkStatus;
                // A disconnected source is shown disabled, and its resolution text is left unset
                // below.
                sourceModel.IsEnabled = sourceModel.IsLinked;

                sourceModel.Index = sourceInfoMode.SourceNum;

                if (sourceInfoMode.LinkStatus)
                {
                    sourceModel.ResolutionInfo = $"{sourceInfoMode.Width}x{sourceInfoMode.Height}@{sourceInfoMode.Rate}Hz";
                }
                sourceModel.CustomRate = sourceInfoMode.Rate;
                sourceModel.CustomWidth = sourceInfoMode.Width;
                sourceModel.CustomHeight = sourceInfoMode.Height;
                // The source whose number equals CurrentSource becomes checked and selected.
                // SelectSourceChanged runs before that model has been added to InputSourceModels.
                if (sourceInfoMode.SourceNum == allVideoSourceInfo.CurrentSource)
                {
                    sourceModel.IsChecked = true;
                    sourceModel.IsSelected = true;
                    SelectSourceChanged(sourceModel);
                }
                else
                {
                    sourceModel.IsChecked = false;
                    sourceModel.IsSelected = false;
                }

                InputSourceModels.Add(sourceModel);
            }

            // With no current source in the reply, UpdateResolutionList gets null, clears the
            // resolution list and stops.
            UpdateResolutionList(InputSourceModels.FirstOrDefault(x => x.IsChecked));
        }

        /// <summary>
        /// Converts one device resolution entry into the editor's form with "WxH" text. A null Fps
        /// array gives an empty rate list.
        /// </summary>
        private SorResolutions GetSupportResolutions(Resolutions item)
        {
            var sorItem = new SorResolutions
            {
                Width = item.Width,
                Height = item.Height,
                ResolutionStr = $"{item.Width}x{item.Height}",
                RefreshRates = []
            };
            for (int i = 0; i < item.Fps?.Length; i++)
            {
                sorItem.RefreshRates.Add(item.Fps[i]);
            }
            return sorItem;
        }

        /// <summary>
        /// 更新设置可选列表 - add or remove
        /// </summary>
        /// <param name="inputSourceModel"></param>
        private void UpdateResolutionList(InputSourceModel inputSourceModel)
        {
            //重置模型保存源分辨率列表数据
            InResolutionsList = [];
            CustomResolution = null;

            if (inputSourceModel == null)
            {
                return;
            }
            var model = inputSourceModel;
            if (model.SorResolutionsList != null && model.SorResolutionsList.Count > 0)
            {
                if(model.IsSupportCustomResolution)
                {
                    CustomResolution = Customerstr;
                }

                // Sorts the model's own list in place by width, then by height. For example,
                // 1920x1200, 1280x720 and 1920x1080 become 1280x720, 1920x1080, 1920x1200.
                model.SorResolutionsList.Sort((a, b) =>
                {
                    int widthCompare = a.Width.CompareTo(b.Width);
                    return widthCompare == 0 ? a.Height.CompareTo(b.Height) : widthCompare;
                });
                for (int i = 0; i < model.SorResolutionsList?.Count; i++)
                {
                    InResolutionsList.Add(model.SorResolutionsList[i].ResolutionStr);
                }
            }
            else if (model.SorResolutionsList != null && model.SorResolutionsList.Count == 0)
            {
                if (model.IsSupportCustomResolution)
                {
                    CustomResolution = Customerstr;
                }
            }

            // With neither a list nor custom support, a source with a known size gets that size as
            // its only entry. A source without one shows the width and height boxes filled with
            // its values.
            if (!model.IsSupportCustomResolution && InResolutionsList.Count == 0)
            {
                if (model.CustomWidth > 0 && model.CustomHeight > 0 )
                {
                    ResolutionVis = Visibility.Visible;
                    InResolutionsList.Add($"{model.CustomWidth}x{model.CustomHeight}");
                    SelectResolution = InResolutionsList.FirstOrDefault() ?? "---";
                }
                else
                {
                    ResolutionVis = Visibility.Collapsed;
                    CustomerWidth = model.CustomWidth;
                    CustomerHeight = model.CustomHeight;
                }
            }

            // A source with ParentId of 0 or more and no recommended list is locked: the list and
            // rate controls are disabled, and the first entry or "---" is selected.
            if (model.VideoSourceInfo?.ParentId >= 0)
            {
                if ((model.SorResolutionsList?.Count ?? 0) < 1)
                {
                    ResolutionVis = Visibility.Visible;
                    CustomResolutionVis = Visibility.Collapsed;
                    IsRecommendResolutionEnable = false;
                    IsFreshRateEnable = false;
                    SelectResolution = InResolutionsList.FirstOrDefault() ?? "---";
                    return;
                }
            }

            IsRecommendResolutionEnable = true;

            IsFreshRateEnable = true;
            UpdateCurrentSourceSelectResolution(inputSourceModel);
        }

        /// <summary>
        /// 更新当前选中视频源的显示分辨率
        /// </summary>
        /// <param name="inputSourceModel"></param>
        private void UpdateCurrentSourceSelectResolution(InputSourceModel inputSourceModel)
        {
            // Picks the on-screen selection from the source's GetSettingWidth, GetSettingHeight
            // and GetSettingRate values. The recommended entry is used only when both the size
            // text and the rate are listed; otherwise the custom option is selected.
            if (inputSourceModel == null)
            {
                return;
            }
            int sourceWidth = inputSourceModel.VideoSourceInfo.GetSettingWidth();
            int sourceHeight = inputSourceModel.VideoSourceInfo.GetSettingHeight();
            int sourceRate = (int)inputSourceModel.VideoSourceInfo.GetSettingRate();

            string resolution = _inResolutionsList.FirstOrDefault(x => x.Contains($"{sourceWidth}x{sourceHeight}"));
            SorResolutions sorItem = inputSourceModel.SorResolutionsList.FirstOrDefault(x => x.ResolutionStr == $"{sourceWidth}x{sourceHeight}");
            var refreshRate = sorItem?.RefreshRates.Contains(sourceRate);
            // For example, a setting of 1920x1080 at 50 against an entry with rates [60, 30] falls
            // back to custom, while 60 selects "1920x1080".
            if (resolution == null || refreshRate != true)
            {
                SelectResolution = Customerstr;
            }
            else
            {
                SelectResolution = resolution;
                FrameRateStr = InRefreshRateList.FirstOrDefault(x => x.Contains($"{sourceRate}")) ?? ($"{sourceRate}Hz");
            }

            // Raised explicitly after the assignments, so the bound combo box refreshes its
            // selection.
            this.RaisePropertyChanged(nameof(SelectResolution));
            // Loads the custom boxes from the selection, or from the source size when custom is
            // selected, and then takes a new snapshot.
            UpdateCustomerWH(SelectResolution, inputSourceModel.VideoSourceInfo.GetSettingWidth(), inputSourceModel.VideoSourceInfo.GetSettingHeight());
        }

        private void RetryCommand()
        {
            GetInputSourceMode();
        }

        /// <summary>
        /// The V1 path resends the whole HDMI config with the current source, using the enum's
        /// integer value as the source index.
        /// </summary>
        private void SetInputSourceMode()
        {
            if (_version == InputSourceVersion.V1)
            {
                SetInputSourceModeV1(InputSourceTypeV1.GetHashCode());
            }
            else
            {
                SetInputSourceModeV2();
            }
        }

        /// <summary>
        /// A custom or missing selection goes straight to the custom path. Otherwise the branch
        /// depends on whether recommended resolutions need a reboot.
        /// </summary>
        private void SetInsideResolutionInfo()
        {
            if (_selectResolution == Customerstr || _selectResolution == null)
            {
                SetCustomize();
                return;
            }

            // 重启生效，设置的为数据服务中切换分辨率支持的分辨率集
            if (_recommendCustomResolutionReboot)
            {
                // For example, "1920x1080" or "1920x1080p" parses to width 1920 and height 1080,
                // which are then applied through the custom path.
                if (!int.TryParse(_selectResolution.Split('x')[0], out int width))
                {
                    NLogHelper.LogInfo($"SetRecommended set failed {_selectResolution}");
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip"), ResultType.Error);
                    return;
                }
                if (!int.TryParse(_selectResolution.Split('x')[1].Split('p')[0], out int height))
                {
                    NLogHelper.LogInfo($"SetRecommended set failed {_selectResolution}");
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip"), ResultType.Error);
                    return;
                }
                CustomerWidth = width;
                CustomerHeight = height;
                SetCustomize();
                return;
            }

            // 设置分辨率直接生效的逻辑
            SetRecommended();
        }
        /// <summary>
        /// Applies a recommended resolution that takes effect immediately. A selection without "x",
        /// such as the custom label or "---", returns without sending anything.
        /// </summary>
        private void SetRecommended()
        {

            string res = _selectResolution;

            if (!_selectResolution.Contains("x"))
            {
                return;
            }

            if (!int.TryParse(_selectResolution.Split('x')[0], out int width))
            {
                NLogHelper.LogInfo($"SetRecommended set failed {_selectResolution}");
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip"), ResultType.Error);
                return;
            }
            if (!int.TryParse(_selectResolution.Split('x')[1].Split('p')[0], out int height))
            {
                NLogHelper.LogInfo($"SetRecommended set failed {_selectResolution}");
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip"), ResultType.Error);
                return;
            }

            // The rate is parsed as a double so the stored model can keep values such as 59.94.
            if (!double.TryParse(_frameRateStr.Replace("Hz", ""), out double frameRate))
            {
                NLogHelper.LogInfo($"SetRecommended set failed  rate {_selectResolution}");
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip"), ResultType.Error);
                return;
            }

            // Builds the device's text form. For example, "1920x1080" with "60Hz" becomes
            // "1920x1080p-60".
            if (!res.Contains("p"))
                res += "p";
            if (!res.Contains("-"))
                res += "-";
            res += _frameRateStr.Replace("Hz", "");

            ResulutionData resulutionData = new ResulutionData(res);
            VideoSourceService.Instance.SetResolution(resulutionData, result =>
            {
                var success = result != null && result.IsSuccess;
                var reason = result?.OriginalMessage ?? string.Empty;
                // On success, the selected source's stored size and rate are updated before the
                // snapshot is retaken, and the dialog closes with a reload requested.
                if (success)
                {
                    NLogHelper.LogInfo("SetRecommended set successful");
                    UpdateCurrentSourceDataOnSetAfter(width, height, frameRate);
                    UpdateOldSourceConfig();
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), ResultType.Success);
                    CloseSettingDialog(true);
                }
                else
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip"), ResultType.Error);
                }

                // 埋点
                TrackingPointManager.Instance.TryTrackTerminalControl(TerminalControlOperationType.ScreenResolution,
                    () => TrackingPointBuilder.BuildScreenResolutionProperties(
                        pageName: ControlPageName.DeviceControl,
                        terminalType: this._deviceModel?.DeviceModel?.DeviceType == DeviceType.VirtualDevice ? OperationTypeConverter.ToTerminalTypeString(TerminalType.VirtualPlayer) : OperationTypeConverter.ToTerminalTypeString(TerminalType.Tplayer),
                        sn: _deviceModel?.DeviceModel?.Sn ?? string.Empty,
                        width: width,
                        height: height,
                        success: success,
                        reason: reason,
                        modelId: this._deviceModel?.DeviceModel?.ModelId.ToString() ?? string.Empty));
            });
        }

        /// <summary>
        /// 更新页面显示分辨率后，更新记录数据源分辨率
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="frameRate"></param>
        /// <param name="inputSourceModel"></param>
        private void UpdateCurrentSourceDataOnSetAfter(int width, int height, double frameRate, InputSourceModel inputSourceModel = null)
        {
            // Defaults to the selected source. Both the device-reported values and the editor's
            // Custom values are overwritten, so the next reload shows the applied setting, for
            // example "1920x1080@60Hz".
            if (inputSourceModel is null)
            {
                inputSourceModel = SelectSourceModel;
            }
            if (inputSourceModel?.VideoSourceInfo != null)
            {
                inputSourceModel.VideoSourceInfo.Width = width;
                inputSourceModel.VideoSourceInfo.Height = height;
                inputSourceModel.VideoSourceInfo.Rate = frameRate;
                inputSourceModel.CustomWidth = width;
                inputSourceModel.CustomHeight = height;
                inputSourceModel.CustomRate = frameRate;
                inputSourceModel.ResolutionInfo = $"{width}x{height}@{frameRate}Hz";
            }
        }
        /// <summary>
        /// Invoked whenever the selected source changes and whenever a load fails, so the host view
        /// can refresh.
        /// </summary>
        public System.Action SourceChanged { get; set; }
        /// <summary>
        /// One-shot close callback: CloseSettingDialog runs it and then clears it, so a second
        /// successful apply does not close the dialog again.
        /// </summary>
        public System.Action CloseDialogAction { get; set; }

        /// <summary>
        /// 设置自定义分辨率（需新增模式参数，为立即生效集，需驱动图立即调整）
        /// </summary>
        private void SetCustomize()
        {
            if (_recommendCustomResolution)
            {
                SetCustomizeBase();
                return;
            }
            //自定义设置，默认重启生效
            SetCustomizeReboot();
        }

        /// <summary>
        /// 自定义设置
        /// </summary>
        /// <param name="immediatelySetUp">
        /// false：重启生效集，驱动图不立即调整
        /// true：立即生效集，需驱动图立即调整
        /// </param>
        public void SetCustomizeBase(bool immediatelySetUp = false)
        {
            if (!int.TryParse(_frameRateStr?.Replace("Hz", ""), out int rate))
            {
                NLogHelper.LogInfo($"SetCustomize set failed rate {_frameRateStr}");
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip"), ResultType.Error);
                ApplyBtnEnable = true;
                return;
            }
            RecCustomResolution resolution = new()
            {
                ImmediatelySetUp = immediatelySetUp,
                Width = CustomerWidth,
                Height = CustomerHeight,
                Rate = rate,
            };
            VideoSourceService.Instance.SetRecCustomResolution(resolution, result =>
            {
                var success = false;
                RecCustomResolution data;
                var reason = string.Empty;
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    data = result.Data;
                    // In immediate mode, a reply with data counts as success: the snapshot and
                    // model are updated, the dialog closes with a reload requested, and the device
                    // is flagged as having switched resolution.
                    if (immediatelySetUp)
                    {
                        success = true;
                        NLogHelper.LogInfo("SetCustomize set successful");
                        UpdateOldSourceConfig();

                        UpdateCurrentSourceDataOnSetAfter(CustomerWidth, CustomerHeight, resolution.Rate);
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), ResultType.Success);
                        CloseSettingDialog(true);
                        ApplyBtnEnable = true;
                        DeviceManager.Instance.UpdateDeviceAction(_deviceModel.DeviceModel.Sn, DeviceAction.ScreenSwitchResolution);
                    }
                    else
                    {
                        // In non-immediate mode, the device returns the values it would use. If
                        // they differ from the request, the user confirms the adjusted "WxHp-R"
                        // text; if they match, the plain reboot confirmation is shown.
                        if (data.Width != resolution.Width || data.Height != resolution.Height || data.Rate != resolution.Rate)
                        {
                            string res = InResolutionsList.FirstOrDefault(x => x.Contains($"{data.Width}x{data.Height}p-{data.Rate}"));
                            if (res != null)
                            {
                                SetCustomizeSec($"{data.Width}x{data.Height}p-{data.Rate}");
                                return;
                            }
                            else
                            {
                                SetCustomizeSec($"{data.Width}x{data.Height}p-{data.Rate}", true);
                                return;
                            }
                        }
                        else
                        {
                            SetCustomizeReboot();
                            return;
                        }
                    }
                }
                else if (result != null && (result.Code == 66 || result.Code == 38))
                {
                    success = false;
                    reason = "分辨率超带载";
                    NLogHelper.LogInfo($"SetCustomize set failed resolution over {resolution}");
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ScreenConfigOverLoad3"), ResultType.Error);
                    ApplyBtnEnable = true;
                }
                else
                {
                    success = false;
                    reason = result?.OriginalMessage ?? string.Empty;
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip"), ResultType.Error);
                    ApplyBtnEnable = true;
                }

                // 埋点
                if (immediatelySetUp)
                {
                    TrackingPointManager.Instance.TryTrackTerminalControl(TerminalControlOperationType.ScreenResolution,
                    () => TrackingPointBuilder.BuildScreenResolutionProperties(
                        pageName: ControlPageName.DeviceControl,
                        terminalType: this._deviceModel?.DeviceModel?.DeviceType == DeviceType.VirtualDevice ? OperationTypeConverter.ToTerminalTypeString(TerminalType.VirtualPlayer) : OperationTypeConverter.ToTerminalTypeString(TerminalType.Tplayer),
                        sn: _deviceModel?.DeviceModel?.Sn ?? string.Empty,
                        width: CustomerWidth,
                        height: CustomerHeight,
                        success: success,
                        reason: reason,
                        modelId: this._deviceModel?.DeviceModel?.ModelId.ToString() ?? string.Empty));
                }
            });
        }

        /// <summary>
        /// Records whether the caller should reload, then runs and drops the close callback.
        /// </summary>
        private void CloseSettingDialog(bool needReload)
        {
            IsNeedReload = needReload;
            CloseDialogAction?.Invoke();
            CloseDialogAction = null;
        }

        /// <summary>
        /// 自定义二次确认
        /// </summary>
        private void SetCustomizeSec(string strInfo, bool isReboot = false)
        {
            // The tip text is a format string that receives the adjusted resolution. Confirming
            // runs SendCustom, which resends the values in immediate mode.
            var resourceStr = ResourceDictionaryManager.GetResource(isReboot ? "Control_ResolutionRebootTip" : "Control_ResouceTip");
            var showTip = new ShowTipWindow();
            //自定义设置为重启生效
            showTip.ShowDialogWindow(DialogType.Confirm, ResourceDictionaryManager.GetResource("DialogTitle_Notice"), string.Format(resourceStr, strInfo), SendCustom);
            return;
        }

        /// <summary>
        /// 自定义设置，默认重启生效
        /// </summary>
        private void SetCustomizeReboot()
        {
            var showTip = new ShowTipWindow();
            //自定义设置为重启生效
            showTip.ShowDialogWindow(DialogType.Confirm, ResourceDictionaryManager.GetResource("DialogTitle_Notice"), ResourceDictionaryManager.GetResource("Control_RebootTip"), SendCustom, () =>
            {
                ApplyBtnEnable = true;
            });
            return;
        }

        /// <summary>
        /// 立即生效，需驱动图立即调整
        /// </summary>
        private void SendCustom()
        {
            SetCustomizeBase(true);
        }

        /// <summary>
        /// 设置输出分辨率
        /// </summary>
        /// <param name="resolution"></param>
        private async Task<bool> SetOutResolutionInfo(EDIDConfig resolution)
        {
            // Turns the callback-based EDID request into an awaitable result. The task is
            // completed before tracking runs, so an awaiting caller can resume as soon as the
            // reply is handled.
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            VideoSourceService.Instance.SetEDIDConfig(resolution, result =>
                    {
                        var success = result != null && result.IsSuccess;
                        var reason = result?.OriginalMessage ?? string.Empty;
                        if (success)
                        {
                            NLogHelper.LogInfo("SetOutResolutionInfo set successful");
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), ResultType.Success);
                            tcs.SetResult(true);
                        }
                        else
                        {
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip"), ResultType.Error);
                            tcs.SetResult(false);
                        }

                        // 埋点
                        TrackingPointManager.Instance.TryTrackTerminalControl(TerminalControlOperationType.ScreenResolution,
                    () => TrackingPointBuilder.BuildScreenResolutionProperties(
                        pageName: ControlPageName.DeviceControl,
                        terminalType: this._deviceModel?.DeviceModel?.DeviceType == DeviceType.VirtualDevice ? OperationTypeConverter.ToTerminalTypeString(TerminalType.VirtualPlayer) : OperationTypeConverter.ToTerminalTypeString(TerminalType.Tplayer),
                        sn: _deviceModel?.DeviceModel?.Sn ?? string.Empty,
                        width: resolution.EDIDWidth,
                        height: resolution.EDIDHeight,
                        success: success,
                        reason: reason,
                        modelId: this._deviceModel?.DeviceModel?.ModelId.ToString() ?? string.Empty));
                    });

            return await tcs.Task;
        }

        /// <summary>
        /// 设置视频缩放
        /// </summary>
        private void SetZoomInfo()
        {
            // Sends 0 to turn scaling on and -1 to turn it off, the same values ReadZoomInfo reads
            // back.
            VideoSourceService.Instance.SetVideoZoom(_zoomState ? 0 : -1, result =>
            {
                if (result != null && result.IsSuccess)
                {
                    NLogHelper.LogInfo("SetZoomInfo set successful");
                }
                else
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip"), ResultType.Error);
                }
            });
        }

        private void SetVideoSouthMode()
        {
            // Acts only when the device supports both recommended custom resolutions and the
            // non-list resolution mode. After the user confirms, the HDMI output is switched to
            // automatic mode; cancelling only logs.
            var resolution = _deviceModel.DeviceModel.SFConfig?.ConfigInfo?.Resolution;
            if(resolution is not null)
            {
                if (resolution.RecommendCustomResolution && resolution.ResolutionNonList)
                {
                    var showTip = new ShowTipWindow();
                    showTip.ShowDialogWindow(DialogType.Confirm, ResourceDictionaryManager.GetResource("DialogTitle_Notice"), string.Format(ResourceDictionaryManager.GetResource("HDMISwitchWarningTips"), []), () =>
                    {
                        NLogHelper.LogInfo($"{_deviceModel.DeviceModel.Sn}:用户确认更改HDMI输出方式");
                        VideoSourceService.Instance.SetVideoSouthMode(VideoSouthModes.AUTOMODE.GetHashCode(), resultData =>
                        {
                            if (resultData != null && resultData.IsSuccess)
                            {
                                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), ResultType.Success);
                                NLogHelper.LogInfo($"{_deviceModel.DeviceModel.Sn}:HDMI Output model set successful");
                            }
                            else
                            {
                                NLogHelper.LogDebug($"{_deviceModel.DeviceModel.Sn}:HDMI输出方式设置失败");
                                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip"), ResultType.Error);
                            }
                        });
                    }, () =>
                    {
                        NLogHelper.LogDebug($"{_deviceModel.DeviceModel.Sn}:用户取消更改HDMI输出方式");
                    });
                }
            }
        }

        /// <summary>
        /// 自定义模式设置分辨率
        /// </summary>
        /// <param name="resolution">数据服务返回值</param>
        /// <param name="sourceWidth">源选择宽</param>
        /// <param name="sourceHeight">源选择高</param>

        private void UpdateCustomerWH(string resolution, int sourceWidth, int sourceHeight)
        {
            // With a blank or custom selection, the boxes take the source size. Otherwise the
            // numbers are parsed from the text: V2 expects "1920x1080", while V1 also strips a
            // trailing "p", as in "1920x1080p".
            try
            {
                if (string.IsNullOrWhiteSpace(resolution) || resolution == Customerstr)
                {
                    CustomerWidth = sourceWidth;
                    CustomerHeight = sourceHeight;
                }
                else
                {
                    isLoadingWH = true;
                    CustomerWidth = int.Parse(resolution.Split('x')[0]);

                    if (_version == InputSourceVersion.V2)
                    {
                        CustomerHeight = int.Parse(resolution.Split('x')[1]);
                    }
                    else
                    {
                        CustomerHeight = int.Parse(resolution.Split('x')[1].Split('p')[0]);
                    }
                    isLoadingWH = false;
                }

            }
            catch (Exception ex)
            {
                NLogHelper.LogError(LogModuleType.Control, ex.Message, ex);
            }

            UpdateOldSourceConfig();

        }


        private void UpdateOldSourceConfig()
        {
            // Records the values now on screen as the baseline. The comparison right after it is
            // made against that baseline, using the same five values.
            _oldInputSourceConfig = new OldInputSourceConfig(SelectResolution,FrameRateStr,CustomerWidth,CustomerHeight,ZoomState);

            ApplyEnable = _oldInputSourceConfig.IsConfigChanged(SelectResolution, FrameRateStr, CustomerWidth, CustomerHeight, ZoomState);
        }


        private readonly List<int> InsideFre;
        private readonly List<int> OutsideFre;

        /// <summary>
        /// When zoom is not offered for the current source, no request is made: the panel is
        /// enabled and zoom is forced off.
        /// </summary>
        private void ReadZoomInfo()
        {
            if (ZoomVisibility)
            {
                VideoSourceService.Instance.GetVideoZoom(result =>
                {
                    if (result != null && result.IsSuccess)
                    {
                        var data = result.Data;
                        // The device reports -1 for no scaling; every other value is treated as
                        // scaling on.
                        if (data == -1)
                        {
                            ZoomState = false;
                        }
                        else
                        {
                            ZoomState = true;
                        }
                        ErrorViewMode.SetSuccess();
                        ControlViewEnable = true;
                    }
                    else
                    {
                        ErrorViewMode.SetFail();
                        ControlViewEnable = false;
                    }
                });
            }
            else
            {
                ErrorViewMode.SetSuccess();
                ControlViewEnable = true;
                ZoomState = false;
            }
        }

        /// <summary>
        /// 获取当前版本数据服务支持内源的分辨率集（调整支持分辨率加载流程）
        /// </summary>
        private void GetInsideResolutionListV1()
        {
            // Merges the device's supported internal resolutions, given as text such as
            // "1920x1080p-60", into the display list and into the internal source's recommended
            // entries.
            VideoSourceService.Instance.GetSupportedResolution(result =>
            {
                if (result != null && result.IsSuccess)
                {
                    var data = result.Data;
                    if (data != null)
                    {
                        InResolutionsList.Clear();

                        //排序
                        data.Sort((a, b) =>
                        {
                            return String.Compare(a, b, StringComparison.Ordinal);
                        });
                        var defaultData = InputSourceModels.FirstOrDefault(x => x.IsInside);

                        if (defaultData != null)
                        {

                            CustomResolution = null;
                            // When custom resolutions are supported, the custom option is offered.
                            // Otherwise the current internal resolution is added first, so it is
                            // always selectable, for example "1920x1080p@60Hz" gives "1920x1080".
                            if (_deviceModel.DeviceModel.SFConfig?.ConfigInfo.CustomResolution ?? false)
                            {
                                CustomResolution = Customerstr;
                            }
                            else
                            {
                                if (!InResolutionsList.Contains(defaultData.ResolutionInfo.Split('p')[0]))
                                {
                                    InResolutionsList.Add(defaultData.ResolutionInfo.Split('p')[0]);
                                }
                            }

                            foreach (var item in data)
                            {
                                // The display list is deduplicated on the part before "p", so
                                // "1920x1080p-60" and "1920x1080p-30" add only one "1920x1080".
                                if (!InResolutionsList.Contains(item.Split('p')[0]))
                                {
                                    InResolutionsList.Add(item.Split('p')[0]);
                                }

                                // Only strings yielding exactly three numbers update the model.
                                // For example, "1920x1080p-60" adds rate 60 to the 1920x1080
                                // entry, or creates that entry if it is missing.
                                var resolution = ConvertResolutionStr(item);
                                if (resolution.Count == 3)
                                {
                                    var sorItem = defaultData.SorResolutionsList.FirstOrDefault(r => r.Width == int.Parse(resolution[0].Value) && r.Height == int.Parse(resolution[1].Value));
                                    if (sorItem != null)
                                    {
                                        if (!sorItem.RefreshRates.Exists(r => r == int.Parse(resolution[2].Value)))
                                        {
                                            sorItem.RefreshRates.Add(int.Parse(resolution[2].Value));
                                        }
                                    }
                                    else
                                    {
                                        defaultData.SorResolutionsList.Add(new SorResolutions
                                        {
                                            Width = int.Parse(resolution[0].Value),
                                            Height = int.Parse(resolution[1].Value),
                                            ResolutionStr = resolution[0].Value + "x" + resolution[1].Value,
                                            RefreshRates = [int.Parse(resolution[2].Value)]
                                        });
                                    }
                                }
                            }
                        }

                        // The checked source is preferred, then the first entry, so the selection
                        // is rebuilt even when nothing is checked.
                        var inputModel = InputSourceModels.FirstOrDefault(x => x.IsChecked) ?? InputSourceModels.FirstOrDefault();
                        if (inputModel != null)
                        {
                            UpdateResolutionListV1(inputModel);
                        }
                        // A default is used only when no resolution has been chosen. The zero
                        // source size passed next matters only if the selection is custom.
                        SelectResolution ??= "1920x1080";
                        UpdateCustomerWH(SelectResolution, 0, 0);
                        ErrorViewMode.SetSuccess();
                        ControlViewEnable = true;
                        ControlEnable = true;
                        return;
                    }
                }

                // When the list load fails, only the config panel shows the error; the main
                // controls stay enabled.
                ErrorViewMode.SetFail();
                ControlViewEnable = false;

                ControlEnable = true;
            });
        }

        private static MatchCollection ConvertResolutionStr(string resolutionStr)
        {
            // A half-second timeout bounds the match. If it is exceeded, the regex throws when the
            // matches are enumerated.
            Regex reg = new Regex(@"\d+", RegexOptions.None, TimeSpan.FromMilliseconds(500));     // 定义一个验证纯数字的有效性规则
            return reg.Matches(resolutionStr);
        }

        private void ErrorRetryCommand()
        {

            // If the top-level error is showing, the whole load is retried; otherwise only the
            // config stage is retried.
            if (_errorUCViewMode.ErrorVisible == Visibility.Visible)
            {
                RetryCommand();
            }
            else
            {
                GetInputSourceConfig();
            }

        }

        private bool DeviceInfoVerify()
        {
            // Checks each link from the tree item down to the video-source config, so callers can
            // read VideoSource flags once this returns true.
            if (_deviceModel != null && _deviceModel.DeviceModel != null &&
                _deviceModel.DeviceModel.SFConfig != null && _deviceModel.DeviceModel.SFConfig.ConfigInfo != null &&
                _deviceModel.DeviceModel.SFConfig.ConfigInfo.VideoSource != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The one-argument overload exists for the command delegate and always passes forceChange
        /// as false.
        /// </summary>
        public void SelectCommand(object obj)
        {
            SelectCommand(obj, false);
        }
        public void SelectCommand(object obj, bool forceChange = false)
        {
            // For V1, the model index is also the source enum value, and the config is resent with
            // that source. For V2, the index goes to the source switch request.
            if (obj is InputSourceModel selectModel && (!ReferenceEquals(selectModel, _checkedSourceModel) || forceChange))
            {
                //数据模型内源外源切换
                var index = selectModel.Index;
                _checkedSourceModel = selectModel;
                if (_version == InputSourceVersion.V1)
                {
                    InputSourceTypeV1 = (InputSourceV1)index;
                    SetInputSourceModeV1(index, res =>
                    {
                        CheckSelectCommandResult(selectModel, res, forceChange);
                    });
                }
                else
                {
                    SetInputSourceTypeV2(index, res =>
                    {
                        CheckSelectCommandResult(selectModel, res, forceChange);
                    });
                }
            }
        }

        private void CheckSelectCommandResult(InputSourceModel selectModel, bool res, bool forceChange = false)
        {
            // A forced change clears every checked flag first, so only the chosen model can end up
            // checked. The chosen model is checked only if the device reported success.
            if(forceChange) 
            {
                foreach (var source in InputSourceModels)
                {
                    source.IsChecked = false;
                }
            }
            if (selectModel != null)
            {
                selectModel.IsChecked = res;
            }
            // The zoom option depends on the newly checked source, so it is re-evaluated after
            // each switch.
            SetInsideScaleState();

        }

        private void InputModeSelectCommand(object obj)
        {
            SetInputSourceMode();
        }


        /// <summary>
        /// 输入源界面模型选择
        /// </summary>
        /// <param name="obj"></param>
        private void SelectConfigCommand(object obj)
        {
            // Changes which source the settings editor shows, without switching the device's
            // active source. Clicking the model already selected does nothing.
            InputSourceModel sourceModel = obj as InputSourceModel;
            if (sourceModel != null && !ReferenceEquals(sourceModel, _selectSourceModel))
            {
                // 这里面ApplyEnable设置为false

                SelectSourceChanged(sourceModel);
                if (Version == InputSourceVersion.V1)
                {
                    UpdateResolutionListV1(sourceModel);
                }
                else
                {
                    sourceModel.IsSelected = true;
                    UpdateResolutionList(sourceModel);
                }

                SetInsideScaleState();
            }
        }

        /// <summary>
        /// 选择输入源
        /// </summary>
        /// <param name="obj"></param>
        public void SelectSource(object obj)
        {
            // Same steps as SelectConfigCommand, without the check that skips the model already
            // selected.
            InputSourceModel sourceModel = obj as InputSourceModel;
            if (sourceModel != null)
            {
                // 这里面ApplyEnable设置为false

                SelectSourceChanged(sourceModel);
                if (Version == InputSourceVersion.V1)
                {
                    UpdateResolutionListV1(sourceModel);
                }
                else
                {
                    sourceModel.IsSelected = true;
                    UpdateResolutionList(sourceModel);
                }

                SetInsideScaleState();
            }
        }

        /// <summary>
        /// 设置内源画面缩放状态
        /// </summary>
        private void SetInsideScaleState()
        {
            // Zoom is offered unless the checked source is internal and the device lacks
            // full-screen scaling. No checked source, or a list with nothing checked, leaves it
            // offered; InputSourceModels must not be null.
            InputSourceModel inputSource = InputSourceModels.FirstOrDefault(x => x.IsChecked);
            ZoomVisibility = inputSource == null || !inputSource.IsInside || _isSupportInputSourceScale;
        }

        /// <summary>
        /// 更新分辨率列表（Data服务无支持分辨率列表）
        /// </summary>
        /// <param name="inputSourceModel"></param>
        private void UpdateResolutionListV1(InputSourceModel inputSourceModel)
        {
            // The internal source selects the listed entry matching its size, or custom if none
            // matches. The HDMI source always uses custom mode with its EDID size and a single
            // rate, for example "60Hz".
            if (inputSourceModel.IsInside)
            {
                ResolutionVis = Visibility.Visible;
                int sourceWidth = inputSourceModel.VideoSourceInfo.Width;
                int sourceHeight = inputSourceModel.VideoSourceInfo.Height;
                string resolution = _inResolutionsList.FirstOrDefault(x => x.Contains($"{sourceWidth}x{sourceHeight}"));

                SelectResolution = resolution ?? Customerstr;
            }
            else
            {
                ResolutionVis = Visibility.Collapsed;
                SelectResolution = Customerstr;
                CustomerWidth = inputSourceModel.CustomWidth;
                CustomerHeight = inputSourceModel.CustomHeight;
                InRefreshRateList = new ObservableCollection<string> { $"{inputSourceModel.CustomRate}Hz" };
                if (InRefreshRateList.Count > 0)
                {
                    FrameRateStr = InRefreshRateList[0];
                }
                FramStrVis = Visibility.Collapsed;
            }

            // The values just loaded become the baseline, so Apply stays off until the user edits
            // something.
            UpdateOldSourceConfig();

        }


        /// <summary>
        /// 当前选择的源模型
        /// </summary>
        /// <param name="inputSourceModel"></param>
        private void SelectSourceChanged(InputSourceModel inputSourceModel)
        {
            // Moves the IsSelected flag from the previous model to the new one. The size hints
            // come from the source's HdmiInfo limits as "min-max" text, for example "640-3840", so
            // HdmiInfo must be set.
            if (SelectSourceModel != null)
            {
                SelectSourceModel.IsSelected = false;
            }
            if (inputSourceModel != null)
            {
                inputSourceModel.IsSelected = true;
            }
            SelectSourceModel = inputSourceModel;

            if (inputSourceModel?.VideoSourceInfo != null)
            {
                CustomerWidthPlaceholderText = $"{inputSourceModel.VideoSourceInfo.HdmiInfo.MinWidth}-{inputSourceModel.VideoSourceInfo.HdmiInfo.MaxWidth}";
                CustomerHeightPlaceholderText = $"{inputSourceModel.VideoSourceInfo.HdmiInfo.MinHeight}-{inputSourceModel.VideoSourceInfo.HdmiInfo.MaxHeight}";
            }
        }


        private void TimeCommand(object obj)
        {
            ShowTimeView();
        }

        private InputSourceTimeSetView _timeSetView;

        private InputSourceTimeSetVM _timeSetVM;
        /// <summary>
        /// A new modal window is built on each call. Its DataContext must be an
        /// InputSourceTimeSetVM, and it receives the live source list rather than the cached config
        /// list.
        /// </summary>
        public void ShowTimeView(System.Action confirmAction = null)
        {
            _timeSetView = new InputSourceTimeSetView();

            if (confirmAction != null)
            {
                _timeSetView.ConfirmAction = confirmAction;
            }

            _timeSetVM = (InputSourceTimeSetVM)_timeSetView.DataContext;

            _timeSetVM.LoadData(_version, _inputSourceModels);

            _timeSetView.ShowDialog();
        }

        private void WidthCommand(object obj)
        {

        }

        private void HeightCommand(object obj)
        {

        }

        private void ApplySendCommand(object obj)
        {
            // Apply is ignored with no selected source. Otherwise the button is disabled until a
            // result handler or dialog re-enables it.
            if (_selectSourceModel == null)
            {
                return;
            }
            ApplyBtnEnable = false;
            // Devices with switchable HDMI output mode skip the internal and HDMI paths. In auto
            // mode the user is asked to switch the output mode; otherwise the custom values are
            // sent in non-immediate mode.
            if (IsDisplayHDMIOutputModel)
            {
                if (IsAutoModel)
                {
                    SetVideoSouthMode();
                }
                else
                {
                    this.SetCustomizeBase(false);
                }

                return;
            }

            if (_selectSourceModel.IsInside)
            {
                SetInsideResolutionInfo();
            }
            else
            {
                _ = SetHDMIResolutionInfo();
            }
        }

        private bool isLoadingWH;
        private async Task SetHDMIResolutionInfo()
        {
            if (_selectSourceModel == null)
            {
                return;
            }

            EDIDConfig resolution = new EDIDConfig();
            // The custom values are used for custom mode, no selection, or text without "x".
            // Otherwise "1920x1080" parses to 1920 and 1080, and unparsable parts become 0.
            if (SelectResolution == Customerstr || SelectResolution == null || SelectResolution.Split("x").Length < 2)
            {
                resolution.EDIDWidth = CustomerWidth;
                resolution.EDIDHeight = CustomerHeight;
            }
            else
            {
                int.TryParse(SelectResolution.Split("x")[0], out int width);
                int.TryParse(SelectResolution.Split("x")[1], out int height);
                resolution.EDIDWidth = width;
                resolution.EDIDHeight = height;
            }
            // Parses the selected rate text; a non-numeric value such as "---" is rejected here.
            if (!int.TryParse(FrameRateStr?.Replace("Hz", ""), out int fieldRate))
            {
                NLogHelper.LogInfo($"SetHDMIResolutionInfo set failed rate {FrameRateStr}");
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_SetFailedTip"), ResultType.Error);
                ApplyBtnEnable = true;
                return;
            }
            resolution.FieldRate = fieldRate;
            resolution.sourceIndex = _selectSourceModel.Index;
            // The selected model is kept in a local because the selection can change while the
            // request is awaited.
            InputSourceModel tempSourceModel = _selectSourceModel;
            if (await SetOutResolutionInfo(resolution))
            {
                CloseSettingDialog(false);
                // An unlinked source has no live signal to wait for, so the page reloads right
                // away.
                if (!tempSourceModel.IsLinked)
                {
                    GetInputSourceMode(false);
                    return;
                }

                //V2等待视频源刷新后自动刷新页面
                if (_deviceModel.DeviceModel.SFConfig?.ConfigInfo.VideoSource.VideoVersion2 ?? false)
                {
                    return;
                }
                bool res = false;
                int tryCount = 0;
                // V1 polls up to five times, 1.5 seconds apart, about 7.5 seconds at most. Polling
                // stops at the first reply showing a nonzero size, and the page reloads either
                // way.
                while (tryCount < 5 && !res)
                {
                    tryCount++;
                    await Task.Delay(1500);
                    if (await GetInputSourceInfoList())
                    {
                        res = true;
                    }

                }
                GetInputSourceMode(false);

                ApplyBtnEnable = true;
            }
            else
            {
                ApplyBtnEnable = true;
            }
        }

        private Task<bool> GetInputSourceInfoList()
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            // The task completes with true only when the selected source appears with a nonzero
            // width and height. Any other reply gives false, and each path sets the result once.
            VideoSourceService.Instance.GetALLVideoSourceInfo(result =>
            {
                if (result != null && result.IsSuccess)
                {
                    var data = result.Data;
                    if (data != null)
                    {

                        foreach (var item in data.VideoSourceList)
                        {
                            if (item.SourceNum == _selectSourceModel?.Index && item.Height != 0 && item.Width != 0)
                            {
                                customVideoSource = item.Copy();
                                tcs.SetResult(true);
                                return;
                            }
                        }
                        tcs.SetResult(false);
                        return;
                    }
                }
                tcs.SetResult(false);
            });

            return tcs.Task;
        }
        /// <summary>
        /// V1 has no separate zoom request, so the full HDMI config is resent with the current
        /// source and the new zoom state.
        /// </summary>
        private void ZoomChageCommand(object obj)
        {
            //不支持缩放功能则无执行内容
            if (!ZoomVisibility)
            {
                return;
            }

            if (_version == InputSourceVersion.V1)
            {
                SetInputSourceModeV1(InputSourceTypeV1.GetHashCode());
            }
            else
            {
                SetZoomInfo();
            }
        }

        private void UnRegisterChangeSourceEvent(TreeDeviceItemModel deviceModel)
        {
            // All three topics are removed under the same key used when subscribing, so no handler
            // from an earlier device remains active.
            if (deviceModel is not null && deviceModel.DeviceModel is not null)
            {
                DeviceWebSocketService.Instance.UnSubscribe(MessageTopic.source_switch_step, "InputSourceChange");
                DeviceWebSocketService.Instance.UnSubscribe(MessageTopic.screen_source_change, "InputSourceChange");
                DeviceWebSocketService.Instance.UnSubscribe(MessageTopic.screen_source_state_change, "InputSourceChange");
            }
        }

        private void RegisterChangeSourceEvent(TreeDeviceItemModel deviceModel)
        {
            if (deviceModel is not null && deviceModel.DeviceModel is not null)
            {
                DeviceWebSocketService.Instance.Subscribe(MessageTopic.source_switch_step, false, (topic, sn, data) =>
                {
                    // Each handler captures the device model it was registered for, so it ignores
                    // messages tagged with any other SN.
                    if (deviceModel.DeviceModel.Sn != sn || topic != MessageTopic.source_switch_step.ToString())
                    {
                        return;
                    }
                    NLogHelper.LogDebug("收到消息:" + System.Text.Encoding.UTF8.GetString(data.Span));

                    var wsData = iJsonConvert.DeserializeObject<WSMessage<WSSourceSwitchStep>>(System.Text.Encoding.UTF8.GetString(data.Span));
                    var tData = wsData?.data;

                    if (tData == null)
                    {
                        return;
                    }

                    // Only the after-switch step matters. When the source that became active
                    // differs from the selected one, the whole panel reloads so the new active
                    // source is shown.
                    if (tData.Step == SourceSwitchStep.AfterSwitch)
                    {
                        var sourceId = SelectSourceModel?.Index;
                        if (sourceId != tData.Data?.Id)
                        {
                            // 在切换步骤中切换至目标源，则刷新页面
                            GetInputSourceMode(true);
                        }

                    }
                }, "InputSourceChange");
                DeviceWebSocketService.Instance.Subscribe(MessageTopic.screen_source_state_change, false, (topic, sn, data) =>
                {
                    // State changes and source changes carry the same payload type, and both
                    // update the matching source in place instead of reloading the list.
                    if (topic == MessageTopic.screen_source_state_change.ToString() && sn.Equals(deviceModel.DeviceModel.Sn))
                    {
                        var wsData = iJsonConvert.DeserializeObject<WSMessage<WSScreenSourceStateChange>>(System.Text.Encoding.UTF8.GetString(data.Span));
                        NLogHelper.LogDebug($"收到消息 :{wsData}");
                        var tData = wsData?.data;
                        if (tData is null)
                        {
                            return;
                        }

                        NLogHelper.LogDebug("收到消息 screen_source_state_change:" + iJsonConvert.SerializeObject(tData, Newtonsoft.Json.Formatting.Indented));
                        GetReportSourceAndUpdateInfo(tData);
                    }
                }, "InputSourceChange");
                DeviceWebSocketService.Instance.Subscribe(MessageTopic.screen_source_change, false, (topic, sn, data) =>
                {
                    if (topic == MessageTopic.screen_source_change.ToString() && sn.Equals(deviceModel.DeviceModel.Sn))
                    {
                        var wsData = iJsonConvert.DeserializeObject<WSMessage<WSScreenSourceStateChange>>(System.Text.Encoding.UTF8.GetString(data.Span));
                        NLogHelper.LogDebug($"收到消息 :{wsData}");
                        var tData = wsData?.data;
                        if (tData is null)
                        {
                            return;
                        }

                        NLogHelper.LogDebug("收到消息 screen_source_change:" + iJsonConvert.SerializeObject(tData, Newtonsoft.Json.Formatting.Indented));
                        GetReportSourceAndUpdateInfo(tData);
                    }
                }, "InputSourceChange");
            }
        }

        private void GetReportSourceAndUpdateInfo(WSScreenSourceStateChange tData)
        {
            // Messages are matched to a source by SourceNum. An unknown id, or a list that has not
            // been loaded yet, leaves everything unchanged.
            var source = InputSourceModels?.FirstOrDefault(x => x.VideoSourceInfo?.SourceNum == tData.Id);
            UpdateInputSourceInfo(source, tData);
        }

        private static void UpdateInputSourceInfo(InputSourceModel source, WSScreenSourceStateChange tData)
        {
            if (source is null)
            {
                return;
            }
            // A SourceStatus of 1 marks the source as linked; any other value marks it as
            // unlinked. The reported size is cast to int, and the EDID values are copied only when
            // both sides have EDID data.
            source.IsLinked = tData.SourceStatus == 1;
            source.VideoSourceInfo.LinkStatus = tData.SourceStatus == 1;
            source.VideoSourceInfo.Rate = tData.Rate;
            source.VideoSourceInfo.Height = (int)tData.Height;
            source.VideoSourceInfo.Width = (int)tData.Width;
            if (source.VideoSourceInfo.EdidInfo is not null && tData.EdidInfo is not null)
            {
                source.VideoSourceInfo.EdidInfo.Rate = tData.EdidInfo.Rate;
                source.VideoSourceInfo.EdidInfo.Height = tData.EdidInfo.Height;
                source.VideoSourceInfo.EdidInfo.Width = tData.EdidInfo.Width;
            }
            // Linked sources show text such as "1920x1080@60Hz"; unlinked sources show empty text.
            source.ResolutionInfo = source.IsLinked ? $"{source.VideoSourceInfo.Width}x{source.VideoSourceInfo.Height}@{source.VideoSourceInfo.Rate}Hz" : "";

            // The editor's Custom values are kept equal to the reported ones, so opening the
            // editor afterwards starts from the live size and rate.
            source.CustomRate = source.VideoSourceInfo.Rate;
            source.CustomWidth = source.VideoSourceInfo.Width;
            source.CustomHeight = source.VideoSourceInfo.Height;
        }
        #endregion
    }
}
