/*
 * Serves as the WPF view model for a device's play-control page. It reads and writes render mode
 * and AFBC, stand-alone playback, multi-screen splicing, traffic text and virtual-connection
 * options, and basic settings such as volume, sync play, rotation, boot logo, preset picture and
 * offline picture. LoadData checks the capability flags in
 * PlayControlService.Instance.DeviceModel.SFConfig and starts each section's asynchronous read.
 * SetData and the per-section Apply commands send values that differ from the last ones read or
 * applied. Each section keeps a baseline (a Last... object or ...Back properties) and a ...Loading
 * flag; the OnPropertyChanged override compares current values with the baseline to enable that
 * section's apply button, and skips the check while loading. Callbacks that only mirror device
 * state write backing fields directly and raise PropertyChanged themselves, so the setters do not
 * send the value back to the device.
 */
using Base.MessageCenter;
using Config;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.Bll.Device.Control;
using Brireria.Core.Device.Control.PlayControl.Model;
using Brireria.Core.Device.Model.JTTraffic;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Publish;
using Brireria.Core.TaskCenter;
using Brireria.UI.Common.Component.Controls;
using Brireria.UI.Common.View;
using brireria.Core.Device.Control.PlayControl.Model;
using brireria.Core.Device.Control.Publish;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Model.Publish;
using brireria.Core.Device.Model.Publish.Enum;
using brireria.Core.Device.Protocol;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DateTime = System.DateTime;

namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode
{
    public class PlayControlViewModel : LifecycleViewModelBase
    {
        /// <summary>
        /// Upper bound for the multi-screen total length. LoadMutiScreenInfo clamps a length read
        /// from the device into 1024..4096. OnApplyMutiScreen clamps Width to this value before it
        /// builds the request.
        /// </summary>
        private const int MaxScreenWidth = 4096;
        /// <summary>
        /// Set by LoadData to true when no section is supported, so the view can show an empty
        /// state instead of the setting panels.
        /// </summary>
        bool _isNoItem;
        public bool IsNoItem
        {
            get => _isNoItem;
            set => SetProperty(ref _isNoItem, value);
        }

        /// <summary>
        /// 当前屏幕宽度
        /// </summary>
        private int _ScreenWidth;
        /// <summary>
        /// Copied from the device model at the end of LoadData and SetData, or 0 when there is no
        /// device. In count mode it is the width of one screen: OnApplyMutiScreen sends Amount *
        /// ScreenWidth, and LoadMutiScreenInfo turns TotalLength back into Amount by integer
        /// division.
        /// </summary>
        public int ScreenWidth
        {
            get => _ScreenWidth;
            set => SetProperty(ref _ScreenWidth, value);
        }

        /// <summary>
        /// 当前屏幕高度
        /// </summary>
        private int _ScreenHeight;
        /// <summary>
        /// Copied from the device model beside ScreenWidth; 0 when no device is present.
        /// </summary>
        public int ScreenHeight
        {
            get => _ScreenHeight;
            set => SetProperty(ref _ScreenHeight, value);
        }

        #region 渲染模式
        /// <summary>
        /// 是否支持渲染模式
        /// </summary>
        bool _isShowRenderMode;
        /// <summary>
        /// Becomes true only when the device supports render mode (new or old scheme) and
        /// CommonAppConfig.IsHighLevelLogin is set. JudgmentRenderMode and
        /// OnIsHighLevelLoginMessage are the only places that change it.
        /// </summary>
        public bool IsShowRenderMode
        {
            get => _isShowRenderMode;
            set => SetProperty(ref _isShowRenderMode, value);
        }

        /// <summary>
        /// 是否支持AFBC
        /// </summary>
        bool _isAFBC;
        /// <summary>
        /// Capability flag taken from IsSupportAFBC in each RenderMode result. It is separate from
        /// IsOpenAfbc, which is the current on/off state.
        /// </summary>
        public bool IsAFBC
        {
            get => _isAFBC;
            set => SetProperty(ref _isAFBC, value);
        }

        /// <summary>
        /// AFBC on/off state as last confirmed by the device. Callbacks assign this field directly
        /// and raise PropertyChanged, so reading the state or rolling back a failed change does not
        /// send another SetAfbc request.
        /// </summary>
        bool _isOpenAfbc;
        /// <summary>
        /// A user change runs SetAfbc only when SetProperty reports a real change, so assigning the
        /// same value sends nothing.
        /// </summary>
        public bool IsOpenAfbc
        {
            get => _isOpenAfbc;
            set
            {
                if (SetProperty(ref _isOpenAfbc, value))
                {
                    SetAfbc(_isOpenAfbc);
                }
            }
        }

        MemberValue _selectedRenderMode;
        /// <summary>
        /// The setter sends the choice to the device by casting Mvalue to RenderType. A null value
        /// skips the request, and LoadRenderMode relies on that to clear the selection after a
        /// failed read. Code that only reflects the device's state writes _selectedRenderMode and
        /// raises PropertyChanged itself.
        /// </summary>
        public MemberValue SelectedRenderMode
        {
            get => _selectedRenderMode;
            set
            {
                if (SetProperty(ref _selectedRenderMode, value))  //设置是选中值
                {
                    if (_selectedRenderMode != null)
                    {
                        SetRenderMode((RenderType)_selectedRenderMode.Mvalue);
                    }
                }
            }
        }

        /// <summary>
        /// Starts with the two default entries. JudgmentRenderMode either refills this collection
        /// in place (new scheme) or replaces it (old scheme) once the device's capabilities are
        /// known.
        /// </summary>
        private ObservableCollection<MemberValue> _renderModeList = GetRenderModeList();
        public ObservableCollection<MemberValue> RenderModeList
        {
            get => _renderModeList;
            set => SetProperty(ref _renderModeList, value);
        }

        /// <summary>
        /// 获取下拉框列表
        /// </summary>
        /// <returns></returns>
        public static ObservableCollection<MemberValue> GetRenderModeList()
        {
            // Mvalue 0 and 1 are matched against (int)RenderType in device results and cast back
            // to RenderType when sending, so these numbers must stay in step with that enum.
            // Member holds localized text that SetRenderModeDisplayMultiLanguage refreshes when
            // the language changes.
            ObservableCollection<MemberValue> renderModeList = new ObservableCollection<MemberValue>
            {
                new MemberValue {
                    Member = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_OpenGL"),
                    Mvalue = 0,
                },
                new MemberValue
                {
                    Member=Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_SurfaceView"),
                    Mvalue=1
                }
            };
            return renderModeList;
        }
        #endregion

        /// <summary>
        /// Sets the page defaults, creates the timer and the commands, and hooks login-level and
        /// language notifications. The single-play and multi-screen defaults set here stay until
        /// LoadSingleInfo or LoadMutiScreenInfo overwrite them with device values.
        /// </summary>
        public PlayControlViewModel()
        {
            // Keeps render-mode visibility in step with the login level while the page exists.
            // DataBind is passed as the dispatcher priority for the handler.
            global::Base.MessageCenter.MessageCenter.Instance.Subscribe("IsHighLevelLoginMessage", OnIsHighLevelLoginMessage, false, DispatcherPriority.DataBind);
            // AnimationTypeList must be filled before SelectedAnimationType is set. Taking index 0
            // requires GetAnimationTypeList to return at least one entry.
            AnimationTypeList = new ObservableCollection<MemberValue>(new MemberValue().GetAnimationTypeList());
            SelectedAnimationType = AnimationTypeList[0];
            IsChecked_FULL = true;
            IsChecked_LeftToRight = true;
            IsChecked_Amount = true;
            // MaxAmount is still 0 at this point. The tip is formatted again in LoadMutiScreenInfo
            // once MaxAmount is known, and in LanguageChanged.
            WidthStringTips = string.Format(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("PlayControl_MutiScreenCountFormat"), MaxAmount);
            // Reads DeviceModel without a null check, so the constructor expects
            // PlayControlService.Instance.DeviceModel to be set. The text has the form
            // width*height, for example 1920*1080.
            ScreenString = PlayControlService.Instance.DeviceModel.Width.ToString() + "*" + PlayControlService.Instance.DeviceModel.Height.ToString();
            RotationList = new ObservableCollection<string>(new string[] { "0°", "90°", "180°", "270°" });

            // One-shot guard for OnTestPreset. OnTestPreset starts the timer, and after 3 seconds
            // Tick stops it and clears IsBusy, which lets the test button act again.
            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromSeconds(3);
            _timer.Tick += (sender, e) =>
            {
                _timer.Stop();
                IsBusy = false;
            };

            LoadDataCommand = new RelayCommand(LoadData);
            SetDataCommand = new RelayCommand(SetData);

            // Removing the handler before adding it means this instance is attached to the static
            // event at most once.
            CommonAppConfig.AppLanguageChanged -= LanguageChanged;
            CommonAppConfig.AppLanguageChanged += LanguageChanged;
        }

        /// <summary>
        /// Rebuilds every text that comes from the resource dictionary. The animation list is
        /// recreated because its items carry localized text. The selection is restored by the
        /// remembered Mvalue, and falls back to the first item when that value is gone.
        /// </summary>
        private void LanguageChanged(object sender, LanguageType e)
        {
            AnimationTypeList = new ObservableCollection<MemberValue>(new MemberValue().GetAnimationTypeList());
            SelectedAnimationType = AnimationTypeList.FirstOrDefault(x => x.Mvalue == _selectedMvalue) ?? AnimationTypeList[0];
            WidthStringTips = string.Format(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("PlayControl_MutiScreenCountFormat"), MaxAmount);
            // Uses the key recorded by IsTesting, so the button keeps its start or stop meaning in
            // the new language.
            ButtonContent = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource(_buttonContentRecordKey);
            SetRenderModeDisplayMultiLanguage();
        }

        /// <summary>
        /// After the base notification, recomputes the apply-button state of the section whose
        /// watched property changed. Each block is skipped while its section's Loading flag is
        /// true, so filling fields from a device read does not mark the section as changed.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            string name = e.PropertyName;

            // 单机播放是否有改动
            if (!IsSingleLoading &&
                (name == nameof(IsSingleOpen) || name == nameof(SelectedAnimationType) || name == nameof(FileMode) || name == nameof(Duration)))
            {
                // Enabled when there is no baseline yet or any of the four sent fields differs.
                // For example, with a baseline Duration of 10, typing 12 enables the button and
                // typing 10 again disables it.
                var last = LastStandAlonePlayManageInfo;
                IsSingleBtnEnabled = last == null ||
                    last.Enable != IsSingleOpen ||
                    last.Duration != Duration ||
                    last.FileMode != FileMode ||
                    last.InAnimation != SelectedAnimationType.Mvalue;
            }

            // 多屏拼接是否有改动
            if (!IsMutiScreenLoading &&
                (name == nameof(IsMutiScreenOpen) || name == nameof(IsChecked_Amount) || name == nameof(IsChecked_LeftToRight) ||
                 name == nameof(IsChecked_RightToLeft) || name == nameof(Amount) || name == nameof(Width) || name == nameof(IsChecked_Width)))
            {
                // Direction and Mode are encoded as 0/1, just as OnApplyMutiScreen sends them. The
                // length is compared in the same unit as sent: in count mode Amount 3 with
                // ScreenWidth 1920 gives 5760, so a baseline TotalLength of 5760 with the other
                // fields equal leaves the button disabled.
                var last = LastAutoSpliceManageInfo;
                IsMutiScreenBtnEnabled = last == null ||
                    last.Enable != IsMutiScreenOpen ||
                    last.Info.Direction != (IsChecked_LeftToRight ? 0 : 1) ||
                    last.Info.Mode != (IsChecked_Amount ? 0 : 1) ||
                    last.Info.TotalLength != (IsChecked_Amount ? Amount * ScreenWidth : Width);
            }

            // 基础设置是否有改动
            if (!IsBaseLoading &&
                (name == nameof(AudioValue) || name == nameof(SyncPlay) || name == nameof(SelectRotation) ||
                 name == "StartLOGOOpen" || name == nameof(LogoImageName) || name == nameof(LogoPresetImageName)))
            {
                // Base settings count as unchanged only when every value equals its Back copy. The
                // boot logo also counts as unchanged when its name is still the default Logo.png
                // or equals the device's current ImageName. When a Back object is null, the ?.
                // comparisons see null on that side.
                bool unchanged = AudioValue == AudioValueBack &&
                    SyncPlay == SyncPlayBack &&
                    SelectRotation == SelectRotationBack &&
                    StartingUpLogo?.Enable == StartingUpLogoBack?.Enable &&
                    (DefaultlogoImageName == LogoImageName || LogoImageName == StartingUpLogoBack?.ImageName) &&
                    LogoPresetImageName == PresetImageLogoBack?.ImageName;

                if (unchanged)
                {
                    Brireria.Base.Log.NLogHelper.LogDebug("基础设置未发生变化");
                    IsBaseBtnEnabled = false;
                }
                else
                {
                    Brireria.Base.Log.NLogHelper.LogDebug("基础设置发生变化");
                    IsBaseBtnEnabled = true;
                }
            }

            // 虚连接是否有改动
            if (!IsVirtualConnectionLoading &&
                (name == nameof(IsVirtualConnection) || name == nameof(TimeThreshold) || name == nameof(PlayProgramNumber)))
            {
                // Compares the three virtual-connection values with the copies saved by the last
                // read or successful apply.
                IsVirtualConnectionBtnEnabled = IsVirtualConnectionBack != IsVirtualConnection ||
                    TimeThresholdBack != TimeThreshold ||
                    PlayProgramNumberBack != PlayProgramNumber;
            }
        }

        #region 公共函数
        public ICommand LoadDataCommand { get; set; }

        /// <summary>
        /// Handler for LoadDataCommand. It sets each section's support flag from SFConfig and
        /// starts that section's read; the reads complete later in service callbacks. When the
        /// device or its play-manager config is missing, only a log entry is written and the screen
        /// size falls back to 0.
        /// </summary>
        public void LoadData(object parameter)
        {
            // Clears the preset picture first, so a previous device's image is not shown while
            // GetPresetLOGO runs or when the preset picture is unsupported.
            LogoPresetImage = default;
            LogoPresetImageName = "";
            LogoPresetImagePath = "";

            var currentDevice = PlayControlService.Instance.DeviceModel;
            if (currentDevice != null && currentDevice.SFConfig != null && currentDevice.SFConfig.ConfigInfo.PlayManager != null)
            {
                #region 渲染模式
                // Render mode is handled first, and both its list and its visibility depend on the
                // same config object.
                JudgmentRenderMode(currentDevice);
                #endregion

                #region 单机播放
                if (currentDevice.SFConfig.ConfigInfo.PlayManager.SimpleUDiskProgram) //设备支持单机播放
                {
                    IsSuportSingle = true;
                    Brireria.Base.Log.NLogHelper.LogDebug("设备支持单机播放");
                    // The fields are filled asynchronously by LoadSingleInfo; until then the view
                    // keeps its current values.
                    LoadSingleInfo();//刷新单机播放信息
                }
                else
                {
                    IsSuportSingle = false;
                    Brireria.Base.Log.NLogHelper.LogDebug("设备不支持单机播放");
                }
                #endregion

                #region 多屏拼接
                if (currentDevice.SFConfig.ConfigInfo.ScreenConfig.AutoSplice) //设备支持多屏拼接
                {
                    IsSuportMutiScreen = true;
                    Brireria.Base.Log.NLogHelper.LogDebug("设备支持多屏拼接");
                    LoadMutiScreenInfo();
                }
                else
                {
                    IsSuportMutiScreen = false;
                    Brireria.Base.Log.NLogHelper.LogDebug("设备不支持多屏拼接");
                }
                #endregion

                #region 交通监控
                // Text-box and virtual-connection settings exist only on JT-type devices whose
                // Traffic.Monitoring_Control flag is set. One flag governs both sections.
                if (currentDevice.DeviceType == brireria.Core.Device.Model.Device.DeviceType.JT && currentDevice.SFConfig.ConfigInfo.Traffic.Monitoring_Control) 
                {
                    IsSuportTextBox = IsSuportVirtualConnection = true;
                    Brireria.Base.Log.NLogHelper.LogDebug("JT交通监控功能支持");
                    // Passing null works because both handlers ignore their command parameter.
                    OnLoadTextBox(null);
                    OnLoadVirtualConnection(null);
                }
                else
                {
                    IsSuportTextBox = IsSuportVirtualConnection = false;
                    Brireria.Base.Log.NLogHelper.LogDebug("JT交通监控功能不支持");
                }
                #endregion

                #region 基础设置
                // Runs whatever the other flags are; LoadBaseInfo sets IsSuportBase itself.
                LoadBaseInfo();
                #endregion
                // Based only on the support flags set synchronously above, not on the outcome of
                // the reads just started.
                if (IsSuportSingle || IsSuportMutiScreen || IsSuportTextBox || IsSuportTextBox || IsSuportBase || IsShowRenderMode)
                {
                    IsNoItem = false;
                }
                else
                {
                    IsNoItem = true;
                }
                // Clears the apply-button spinners of the base, multi-screen and single-play
                // sections when the page reloads.
                IsBaseBtnRotating = false;
                IsMutiScreenBtnRotating = false;
                IsSingleBtnRotating = false;
            }
            else
            {
                Brireria.Base.Log.NLogHelper.LogDebug("未找到设备播放功能列表", "LoadData");
            }
            // Runs on both branches, so a missing device leaves the size at 0 x 0.
            ScreenHeight = currentDevice?.Height ?? 0;
            ScreenWidth = currentDevice?.Width ?? 0;

        }

        public ICommand SetDataCommand { get; set; }

        /// <summary>
        /// Handler for SetDataCommand. It sends the single-play, multi-screen and
        /// virtual-connection settings whose values differ from their baselines, and turns a
        /// section's button off when nothing changed. Base settings and text-box options are not
        /// sent here; they have their own Apply commands.
        /// </summary>
        public void SetData(object parameter)
        {
            var currentDevice = PlayControlService.Instance.DeviceModel;
            if (currentDevice != null && currentDevice.SFConfig != null && currentDevice.SFConfig.ConfigInfo.PlayManager != null)
            {
                #region 单机播放
                if (currentDevice.SFConfig.ConfigInfo.PlayManager.SimpleUDiskProgram) //设备支持单机播放
                {
                    IsSuportSingle = true;

                    // With no baseline, no read or apply has succeeded yet, so the current values
                    // are sent unconditionally.
                    if (LastStandAlonePlayManageInfo != null)
                    {
                        if (LastStandAlonePlayManageInfo.Enable != IsSingleOpen ||
                        LastStandAlonePlayManageInfo.Duration != Duration ||
                        LastStandAlonePlayManageInfo.FileMode != FileMode ||
                        LastStandAlonePlayManageInfo.InAnimation != SelectedAnimationType.Mvalue)
                        {
                            Brireria.Base.Log.NLogHelper.LogDebug("设置，设备支持单机播放");
                            OnApplySingle(null);
                        }
                        else
                        {
                            IsSingleBtnEnabled = false;
                        }
                    }
                    else
                    {
                        IsSingleBtnEnabled = true;
                        OnApplySingle(null);
                    }
                }
                else
                {
                    IsSuportSingle = false;
                    Brireria.Base.Log.NLogHelper.LogDebug("设置，设备不支持单机播放");
                }
                #endregion

                #region 多屏拼接
                if (currentDevice.SFConfig.ConfigInfo.ScreenConfig.AutoSplice) //设备支持多屏拼接
                {
                    IsSuportMutiScreen = true;

                    if (LastAutoSpliceManageInfo != null)
                    {
                        // A change of the enable switch is always sent. The other fields are only
                        // compared while splicing is on. A baseline TotalLength of 0 is treated as
                        // matching any length. Example: baseline off, switch still off, Amount
                        // changed, so nothing is sent.
                        if (LastAutoSpliceManageInfo.Enable != IsMutiScreenOpen ||
                        ((IsMutiScreenOpen) &&
                       (LastAutoSpliceManageInfo.Info.Direction != (IsChecked_LeftToRight ? 0 : 1) ||
                        LastAutoSpliceManageInfo.Info.Mode != (IsChecked_Amount ? 0 : 1) ||
                        (LastAutoSpliceManageInfo.Info.TotalLength != 0 && LastAutoSpliceManageInfo.Info.TotalLength != (IsChecked_Amount ? Amount * ScreenWidth : Width))
                       ))
                            )
                        {
                            IsMutiScreenBtnEnabled = true;

                            Brireria.Base.Log.NLogHelper.LogDebug("设置，设备支持多屏拼接");
                            OnApplyMutiScreen(null);
                        }
                        else
                        {
                            IsMutiScreenBtnEnabled = false;
                        }
                    }
                    else
                    {
                        IsMutiScreenBtnEnabled = true;
                        OnApplyMutiScreen(null);
                    }
                }
                else
                {
                    IsSuportMutiScreen = false;
                    Brireria.Base.Log.NLogHelper.LogDebug("设置，设备不支持多屏拼接");
                }
                #endregion

                #region 交通监控
                if (currentDevice.DeviceType == brireria.Core.Device.Model.Device.DeviceType.JT && currentDevice.SFConfig.ConfigInfo.Traffic.Monitoring_Control)
                {
                    IsSuportVirtualConnection = true;
                    // Sends only when one of the three values differs from the copies saved by the
                    // last read or apply.
                    if (IsVirtualConnectionBack != IsVirtualConnection ||
                        TimeThresholdBack != TimeThreshold ||
                        PlayProgramNumberBack != PlayProgramNumber)
                    {
                        IsVirtualConnectionBtnEnabled = true;

                        Brireria.Base.Log.NLogHelper.LogDebug("设置，JT交通监控功能支持");
                        OnApplyVirtualConnection(null);
                    }
                    else
                    {
                        IsVirtualConnectionBtnEnabled = false;
                    }
                }
                else
                {
                    IsSuportVirtualConnection = false;
                    Brireria.Base.Log.NLogHelper.LogDebug("设置，JT交通监控功能不支持");
                }
                #endregion
            }
            else
            {
                Brireria.Base.Log.NLogHelper.LogDebug("未找到设备播放功能列表", "SetData");
            }
            ScreenHeight = currentDevice?.Height ?? 0;
            ScreenWidth = currentDevice?.Width ?? 0;
        }
        #endregion

        #region 渲染模式
        /// <summary>
        /// 根据配置判断是老版or新版
        /// </summary>
        /// <param name="currentDevice"></param>
        void JudgmentRenderMode(DeviceModel currentDevice)
        {

            // New scheme: RenderMode.IsSupport is set, and the list holds only the render types
            // the device reports, so it may hold zero, one or two entries. IsShowRenderMode is
            // only set to true here; hiding it is left to OnIsHighLevelLoginMessage.
            if (currentDevice.SFConfig.ConfigInfo.PlayManager.RenderMode.IsSupport) //新版
            {
                if (CommonAppConfig.IsHighLevelLogin) //高级设置显示
                {
                    IsShowRenderMode = true;
                }

                RenderModeInfo renderModeInfo = currentDevice.SFConfig.ConfigInfo.PlayManager.RenderMode;

                // Clearing and adding changes the existing bound collection rather than replacing
                // it.
                RenderModeList.Clear();

                if (renderModeInfo.IsSupportOpenGLRenderMode)
                {
                    RenderModeList.Add(new MemberValue
                    {
                        Member = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_OpenGL"),
                        Mvalue = 0,
                    });
                    Brireria.Base.Log.NLogHelper.LogDebug("设备新版支持渲染模式OpenGL");
                }

                if (renderModeInfo.IsSupportSurfaceViewRenderMode)
                {
                    RenderModeList.Add(new MemberValue
                    {
                        Member = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_SurfaceView"),
                        Mvalue = 1
                    });
                    Brireria.Base.Log.NLogHelper.LogDebug("设备新版支持渲染模式SurfaceView");
                }

                // Called after the list is built because LoadRenderMode selects the entry whose
                // Mvalue equals the device's RenderType. A type missing from the list leaves the
                // selection null.
                LoadRenderMode();
            }
            else//老版
            {
                // Old scheme: with EnableRenderModeSwitch the fixed two-entry list from
                // GetRenderModeList replaces the collection.
                if (currentDevice.SFConfig.ConfigInfo.PlayManager.EnableRenderModeSwitch) //数据项EnableRenderModeSwitch true
                {
                    RenderModeList = GetRenderModeList();

                    if (CommonAppConfig.IsHighLevelLogin) //高级设置显示
                    {
                        IsShowRenderMode = true;
                    }

                    Brireria.Base.Log.NLogHelper.LogDebug("设备支持渲染模式");
                    LoadRenderMode();
                }
                else //数据项EnableRenderModeSwitch false
                {
                    IsShowRenderMode = false;
                    Brireria.Base.Log.NLogHelper.LogDebug("设备不支持渲染模式");
                }
            }
        }

        /// <summary>
        /// Re-evaluates render-mode visibility when the login level changes. Visibility is updated
        /// only when the device supports render mode under either scheme; otherwise it is left as
        /// it is.
        /// </summary>
        private void OnIsHighLevelLoginMessage(object sender, MessageEventArgs e)
        {
            var currentDevice = PlayControlService.Instance.DeviceModel;
            if (currentDevice.SFConfig != null) //设备支持新版配置 
            {
                if ((currentDevice.SFConfig.ConfigInfo.PlayManager.RenderMode.IsSupport == true) || (currentDevice.SFConfig.ConfigInfo.PlayManager.RenderMode.IsSupport == false && currentDevice.SFConfig.ConfigInfo.PlayManager.EnableRenderModeSwitch))
                {
                    if (CommonAppConfig.IsHighLevelLogin) //高级设置显示
                    {
                        IsShowRenderMode = true;
                    }
                    else
                    {
                        IsShowRenderMode = false;
                    }
                }
            }
        }

        bool _isSuportBase;
        /// <summary>
        /// Set by LoadBaseInfo when at least one of rotation, preset picture, boot animation or
        /// offline picture is supported.
        /// </summary>
        public bool IsSuportBase
        {
            get => _isSuportBase;
            set => SetProperty(ref _isSuportBase, value);
        }

        //设置RenderMode页
        private void SetRenderMode(RenderType renderType)
        {
            // Sends the chosen render type. On success the selection shows the type the device
            // reports back, written to the field so the setter does not send it again, and the
            // AFBC on/off state is then read back and shown. On failure only an error is shown,
            // and the combo box keeps the user's choice.
            PlayControlService.Instance.SetRenderMode(
                     (ResultData<RenderMode> result) =>
                     {
                         if (result != null && result.IsSuccess && result.Data != null)
                         {
                             IsAFBC = result.Data.IsSupportAFBC;
                             // FirstOrDefault yields null when the reported type is not in
                             // RenderModeList, which clears the selection.
                             _selectedRenderMode = RenderModeList.FirstOrDefault(x => x.Mvalue == (int)result.Data.RenderType);
                             OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedRenderMode)));

                             NLogHelper.LogDebug("设置渲染模式成功");
                             ResultBox.Instance.ShowResult(string.Format(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Common_ApplySuccess"), Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_RenderingMode")), Brireria.UI.Common.Enum.ResultType.Success);
                             PlayControlService.Instance.GetAfbc((operateAfbcResult) =>
                             {
                                 if (operateAfbcResult != null && operateAfbcResult.IsSuccess && operateAfbcResult.Data != null)
                                 {
                                     this._isOpenAfbc = operateAfbcResult.Data.Value;
                                     OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsOpenAfbc)));
                                     NLogHelper.LogDebug("获取AFBC状态成功");
                                 }
                                 else
                                 {
                                     NLogHelper.LogDebug("获取AFBC状态失败");
                                 }
                             });
                         }
                         else
                         {
                             NLogHelper.LogDebug("设置渲染模式失败");
                             ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode"), Brireria.UI.Common.Enum.ResultType.Error);
                         }
                     }, renderType);
        }

        /// <summary>
        /// 设置AFBC
        /// </summary>
        /// <param name="isOpen"></param>
        private void SetAfbc(bool isOpen)
        {
            // Sends the AFBC switch state. A failed call, or a success whose Data.Value is false,
            // flips _isOpenAfbc back and raises PropertyChanged. For example, switching on and
            // receiving Value false returns the box to off without a second request.
            PlayControlService.Instance.SetAfbc((ResultData<OperateAfbcResult> result) =>
            {
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    if (result.Data.Value)
                    {
                        NLogHelper.LogDebug("设置AFBC成功");
                        ResultBox.Instance.ShowResult(string.Format(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Common_ApplySuccess"), "AFBC"), Brireria.UI.Common.Enum.ResultType.Success);
                    }
                    else
                    {
                        _isOpenAfbc = !_isOpenAfbc;
                        OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsOpenAfbc)));
                        NLogHelper.LogDebug("设置AFBC失败");
                        ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode"), Brireria.UI.Common.Enum.ResultType.Error);
                    }
                }
                else
                {
                    _isOpenAfbc = !_isOpenAfbc;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsOpenAfbc)));
                    NLogHelper.LogDebug("设置AFBC失败");
                    ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode"), Brireria.UI.Common.Enum.ResultType.Error);
                }
            }, isOpen);
        }

        /// <summary>
        /// 加载渲染模式
        /// </summary>
        void LoadRenderMode()
        {
            //加载渲染模式
            PlayControlService.Instance.GetRenderMode(
                    (ResultData<RenderMode> result) =>
                    {
                        // The render-mode read and the AFBC read below are started one after the
                        // other and complete independently; nothing here depends on their order. A
                        // failed render read clears the selection through the property, and the
                        // null check in its setter keeps that from sending anything.
                        if (result != null && result.IsSuccess && result.Data != null)
                        {
                            IsAFBC = result.Data.IsSupportAFBC;
                            _selectedRenderMode = RenderModeList.FirstOrDefault(x => x.Mvalue == (int)result.Data.RenderType);
                            OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedRenderMode)));
                            NLogHelper.LogDebug("获取渲染模式成功");
                        }
                        else
                        {
                            SelectedRenderMode = null;
                            NLogHelper.LogDebug("获取渲染模式失败");
                        }
                    });

            // A failed AFBC read leaves the previous on/off state in place and only logs.
            PlayControlService.Instance.GetAfbc((ResultData<OperateAfbcResult> result) =>
            {
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    this._isOpenAfbc = result.Data.Value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsOpenAfbc)));
                    NLogHelper.LogDebug("获取AFBC状态成功");
                }
                else
                {
                    NLogHelper.LogDebug("获取AFBC状态失败");
                }
            });
        }
        #endregion 渲染模式

        #region  基础设置

        bool _isSuportSingle;
        public bool IsSuportSingle
        {
            get => _isSuportSingle;
            set => SetProperty(ref _isSuportSingle, value);
        }

        bool _isSuportMutiScreen;
        public bool IsSuportMutiScreen
        {
            get => _isSuportMutiScreen;
            set => SetProperty(ref _isSuportMutiScreen, value);
        }

        bool _isSupportVolume;
        public bool IsSupportVolume
        {
            get => _isSupportVolume;
            set => SetProperty(ref _isSupportVolume, value);
        }

        bool _isSupportSyncPlay;
        public bool IsSupportSyncPlay
        {
            get => _isSupportSyncPlay;
            set => SetProperty(ref _isSupportSyncPlay, value);
        }

        bool _isSupportRotation;
        public bool IsSupportRotation
        {
            get => _isSupportRotation;
            set => SetProperty(ref _isSupportRotation, value);
        }

        /// <summary>
        /// Derived flag. Every assignment is logged, whether or not the value changed.
        /// </summary>
        bool _isSupportPicture;
        public bool IsSupportPicture
        {
            get => _isSupportPicture;
            set
            {
                SetProperty(ref _isSupportPicture, value);
                NLogHelper.LogDebug("是否支持预置节目显隐:" + _isSupportPicture.ToString());
            }
        }

        bool _isSupportPresetPicture;
        /// <summary>
        /// After storing the new value, recomputes IsSupportPicture as preset picture OR
        /// backup-and-preset. For example, preset false with backup true still shows the picture
        /// area.
        /// </summary>
        public bool IsSupportPresetPicture
        {
            get => _isSupportPresetPicture;
            set
            {
                SetProperty(ref _isSupportPresetPicture, value);

                if (IsSupportPresetPicture || IsSupportBackupsAndPresetProgram)
                {
                    IsSupportPicture = true;
                }
                else
                {
                    IsSupportPicture = false;
                }
            }
        }

        bool _isSupportBackupsAndPresetProgram;
        /// <summary>
        /// Mirrors the IsSupportPresetPicture setter, so IsSupportPicture is correct whichever of
        /// the two flags is assigned last.
        /// </summary>
        public bool IsSupportBackupsAndPresetProgram
        {
            get => _isSupportBackupsAndPresetProgram;
            set
            {
                SetProperty(ref _isSupportBackupsAndPresetProgram, value);

                if (IsSupportPresetPicture || IsSupportBackupsAndPresetProgram)
                {
                    IsSupportPicture = true;
                }
                else
                {
                    IsSupportPicture = false;
                }
            }
        }

        bool _isSupportBootAnimation;
        public bool IsSupportBootAnimation
        {
            get => _isSupportBootAnimation;
            set => SetProperty(ref _isSupportBootAnimation, value);
        }

        /// <summary>
        /// Shared by every base-settings read. Each read sets it when it starts and clears it in
        /// its own callback. While it is true, OnPropertyChanged does not recompute
        /// IsBaseBtnEnabled.
        /// </summary>
        bool _IsBaseLoading;
        public bool IsBaseLoading
        {
            get => _IsBaseLoading;
            set => SetProperty(ref _IsBaseLoading, value);
        }
      
        /// <summary>
        /// Message shown with IsBaseError. Each read clears it at the start and sets it to a
        /// no-response or generic text on failure.
        /// </summary>
        string _baseErrorMsg = "";
        public string BaseErrorMsg
        {
            get => _baseErrorMsg;
            set => SetProperty(ref _baseErrorMsg, value);
        }

        bool _isBaseError;
        public bool IsBaseError
        {
            get => _isBaseError;
            set => SetProperty(ref _isBaseError, value);
        }

        bool _isBaseBtnRotating;
        public bool IsBaseBtnRotating
        {
            get => _isBaseBtnRotating;
            set => SetProperty(ref _isBaseBtnRotating, value);
        }

        /// <summary>
        /// Recomputed by OnPropertyChanged. Each base apply method also turns it off while its
        /// request is in flight and back on after a failure.
        /// </summary>
        bool _isBaseBtnEnabled;
        public bool IsBaseBtnEnabled
        {
            get => _isBaseBtnEnabled;
            set => SetProperty(ref _isBaseBtnEnabled, value);
        }

        /// <summary>
        /// Both getter and setter truncate to a whole number. For example, 37.8 is stored and
        /// returned as 37, so comparisons with AudioValueBack ignore fractions.
        /// </summary>
        double _audioValue;
        public double AudioValue
        {
            get => (int)_audioValue;
            set => SetProperty(ref _audioValue, (int)value);
        }

        /// <summary>
        /// Last volume read from or confirmed by the device, truncated the same way. Base-settings
        /// change detection compares AudioValue with it.
        /// </summary>
        double _audioValueBack;
        public double AudioValueBack
        {
            get => (int)_audioValueBack;
            set => SetProperty(ref _audioValueBack, (int)value);
        }

        bool _syncPlay;
        public bool SyncPlay
        {
            get => _syncPlay;
            set => SetProperty(ref _syncPlay, value);
        }

        /// <summary>
        /// Last sync-play state read from or confirmed by the device.
        /// </summary>
        bool _syncPlayBack;
        public bool SyncPlayBack
        {
            get => _syncPlayBack;
            set => SetProperty(ref _syncPlayBack, value);
        }

        /// <summary>
        /// Display labels for the rotation drop-down.
        /// </summary>
        ObservableCollection<string> _rotationList;//旋转下拉列表
        public ObservableCollection<string> RotationList
        {
            get => _rotationList;
            set => SetProperty(ref _rotationList, value);
        }

        /// <summary>
        /// Filled from the device's RotationValue and sent unchanged by SetRotation.
        /// SelectRotationBack holds the last confirmed value.
        /// </summary>
        int _selectRotation;
        public int SelectRotation
        {
            get => _selectRotation;
            set => SetProperty(ref _selectRotation, value);
        }

        int _selectRotationBack;
        public int SelectRotationBack
        {
            get => _selectRotationBack;
            set => SetProperty(ref _selectRotationBack, value);
        }

        /// <summary>
        /// Set by OnChangeRotation: true while a rotation different from the confirmed one is being
        /// applied.
        /// </summary>
        bool _selectRotationImage;
        public bool SelectRotationImage
        {
            get => _selectRotationImage;
            set => SetProperty(ref _selectRotationImage, value);
        }

        /// <summary>
        /// Label text built by GetBackUPTime: a resource prefix, followed by the backup time when
        /// the read succeeds.
        /// </summary>
        string _backup_NewTime;
        public string Backup_NewTime
        {
            get => _backup_NewTime;
            set => SetProperty(ref _backup_NewTime, value);
        }

        string _screenString;
        public string ScreenString
        {
            get => _screenString;
            set => SetProperty(ref _screenString, value);
        }

        /// <summary>
        /// Independent copy of the device's boot-logo config, made by a JSON round trip. Change
        /// detection and OnApplyBase compare Enable and ImageName against it.
        /// </summary>
        StartingUpLogoManageInfo _startingUpLogoBack;
        public StartingUpLogoManageInfo StartingUpLogoBack
        {
            get => _startingUpLogoBack;
            set => SetProperty(ref _startingUpLogoBack, value);
        }

        /// <summary>
        /// Working copy that SetIsBootAnimation fills with path, size, name and Enable before
        /// sending.
        /// </summary>
        StartingUpLogoManageInfo _startingUpLogo;
        public StartingUpLogoManageInfo StartingUpLogo
        {
            get => _startingUpLogo;
            set => SetProperty(ref _startingUpLogo, value);
        }

        System.Windows.Media.Imaging.BitmapImage _logoImage;
        public System.Windows.Media.Imaging.BitmapImage LogoImage
        {
            set => SetProperty(ref _logoImage, value);
            get => _logoImage;
        }

        /// <summary>
        /// Local file to upload as the boot logo. When empty, SetIsBootAnimation does nothing, and
        /// it also needs the file to exist on disk.
        /// </summary>
        string _logoImagePath;
        public string LogoImagePath
        {
            set => SetProperty(ref _logoImagePath, value);
            get => _logoImagePath;
        }

        /// <summary>
        /// File name used both as the remote file name and for change detection against
        /// StartingUpLogoBack.ImageName and the default name.
        /// </summary>
        string _logoImageName = "Logo.png";
        public string LogoImageName
        {
            get => _logoImageName;
            set => SetProperty(ref _logoImageName, value);
        }

        /// <summary>
        /// Pixel size sent as ResolutionWidth and ResolutionHeight. It stays at 1920 x 1080 until a
        /// picture is chosen or the default image is read.
        /// </summary>
        long _logoImageWidth = 1920;
        public long LogoImageWidth
        {
            get => _logoImageWidth;
            set => SetProperty(ref _logoImageWidth, value);
        }

        long _logoImageHeight = 1080;
        public long LogoImageHeight
        {
            get => _logoImageHeight;
            set => SetProperty(ref _logoImageHeight, value);
        }

        /// <summary>
        /// Device directory that boot-logo uploads go to. It is joined with LogoImageName and
        /// normalised to forward slashes.
        /// </summary>
        string _remoteLogoImagePath = "/sdcard/BootAnimation";
        public string RemoteLogoImagePath
        {
            get => _remoteLogoImagePath;
            set => SetProperty(ref _remoteLogoImagePath, value);
        }

        /// <summary>
        /// Fallback image under the application's Image folder, used when the device reports no
        /// usable logo path. Its name, DefaultlogoImageName, also tells change detection and
        /// OnApplyBase that there is nothing to upload.
        /// </summary>
        string DefaultLogoImagePath = System.Windows.Forms.Application.StartupPath + "Image\\" + DefaultlogoImageName;
        const string DefaultlogoImageName = "Logo.png";

        /// <summary>
        /// Independent JSON copy of the device's preset-picture config. SetPresetLOGO runs only
        /// when LogoPresetImageName differs from its ImageName.
        /// </summary>
        PresetImage _presetImageLogoBack;
        public PresetImage PresetImageLogoBack
        {
            get => _presetImageLogoBack;
            set => SetProperty(ref _presetImageLogoBack, value);
        }

        /// <summary>
        /// Working copy that SetPresetLOGO writes into. GetPresetLOGO always leaves an object here,
        /// a fresh one on failure, and SetPresetLOGO dereferences it without a check.
        /// </summary>
        PresetImage _presetImageLogo;
        public PresetImage PresetImageLogo
        {
            get => _presetImageLogo;
            set => SetProperty(ref _presetImageLogo, value);
        }

        /// <summary>
        /// Device directory that preset-picture uploads go to, joined with LogoPresetImageName.
        /// </summary>
        string _remoteLogoPresetImagePath = "/sdcard/nova/viplex_terminal/uploadTemp";
        public string RemoteLogoPresetImagePath
        {
            get => _remoteLogoPresetImagePath;
            set => SetProperty(ref _remoteLogoPresetImagePath, value);
        }

        System.Windows.Media.Imaging.BitmapImage _logoPresetImage;
        public System.Windows.Media.Imaging.BitmapImage LogoPresetImage
        {
            set => SetProperty(ref _logoPresetImage, value);
            get => _logoPresetImage;
        }

        string _logoPresetImagePath;
        public string LogoPresetImagePath
        {
            set => SetProperty(ref _logoPresetImagePath, value);
            get => _logoPresetImagePath;
        }

        /// <summary>
        /// Placeholder name until a picture is read or chosen. LoadData resets it to an empty
        /// string.
        /// </summary>
        string _logoPresetImageName = "预置图片.png";
        public string LogoPresetImageName
        {
            get => _logoPresetImageName;
            set => SetProperty(ref _logoPresetImageName, value);
        }

        string _logoPresetImageExtension = ".png";
        public string LogoPresetImageExtension
        {
            get => _logoPresetImageExtension;
            set => SetProperty(ref _logoPresetImageExtension, value);
        }

        int _logoPresetImageWidth = 1920;
        public int LogoPresetImageWidth
        {
            get => _logoPresetImageWidth;
            set => SetProperty(ref _logoPresetImageWidth, value);
        }

        int _logoPresetImageHeight = 1080;
        public int LogoPresetImageHeight
        {
            get => _logoPresetImageHeight;
            set => SetProperty(ref _logoPresetImageHeight, value);
        }

        /// <summary>
        /// Whether the device is currently showing the preset picture as a test. The setter
        /// switches caption and icon only on a real change, and records the caption's resource key.
        /// </summary>
        bool _isTesting = false;
        public bool IsTesting
        {
            get => _isTesting;
            set
            {
                if (SetProperty(ref _isTesting, value))
                {
                    if (_isTesting)
                    {
                        _buttonContentRecordKey = "PlayControl_BaseStoptest";
                        ButtonContent = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource(_buttonContentRecordKey);
                        ButtonIcon = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResourceObj<System.Windows.Media.ImageSource>("Play_PresetStopDrawingImage");
                    }
                    else
                    {
                        _buttonContentRecordKey = "PlayControl_BaseStarttest";
                        ButtonContent = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource(_buttonContentRecordKey);
                        ButtonIcon = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResourceObj<System.Windows.Media.ImageSource>("Play_PresetStartDrawingImage");
                    }
                }
            }
        }

        /// <summary>
        /// Kept so LanguageChanged can look up the caption again in the new language.
        /// </summary>
        private string _buttonContentRecordKey = "PlayControl_BaseStarttest";
        private string _ButtonContent = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("PlayControl_BaseStarttest");
        public string ButtonContent
        {
            get => _ButtonContent;
            set => SetProperty(ref _ButtonContent, value);
        }

        private System.Windows.Media.ImageSource _butttonIcon = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResourceObj<System.Windows.Media.ImageSource>("Play_PresetStartDrawingImage");
        public System.Windows.Media.ImageSource ButtonIcon
        {
            get => _butttonIcon;
            set => SetProperty(ref _butttonIcon, value);
        }
        #endregion

        #region 请求数据
        /// <summary>
        /// 加载基础播放设置
        /// </summary>
        public void LoadBaseInfo()
        {
            // Reads the capability flags and starts one asynchronous read for each supported
            // feature. The reads share IsBaseLoading, IsBaseError and BaseErrorMsg, so a later
            // failure overwrites an earlier message.
            var currentDevice = PlayControlService.Instance.DeviceModel;
            if (currentDevice != null && currentDevice.SFConfig != null)
            {
                ScreenString = PlayControlService.Instance.DeviceModel.Width.ToString() + '*'
                    + PlayControlService.Instance.DeviceModel.Height.ToString();

                #region 节目旋转

                IsSupportRotation = currentDevice.SFConfig.ConfigInfo.Rotation.IsSupport;
                Brireria.Base.Log.NLogHelper.LogDebug(currentDevice.Sn + "是否支持节目旋转:" + IsSupportRotation.ToString());
                if (IsSupportRotation)
                {
                    ReadRotation();
                }
                #endregion

                #region 预置节目显示

                // The setter also recomputes IsSupportPicture. After the backup flag below is also
                // assigned, IsSupportPicture reflects both flags.
                IsSupportPresetPicture = currentDevice.SFConfig.ConfigInfo.PlayManager.PresetPicture;
                Brireria.Base.Log.NLogHelper.LogDebug(currentDevice.Sn + "是否支持预置节目:" + IsSupportPresetPicture.ToString());
                if (IsSupportPresetPicture)
                {
                    GetPresetLOGO();
                }
                #endregion

                #region 预置节目和备份

                IsSupportBackupsAndPresetProgram = currentDevice.SFConfig.ConfigInfo.PlayManager.BackupsAndPresetProgram;
                Brireria.Base.Log.NLogHelper.LogDebug(currentDevice.Sn + "是否支持预置节目和备份:" + IsSupportBackupsAndPresetProgram.ToString());
                if (IsSupportBackupsAndPresetProgram)
                {
                    // GetBackUPTime leaves the loading and error flags alone; on failure it only
                    // shows the bare label.
                    GetBackUPTime();
                }
                #endregion
                
                #region 开机LOGO
                IsSupportBootAnimation = currentDevice.SFConfig.ConfigInfo.PowerManager.BootAnimation;
                Brireria.Base.Log.NLogHelper.LogDebug(currentDevice.Sn + "是否支持开机LOGO:" + IsSupportBootAnimation.ToString());
                if (IsSupportBootAnimation)
                {
                    GetIsBootAnimation();
                }
                #endregion

                #region 断网图片配置
                IsSupportCustomizeImage = currentDevice.SFConfig.ConfigInfo.PlayManager.CustomizeImage;
                Brireria.Base.Log.NLogHelper.LogDebug(currentDevice.Sn + "是否支持断网图片:" + IsSupportCustomizeImage.ToString());
                if (IsSupportCustomizeImage)
                {
                    GetOfflineImage();
                }
                #endregion

                // IsSuportBase ignores BackupsAndPresetProgram; that flag only affects
                // IsSupportPicture.
                if (IsSupportRotation || IsSupportPresetPicture || IsSupportBootAnimation || IsSupportCustomizeImage)
                {
                    IsSuportBase = true;
                }
                else
                {
                    IsSuportBase = false;
                }
            }
            else
            {
                Brireria.Base.Log.NLogHelper.LogError("设备或功能列表为空,未回读功能列表");
            }
        }
        #endregion

        #region 音量调节

        /// <summary>
        /// Debouncer for slider-driven volume changes, built with a 400 ms interval and a default
        /// int value. SetAudio passes each change through it.
        /// </summary>
        private readonly Brireria.Base.Utils.Helper.ActionDebouncer<int> _setVolumnValueDebouncer = new Brireria.Base.Utils.Helper.ActionDebouncer<int>(TimeSpan.FromMilliseconds(400), default);

        /// <summary>
        /// The service callback starts a thread-pool task that blocks for 3000 ms before applying
        /// the result. On success both current and Back values are set, so no change is pending. A
        /// null Data is treated as a new Volume.
        /// </summary>
        void GetAudioValue()
        {
            IsBaseLoading = true;
            IsBaseError = false;
            BaseErrorMsg = "";

            PlayControlService.Instance.GetVolume(result =>
            {
                Task.Factory.StartNew(() =>
                {
                    Task.Delay(3000)?.Wait();

                    if (result != null && result.IsSuccess)
                    {
                        Brireria.Base.Log.NLogHelper.LogDebug("获取音量成功:");
                        Volume volume = result.Data ?? new Volume();
                        AudioValue = AudioValueBack = (int)volume.Ratio;

                    }
                    else
                    {
                        Brireria.Base.Log.NLogHelper.LogDebug("获取音量失败:");
                        AudioValue = 0;
                        IsBaseError = true;
                        // Code -1004 selects the no-response text; any other failure, including a
                        // null result, selects the generic response-error text.
                        if (result?.Code == -1004)
                        {
                            BaseErrorMsg = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_GetNoResponse");
                        }
                        else
                        {
                            BaseErrorMsg = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_GetResponseError");
                        }
                    }
                    IsBaseLoading = false;
                });
            });
        }

        /// <summary>
        /// Full apply path used by OnApplyBase. A success copies AudioValue into AudioValueBack and
        /// returns early, so the button stays off because nothing differs any more. Every failure
        /// re-enables the button and shows a message chosen by code, with a generic text when the
        /// result is null.
        /// </summary>
        void SetAudioValue(double value)
        {
            IsBaseBtnEnabled = false;
            IsBaseBtnRotating = true;

            PlayControlService.Instance.SetVolume(value, result =>
            {
                Task.Factory.StartNew(() =>
                {
                    IsBaseBtnRotating = false;

                    string info = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Brightness_SetMode_Fail");
                    if (result != null)
                    {
                        if (result.IsSuccess)
                        {
                            AudioValueBack = AudioValue;
                            ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), Brireria.UI.Common.Enum.ResultType.Success);
                            return;
                        }
                        else
                        {
                            if (result.Code == 37)//指令失败，LORA同步播放不可设置
                            {
                                info = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Lora_SyncTip");
                            }
                            else if (result.Code == -1004)
                            {
                                info = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorTimeout");
                            }
                        }
                    }
                    IsBaseBtnEnabled = true;
                    ResultBox.Instance.ShowResult(info, Brireria.UI.Common.Enum.ResultType.Error);
                });
            });
        }

        /// <summary>
        /// Entry point for slider changes. The value is passed with SetAudioValue through the
        /// debouncer rather than sent at once.
        /// </summary>
        public void SetAudio(int audioValue)
        {
            _setVolumnValueDebouncer.Debounce(SetAudioValue, audioValue, true);
        }

        /// <summary>
        /// Shows the new value at once and sends it. The callback runs the supplied action first,
        /// whatever the outcome. A success makes the value the new baseline by writing the field. A
        /// failure restores the last baseline; for example, baseline 40, slider 55, device refuses,
        /// and the display returns to 40.
        /// </summary>
        void SetAudioValue(int audioValue, Action action)
        {
            AudioValue = audioValue;
            PlayControlService.Instance.SetVolume(audioValue, result =>
            {
                action?.Invoke();

                string info = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Brightness_SetMode_Fail");
                if (result != null)
                {
                    if (result.IsSuccess)
                    {
                        ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), Brireria.UI.Common.Enum.ResultType.Success);
                        // Writes the field, so no PropertyChanged is raised for AudioValueBack;
                        // both fields already hold truncated whole numbers.
                        _audioValueBack = _audioValue;
                        return;
                    }
                    else
                    {
                        if (result.Code == 37)//指令失败，LORA同步播放不可设置
                        {
                            info = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Lora_SyncTip");
                        }
                    }
                }
                AudioValue = _audioValueBack;
                ResultBox.Instance.ShowResult(info, Brireria.UI.Common.Enum.ResultType.Error);
            });
        }
        #endregion

        #region 同步播放
        /// <summary>
        /// Reads the sync-play flag from Data.enable. On success both current and Back values are
        /// set; a failure shows off and sets the shared base error message.
        /// </summary>
        void GetSyncPlay()
        {
            IsBaseLoading = true;
            IsBaseError = false;
            BaseErrorMsg = "";

            PlayControlService.Instance.GetSyncPlay(result =>
            {
                if (result != null && result.IsSuccess)
                {
                    Brireria.Base.Log.NLogHelper.LogDebug("获取同步播放成功:");
                    SyncPlay = SyncPlayBack = result.Data.enable;
                }
                else
                {
                    Brireria.Base.Log.NLogHelper.LogDebug("获取同步播放失败:");
                    SyncPlay = false;
                    IsBaseError = true;
                    if (result?.Code == -1004)
                    {
                        BaseErrorMsg = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_GetNoResponse");
                    }
                    else
                    {
                        BaseErrorMsg = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_GetResponseError");
                    }
                }
                IsBaseLoading = false;
            });
        }

        /// <summary>
        /// Sends SyncPlay. A success records it as the baseline and leaves the button off. A
        /// failure re-enables the button and picks the timeout or error text by code.
        /// </summary>
        void SetSyncPlay()
        {
            IsBaseBtnEnabled = false;
            IsBaseBtnRotating = true;

            PlayControlService.Instance.SetSyncPlay(SyncPlay, result =>
            {
                IsBaseBtnRotating = false;
                if (result != null && result.IsSuccess)
                {
                    SyncPlayBack = SyncPlay;
                    Brireria.Base.Log.NLogHelper.LogDebug("设置同步播放成功:");
                    ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), Brireria.UI.Common.Enum.ResultType.Success);
                }
                else
                {
                    Brireria.Base.Log.NLogHelper.LogDebug("设置同步播放失败:");
                    IsBaseBtnEnabled = true;
                    if (result?.Code == -1004)
                    {
                        ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorTimeout"), Brireria.UI.Common.Enum.ResultType.Error);
                    }
                    else
                    {
                        ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode"), Brireria.UI.Common.Enum.ResultType.Error);
                    }
                }
            });
        }
        #endregion

        #region 旋转
        /// <summary>
        /// Reads the rotation. On success both SelectRotation and SelectRotationBack are set, so no
        /// change is pending. A failure shows 0 and sets the shared error message.
        /// </summary>
        void ReadRotation()
        {
            IsBaseLoading = true;
            IsBaseError = false;
            BaseErrorMsg = "";

            PlayControlService.Instance.ReadRotation(result =>
            {
                if (result != null && result.IsSuccess)
                {
                    Brireria.Base.Log.NLogHelper.LogDebug("获取旋转成功:");
                    SelectRotation = SelectRotationBack = result.Data.RotationValue;
                }
                else
                {
                    Brireria.Base.Log.NLogHelper.LogDebug("获取旋转失败:");
                    SelectRotation = 0;
                    IsBaseError = true;
                    if (result?.Code == -1004)
                    {
                        BaseErrorMsg = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_GetNoResponse");
                    }
                    else
                    {
                        BaseErrorMsg = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_GetResponseError");
                    }
                }
                IsBaseLoading = false;
            });
        }

        /// <summary>
        /// Sends SelectRotation. A success records it as the baseline. A failure re-enables the
        /// base apply button and shows the timeout or error text by code.
        /// </summary>
        void SetRotation()
        {
            IsBaseBtnEnabled = false;
            IsBaseBtnRotating = true;

            PlayControlService.Instance.SetRotation(SelectRotation, result =>
            {
                IsBaseBtnRotating = false;
                if (result != null && result.IsSuccess)
                {
                    SelectRotationBack = SelectRotation;
                    Brireria.Base.Log.NLogHelper.LogDebug("设置旋转成功:");
                    ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), Brireria.UI.Common.Enum.ResultType.Success);
                }
                else
                {
                    Brireria.Base.Log.NLogHelper.LogDebug("设置旋转失败:");
                    IsBaseBtnEnabled = true;
                    if (result?.Code == -1004)
                    {
                        ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorTimeout"), Brireria.UI.Common.Enum.ResultType.Error);
                    }
                    else
                    {
                        ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode"), Brireria.UI.Common.Enum.ResultType.Error);
                    }
                }
            });

        }
        #endregion

        #region 备份时间

        /// <summary>
        /// The backup time arrives as a string of Unix seconds. It is parsed as a long, converted
        /// to local time and appended to the label after two spaces as yyyy-MM-dd HH:mm:ss. A
        /// failed read shows only the label prefix.
        /// </summary>
        void GetBackUPTime()
        {
            PlayControlService.Instance.GetBackupTime(result =>
            {
                if (result != null && result.IsSuccess)
                {
                    DateTime dateTime = DateTimeOffset.FromUnixTimeSeconds(long.Parse(result.Data.lastLauncherSystemBackUpTime)).LocalDateTime;
                    Backup_NewTime = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("PlayControl_BaseBackupTime") + "  " + dateTime.ToString("yyyy-MM-dd HH:mm:ss");
                    Brireria.Base.Log.NLogHelper.LogDebug("获取备份时间成功:" + Backup_NewTime);
                }
                else
                {
                    Backup_NewTime = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("PlayControl_BaseBackupTime");
                    Brireria.Base.Log.NLogHelper.LogDebug("获取备份时间失败:" + Backup_NewTime);
                }
            });
        }
        #endregion

        #region 开机LOGO
        /// <summary>
        /// Reads the boot-logo config and keeps a JSON copy as the baseline. If the configured path
        /// ends in .jpg or .png, the picture is downloaded from the device for preview; otherwise
        /// the local default image and its size are used. A failed read leaves empty config objects
        /// and sets the shared base error message.
        /// </summary>
        void GetIsBootAnimation()
        {
            IsBaseLoading = true;
            IsBaseError = false;
            BaseErrorMsg = "";

            PlayControlService.Instance.GetStartingUpLogoConfig(result =>
            {
                if (result != null && result.IsSuccess)
                {
                    Brireria.Base.Log.NLogHelper.LogDebug("获取开机LOGO接口成功:图片路径：" + result?.Data?.ImagePath);

                    StartingUpLogo = result.Data;
                    // The serialize/deserialize round trip produces an independent copy, so later
                    // edits of StartingUpLogo in SetIsBootAnimation do not change the baseline.
                    StartingUpLogoBack = Newtonsoft.Json.JsonConvert.DeserializeObject<StartingUpLogoManageInfo>(Newtonsoft.Json.JsonConvert.SerializeObject(result.Data));

                    // Null parts are replaced by empty strings before combining. For example,
                    // ImagePath "dir" with ImageName "x.png" gives an extension of .png, and
                    // ImagePath "a/b.png" with no name also passes.
                    if (IsImagePath(System.IO.Path.Combine(StartingUpLogo?.ImagePath ?? "", StartingUpLogo?.ImageName ?? "")))
                    {
                        // Makes the device path absolute; for example "sdcard/x.png" becomes
                        // "/sdcard/x.png".
                        if (!StartingUpLogo.ImagePath.StartsWith("/") && !StartingUpLogo.ImagePath.StartsWith("\\"))
                        {
                            StartingUpLogo.ImagePath = "/" + StartingUpLogo.ImagePath;
                        }

                        // Fetches the bytes at the device path. A null byte array means the
                        // download failed and the preview and local name are cleared.
                        PlayControlService.Instance?.GetScreenShotStreamAsync(StartingUpLogo.ImagePath, c =>
                        {
                            if (c != null)
                            {
                                Brireria.Base.Log.NLogHelper.LogDebug("开机LOGO下载成功:" + StartingUpLogo?.ImagePath);

                                System.Windows.Media.Imaging.BitmapImage c1 = new System.Windows.Media.Imaging.BitmapImage();
                                using (System.IO.MemoryStream s = new System.IO.MemoryStream(c))
                                {
                                    c1.BeginInit();
                                    // OnLoad decodes the whole image during EndInit, which is what
                                    // allows the MemoryStream to be disposed as the using block
                                    // ends.
                                    c1.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                                    c1.StreamSource = s;
                                    c1.EndInit();
                                }
                                LogoImage = c1;
                                // The bytes are only decoded for display. LogoImagePath is pointed
                                // at a file of the same name in the local boot-animation folder.
                                LogoImageName = StartingUpLogo.ImageName ?? System.IO.Path.GetFileName(StartingUpLogo.ImagePath);
                                LogoImagePath = System.IO.Path.Combine(CommonFolderHelper.BootAnimationPath, LogoImageName);
                            }
                            else
                            {
                                Brireria.Base.Log.NLogHelper.LogDebug("开机LOGO下载失败:" + StartingUpLogo?.ImagePath);
                                LogoImage = default;
                                LogoImageName = "";
                                LogoImagePath = "";
                            }
                        });
                    }
                    else
                    {
                        Brireria.Base.Log.NLogHelper.LogDebug("开机LOGO图片路径不存在(使用默认):" + StartingUpLogo.ImagePath);
                        // Fallback branch: the default image is shown and its real pixel size
                        // read. Because the name equals DefaultlogoImageName, change detection and
                        // OnApplyBase see nothing to upload.
                        LogoImagePath = DefaultLogoImagePath;
                        LogoImageName = System.IO.Path.GetFileName(DefaultLogoImagePath);
                        LogoImage = ConvertBitmapToBitmapImage(new System.Drawing.Bitmap(DefaultLogoImagePath));
                        using (var image = System.Drawing.Image.FromFile(DefaultLogoImagePath))
                        {
                            LogoImageWidth = image.Width;
                            LogoImageHeight = image.Height;
                        }
                    }
                }
                else
                {
                    Brireria.Base.Log.NLogHelper.LogDebug("获取开机LOGO接口失败:");
                    // Fresh empty objects keep later code that reads or fills StartingUpLogo from
                    // meeting null after a failed read.
                    StartingUpLogo = new StartingUpLogoManageInfo();
                    StartingUpLogoBack = new StartingUpLogoManageInfo();
                    IsBaseError = true;
                    if (result?.Code == -1004)
                    {
                        BaseErrorMsg = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_GetNoResponse");
                    }
                    else
                    {
                        BaseErrorMsg = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_GetResponseError");
                    }
                }
                IsBaseLoading = false;
            });
        }

        /// <summary>
        /// Two-step apply: the local file is uploaded first, then the updated config is sent. The
        /// baseline copy is refreshed only when both steps succeed. Nothing is sent unless
        /// LogoImagePath is non-empty and the file exists locally.
        /// </summary>
        void SetIsBootAnimation()
        {
            if (!string.IsNullOrEmpty(LogoImagePath))
            {
                Brireria.Base.Log.NLogHelper.LogDebug("上传开机LOGO开始:");
                // Builds the device path from RemoteLogoImagePath and the name. Backslashes that
                // Path.Combine inserts on Windows become forward slashes, and NUL characters are
                // removed.
                StartingUpLogo.ImagePath = System.IO.Path.Combine(RemoteLogoImagePath, LogoImageName).Replace("\\", "/").Replace("\0", "");
                StartingUpLogo.ResolutionWidth = LogoImageWidth;
                StartingUpLogo.ResolutionHeight = LogoImageHeight;
                StartingUpLogo.ImageName = LogoImageName;
                StartingUpLogo.Enable = true;

                // The button is turned off before the File.Exists check, so a missing local file
                // leaves no request and no message.
                IsBaseBtnEnabled = false;
                IsBaseBtnRotating = true;
                if (System.IO.File.Exists(LogoImagePath))
                {
                    PlayControlService.Instance.SetFile(LogoImagePath, StartingUpLogo.ImagePath, result =>
                    {
                        if (result != null && result.IsSuccess)
                        {
                            Brireria.Base.Log.NLogHelper.LogDebug("上传开机LOGO图片成功:");
                            PlayControlService.Instance.SetStartingUpLogo(StartingUpLogo, info =>
                            {
                                IsBaseBtnRotating = false;
                                if (info != null && info.IsSuccess)
                                {
                                    StartingUpLogoBack = Newtonsoft.Json.JsonConvert.DeserializeObject<StartingUpLogoManageInfo>(Newtonsoft.Json.JsonConvert.SerializeObject(StartingUpLogo));
                                    Brireria.Base.Log.NLogHelper.LogDebug("设置开机LOGO成功:");
                                    ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), Brireria.UI.Common.Enum.ResultType.Success);
                                }
                                else
                                {
                                    Brireria.Base.Log.NLogHelper.LogDebug("设置开机LOGO失败:");
                                    IsBaseBtnEnabled = true;
                                    if (info?.Code == -1004)
                                    {
                                        ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorTimeout"), Brireria.UI.Common.Enum.ResultType.Error);
                                    }
                                    else
                                    {
                                        ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode"), Brireria.UI.Common.Enum.ResultType.Error);
                                    }
                                }
                            });
                        }
                        else
                        {
                            Brireria.Base.Log.NLogHelper.LogError("上传开机LOGO图片失败:");
                            // Upload failure is only logged and the spinner cleared; no message is
                            // shown.
                            IsBaseBtnRotating = false;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Case-insensitive check that accepts only .jpg and .png. For example, "A.JPG" passes and
        /// "a.jpeg" does not, and a path without an extension gives "" and fails.
        /// </summary>
        bool IsImagePath(string imagePath)
        {
            string fileExtension = System.IO.Path.GetExtension(imagePath).ToLowerInvariant();
            return fileExtension == ".jpg" || fileExtension == ".png";
        }

        /// <summary>
        /// Each read of the property builds a new command whose can-execute always returns true.
        /// </summary>
        public ICommand SelectPicture
        {
            get { return new DelegateCommand<object>((object arg) => { this.OnSelectPicture(arg); }, (object arg) => { return true; }); }
        }

        /// <summary>
        /// Lets the user pick a .jpg or .png, reads its pixel size, and shows it as the boot-logo
        /// preview. When boot animation is supported and the name differs from both the device's
        /// current name and the default name, the upload starts at once.
        /// </summary>
        public void OnSelectPicture(object obj)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = false;
            openFileDialog.Filter = "(*.jpg, *.png)|*.jpg;*.png";
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string filePath = openFileDialog.FileName;
                using (var image = System.Drawing.Image.FromFile(filePath))
                {
                    LogoImagePath = filePath;
                    LogoImageName = System.IO.Path.GetFileName(filePath);
                    LogoImageHeight = image.Height;
                    LogoImageWidth = image.Width;
                    Brireria.Base.Log.NLogHelper.LogDebug("选择图片成功:" + LogoImageName);
                    LogoImage = ConvertBitmapToBitmapImage(new System.Drawing.Bitmap(filePath));

                    if (IsSupportBootAnimation)
                    {
                        if (LogoImageName != StartingUpLogoBack?.ImageName && DefaultlogoImageName != LogoImageName)
                        {
                            SetIsBootAnimation();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-encodes a GDI+ bitmap as PNG in memory for WPF display. Position must be reset to 0
        /// because Save leaves it at the end. OnLoad makes the image independent of the stream,
        /// which is disposed when the method returns.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage ConvertBitmapToBitmapImage(System.Drawing.Bitmap bitmap)
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                ms.Position = 0;
                System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = ms;
                bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();

                return bitmapImage;
            }
        }

        public ICommand SelectPicturePreset
        {
            get { return new DelegateCommand<object>((object arg) => { this.OnSelectPicturePreset(arg); }, (object arg) => { return true; }); }
        }

        /// <summary>
        /// Lets the user pick the preset picture. A device with native preset-picture support gets
        /// it uploaded when the name differs from the baseline. Otherwise, with backup-and-preset
        /// support, it is published as a preset program.
        /// </summary>
        public void OnSelectPicturePreset(object obj)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = false;
            openFileDialog.Filter = "(*.jpg, *.png)|*.jpg;*.png";
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string filePath = openFileDialog.FileName;

                // The 1 MiB limit (1,048,576 bytes) applies only to the publish path. A
                // 1,200,000-byte file is rejected; a file of exactly 1,048,576 bytes passes the >
                // test.
                if (!IsSupportPresetPicture && IsSupportBackupsAndPresetProgram && !string.IsNullOrEmpty(filePath) && Brireria.Base.Utils.Helper.FileManager.GetFileSizeByFilePath(filePath) > 1024 * 1024)
                {
                    // The message goes through TaskAsyncHelper.ToUiDispatcher.
                    Brireria.Base.Utils.Helper.TaskAsyncHelper.ToUiDispatcher(() =>
                    {
                        ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("TX_PresetPictureError"), Brireria.UI.Common.Enum.ResultType.Error);
                    }, false);

                    Brireria.Base.Log.NLogHelper.LogError("图片文件过大，请重新选择图片");
                    return;
                }

                using (var image = System.Drawing.Image.FromFile(filePath))
                {
                    LogoPresetImagePath = filePath;
                    LogoPresetImageName = System.IO.Path.GetFileName(filePath);
                    LogoPresetImageExtension = System.IO.Path.GetExtension(filePath);
                    LogoPresetImageHeight = image.Height;
                    LogoPresetImageWidth = image.Width;
                    Brireria.Base.Log.NLogHelper.LogDebug("选择图片成功:" + LogoImageName);
                    LogoPresetImage = ConvertBitmapToBitmapImage(new System.Drawing.Bitmap(filePath));

                    if (IsSupportPresetPicture)
                    {
                        if (LogoPresetImageName != PresetImageLogoBack?.ImageName)
                        {
                            SetPresetLOGO();
                        }
                    }

                    // Runs after the upload branch; because the two conditions on
                    // IsSupportPresetPicture are opposite, at most one of the two paths is taken.
                    if (!IsSupportPresetPicture && IsSupportBackupsAndPresetProgram && !string.IsNullOrEmpty(LogoPresetImagePath))
                    {
                        ConfigurationPresetScreen(LogoPresetImagePath);
                    }
                }
            }
        }

        /// <summary>
        /// 生成预置图片节目并下发
        /// </summary>
        /// <param name="mediaPath">媒体文件路径</param>
        void ConfigurationPresetScreen(string mediaPath)
        {
            // FileInfo here is the project's model with Path, MD5 and FileSize, not
            // System.IO.FileInfo, which this file always writes out in full.
            FileInfo fileInfo = new FileInfo()
            {
                Path = mediaPath,
                MD5 = Brireria.Base.Utils.Helper.FileManager.GetMD5WithFilePath(mediaPath, false),
                FileSize = Brireria.Base.Utils.Helper.FileManager.GetFileSizeByFilePath(mediaPath)
            };

            List<FileInfo> fileInfos = new List<FileInfo>();
            fileInfos.Add(fileInfo);

            // The media name is the file's MD5 plus the text after its last dot. For example,
            // C:\pics\logo.v2.png gives MD5 + ".png".
            var fullName = (fileInfo.MD5 + "." + mediaPath.Split('.').Last());

            // Anonymous object whose shape is the program JSON. It holds one page with one
            // schedule and one full-screen region playing a single picture media whose Path is
            // mediaPath and whose Name and FileName are fullName. Json.NET turns the property
            // names into JSON keys, so renaming a property changes the payload.
            var playListModel = new
            {
                Pages = new[]
                {
                    new
                    {
                        Schedules = new[]
                        {
                            new
                            {
                                StartDate = "2023-03-11T00:00:00Z+08:00",
                                EndDate = "4012-1-1T24:00:00Z+08:00",
                                Enable = false,
                                Crons = new string[] { "0 0 0 ? * 1,2,3,4,5,6,7" }
                            }
                        },
                        Layout = new
                        {
                            Tags = new string[0],
                            Regions = new[]
                            {
                                new
                                {
                                    Rect = new { X = "0%", Y = "0%", Width = "100%", Height = "100%" },
                                    Playlist = new
                                    {
                                        Medias = new[]
                                        {
                                            new
                                            {
                                                Rect = new { X = "0%", Y = "0%", Width = "100%", Height = "100%" },
                                                InAnimation = new { Type = 0, Duration = 1000 },
                                                OutAnimation = new { Type = 0, Duration = 0 },
                                                Args = new
                                                {
                                                    Border = new { Width = 4, Enable = true },
                                                    BorderColor = "#FF008000",
                                                    BorderStyle = 1,
                                                    FlashColor = "#FFFF0000",
                                                    Rotation = 0,
                                                    Transparency = 0,
                                                    Effect = new { Speed = 60, Direction = "CLOCK_WISE", Enable = false, Interval = "10", Loop = false },
                                                    Source = new { PlayMode = "ORDER", Files = new string[0] }
                                                },
                                                Tags = new string[0],
                                                FileSize = 36195,
                                                Path = mediaPath,
                                                Type = 1,
                                                Name = fullName,
                                                FileName = fullName,
                                                IsLoop = false,
                                                ConfigType = "PICTURE",
                                                Duration = 10,
                                                PlayTimes = 1,
                                                ZIndex = 0,
                                                Id = "a9066309-240c-4a66-ac58-f76f9e4dbfa2"
                                            }
                                        }
                                    }
                                }
                            },
                            Groups = new string[0],
                            Name = "页面1",
                            Type = 0,
                            Id = "7f3c1921-8252-4dd7-9beb-f75b320c2295"
                        },
                        Name = "预置场景",
                        Enable = false,
                        Type = 0,
                        RepeatCount = 1,
                        Index = 0,
                        Id = "bbc1fb87-09d9-4997-9dc8-5fd7269e0575"
                    }
                },
                Version = "5a8355f5-e2c3-4e29-af03-a0dad0ecb479",
                Width = 512d,
                Height = 512d,
                Description = "",
                Name = "新建节目20230311163611",
                EditMode = "ORDER",
                FileSizeSum = 0
            };

            var playListModelJson = Newtonsoft.Json.JsonConvert.SerializeObject(playListModel);

            // Publishing runs in the background for the current device serial with
            // SolutionType.PRESET. The progress callback only logs. The completion result is
            // marshalled to the UI dispatcher before a success or error message is shown.
            Brireria.Base.Utils.Helper.TaskAsyncHelper.RunAsync(
            () =>
            {
                Brireria.Core.Program.Publish.Publish.PublishPlaylist(playListModelJson, PlayControlService.Instance.DeviceModel.Sn, null
                    , new ProgressCallback((taskStatus, progress) =>
                    {
                        Brireria.Base.Log.NLogHelper.LogDebug("预置图片下发中");
                    })
                    , (data) =>
                    {
                        Brireria.Base.Utils.Helper.TaskAsyncHelper.ToUiDispatcher(() =>
                        {
                            if (data.IsSuccess)
                            {
                                Brireria.Base.Log.NLogHelper.LogDebug("PublishTaskExecutor TaskId=执行【成功】。");
                                ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), Brireria.UI.Common.Enum.ResultType.Success);
                            }
                            else
                            {
                                Brireria.Base.Log.NLogHelper.LogDebug("PublishTaskExecutor TaskId=执行【失败】。");
                                // Code -1004 selects the timeout text, as the other apply paths
                                // do.
                                if (data?.Code == -1004)
                                {
                                    ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorTimeout"), Brireria.UI.Common.Enum.ResultType.Error);
                                }
                                else
                                {
                                    ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode"), Brireria.UI.Common.Enum.ResultType.Error);
                                }
                            }
                        }, false);
                    }, SolutionType.PRESET
                    );
            }, null);
        }

        /// <summary>
        /// Two-step apply for the native preset picture: the local file is uploaded to
        /// RemoteLogoPresetImagePath, then the PresetImageLogo config is sent. The baseline is
        /// refreshed through a JSON copy only after both steps succeed. Nothing is sent unless
        /// LogoPresetImagePath exists locally.
        /// </summary>
        void SetPresetLOGO()
        {
            Brireria.Base.Log.NLogHelper.LogDebug("上传预置图片开始:");
            // Same path building as the boot logo: Windows backslashes become forward slashes and
            // NULs are removed.
            PresetImageLogo.ImagePath = System.IO.Path.Combine(RemoteLogoPresetImagePath, LogoPresetImageName).Replace("\\", "/").Replace("\0", "");
            PresetImageLogo.ImageWidth = LogoPresetImageWidth;
            PresetImageLogo.ImageHeight = LogoPresetImageHeight;
            PresetImageLogo.ImageName = LogoPresetImageName;
            PresetImageLogo.ImageEnable = true;
            IsBaseBtnEnabled = false;
            IsBaseBtnRotating = true;
            if (System.IO.File.Exists(LogoPresetImagePath))
            {
                PlayControlService.Instance.SetFile(LogoPresetImagePath, PresetImageLogo.ImagePath, result =>
                {
                    if (result != null && result.IsSuccess)
                    {
                        Brireria.Base.Log.NLogHelper.LogDebug("上传预置图片成功:");
                        PlayControlService.Instance.SetPresetImage(PresetImageLogo, info =>
                        {
                            IsBaseBtnRotating = false;
                            if (info != null && info.IsSuccess)
                            {
                                PresetImageLogoBack = Newtonsoft.Json.JsonConvert.DeserializeObject<PresetImage>(Newtonsoft.Json.JsonConvert.SerializeObject(PresetImageLogo));
                                Brireria.Base.Log.NLogHelper.LogDebug("设置预置图片成功:");
                                ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), Brireria.UI.Common.Enum.ResultType.Success);
                            }
                            else
                            {
                                Brireria.Base.Log.NLogHelper.LogDebug("设置预置图片失败:");
                                IsBaseBtnEnabled = true;
                                if (info?.Code == -1004)
                                {
                                    ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorTimeout"), Brireria.UI.Common.Enum.ResultType.Error);
                                }
                                else
                                {
                                    ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode"), Brireria.UI.Common.Enum.ResultType.Error);
                                }
                            }
                        });
                    }
                    else
                    {
                        // An upload failure is only logged; the spinner and button state are not
                        // touched here.
                        Brireria.Base.Log.NLogHelper.LogError("上传预置图片失败:");
                    }
                });
            }
        }

        /// <summary>
        /// Reads the preset-picture config, keeps a JSON copy as the baseline, normalises the path
        /// and downloads the picture for preview. A failed read leaves a new empty PresetImage and
        /// sets the shared base error message.
        /// </summary>
        void GetPresetLOGO()
        {
            IsBaseLoading = true;
            IsBaseError = false;
            BaseErrorMsg = "";
            PlayControlService.Instance.GetPresetImage(result =>
            {
                if (result != null && result.IsSuccess)
                {
                    Brireria.Base.Log.NLogHelper.LogDebug("获取预置图片接口成功:图片路径：" + result?.Data?.ImagePath);
                    PresetImageLogo = result.Data;
                    PresetImageLogoBack = Newtonsoft.Json.JsonConvert.DeserializeObject<PresetImage>(Newtonsoft.Json.JsonConvert.SerializeObject(result.Data));
                    // Replace removes every "/mnt" occurrence; for example "/mnt/a/b.png" becomes
                    // "/a/b.png". A leading slash is then added if missing.
                    PresetImageLogo.ImagePath = PresetImageLogo.ImagePath.Replace("/mnt", "");
                    if (!PresetImageLogo.ImagePath.StartsWith("/") && !PresetImageLogo.ImagePath.StartsWith("\\"))
                    {
                        PresetImageLogo.ImagePath = "/" + PresetImageLogo.ImagePath;
                    }

                    PlayControlService.Instance?.GetScreenShotStreamAsync(PresetImageLogo.ImagePath, b =>
                    {
                        if (b != null)
                        {
                            Brireria.Base.Log.NLogHelper.LogDebug("预置图片下载成功");
                            System.Windows.Media.Imaging.BitmapImage c1 = new System.Windows.Media.Imaging.BitmapImage();
                            using (System.IO.MemoryStream s = new System.IO.MemoryStream(b))
                            {
                                c1.BeginInit();
                                c1.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                                c1.StreamSource = s;
                                c1.EndInit();
                            }
                            LogoPresetImage = c1;
                            // Uses the configured name, or the file name taken from the device
                            // path when the config has none.
                            LogoPresetImageName = PresetImageLogo.ImageName ?? System.IO.Path.GetFileName(PresetImageLogo.ImagePath);
                            LogoPresetImagePath = System.IO.Path.Combine(CommonFolderHelper.BootPresetPicPath, LogoImageName);
                        }
                        else
                        {
                            Brireria.Base.Log.NLogHelper.LogError("预置图片下载失败");
                            LogoPresetImage = default;
                            LogoPresetImageName = "";
                            LogoPresetImagePath = "";
                        }
                    });
                }
                else
                {
                    Brireria.Base.Log.NLogHelper.LogDebug("获取预置图片接口失败:");
                    PresetImageLogo = new PresetImage();
                    IsBaseError = true;
                    if (result?.Code == -1004)
                    {
                        BaseErrorMsg = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_GetNoResponse");
                    }
                    else
                    {
                        BaseErrorMsg = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_GetResponseError");
                    }
                }
                IsBaseLoading = false;
            });
        }

        /// <summary>
        /// Command for the test button; can-execute always returns true.
        /// </summary>
        public ICommand TestPreset
        {
            get { return new DelegateCommand<object>((object arg) => { this.OnTestPreset(arg); }, (object arg) => { return true; }); }
        }

        /// <summary>
        /// Set while a test toggle is in progress; cleared by the timer Tick 3 seconds later.
        /// </summary>
        bool _isBusy = false;
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        readonly DispatcherTimer _timer;

        /// <summary>
        /// Ignores clicks while IsBusy. It first pushes a pending preset picture the same way
        /// OnApplyBase does; an exception there is logged and the test still goes ahead. It then
        /// flips IsTesting, which changes caption and icon, sends the new state, and starts the
        /// 3-second timer whatever the result.
        /// </summary>
        public void OnTestPreset(object obj)
        {
            if (IsBusy) return;

            IsBusy = true;
            try {
                if (IsSupportPresetPicture)
                {
                    if (LogoPresetImageName != PresetImageLogoBack?.ImageName)
                    {
                        SetPresetLOGO();
                    }
                }

                if (!IsSupportPresetPicture && IsSupportBackupsAndPresetProgram && !string.IsNullOrEmpty(LogoPresetImagePath))
                {
                    ConfigurationPresetScreen(LogoPresetImagePath);
                }
            }
            catch(Exception ex) {
              Brireria.Base.Log.NLogHelper.LogError("测试前下发预置图片失败:"+ ex.Message);
            }

            IsTesting = !IsTesting;
            Brireria.Base.Log.NLogHelper.LogDebug("测试预置图片开始:" + IsTesting.ToString());
            PlayControlService.Instance.TestPresetImage(IsTesting, result =>
            {
                if (result != null && result.IsSuccess)
                {
                    Brireria.Base.Log.NLogHelper.LogDebug("测试预置图片成功:");
                }
                else
                {
                    Brireria.Base.Log.NLogHelper.LogDebug("测试预置图片失败:");
                }
            });
            _timer.Start();
        }

        
		#endregion

        #region SetBase
        public ICommand LoadBase
        {
            get { return new DelegateCommand<object>((object arg) => { this.OnLoadBase(arg); }, (object arg) => { return true; }); }
        }

        public void OnLoadBase(object obj)
        {
            LoadBaseInfo();
        }

        public ICommand ApplyBase
        {
            get { return new DelegateCommand<object>((object arg) => { this.OnApplyBase(arg); }, (object arg) => { return true; }); }
        }

        /// <summary>
        /// Sends each base setting that differs from its baseline; each runs as its own request.
        /// Several may be in flight at once, and each success or failure updates the shared spinner
        /// and button state.
        /// </summary>
        public void OnApplyBase(object obj)
        {
            if (IsSupportVolume && AudioValue != AudioValueBack)
            {
                SetAudioValue(AudioValue);
            }

            if (IsSupportSyncPlay && SyncPlay != SyncPlayBack)
            {
                SetSyncPlay();
            }

            if (IsSupportRotation && SelectRotation != SelectRotationBack)
            {
                SetRotation();
            }

            if (IsSupportPresetPicture)
            {
                if (LogoPresetImageName != PresetImageLogoBack?.ImageName)
                {
                    SetPresetLOGO();
                }
            }

            // The publish path has no baseline; it runs whenever that mode applies and a local
            // picture path is set.
            if (!IsSupportPresetPicture && IsSupportBackupsAndPresetProgram && !string.IsNullOrEmpty(LogoPresetImagePath))
            {
                ConfigurationPresetScreen(LogoPresetImagePath);
            }

            if (IsSupportBootAnimation)
            {
                // The same condition as in OnSelectPicture: skip when the name matches the
                // device's current logo or is the default image.
                if (LogoImageName != StartingUpLogoBack?.ImageName && DefaultlogoImageName != LogoImageName)
                {
                    SetIsBootAnimation();
                }
            }
        }

        public ICommand ChangeRotation
        {
            get { return new DelegateCommand<object>((object arg) => { this.OnChangeRotation(arg); }, (object arg) => { return true; }); }
        }

        /// <summary>
        /// Applies a rotation as soon as it differs from the confirmed one, and sets
        /// SelectRotationImage to show whether a change is in progress.
        /// </summary>
        public void OnChangeRotation(object obj)
        {
            if (SelectRotation != SelectRotationBack)
            {
                SelectRotationImage = true;
                SetRotation();
            }
            else
            {
                SelectRotationImage = false;
            }
        }

        public ICommand ApplySyncPlay
        {
            get { return new DelegateCommand<object>((object arg) => { this.OnApplySyncPlay(arg); }, (object arg) => { return true; }); }
        }

        /// <summary>
        /// Sends SyncPlay immediately, without comparing it to SyncPlayBack.
        /// </summary>
        public void OnApplySyncPlay(object obj)
        {
            SetSyncPlay();
        }

        public ICommand ValueChangeCommand
        {
            get { return new DelegateCommand<object>((object arg) => { this.OnValueChangeCommand(arg); }, (object arg) => { return true; }); }
        }

        /// <summary>
        /// The cast truncates a fractional slider value before the change is debounced.
        /// </summary>
        public void OnValueChangeCommand(object obj)
        {
            SetAudio((int)AudioValue);
        }
        #endregion

        #region 单机播放

        /// <summary>
        /// While true, OnPropertyChanged does not recompute IsSingleBtnEnabled, so filling fields
        /// from a read does not look like a user change.
        /// </summary>
        bool _IsSingleLoading;
        public bool IsSingleLoading
        {
            get => _IsSingleLoading;
            set => SetProperty(ref _IsSingleLoading, value);
        }

        string _singleErrorMsg = "";
        public string SingleErrorMsg
        {
            get => _singleErrorMsg;
            set => SetProperty(ref _singleErrorMsg, value);
        }
        bool _isSingleError;
        public bool IsSingleError
        {
            get => _isSingleError;
            set => SetProperty(ref _isSingleError, value);
        }

        bool _isSingleBtnRotating;
        public bool IsSingleBtnRotating
        {
            get => _isSingleBtnRotating;
            set => SetProperty(ref _isSingleBtnRotating, value);
        }

        bool _isSingleBtnEnabled;
        public bool IsSingleBtnEnabled
        {
            get => _isSingleBtnEnabled;
            set => SetProperty(ref _isSingleBtnEnabled, value);
        }

        ObservableCollection<MemberValue> animationTypeList;
        public ObservableCollection<MemberValue> AnimationTypeList
        {
            get => animationTypeList;
            set => SetProperty(ref animationTypeList, value);
        }

        /// <summary>
        /// Last selected animation Mvalue. It survives LanguageChanged rebuilding the list, which
        /// uses it to find the matching new item.
        /// </summary>
        int _selectedMvalue;
        MemberValue selectedAnimationType;
        public MemberValue SelectedAnimationType
        {
            get => selectedAnimationType;
            set
            {
                // Remembered before SetProperty. A null value keeps the previous number.
                if (value != null && _selectedMvalue != value.Mvalue)
                {
                    _selectedMvalue = value.Mvalue;
                }

                SetProperty(ref selectedAnimationType, value);
            }
        }

        /// <summary>
        /// Radio pair for the file mode; OnChangeFileMode turns IsChecked_FULL into FileMode.
        /// </summary>
        bool _isChecked_FULL = true;
        public bool IsChecked_FULL
        {
            get => _isChecked_FULL;
            set => SetProperty(ref _isChecked_FULL, value);
        }

        bool _isChecked_ORIGINAL_RATIO = false;
        public bool IsChecked_ORIGINAL_RATIO
        {
            get => _isChecked_ORIGINAL_RATIO;
            set => SetProperty(ref _isChecked_ORIGINAL_RATIO, value);
        }

        /// <summary>
        /// Either "FULL" or "ORIGINAL_RATIO"; sent unchanged and compared with the baseline's
        /// FileMode.
        /// </summary>
        string _fileMode = "FULL";
        public string FileMode
        {
            get => _fileMode;
            set => SetProperty(ref _fileMode, value);
        }

        bool _isSingleOpen;
        public bool IsSingleOpen
        {
            get => _isSingleOpen;
            set => SetProperty(ref _isSingleOpen, value);
        }

        /// <summary>
        /// Values of 0 or below are raised to 1; for example, -5 is stored as 1.
        /// </summary>
        long _duration;
        public long Duration
        {
            get => _duration;
            set
            {
                if (value <= 0)
                {
                    value = 1;
                }
                SetProperty(ref _duration, value);
            }
        }

        /// <summary>
        /// Config from the last successful read or apply; null until one succeeds. Change detection
        /// and SetData compare against it.
        /// </summary>
        StandAlonePlayManageInfo _lastStandAlonePlayManageInfo;
        public StandAlonePlayManageInfo LastStandAlonePlayManageInfo
        {
            get => _lastStandAlonePlayManageInfo;
            set => SetProperty(ref _lastStandAlonePlayManageInfo, value);
        }

        /// <summary>
        /// 读取单机播放设置
        /// </summary>
        public void LoadSingleInfo()
        {
            // Sets the loading flag before the read, so the fields written from the result do not
            // enable the apply button.
            IsSingleLoading = true;
            IsSingleError = false;
            SingleErrorMsg = "";
            // The callback starts a task. On success it writes the fields through a synchronous
            // Dispatcher.Invoke, so the loading flag below is cleared only after they are all set.
            PlayControlService.Instance.GetStandAlonePlayInfo(info =>
            {
                Task.Factory.StartNew(() =>
                {
                    if (info != null && info.IsSuccess)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Brireria.Base.Log.NLogHelper.LogDebug("获取单机播放成功:");
                            var SPManageInfo = info.Data;

                            if (SPManageInfo != null)
                            {
                                // The baseline is stored before the fields; while loading, change
                                // detection is skipped either way.
                                LastStandAlonePlayManageInfo = SPManageInfo;
                                IsSingleOpen = SPManageInfo.Enable;
                                Duration = SPManageInfo.Duration;
                                FileMode = SPManageInfo.FileMode;
                                if (FileMode == "FULL")//全屏
                                {
                                    IsChecked_FULL = true;
                                    IsChecked_ORIGINAL_RATIO = false;
                                }
                                else
                                {
                                    IsChecked_FULL = false;
                                    IsChecked_ORIGINAL_RATIO = true;
                                }

                                // First throws unless InAnimation matches an Mvalue in
                                // AnimationTypeList.
                                SelectedAnimationType = AnimationTypeList.First(p => p.Mvalue == SPManageInfo?.InAnimation);
                            }
                        });
                    }
                    else
                    {
                        Brireria.Base.Log.NLogHelper.LogDebug("获取单机播放失败");
                        IsSingleError = true;
                        if (info?.Code == -1004)
                        {
                            SingleErrorMsg = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_GetNoResponse");
                        }
                        else
                        {
                            SingleErrorMsg = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_GetResponseError");
                        }
                    }
                    // After a read the fields match the baseline, so the button starts off. This
                    // also happens after a failure, when the baseline may still be null.
                    IsSingleLoading = false;
                    IsSingleBtnEnabled = false;
                });
            });
        }

        public ICommand ChangeFileMode
        {
            get { return new DelegateCommand<object>((object arg) => { this.OnChangeFileMode(arg); }, (object arg) => { return true; }); }
        }

        /// <summary>
        /// Turns the radio state into the string sent to the device: FULL when the full-screen
        /// option is checked, ORIGINAL_RATIO otherwise.
        /// </summary>
        public void OnChangeFileMode(object obj)
        {
            if (IsChecked_FULL)
            {
                FileMode = "FULL";
            }
            else
            {
                FileMode = "ORIGINAL_RATIO";
            }
        }

        public ICommand LoadSingle
        {
            get { return new DelegateCommand<object>((object arg) => { this.OnLoadSingle(arg); }, (object arg) => { return true; }); }
        }

        public void OnLoadSingle(object obj)
        {
            LoadSingleInfo();
        }

        public ICommand ApplySingle
        {
            get { return new DelegateCommand<object>((object arg) => { this.OnApplySingle(arg); }, (object arg) => { return true; }); }
        }

        /// <summary>
        /// Builds the config from the current fields, sends it and shows the result on the UI
        /// dispatcher. The button stays off after a success and is re-enabled after a failure.
        /// </summary>
        public void OnApplySingle(object obj)
        {
            StandAlonePlayManageInfo config = new StandAlonePlayManageInfo()
            {
                Enable = IsSingleOpen,
                Duration = Duration,
                FileMode = FileMode,
                InAnimation = SelectedAnimationType.Mvalue
            };

            IsSingleBtnEnabled = false;
            IsSingleBtnRotating = true;
            PlayControlService.Instance.SetStandAlonePlayInfo(config, info =>
            {
                Task.Factory.StartNew(() =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        IsSingleBtnRotating = false;
                        if (info != null && info.IsSuccess)
                        {
                            // The object just sent becomes the baseline, so change detection
                            // compares against what the device accepted.
                            LastStandAlonePlayManageInfo = config;
                            Brireria.Base.Log.NLogHelper.LogDebug("设置单机播放成功:");
                            ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Debug_SingleSetSuccessTip"), Brireria.UI.Common.Enum.ResultType.Success);
                        }
                        else
                        {
                            IsSingleBtnEnabled = true;
                            Brireria.Base.Log.NLogHelper.LogDebug("设置单机播放失败");
                            if (info?.Code == -1004)
                            {
                                ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorTimeout"), Brireria.UI.Common.Enum.ResultType.Error);
                            }
                            else
                            {
                                ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode"), Brireria.UI.Common.Enum.ResultType.Error);
                            }
                        }
                    });
                });
            });
        }
        #endregion
        #region 多屏拼接
        /// <summary>
        /// While true, OnPropertyChanged does not recompute IsMutiScreenBtnEnabled.
        /// </summary>
        bool _ismutiScreenLoading;
        public bool IsMutiScreenLoading
        {
            get => _ismutiScreenLoading;
            set => SetProperty(ref _ismutiScreenLoading, value);
        }

        string _mutiScreenErrorMsg = "";
        public string MutiScreenErrorMsg
        {
            get => _mutiScreenErrorMsg;
            set => SetProperty(ref _mutiScreenErrorMsg, value);
        }
        bool _isMutiScreenError;
        public bool IsMutiScreenError
        {
            get => _isMutiScreenError;
            set => SetProperty(ref _isMutiScreenError, value);
        }

        bool _isMutiScreenBtnRotating;
        public bool IsMutiScreenBtnRotating
        {
            get => _isMutiScreenBtnRotating;
            set => SetProperty(ref _isMutiScreenBtnRotating, value);
        }

        bool _isMutiScreenBtnEnabled;
        public bool IsMutiScreenBtnEnabled
        {
            get => _isMutiScreenBtnEnabled;
            set => SetProperty(ref _isMutiScreenBtnEnabled, value);
        }

        bool _isChecked_LeftToRight = true;
        public bool IsChecked_LeftToRight
        {
            get => _isChecked_LeftToRight;
            set => SetProperty(ref _isChecked_LeftToRight, value);
        }

        bool _isChecked_RightToLeft = false;
        public bool IsChecked_RightToLeft
        {
            get => _isChecked_RightToLeft;
            set => SetProperty(ref _isChecked_RightToLeft, value);
        }

        bool _isChecked_Amount = true;
        public bool IsChecked_Amount
        {
            get => _isChecked_Amount;
            set => SetProperty(ref _isChecked_Amount, value);
        }

        bool _isChecked_Width = false;
        public bool IsChecked_Width
        {
            get => _isChecked_Width;
            set => SetProperty(ref _isChecked_Width, value);
        }

        /// <summary>
        /// Highest screen count allowed in count mode. It comes from the device's HDMI splice
        /// config, or is 8 when that config is absent.
        /// </summary>
        int _maxAmount;
        public int MaxAmount
        {
            get => _maxAmount;
            set => SetProperty(ref _maxAmount, value);
        }

        /// <summary>
        /// Values of 1 or below are raised to 1; for example, 0 becomes 1. The upper limit
        /// MaxAmount is applied only in load and apply.
        /// </summary>
        int _amount;
        public int Amount
        {
            get => _amount;
            set
            {
                if (value <= 1)
                {
                    value = 1;
                }
                SetProperty(ref _amount, value);
            }
        }

        /// <summary>
        /// Total length used in width mode. The setter does not clamp it; load and apply keep it
        /// within 1024..MaxScreenWidth.
        /// </summary>
        int _width;
        public int Width
        {
            get => _width;
            set => SetProperty(ref _width, value);
        }

        private string _widthStringTips;
        public string WidthStringTips
        {
            get => _widthStringTips;
            set => SetProperty(ref _widthStringTips, value);
        }

        bool _isMutiScreenOpen;
        public bool IsMutiScreenOpen
        {
            get => _isMutiScreenOpen;
            set => SetProperty(ref _isMutiScreenOpen, value);
        }

        /// <summary>
        /// Splice config from the last successful read or apply, used by change detection and
        /// SetData.
        /// </summary>
        AutoSpliceManageInfo _lastAutoSpliceManageInfo;
        public AutoSpliceManageInfo LastAutoSpliceManageInfo
        {
            get => _lastAutoSpliceManageInfo;
            set => SetProperty(ref _lastAutoSpliceManageInfo, value);
        }
        public ICommand ChangeConnectMode
        {
            get { return new DelegateCommand<object>((object arg) => { this.OnChangeConnectMode(arg); }, (object arg) => { return true; }); }
        }

        public void OnChangeConnectMode(object obj)
        {
           
        }

        public ICommand LoadMutiScreen
        {
            get { return new DelegateCommand<object>((object arg) => { this.OnLoadMutiScreen(arg); }, (object arg) => { return true; }); }
        }

        public void OnLoadMutiScreen(object obj)
        {
            LoadMutiScreenInfo();
        }

        /// <summary>
        /// Reads the splice config. On success it sets the direction and mode radio pairs from the
        /// 0/1 codes, then derives Amount and Width from TotalLength and clamps them. Fields are
        /// written on the UI thread through a synchronous Invoke, so loading is cleared only
        /// afterwards.
        /// </summary>
        public void LoadMutiScreenInfo()
        {
            IsMutiScreenLoading = true;
            IsMutiScreenError = false;
            MutiScreenErrorMsg = "";
            PlayControlService.Instance.GetAutoSpliceInfo(info =>
            {
                Task.Factory.StartNew(() =>
                {
                    if (info != null && info.IsSuccess)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Brireria.Base.Log.NLogHelper.LogDebug("获取多屏拼接成功:");
                            var info1 = info.Data;
                            if (info1 != null)
                            {
                                LastAutoSpliceManageInfo = info1;
                                IsMutiScreenOpen = info1.Enable;
                                IsChecked_LeftToRight = info1.Info.Direction == 0;
                                IsChecked_RightToLeft = info1.Info.Direction == 1;
                                IsChecked_Amount = info1.Info.Mode == 0;
                                IsChecked_Width = info1.Info.Mode == 1;

                                if ((info1.Info.SpliceHdmiConfig != null) && (info1.Info.SpliceHdmiConfig.AutospliceHdmiConfig != null))
                                {
                                    MaxAmount = info1.Info.SpliceHdmiConfig.AutospliceHdmiConfig.MaxNum;
                                    this.WidthStringTips = string.Format(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("PlayControl_MutiScreenCountFormat"), MaxAmount);
                                    // Integer division: TotalLength 5760 with ScreenWidth 1920
                                    // gives 3, and 5000 gives 2. The result is then kept within
                                    // 1..MaxAmount, so 3 becomes 2 when MaxAmount is 2.
                                    Amount = info1.Info.TotalLength / ScreenWidth;
                                    Amount = Amount < 1 ? 1 : Amount;
                                    Amount = Amount > MaxAmount ? MaxAmount : Amount;

                                    // Width takes the raw length kept within 1024..4096; for
                                    // example, 800 becomes 1024 and 5760 becomes 4096.
                                    Width = info1.Info.TotalLength;
                                    Width = Width < 1024 ? 1024 : Width;
                                    Width = Width > MaxScreenWidth ? MaxScreenWidth : Width;
                                }
                                else
                                {
                                    // Without an HDMI splice config the count limit is 8; the rest
                                    // matches the branch above.
                                    MaxAmount = 8;
                                    this.WidthStringTips = string.Format(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("PlayControl_MutiScreenCountFormat"), MaxAmount);

                                    Amount = info1.Info.TotalLength / ScreenWidth;
                                    Amount = Amount < 1 ? 1 : Amount;
                                    Amount = Amount > MaxAmount ? MaxAmount : Amount;

                                    Width = info1.Info.TotalLength;
                                    Width = Width < 1024 ? 1024 : Width;
                                    Width = Width > MaxScreenWidth ? MaxScreenWidth : Width;
                                }

                            }
                            else
                            {
                                Brireria.Base.Log.NLogHelper.LogDebug("获取多屏拼接返回对象为空");
                            }
                        });
                    }
                    else
                    {
                        Brireria.Base.Log.NLogHelper.LogDebug("获取单机播放失败");
                        IsMutiScreenError = true;
                        if (info?.Code == -1004)
                        {
                            MutiScreenErrorMsg = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_GetNoResponse");
                        }
                        else
                        {
                            MutiScreenErrorMsg = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_GetResponseError");
                        }
                    }
                    // After a read the fields match the baseline, so the button starts off.
                    IsMutiScreenLoading = false;
                    IsMutiScreenBtnEnabled = false;
                });
            });
        }

        public ICommand ApplyMutiScreen
        {
            get { return new DelegateCommand<object>((object arg) => { this.OnApplyMutiScreen(arg); }, (object arg) => { return true; }); }
        }

        /// <summary>
        /// Builds the splice request from the radio states. Amount and Width are clamped to their
        /// maximums first, then the length is computed. Count mode: Amount 3 with ScreenWidth 1920
        /// sends 5760. Width mode: 5000 is clamped to 4096 and sent as is.
        /// </summary>
        public void OnApplyMutiScreen(object obj)
        {
            AutoSpliceManageInfo config = new AutoSpliceManageInfo();
            config.Enable = IsMutiScreenOpen;
            config.Info = new AutoSpliceParam();
            config.Info.Direction = IsChecked_LeftToRight ? 0 : 1;
            config.Info.Direction = IsChecked_LeftToRight ? 0 : 1;
            config.Info.Mode = IsChecked_Amount ? 0 : 1;
            // Assigning through the properties also notifies the view of the clamped values.
            Amount = Amount > MaxAmount ? MaxAmount : Amount;
            Width = Width > MaxScreenWidth ? MaxScreenWidth : Width;
            config.Info.TotalLength = IsChecked_Amount ? (ScreenWidth * Amount) : Width;
            IsMutiScreenBtnEnabled = false;
            IsMutiScreenBtnRotating = true;

            PlayControlService.Instance.SetAutoSpliceInfo(config, info =>
            {
                Task.Factory.StartNew(() =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        IsMutiScreenBtnRotating = false;
                        if (info != null && info.IsSuccess)
                        {
                            // The sent config becomes the baseline for change detection.
                            LastAutoSpliceManageInfo = config;
                            Brireria.Base.Log.NLogHelper.LogDebug("设置多屏拼接成功:");
                            ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Debug_MutiScreenSetSuccessTip"), Brireria.UI.Common.Enum.ResultType.Success);
                        }
                        else
                        {
                            IsMutiScreenBtnEnabled = true;
                            Brireria.Base.Log.NLogHelper.LogDebug("设置多屏拼接失败");
                            if (info?.Code == -1004)
                            {
                                ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorTimeout"), Brireria.UI.Common.Enum.ResultType.Error);
                            }
                            else
                            {
                                ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode"), Brireria.UI.Common.Enum.ResultType.Error);
                            }
                        }
                    });
                });
            });
        }
        #endregion
        #region Taffic_TextTips

        bool _IsTextBoxLoading;
        public bool IsTextBoxLoading
        {
            get => _IsTextBoxLoading;
            set => SetProperty(ref _IsTextBoxLoading, value);
        }

        string _TextBoxErrorMsg = "";
        public string TextBoxErrorMsg
        {
            get => _TextBoxErrorMsg;
            set => SetProperty(ref _TextBoxErrorMsg, value);
        }

        bool _isTextBoxError;
        public bool IsTextBoxError
        {
            get => _isTextBoxError;
            set => SetProperty(ref _isTextBoxError, value);
        }

        bool _isTextBoxBtnRotating;
        public bool IsTextBoxBtnRotating
        {
            get => _isTextBoxBtnRotating;
            set => SetProperty(ref _isTextBoxBtnRotating, value);
        }

        bool _isTextBoxBtnEnabled;
        public bool IsTextBoxBtnEnabled
        {
            get => _isTextBoxBtnEnabled;
            set => SetProperty(ref _isTextBoxBtnEnabled, value);
        }
        bool _isSuportTextBox;
        public bool IsSuportTextBox
        {
            get => _isSuportTextBox;
            set => SetProperty(ref _isSuportTextBox, value);
        }

        bool _isTextAntiAliasing;//是否开启文本抗锯齿
        public bool IsTextAntiAliasing
        {
            get => _isTextAntiAliasing;
            set => SetProperty(ref _isTextAntiAliasing, value);
        }

        bool _isTextAdaptation;//是否开启适配屏幕高度
        public bool IsTextAdaptation
        {
            get => _isTextAdaptation;
            set => SetProperty(ref _isTextAdaptation, value);
        }

        bool _isStreamingPlayback;//是否开启流媒体播放器方式播放
        public bool IsStreamingPlayback
        {
            get => _isStreamingPlayback;
            set => SetProperty(ref _isStreamingPlayback, value);
        }

        public ICommand LoadTextBox
        {
            get { return new DelegateCommand<object>((object arg) => { this.OnLoadTextBox(arg); }, (object arg) => { return true; }); }
        }
        /// <summary>
        /// Reads the three text options from PartialUpdateService. A null Data counts as an error,
        /// but no error text is set in this section. The button is left off afterwards.
        /// </summary>
        public void OnLoadTextBox(object obj)
        {
            IsTextBoxLoading = true;
            IsTextBoxError = false;
            TextBoxErrorMsg = "";

            Brireria.Bll.JTTraffic.PartialUpdateService.Instance.GetTextBoxInfo(result =>
            {
                if (result != null && result.IsSuccess)
                {
                    var vs = result.Data;
                    if (vs != null)
                    {
                        IsTextAntiAliasing = vs.IsTextAntiAliasing;
                        IsTextAdaptation = vs.IsTextAdaptation;
                        IsStreamingPlayback = vs.IsStreamingPlayback;
                    }
                    else
                    {
                        IsTextBoxError = true;
                    }
                }
                else
                {
                    IsTextBoxError = true;
                }
                IsTextBoxLoading = false;
                IsTextBoxBtnEnabled = false;
            });
        }

        public ICommand ApplyTextBox
        {
            get { return new DelegateCommand<object>((object arg) => { this.OnApplyTextBox(arg); }, (object arg) => { return true; }); }
        }

        /// <summary>
        /// Sends the three text options as they are. No baseline is kept, and the button and
        /// spinner states are not changed.
        /// </summary>
        public void OnApplyTextBox(object obj)
        {
            TextBoxInfo vs = new TextBoxInfo
            {
                IsTextAntiAliasing = IsTextAntiAliasing,
                IsTextAdaptation = IsTextAdaptation,
                IsStreamingPlayback = IsStreamingPlayback
            };

            Brireria.Bll.JTTraffic.PartialUpdateService.Instance.SetTextBoxInfo(vs, result =>
            {
                if (result != null && result.IsSuccess)
                {
                    ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"), Brireria.UI.Common.Enum.ResultType.Success);
                }
                else
                {
                    ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Debug_SetFailedTip"), Brireria.UI.Common.Enum.ResultType.Error);
                }
            });
        }

        #endregion

        #region Taffic_VirtualConnection

        bool _IsVirtualConnectionLoading;
        public bool IsVirtualConnectionLoading
        {
            get => _IsVirtualConnectionLoading;
            set => SetProperty(ref _IsVirtualConnectionLoading, value);
        }

        string _VirtualConnectionErrorMsg = "";
        public string VirtualConnectionErrorMsg
        {
            get => _VirtualConnectionErrorMsg;
            set => SetProperty(ref _VirtualConnectionErrorMsg, value);
        }

        bool _isVirtualConnectionError;
        public bool IsVirtualConnectionError
        {
            get => _isVirtualConnectionError;
            set => SetProperty(ref _isVirtualConnectionError, value);
        }

        bool _isVirtualConnectionBtnRotating;
        public bool IsVirtualConnectionBtnRotating
        {
            get => _isVirtualConnectionBtnRotating;
            set => SetProperty(ref _isVirtualConnectionBtnRotating, value);
        }

        bool _isVirtualConnectionBtnEnabled;
        public bool IsVirtualConnectionBtnEnabled
        {
            get => _isVirtualConnectionBtnEnabled;
            set => SetProperty(ref _isVirtualConnectionBtnEnabled, value);
        }

        bool _isSuportVirtualConnection;
        public bool IsSuportVirtualConnection
        {
            get => _isSuportVirtualConnection;
            set => SetProperty(ref _isSuportVirtualConnection, value);
        }

        bool _isVirtualConnection;
        public bool IsVirtualConnection
        {
            get => _isVirtualConnection;
            set => SetProperty(ref _isVirtualConnection, value);
        }

        /// <summary>
        /// 60 is the smallest threshold the load step accepts.
        /// </summary>
        int _timeThreshold = 60;
        public int TimeThreshold
        {
            get => _timeThreshold;
            set => SetProperty(ref _timeThreshold, value);
        }
        int _playProgramNumber = 1;
        public int PlayProgramNumber
        {
            get => _playProgramNumber;
            set => SetProperty(ref _playProgramNumber, value);
        }

        /// <summary>
        /// Copies of the three virtual-connection values from the last read or successful apply,
        /// compared by OnPropertyChanged and SetData.
        /// </summary>
        bool _isVirtualConnectionBack;
        public bool IsVirtualConnectionBack
        {
            get => _isVirtualConnectionBack;
            set => SetProperty(ref _isVirtualConnectionBack, value);
        }

        int _timeThresholdBack = 60;
        public int TimeThresholdBack
        {
            get => _timeThresholdBack;
            set => SetProperty(ref _timeThresholdBack, value);
        }

        int _playProgramNumberBack = 1;
        public int PlayProgramNumberBack
        {
            get => _playProgramNumberBack;
            set => SetProperty(ref _playProgramNumberBack, value);
        }

        public ICommand LoadVirtualConnection
        {
            get { return new DelegateCommand<object>((object arg) => { this.OnLoadVirtualConnection(arg); }, (object arg) => { return true; }); }
        }

        /// <summary>
        /// Reads the virtual-connection config and stores every value both as current and as
        /// baseline, so no change is pending afterwards. A threshold below 60 is raised to 60 (30
        /// gives 60), and a program number of 0 or less becomes 1.
        /// </summary>
        public void OnLoadVirtualConnection(object obj)
        {
            IsVirtualConnectionLoading = true;
            IsVirtualConnectionError = false;
            VirtualConnectionErrorMsg = "";

            Brireria.Bll.JTTraffic.PartialUpdateService.Instance.GetVirtualConnection(result =>
            {
                if (result != null && result.IsSuccess)
                {
                    var data = result.Data;
                    if (data != null)
                    {
                        IsVirtualConnection = IsVirtualConnectionBack = data.IsVirtualConnection;
                        TimeThreshold = TimeThresholdBack = data.TimeThreshold < 60 ? 60 : data.TimeThreshold;
                        PlayProgramNumber = PlayProgramNumberBack = data.PlayProgramNumber <= 0 ? 1 : data.PlayProgramNumber;
                    }
                    else
                    {
                        IsVirtualConnectionError = true;
                    }
                }
                else
                {
                    IsVirtualConnectionError = true;
                }
                IsVirtualConnectionLoading = false;
                IsVirtualConnectionBtnEnabled = false;
            });
        }

        public ICommand ApplyVirtualConnection
        {
            get { return new DelegateCommand<object>((object arg) => { this.OnApplyVirtualConnection(arg); }, (object arg) => { return true; }); }
        }

        /// <summary>
        /// Sends the three values. Success copies them into the Back properties, so the button
        /// stays off. Failure re-enables it.
        /// </summary>
        public void OnApplyVirtualConnection(object obj)
        {
            VirtualConnection config = new VirtualConnection();
            config.IsVirtualConnection = IsVirtualConnection;
            config.TimeThreshold = TimeThreshold;
            config.PlayProgramNumber = PlayProgramNumber;

            IsVirtualConnectionBtnEnabled = false;
            IsVirtualConnectionBtnRotating = true;

            Brireria.Bll.JTTraffic.PartialUpdateService.Instance.SetVirtualConnection(config, result =>
            {
                IsVirtualConnectionBtnRotating = false;
                if (result != null && result.IsSuccess)
                {
                    IsVirtualConnectionBack = IsVirtualConnection;
                    TimeThresholdBack = TimeThreshold;
                    PlayProgramNumberBack = PlayProgramNumber;
                    ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Debug_VirtualConnectionSetSuccessTip"), Brireria.UI.Common.Enum.ResultType.Success);
                }
                else
                {
                    IsVirtualConnectionBtnEnabled = true;
                    ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Debug_SetFailedTip"), Brireria.UI.Common.Enum.ResultType.Error);
                }
            });
        }
        #endregion

        #region 自定义断网图片 GetOfflineImage

        /// <summary>
        /// Whether the device supports an offline picture; set by LoadBaseInfo from CustomizeImage.
        /// </summary>
        bool _customizeImage;
        public bool IsSupportCustomizeImage
        {
            get => _customizeImage;
            set => SetProperty(ref _customizeImage, value);
        }

        /// <summary>
        /// True once an offline picture is known to be on the device and its local copy is being
        /// shown.
        /// </summary>
        bool _hasCustomizeImage;
        public bool HasCustomizeImage
        {
            get => _hasCustomizeImage;
            set => SetProperty(ref _hasCustomizeImage, value);
        }

        System.Windows.Media.Imaging.BitmapImage _customizeImageBitMap;
        public System.Windows.Media.Imaging.BitmapImage CustomizeImageBitMap
        {
            get => _customizeImageBitMap;
            set => SetProperty(ref _customizeImageBitMap, value);
        }

        bool _isOffLineButtonVisible;
        public bool IsOffLineButtonVisible
        {
            get => _isOffLineButtonVisible;
            set => SetProperty(ref _isOffLineButtonVisible, value);
        }

        /// <summary>
        /// 删除断网图片
        /// </summary>
        public ICommand OfflineDeletePictureCmd
        {
            get { return new DelegateCommand<object>((object arg) => { this.OnOfflineDeletePictureCmd(arg); }, (object arg) => { return true; }); }
        }
        /// <summary>
        /// Deletes the offline picture: reads the device's custom file list, takes the first entry
        /// of type PICTURE and deletes its filePath. Every message is posted to the UI dispatcher
        /// with InvokeAsync.
        /// </summary>
        public void OnOfflineDeletePictureCmd(object obj)
        {
            if (IsSupportCustomizeImage)
            {
                Brireria.Base.Log.NLogHelper.LogDebug("断网图片删除，开始");
                PlayControlService.Instance.GetOffLineImageInfo(
                    (ResultData<FileList> rst) =>
                    {
                        if (rst != null && rst.IsSuccess)
                        {
                            FileList list = rst.Data;
                            if (list != null && list.customFileList != null && list.customFileList.Count > 0)
                            {
                                // Only the first PICTURE entry is used; entries of other types are
                                // ignored.
                                if (list.customFileList.Any(x => x.fileType == (int)CustomFileType.PICTURE))
                                {
                                    Brireria.Base.Log.NLogHelper.LogDebug("断网图片删除，获取断网图片信息存在");
                                    string tempPath = list.customFileList.First(x => x.fileType == (int)CustomFileType.PICTURE).filePath;
                                    if (!string.IsNullOrEmpty(tempPath))
                                    {
                                        Brireria.Base.Log.NLogHelper.LogDebug("断网图片删除，获取断网图片路径成功【" + tempPath + "】");
                                        PlayControlService.Instance.DeleteOffLineImage(tempPath, (ResultData<bool> res) =>
                                        {
                                            if (res != null && res.IsSuccess)
                                            {
                                                Brireria.Base.Log.NLogHelper.LogDebug("断网图片删除，【成功】" + tempPath);
                                                Application.Current.Dispatcher.InvokeAsync(() =>
                                                {
                                                    ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("TX_OfflinePictureDelSucess"), Brireria.UI.Common.Enum.ResultType.Success);
                                                });
                                                // Success clears the local state, so the preview
                                                // disappears.
                                                HasCustomizeImage = false;
                                                CustomizeImageBitMap = null;
                                            }
                                            else
                                            {
                                                Brireria.Base.Log.NLogHelper.LogDebug("断网图片删除，【失败】" + tempPath);
                                                Application.Current.Dispatcher.InvokeAsync(() =>
                                                {
                                                    ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("TX_OfflinePictureDelError"), Brireria.UI.Common.Enum.ResultType.Error);
                                                });
                                            }
                                        });
                                    }
                                    else
                                    {
                                        Brireria.Base.Log.NLogHelper.LogDebug("断网图片删除，设备路径为空");
                                        Application.Current.Dispatcher.InvokeAsync(() =>
                                        {
                                            ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("TX_OfflinePictureDelError"), Brireria.UI.Common.Enum.ResultType.Error);
                                        });
                                    }
                                    // Returning here keeps the "picture not found" message below
                                    // from also being shown.
                                    return;
                                }
                            }

                            // Reached when the list is empty or has no PICTURE entry.
                            Brireria.Base.Log.NLogHelper.LogDebug("断网图片删除，图片信息不存在");
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("TX_OfflinePictureDelError"), Brireria.UI.Common.Enum.ResultType.Error);
                            });
                        }
                        else
                        {
                            Brireria.Base.Log.NLogHelper.LogDebug("断网图片删除，获取断网图片信息失败");
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("TX_OfflinePictureDelError"), Brireria.UI.Common.Enum.ResultType.Error);
                            });
                        }
                    });
            }
            else
            {
                Brireria.Base.Log.NLogHelper.LogDebug("断网图片删除，能力集不支持");
            }
        }

        /// <summary>
        /// 选择并设置断网图片
        /// </summary>
        public ICommand OfflinePictureCmd
        {
            get { return new DelegateCommand<object>((object arg) => { this.OnOfflinePictureCmd(arg); }, (object arg) => { return true; }); }
        }
        /// <summary>
        /// Lets the user pick a picture, checks its size, copies it into the local preset-picture
        /// folder, then uploads that copy. The local copy also lets GetOfflineImage show the
        /// picture later without downloading it.
        /// </summary>
        public void OnOfflinePictureCmd(object obj)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Filter = "PICTURE |*.jpg;*.jpeg;*.png;*.bmp";
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (ValidateImage(openFileDialog.FileName))
                {
                    Brireria.Base.Log.NLogHelper.LogDebug("断网图片上传，xiafale");

                    string fileName = System.IO.Path.GetFileName(openFileDialog.FileName);
                    string currentFullPath = System.IO.Path.Combine(CommonFolderHelper.BootPresetPicPath, fileName);

                    // Any local file with the same name is deleted first so the copy replaces it.
                    if (System.IO.File.Exists(currentFullPath))
                    {
                        Brireria.Base.Log.NLogHelper.LogDebug("断网图片上传，本地存在图片，删除后复制");
                        System.IO.File.Delete(currentFullPath);
                    }

                    Brireria.Base.Utils.Helper.FileManager.CopyFile(openFileDialog.FileName, currentFullPath);
                    Brireria.Base.Log.NLogHelper.LogDebug("断网图片上传，本地路径：" + currentFullPath);
                    SetOfflineImageRemotePath(currentFullPath);
                }
            }
            else
            {
                Brireria.Base.Log.NLogHelper.LogDebug("自定义断网图片，用户取消");
            }
        }

        /// <summary>
        /// 回读断网图片
        /// </summary>
        private void GetOfflineImage()
        {
            // Clears the preview, then reads the device's custom file list. The first PICTURE
            // entry's file name is looked up in the local preset-picture folder: if a file with
            // that name exists it is shown without a download, otherwise it is downloaded there
            // first. A failed download leaves HasCustomizeImage false.
            if (IsSupportCustomizeImage)
            {
                HasCustomizeImage = false;
                CustomizeImageBitMap = null;

                Brireria.Base.Log.NLogHelper.LogDebug("断网图片回读，开始");
                PlayControlService.Instance.GetOffLineImageInfo(
                    (ResultData<FileList> rst) =>
                    {
                        if (rst != null && rst.IsSuccess)
                        {
                            FileList list = rst.Data;
                            if (list != null && list.customFileList != null && list.customFileList.Count > 0)
                            {
                                if (list.customFileList.Any(x => x.fileType == (int)CustomFileType.PICTURE))
                                {
                                    string path = list.customFileList.First(x => x.fileType == (int)CustomFileType.PICTURE).filePath;
                                    Brireria.Base.Log.NLogHelper.LogDebug("断网图片回读，路径成功:" + path);

                                    if (!string.IsNullOrEmpty(path))
                                    {
                                        string fileName = System.IO.Path.GetFileName(path);
                                        // Only the file name is kept. For example, a device path
                                        // ending in x.png maps to x.png in BootPresetPicPath, so
                                        // files with the same name share one cache entry.
                                        string currentFullPath = System.IO.Path.Combine(CommonFolderHelper.BootPresetPicPath, fileName);

                                        if (System.IO.File.Exists(currentFullPath))
                                        {
                                            HasCustomizeImage = true;
                                            LoadImageAsync(currentFullPath);
                                            Brireria.Base.Log.NLogHelper.LogDebug("断网图片回读，本地存在断网图片,不用继续获取");
                                            return;
                                        }
                                        else
                                        {
                                            Brireria.Base.Log.NLogHelper.LogDebug("断网图片回读，开始下载");
                                            PlayControlService.Instance.GetFile(currentFullPath,path,
                                            (ResultData<GatewayFilePath> result) =>
                                            {
                                                if (result != null && result.IsSuccess)
                                                {
                                                    Brireria.Base.Log.NLogHelper.LogDebug("断网图片回读，下载断网图片成功");
                                                    HasCustomizeImage = true;
                                                    LoadImageAsync(currentFullPath);
                                                }
                                            });
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        Brireria.Base.Log.NLogHelper.LogDebug("断网图片回读，路径为空：");
                                        return;
                                    }
                                }
                            }

                            Brireria.Base.Log.NLogHelper.LogDebug("断网图片回读，断网图片不存在");
                        }
                        else
                        {
                            Brireria.Base.Log.NLogHelper.LogDebug("断网图片回读，回读失败");
                        }
                    });
            }
            else
            {
                Brireria.Base.Log.NLogHelper.LogDebug("断网图片能力集不支持");
            }
        }

        /// <summary>
        /// 上传图片到设备
        /// </summary>
        /// <param name="currentFullPath"></param>
        private void SetOfflineImageRemotePath(string currentFullPath)
        {
            // Asks the device for an upload directory, passing the file size cast to int. The
            // PICTURE entry's uploadPath is joined with the local file name using "/" and the file
            // is uploaded there. Any failure along the way clears the preview and shows an error.
            if (IsSupportCustomizeImage)
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(currentFullPath);
                long fileSize = fileInfo.Length;
                Brireria.Base.Log.NLogHelper.LogDebug("断网图片下发，大小：" + fileSize.ToString());

                PlayControlService.Instance.GetOffLineImagePath((int)fileSize,
                    (ResultData<FileList> rst) =>
                    {
                        if (rst != null && rst.IsSuccess)
                        {
                            FileList list = rst.Data;
                            if (list != null && list.customFileList != null && list.customFileList.Count > 0)
                            {
                                if (list.customFileList.Any(x => x.fileType == (int)CustomFileType.PICTURE))
                                {
                                    Brireria.Base.Log.NLogHelper.LogDebug("断网图片下发，远端路径存在");
                                    string remotePath = list.customFileList.First(x => x.fileType == (int)CustomFileType.PICTURE).uploadPath;
                                    if (!string.IsNullOrEmpty(remotePath))
                                    {
                                        Brireria.Base.Log.NLogHelper.LogDebug("断网图片下发，远端路径成功：" + remotePath);
                                        string fileName = System.IO.Path.GetFileName(currentFullPath);
                                        string remoteFullPath = remotePath + "/" + fileName;
                                        Brireria.Base.Log.NLogHelper.LogDebug("断网图片下发，远端全路径：" + remoteFullPath);

                                        PlayControlService.Instance.SetFile(currentFullPath,remoteFullPath,
                                            (ResultData<GatewayFilePath> result) =>
                                            {
                                                if (result != null && result.IsSuccess)
                                                {
                                                    Brireria.Base.Log.NLogHelper.LogDebug("断网图片下发，成功:" + remoteFullPath);
                                                    HasCustomizeImage = true;
                                                    LoadImageAsync(currentFullPath);

                                                    Application.Current.Dispatcher.InvokeAsync(() =>
                                                    {
                                                        ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("TX_OfflinePictureSetSucess"), Brireria.UI.Common.Enum.ResultType.Success);
                                                    });
                                                }
                                                else
                                                {
                                                    Brireria.Base.Log.NLogHelper.LogDebug("断网图片下发，路径为空");
                                                    HasCustomizeImage = false;
                                                    CustomizeImageBitMap = null;

                                                    Application.Current.Dispatcher.InvokeAsync(() =>
                                                    {
                                                        ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("TX_OfflinePictureSetError"), Brireria.UI.Common.Enum.ResultType.Error);
                                                    });
                                                }
                                            });

                                    }
                                    else
                                    {
                                        Brireria.Base.Log.NLogHelper.LogDebug("断网图片下发，路径为空");
                                        HasCustomizeImage = false;
                                        CustomizeImageBitMap = null;

                                        Application.Current.Dispatcher.InvokeAsync(() =>
                                        {
                                            ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("TX_OfflinePictureSetError"), Brireria.UI.Common.Enum.ResultType.Error);
                                        });
                                    }
                                    // Returning here skips the generic failure handling below,
                                    // which is for an empty list or one with no PICTURE entry.
                                    return;
                                }
                            }

                            Brireria.Base.Log.NLogHelper.LogDebug("断网图片下发，路径失败");
                            HasCustomizeImage = false;
                            CustomizeImageBitMap = null;

                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("TX_OfflinePictureSetError"), Brireria.UI.Common.Enum.ResultType.Error);
                            });
                        }
                        else
                        {
                            Brireria.Base.Log.NLogHelper.LogDebug("断网图片下发，路径失败");
                            HasCustomizeImage = false;
                            CustomizeImageBitMap = null;
                            Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("TX_OfflinePictureSetError"), Brireria.UI.Common.Enum.ResultType.Error);
                            });
                        }
                    });
            }
            else
            {
                Brireria.Base.Log.NLogHelper.LogDebug("断网图片下发，能力集不支持");
            }
        }

        /// <summary>
        /// Rejects pictures wider than 1920 or taller than 1080. For example, 1920 x 1080 passes
        /// and 1921 x 800 fails. Any exception while loading the file also returns false, after
        /// showing a message on the UI thread.
        /// </summary>
        private bool ValidateImage(string filePath)
        {
            try
            {
                System.Windows.Media.Imaging.BitmapImage image = Brireria.Base.Utils.Helper.FileManager.GetImage(filePath);

                if (image.PixelWidth > 1920 || image.PixelHeight > 1080)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                   {
                       ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("TX_OfflinePictureError"), Brireria.UI.Common.Enum.ResultType.Error);
                   });
                    return false;
                }
            }
            catch (Exception ex)
            {
                Brireria.Base.Log.NLogHelper.LogError("设置失败，请选择其他文件", ex);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ResultBox.Instance.ShowResult(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("TX_OfflinePictureControlError"), Brireria.UI.Common.Enum.ResultType.Error);
                });
                return false;
            }
            return true;
        }

        /// <summary>
        /// 加载图片
        /// </summary>
        /// <param name="currentFullPath"></param>
        private void LoadImageAsync(string currentFullPath)
        {
            // Decodes the file on a thread-pool task. OnLoad reads it fully so the FileStream can
            // close, and Freeze makes the bitmap usable from the UI thread, where it is assigned.
            // A missing file or a decoding error is only logged, and the previous image stays.
            Brireria.Base.Log.NLogHelper.LogDebug("断网图片加载:" + currentFullPath);

            Task.Run(() =>
            {
                try
                {
                    if (System.IO.File.Exists(currentFullPath))
                    {
                        using (var stream = new System.IO.FileStream(currentFullPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                        {
                            var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                            bitmapImage.BeginInit();
                            bitmapImage.StreamSource = stream;
                            bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                            bitmapImage.EndInit();
                            bitmapImage.Freeze();

                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                CustomizeImageBitMap = bitmapImage;
                            });
                        }
                    }
                    else
                    {
                        Brireria.Base.Log.NLogHelper.LogDebug("断网图片回读，文件不存在：" + currentFullPath);
                    }
                }
                catch (Exception ex)
                {
                    Brireria.Base.Log.NLogHelper.LogWarn("加载图片时出错: " + ex.Message);
                }
            });
        }
        #endregion

        #region RenderMode
        //多语言设置页面显示
        private void SetRenderModeDisplayMultiLanguage()
        {
            // Re-localizes the existing entries in place instead of rebuilding the list. Mvalue 0
            // and 1 get the OpenGL and SurfaceView texts; any other value keeps its current text.
            foreach (var item in RenderModeList)
            {
                string v = "0";
                switch (item.Mvalue)
                {
                    case 0:
                        v = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_OpenGL");
                        break;
                    case 1:
                        v = Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("ScreenCtl_SurfaceView");
                        break;
                    default:
                        v = item.Member;
                        break;
                }

                item.Member = v;
            }

            // Re-selects by Mvalue and raises PropertyChanged without going through the setter, so
            // changing language does not send SetRenderMode to the device.
            _selectedRenderMode = RenderModeList.FirstOrDefault(x => x.Mvalue == SelectedRenderMode?.Mvalue);
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedRenderMode)));
        }
        #endregion
    }
}
