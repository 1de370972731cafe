/*
 * Represents one schedule: its id, name and uuid, its ScheduleConstraintData list, its
 * schedule-to-playlist links, time ranges, size, dates, device details and list-view display
 * state. RelationList is watched by RelationList_CollectionChanged. Links added to it are passed
 * to BindSchedule2PlaylistActions so their callbacks can be wired, and any change to the list then
 * fires RelationChangeAction with this schedule. Both actions are assigned from outside and are
 * JsonIgnore, as are the old-value fields, the links themselves and most display state, so JSON
 * carries the identity, constraints, device fields, remark and dimensions.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using Brireria.Base.Utils.Helper;

namespace Brireria.Core.Program.Model.Data
{
    /// <summary>
    /// 排播数据
    /// </summary>
    [Serializable]
    public class ScheduleData : ViewModelBase
    {
        /// <summary>
        /// 旧的排播数据
        /// </summary>
        [JsonIgnore]
        public object OldScheduleData { get; set; }
        /// <summary>
        /// 旧开始时间
        /// </summary>
        [JsonIgnore]
        public string OldStartTime { get; set; }
        /// <summary>
        /// 旧排播uuid
        /// </summary>
        [JsonIgnore]
        public string OldScheduleUuid { get; set; }

        /// <summary>
        /// 关系改变
        /// </summary>
        [JsonIgnore]
        public Action<ScheduleData> RelationChangeAction { get; set; }

        /// <summary>
        /// The constructor writes the fields directly, so no property events fire. _relationList
        /// gets its CollectionChanged handler here, as the RelationList setter would attach it.
        /// </summary>
        public ScheduleData()
        {
            // RelationChangeAction and BindSchedule2PlaylistActions are still null at this point.
            // Links added before those actions are assigned are never passed to
            // BindSchedule2PlaylistActions later.
            _constraints = new ObservableCollection<ScheduleConstraintData>();
            _relationList = new ObservableCollection<Schedule2Playlist>();
            _relationList.CollectionChanged += RelationList_CollectionChanged;
            _timeList = new List<string>();
            // Each new schedule gets a fresh uuid string; deserialisation replaces it with the
            // stored uuid.
            _uuid = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// 节目绑定排播的方法
        /// </summary>
        [JsonIgnore]
        public Action<Schedule2Playlist> BindSchedule2PlaylistActions { get; set; }

        private int _id;

        [JsonProperty("id")]
        public int Id
        {
            set => SetProperty(ref _id, value);
            get => _id;
        }

        private string _name = string.Empty;

        [JsonProperty("name")]
        public string Name
        {
            set => SetProperty(ref _name, value);
            get => _name;
        }

        private string _uuid = string.Empty;
        /// <summary>
        /// 排播的guid,排播的唯一标识
        /// </summary>
        [JsonProperty("uuid")]
        public string Uuid
        {
            set => SetProperty(ref _uuid, value);
            get => _uuid;
        }

        private ObservableCollection<ScheduleConstraintData> _constraints;

        /// <summary>
        /// 排播下的条件
        /// </summary>
        [JsonProperty("constraints")]
        public ObservableCollection<ScheduleConstraintData> Constraints
        {
            // Assigning a new collection notifies views but does not update ConstraintCount, which
            // callers must keep in step themselves.
            set => SetProperty(ref _constraints, value);
            get => _constraints;
        }

        private int _groupID;

        /// <summary>
        /// gridID
        /// </summary>
        [JsonIgnore]
        public int GroupID
        {
            set => SetProperty(ref _groupID, value);
            get => _groupID;
        }

        private int _constraintCount;

        /// <summary>
        /// 排播策略个数
        /// </summary>
        [JsonIgnore]
        public int ConstraintCount
        {
            set => SetProperty(ref _constraintCount, value);
            get => _constraintCount;
        }

        private ObservableCollection<Schedule2Playlist> _relationList;
        /// <summary>
        /// 关系集合
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<Schedule2Playlist> RelationList
        {
            get => _relationList;
            set
            {
                // Moves the CollectionChanged handler from the old list to the new one, so only
                // the current list drives the callbacks. Links already in the new list are not
                // passed to BindSchedule2PlaylistActions, and RelationChangeAction is not called,
                // so callers must bind those links themselves. A null value is accepted and leaves
                // no list watched.
                if (_relationList != null)
                {
                    _relationList.CollectionChanged -= RelationList_CollectionChanged;
                }
                _relationList = value;
                if (_relationList != null)
                {
                    _relationList.CollectionChanged += RelationList_CollectionChanged;
                }

                // Notifies on every assignment, even when the same list is assigned again.
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Runs for every change to the watched list. For example, two Add calls give two events,
        /// each binding its link and then calling RelationChangeAction, while Clear gives one Reset
        /// event that binds nothing and calls RelationChangeAction once. Remove, Replace and Move
        /// only call RelationChangeAction, so a link put in by index assignment is not bound.
        /// </summary>
        private void RelationList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Binding happens before RelationChangeAction, so that callback sees the new links
                // already wired.
                foreach (Schedule2Playlist item in e.NewItems)
                {
                    BindSchedule2PlaylistActions?.Invoke(item);
                }
            }
            // RelationChangeAction receives this schedule, not the changed links, so a handler
            // that needs the links reads RelationList.
            RelationChangeAction?.Invoke(this);
        }

        //时间轴 [00:00:00-->00:10:12]==>[01:09:01-->01:11:01 ]
        private List<string> _timeList;
        /// <summary>
        /// 排播时间段
        /// </summary>
        [JsonIgnore]
        public List<string> TimeList
        {
            // Replacing the list notifies views; adding to it does not, because it is a plain
            // List.
            set => SetProperty(ref _timeList, value);
            get => _timeList;
        }

        private long _fileSize;
        /// <summary>
        /// 排播占空间的大小
        /// </summary>
        public long FileSize
        {
            set => SetProperty(ref _fileSize, value);
            get => _fileSize;
        }

        private string _updateDate = string.Empty;
        /// <summary>
        /// 更新时间
        /// </summary>
        [JsonIgnore]
        public string UpdateDate
        {
            set => SetProperty(ref _updateDate, value);
            get => _updateDate;
        }

        /// <summary>
        /// Both buttons start Collapsed and stay hidden until a caller sets them to Visible.
        /// </summary>
        private Visibility _PublishBtn = Visibility.Collapsed;
        [JsonIgnore]
        public Visibility PublishBtnVisibility
        {
            set => SetProperty(ref _PublishBtn, value);
            get => _PublishBtn;
        }

        private Visibility _ExportBtn= Visibility.Collapsed;
        [JsonIgnore]
        public Visibility ExportBtnVisibility
        {
            set => SetProperty(ref _ExportBtn, value);
            get => _ExportBtn;
        }

        /// <summary>
        /// Start and end dates are held as display strings and are not written to JSON.
        /// </summary>
        private string _startDate = string.Empty;
        [JsonIgnore]
        public string StartDate
        {
            set => SetProperty(ref _startDate, value);
            get => _startDate;
        }

        private string _endDate = string.Empty;
        [JsonIgnore]
        public string EndDate
        {
            set => SetProperty(ref _endDate, value);
            get => _endDate;
        }

        private string GetOffersetDate()
        {
            if (System.Convert.ToDateTime(StartDate).Date == System.Convert.ToDateTime("1970-01-01").Date)
            {
                if (System.Convert.ToDateTime(EndDate).Date == System.Convert.ToDateTime("4012-01-01").Date)
                {
                    return ResourceDictionaryManager.GetResource("Control_ForeverValid");
                }
            }
            return StartDate + " ~ " + EndDate;
        }

        private bool _isSelected;
        /// <summary>
        /// 是否选中
        /// </summary>
        [JsonIgnore]
        public bool IsSelected
        {
            // This is a JsonIgnore selection flag and, unlike Schedule2Playlist.IsSelected, calls
            // no callback.
            set => SetProperty(ref _isSelected, value);
            get => _isSelected;
        }

        private int? _dateEditTag;

        /// <summary>
        /// 内容是否编辑过
        /// </summary>
        [JsonIgnore]
        public int? DateEditTag
        {
            // Unlike ScheduleConstraintData.DateEditTag, this one is JsonIgnore and is kept in
            // memory only.
            set => SetProperty(ref _dateEditTag, value);
            get => _dateEditTag;
        }

        private int? _zOrder;
        /// <summary>
        /// 层级
        /// </summary>
        [JsonIgnore]
        public int? Zorder
        {
            get => _zOrder;
            set => SetProperty(ref _zOrder, value);
        }

        private double _width;
        /// <summary>
        /// w
        /// </summary>
        [JsonProperty("width")]
        public double Width
        {
            // Width and Height are doubles saved as width and height, with no range enforced here.
            set => SetProperty(ref _width, value);
            get => _width;
        }

        private double _height;
        /// <summary>
        /// h
        /// </summary>
        [JsonProperty("height")]
        public double Height
        {
            set => SetProperty(ref _height, value);
            get => _height;
        }

        /// <summary>
        /// Remark, thumbpath, Resolution, PalylistGuid and PlayListUpdateTime write their fields
        /// without notification, so a bound view keeps the old value until it reads the property
        /// again.
        /// </summary>
        private string _remark = string.Empty;
        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty("remark")]
        public string Remark
        {
            get => _remark;
            set => _remark = value;
        }

        /// <summary>
        /// 缩略图
        /// </summary>
        [JsonIgnore]
        public string thumbpath
        {
            get => _thumbpath;
            set => _thumbpath = value;
        }

        private string _thumbpath = string.Empty;

        /// <summary>
        /// 设备分辨率
        /// </summary>
        public string Resolution
        {
            get => _resolution;
            set => _resolution = value;
        }

        private string _resolution = string.Empty;

        /// <summary>
        /// 播放设备sn(针对云节目,排播用)
        /// </summary>
        [JsonProperty("DeviceSn")]
        public string DeviceSn
        {
            // DeviceSn, Series and Equipment are written to JSON under the names DeviceSn, Series
            // and equipment.
            get => _deviceSn;
            set => SetProperty(ref _deviceSn, value);
        }

        private string _deviceSn = string.Empty;

        /// <summary>
        /// 设备系列号(针对云节目,排播用)
        /// </summary>
        [JsonProperty("Series")]
        public string Series
        {
            get => _series;
            set => SetProperty(ref _series, value);
        }

        private string _series = string.Empty;

        /// <summary>
        /// 设备机型(针对云节目,排播用)
        /// </summary>
        [JsonProperty("equipment")]
        public string Equipment
        {
            get => _equipment;
            set => SetProperty(ref _equipment, value);
        }

        private string _equipment = string.Empty;
        private Guid _palylistGuid;

        /// <summary>
        /// 节目Guid
        /// </summary>
        public Guid PalylistGuid
        {
            get => _palylistGuid;
            set => _palylistGuid = value;
        }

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

        private DateTime _playListUpdateTime;
        /// <summary>
        /// 增量发布,上传节目修改时间
        /// </summary>
        public DateTime PlayListUpdateTime
        {
            // Stays at DateTime.MinValue until assigned; nothing in this class updates it.
            get => _playListUpdateTime;
            set => _playListUpdateTime = value;
        }
    }
}
