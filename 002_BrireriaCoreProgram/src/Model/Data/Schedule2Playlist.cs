/*
 * Links one schedule to one playlist through string uuids and carries the constraint values for
 * that link: name, times, cron, duration, repeat count, priority and the all-day flag. It also
 * holds display state such as brushes, column width, selection and error tips. The owner supplies
 * the Action callbacks, and the start-time, end-time, cron and all-day setters call them when
 * SetProperty reports a change, with IsDrag choosing between the drag and normal change paths.
 * ScheduleData passes each link added to its RelationList to BindSchedule2PlaylistActions, where
 * those callbacks can be wired. Callbacks, brushes, timestamps and selection state are JsonIgnore
 * and stay in memory.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using System;
using System.Windows.Media;
using Brireria.Base.Utils.Helper;

namespace Brireria.Core.Program.Model.Data
{
    /// <summary>
    /// 排播关系数据
    /// </summary>
    [Serializable]
    public class Schedule2Playlist : ViewModelBase
    {
        /// <summary>
        /// 改变时间按钮
        /// </summary>
        [JsonIgnore]
        public Action<Schedule2Playlist, int> ChangeAction { get; set; }
        /// <summary>
        /// 拖拽后执行
        /// </summary>
        [JsonIgnore]
        public Action<Schedule2Playlist> DragChangeAction { get; set; }
        /// <summary>
        /// 删除按钮
        /// </summary>
        [JsonIgnore]
        public Action<Schedule2Playlist> DeleteAction { get; set; }
        /// <summary>
        /// 改变区域按钮
        /// </summary>
        [JsonIgnore]
        public Action<Schedule2Playlist> AreaChangeAction { get; set; }
        /// <summary>
        /// 选中状态改变
        /// </summary>
        [JsonIgnore]
        public Action<Schedule2Playlist> SelectChangedAction { get; set; }

        /// <summary>
        /// 是否拖拽
        /// </summary>
        public bool IsDrag { get; set; } = false;

        /// <summary>
        /// 创建时间
        /// </summary>
        [JsonIgnore]
        public DateTime DesktopUpdateTime { get; set; } = DateTime.Now;

        /// <summary>
        /// 创建时间(排播)
        /// </summary>
        [JsonIgnore]
        public DateTime DesktopCreateTime { get; set; } = DateTime.Now;

        /// <summary>
        /// Initialised to an empty string, like the start, end, cron and rules fields, so a new
        /// link exposes no null for them until a caller assigns one.
        /// </summary>
        private string _constraintName = string.Empty;

        /// <summary>
        /// guid,关系唯一
        /// </summary>
        [JsonProperty("uuid")]
        public string Uuid { get; set; } = string.Empty;

        /// <summary>
        /// 排播uuid(主键)
        /// </summary>
        [JsonProperty("scheduleuuid")]
        public string ScheduleUuid { get; set; } = string.Empty;

        /// <summary>
        /// 节目Uuid(主键)
        /// </summary>
        [JsonProperty("playlistuuid")]
        public string PlaylistUuid { get; set; } = string.Empty;

        /// <summary>
        /// 排播名称
        /// </summary>
        [JsonProperty("scheduleName")]
        public string ScheduleName { get; set; } = string.Empty;

        /// <summary>
        /// 新增构造函数，用于生成GUID
        /// </summary>
        public Schedule2Playlist()
        {
            // Property initialisers run before this body, so Uuid is always empty here and each
            // new instance gets a fresh GUID. When Newtonsoft deserialises a link it sets uuid
            // afterwards and replaces that GUID with the stored one.
            if (string.IsNullOrEmpty(Uuid))
            {
                Uuid = Guid.NewGuid().ToString();
            }
        }

        /// <summary>
        /// 约束Id
        /// </summary>
        [JsonIgnore]
        public int ConstraintId { get; set; }

        /// <summary>
        /// 约束名称
        /// </summary>
        public string ConstraintName
        {
            get => _constraintName;
            set => SetProperty(ref _constraintName, value);
        }

        private long _constraintDuration;
        /// <summary>
        /// 显示时长
        /// </summary>
        public long ConstraintDuration
        {
            get => _constraintDuration;
            set => SetProperty(ref _constraintDuration, value);
        }

        private int _constraintRepeatCount;
        /// <summary>
        /// 重复次数
        /// </summary>
        public int ConstraintRepeatCount
        {
            get => _constraintRepeatCount;
            set => SetProperty(ref _constraintRepeatCount, value);
        }

        /// <summary>
        /// marginIndex
        /// </summary>
        public int MarginIndex { get; set; }

        private int _constraintPriority;
        /// <summary>
        /// 置顶播放
        /// </summary>
        public int ConstraintPriority
        {
            get => _constraintPriority;
            set => SetProperty(ref _constraintPriority, value);
        }

        private double _columnWidth;

        /// <summary>
        /// 每列的宽度
        /// </summary>
        public double ColumnWidth
        {
            get => _columnWidth;
            // Raises a change notification on every assignment, even when the width is unchanged,
            // unlike the setters built on SetProperty.
            set
            {
                _columnWidth = value;
                RaisePropertyChanged();
            }
        }

        private string _constraintStartTime = string.Empty;
        /// <summary>
        /// 开始时间
        /// </summary>
        public string ConstraintStartTime
        {
            get => _constraintStartTime;
            set
            {
                // While IsDrag is true, the normal ChangeAction is skipped but AreaChangeAction
                // still runs. For example, with IsDrag false a changed start time calls
                // ChangeAction(this, MarginIndex) and then AreaChangeAction(this); with IsDrag
                // true only AreaChangeAction runs. When SetProperty returns false, neither
                // callback runs.
                if (SetProperty(ref _constraintStartTime, value))
                {
                    if (!IsDrag) //拖动状态下，由子控件发起的操作
                    {
                        // MarginIndex is passed through as it stands; nothing in this class
                        // assigns it.
                        ChangeAction?.Invoke(this, MarginIndex);
                    }

                    AreaChangeAction?.Invoke(this);
                }
            }
        }

        private string _constraintCron = string.Empty;
        /// <summary>
        /// 时间cron
        /// </summary>
        public string ConstraintCron
        {
            get => _constraintCron;
            set
            {
                // A changed cron calls only ChangeAction, never AreaChangeAction, and ignores
                // IsDrag.
                if (SetProperty(ref _constraintCron, value))
                {
                    ChangeAction?.Invoke(this, MarginIndex);
                }
            }
        }

        private string _constraintEndTime = string.Empty;
        /// <summary>
        /// 结束时间
        /// </summary>
        public string ConstraintEndTime
        {
            get => _constraintEndTime;
            set
            {
                // Unlike the start time, the end time has a drag path: with IsDrag true,
                // DragChangeAction runs instead of ChangeAction. An owner that resizes by dragging
                // the end must therefore set IsDrag before writing ConstraintEndTime and clear it
                // afterwards, because IsDrag keeps its value. AreaChangeAction runs in both cases.
                if (SetProperty(ref _constraintEndTime, value))
                {
                    if (IsDrag) //拖动状态下，由子控件发起的操作
                    {
                        DragChangeAction?.Invoke(this);
                    }
                    else
                    {
                        ChangeAction?.Invoke(this, MarginIndex);
                    }

                    AreaChangeAction?.Invoke(this);
                }
            }
        }

        private bool _constraintIsCheckAllDay;
        /// <summary>
        /// 是否全天播放
        /// </summary>
        public bool ConstraintIsCheckAllDay
        {
            get => _constraintIsCheckAllDay;
            set
            {
                // Toggling all-day ignores IsDrag and calls ChangeAction and then
                // AreaChangeAction.
                if (SetProperty(ref _constraintIsCheckAllDay, value))
                {
                    ChangeAction?.Invoke(this, MarginIndex);
                    AreaChangeAction?.Invoke(this);
                }
            }
        }

        private string _constraintRules = string.Empty;
        /// <summary>
        /// 规则
        /// </summary>
        public string ConstraintRules
        {
            get => _constraintRules;
            set => SetProperty(ref _constraintRules, value);
        }

        private int _constraintEditTag;
        /// <summary>
        /// 内容是否改变
        /// </summary>
        public int ConstraintEditTag
        {
            get => _constraintEditTag;
            set => SetProperty(ref _constraintEditTag, value);
        }

        private SolidColorBrush _normalBrush;
        /// <summary>
        /// 一般状态下的颜色
        /// </summary>
        [JsonIgnore]
        public SolidColorBrush NormalBrush
        {
            get => _normalBrush;
            set => SetProperty(ref _normalBrush, value);
        }

        private SolidColorBrush _selectedBrush;
        /// <summary>
        /// 选中状态下的颜色,删除使用
        /// </summary>
        [JsonIgnore]
        public SolidColorBrush SelectedBrush
        {
            get => _selectedBrush;
            set => SetProperty(ref _selectedBrush, value);
        }

        /// <summary>
        /// 选中状态下的颜色下标
        /// </summary>
        private int _selectIndex = -1;

        /// <summary>
        /// The index starts at -1, below any valid list index, and this setter raises a change
        /// notification on every assignment.
        /// </summary>
        public int SelectClrIndex
        {
            get => _selectIndex;
            set
            {
                _selectIndex = value;
                RaisePropertyChanged();
            }
        }

        private bool _isSelected;
        [JsonIgnore]
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // SelectChangedAction runs on every assignment, whether or not SetProperty saw a
                // change, so setting the same value again still calls it.
                SetProperty(ref _isSelected, value);
                SelectChangedAction?.Invoke(this);
            }
        }

        /// <summary>
        /// 设置选中
        /// </summary>
        /// <param name="isSelected"></param>
        public void SetSelected(bool isSelected)
        {
            // Changes the selection and notifies bindings without calling SelectChangedAction, so
            // code inside that callback can update other links' selection without the callback
            // running for them.
            _isSelected = isSelected;
            RaisePropertyChanged("IsSelected");
        }

        private bool _isDeleted;
        /// <summary>
        /// 是否删除
        /// </summary>
        [JsonIgnore]
        public bool IsDeleted
        {
            get => _isDeleted;
            set => SetProperty(ref _isDeleted, value);
        }

        private bool _isCheckError = false;
        [JsonIgnore]
        public bool IsCheckError
        {
            get => _isCheckError;
            set => SetProperty(ref _isCheckError, value);
        }

        private string _checkErrorTip;
        [JsonIgnore]
        public string CheckErrorTip
        {
            get
            {
                // The field holds a resource key, and the getter returns the text that
                // ResourceDictionaryManager.GetResource finds for it, so callers assign a key
                // rather than display text. A null key is returned as null without a lookup.
                if (_checkErrorTip == null)
                {
                    return _checkErrorTip;
                }
                return ResourceDictionaryManager.GetResource(_checkErrorTip);
            }
            set => SetProperty(ref _checkErrorTip, value);
        }

        private PlayListData _playListModel;

        /// <summary>
        /// 节目数据
        /// </summary>
        [JsonIgnore]
        public PlayListData PlayListModel
        {
            // JsonIgnore, so the playlist object is not saved with the link; in JSON only
            // PlaylistUuid ties the two together.
            get => _playListModel;
            set => SetProperty(ref _playListModel, value);
        }
    }
}
