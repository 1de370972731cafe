/*
 * Holds one schedule constraint as read from or written to JSON: type, rules, repeat count,
 * duration, priority, name, start and end times, a list of cron strings and an edit tag. It also
 * holds the IsSelected and PalylistGuid values, which carry no JsonProperty name. Every setter
 * except Id goes through SetProperty, so bound views see changes to those properties.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using System;
using System.Collections.ObjectModel;

namespace Brireria.Core.Program.Model.Data
{
    /// <summary>
    /// 排播约束
    /// </summary>
    [Serializable]
    public class ScheduleConstraintData : ViewModelBase
    {
        private int _id;
        /// <summary>
        /// ID
        /// </summary>
        [JsonProperty("id")]
        public int Id
        {
            get => _id;
            set
            {
                // Written straight to the field, so views are not told when the id changes.
                _id = value;
            }
        }

        private string _type;
        [JsonProperty("type")]
        public string Type
        {
            set => SetProperty(ref _type, value);
            get => _type;
        }

        private int _repeatCount;
        [JsonProperty("repeatCount")]
        public int RepeatCount
        {
            set => SetProperty(ref _repeatCount, value);
            get => _repeatCount;
        }

        private long _duration;
        /// <summary>
        /// 展示时长
        /// </summary>
        [JsonProperty("duration")]
        public long Duration
        {
            set => SetProperty(ref _duration, value);
            get => _duration;
        }

        private string _rules;
        [JsonProperty("rules")]
        public string Rules
        {
            set => SetProperty(ref _rules, value);
            get => _rules;
        }

        private int? _priority;
        /// <summary>
        /// 优先级
        /// </summary>
        [JsonProperty("priority")]
        public int? Priority
        {
            // A constraint read from JSON without a priority keeps null, which stays distinct from
            // zero.
            set => SetProperty(ref _priority, value);
            get => _priority;
        }

        private string _name;
        /// <summary>
        /// 节目名称
        /// </summary>
        [JsonProperty("name")]
        public string Name
        {
            set => SetProperty(ref _name, value);
            get => _name;
        }

        private string _startTime;

        /// <summary>
        /// 开始时间
        /// </summary>
        [JsonProperty("startTime")]
        public string StartTime
        {
            set => SetProperty(ref _startTime, value);
            get => _startTime;
        }

        private string _endTime;
        /// <summary>
        /// 结束时间
        /// </summary>
        [JsonProperty("endTime")]
        public string EndTime
        {
            set => SetProperty(ref _endTime, value);
            get => _endTime;
        }

        private ObservableCollection<string> _cron;
        /// <summary>
        /// 时间计划
        /// </summary>
        [JsonProperty("cron")]
        public ObservableCollection<string> Cron
        {
            // Replacing the collection notifies views of the new instance; adding or removing
            // strings is reported by the collection itself.
            set => SetProperty(ref _cron, value);
            get => _cron;
        }

        public ScheduleConstraintData()
        {
            // Starts with an empty collection, so Cron is not null for a new object. Newtonsoft by
            // default fills an existing collection rather than replacing it, so deserialised cron
            // strings land in this instance.
            Cron = new ObservableCollection<string>();
        }

        private int? _dateEditTag;

        /// <summary>
        /// 内容是否编辑过
        /// </summary>
        [JsonProperty("DateEditTag")]
        public int? DateEditTag
        {
            // Serialised under the capitalised name DateEditTag, unlike the camel-case names of
            // the other fields.
            set => SetProperty(ref _dateEditTag, value);
            get => _dateEditTag;
        }

        private bool _isSelected;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected
        {
            set => SetProperty(ref _isSelected, value);
            get => _isSelected;
        }

        private Guid _palylistGuid;
        public Guid PalylistGuid
        {
            set => SetProperty(ref _palylistGuid, value);
            get => _palylistGuid;
        }
    }
}
