/*
 * Holds the settings of an interrupting playback (插播) as a bindable view model and keeps its
 * paired fields in step. Three mode flags mirror the single SpotsType value, and a pause flag
 * mirrors NormalProgramStatus. A PropertyChanged handler wired in the constructor rewrites the
 * enum whenever a flag changes. InitData works the other way, writing the enum first and then the
 * flags. EndTransfer in PlaySolutionManager reads SpotsType, NormalProgramStatus, DelayTime and
 * PlayTime from an instance passed as its obj argument.
 */
using System;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Device.Model.Data;


namespace Brireria.Core.Device.Model.Data
{
    /// <summary>
    /// 插播参数
    /// </summary>
    public class InterruptData: ViewModelBase
    {
        /// <summary>
        /// 场景颜色
        /// </summary>
        private string _senceBackgroundColor;
        /// <summary>
        /// 播放时长
        /// </summary>
        private long _playTime;
        /// <summary>
        /// 发布时间
        /// </summary>
        private long _delayTime;
        /// <summary>
        /// 开始时间
        /// </summary>
        private long _starTime;
        /// <summary>
        /// 发布类型
        /// </summary>
        private SpotsType _spotsType;
        /// <summary>
        /// 方案状态
        /// </summary>
        private NormalProgramStatus _normalProgramStatus;

        /// <summary>
        /// 是否暂停方案
        /// </summary>
        private bool _isPauseNomalSolution;

        /// <summary>
        /// 发布类型
        /// </summary>
        private bool _isImmediateMode;
        /// <summary>
        /// 发布类型
        /// </summary>

        private bool _isDelayMode;
        /// <summary>
        /// 发布类型
        /// </summary>
        private bool _IsTimingMode;
        /// <summary>
        /// 节目信息 
        /// </summary>
        public ConfirmedInfos confirmedInfos;

        /// <summary>
        /// 场景背景色
        /// </summary>
        public string SenceBackgroundColor
        {
            get => _senceBackgroundColor;
            set
            {
                SetProperty(ref _senceBackgroundColor, value);
            }
        }

        /// <summary>
        /// 播放时长
        /// </summary>
        public long PlayTime
        {
            get => _playTime;
            set
            {
                SetProperty(ref _playTime, value);
            }
        }
        /// <summary>
        /// 发布时间
        /// </summary>
        public long DelayTime
        {
            get => _delayTime;
            set
            {
                SetProperty(ref _delayTime, value);
            }
        }
        /// <summary>
        /// 开始时间
        /// </summary>
        public long StarTime
        {
            get => _starTime;
            set
            {
                SetProperty(ref _starTime, value);
            }
        }
        /// <summary>
        /// 发布类型
        /// </summary>
        public SpotsType SpotsType
        {
            get => _spotsType;
            set
            {
                SetProperty(ref _spotsType, value);
            }
        }
        /// <summary>
        /// 方案状态
        /// </summary>
        public NormalProgramStatus NormalProgramStatus
        {
            get => _normalProgramStatus;
            set
            {
                SetProperty(ref _normalProgramStatus, value);
            }
        }

        /// <summary>
        /// 是否暂停方案
        /// </summary>
        public bool IsPauseNomalSolution
        {
            get => _isPauseNomalSolution;
            set
            {
                SetProperty(ref _isPauseNomalSolution, value);
            }
        }
        /// <summary>
        /// 发布类型
        /// </summary>
        public bool IsImmediateMode
        {
            get => _isImmediateMode;
            set
            {
                SetProperty(ref _isImmediateMode, value);
            }
        }
        /// <summary>
        /// 发布类型
        /// </summary>
        public bool IsDelayMode
        {
            get => _isDelayMode;
            set
            {
                SetProperty(ref _isDelayMode, value);
            }
        }
        /// <summary>
        /// 发布类型
        /// </summary>
        public bool IsTimingMode
        {
            get => _IsTimingMode;
            set
            {
                SetProperty(ref _IsTimingMode, value);
            }
        }

        /// <summary>
        /// Creates the nested ConfirmedInfos holder and subscribes the sync handler; the other
        /// fields keep their type defaults until InitData is called.
        /// </summary>
        public InterruptData()
        {
            confirmedInfos = new ConfirmedInfos();
            // Subscribing before any setter runs means later flag writes through SetProperty can
            // update SpotsType or NormalProgramStatus; the handler reacts only to this instance's
            // own property names.
            PropertyChanged += InterruptData_PropertyChanged;
        }

        private bool isLoading = true;
        /// <summary>
        /// Derives the enum properties from the boolean flags. Writes to any other property,
        /// including SpotsType and NormalProgramStatus themselves, fall through the switch, so
        /// setting the enums here does not loop back into the handler.
        /// </summary>
        private void InterruptData_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IsImmediateMode):
                case nameof(IsDelayMode):
                case nameof(IsTimingMode):
                    {
                        // The flags are checked in a fixed priority: immediate beats delay, and
                        // delay beats timing. With IsImmediateMode and IsTimingMode both true the
                        // result is IMMEDIATELY; with all three false SpotsType keeps whatever
                        // value it had.
                        if (IsImmediateMode)
                        {
                            SpotsType = SpotsType.IMMEDIATELY;
                        }
                        else if (IsDelayMode)
                        {
                            SpotsType = SpotsType.DELAYED;
                        }
                        else if (IsTimingMode)
                        {
                            SpotsType = SpotsType.TIMING;
                        }
                        break;
                    }

                case nameof(IsPauseNomalSolution):
                    {
                        // This mapping only ever produces PAUSE or NORMAL, so any other status is
                        // replaced whenever this branch runs.
                        if (IsPauseNomalSolution)
                        {
                            NormalProgramStatus = NormalProgramStatus.PAUSE;
                        }
                        else
                        {
                            NormalProgramStatus = NormalProgramStatus.NORMAL;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Resets to defaults when no source is given and otherwise copies the source's values;
        /// confirmedInfos is left untouched in both cases.
        /// </summary>
        public void InitData(InterruptData interruptData = null)
        {
            isLoading = true;
            if (interruptData == null)
            {
                SenceBackgroundColor = "#00000000";
                PlayTime = 600;
                DelayTime = 600;
                var dt = DateTime.Now;
                dt = dt.AddMinutes(30);
                // The start time is the time of day 30 minutes from now, in seconds since midnight
                // rounded to a whole number. At 09:15:20 it is 9*3600+45*60+20 = 35120; it wraps
                // past midnight, so 23:50 gives 1200.
                StarTime = Convert.ToInt64(dt.TimeOfDay.TotalSeconds);
                IsImmediateMode = true;
                IsDelayMode = false;
                IsTimingMode = false;
                SpotsType = SpotsType.IMMEDIATELY;

                NormalProgramStatus = NormalProgramStatus.NORMAL;
            }
            else
            {
                SenceBackgroundColor = interruptData.SenceBackgroundColor;
                PlayTime = interruptData.PlayTime;
                DelayTime = interruptData.DelayTime;
                var dt = DateTime.Now;
                dt = dt.AddMinutes(30);
                // As in the default branch, the start time is recomputed from the clock rather
                // than copied from the source.
                StarTime = Convert.ToInt64(dt.TimeOfDay.TotalSeconds);

                // SpotsType is copied before the flags so that, as each flag write triggers the
                // handler, the handler ends on this same mode. For the three known modes exactly
                // one flag is left set; any other value leaves the flags as they were.
                SpotsType = interruptData.SpotsType;
                switch (SpotsType)
                {
                    case SpotsType.IMMEDIATELY:
                        IsImmediateMode = true;
                        IsDelayMode = false;
                        IsTimingMode = false;
                        break;
                    case SpotsType.DELAYED:
                        IsImmediateMode = false;
                        IsDelayMode = true;
                        IsTimingMode = false;
                        break;
                    case SpotsType.TIMING:
                        IsImmediateMode = false;
                        IsDelayMode = false;
                        IsTimingMode = true;
                        break;
                }



                NormalProgramStatus = interruptData.NormalProgramStatus;
                // A PAUSE status sets the pause flag, and its handler writes PAUSE back; any other
                // status clears the flag, after which the handler can turn the status into NORMAL.
                switch (NormalProgramStatus)
                {
                    case NormalProgramStatus.PAUSE:
                        IsPauseNomalSolution = true;
                        break;
                    default:
                        IsPauseNomalSolution = false;
                        break;
                }
            }
            isLoading = false;
        }
    }
    /// <summary>
    /// 下发的节目信息
    /// </summary>
    public class ConfirmedInfos
    {
        /// <summary>
        /// 标识符
        /// </summary>
        public string identifier;
        /// <summary>
        /// 列表文件URL
        /// </summary>
        public string planListUrl;
        /// <summary>
        /// 名称
        /// </summary>
        public string name;
    }
}
