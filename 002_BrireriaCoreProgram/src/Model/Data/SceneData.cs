/*
 * Describes one scene with Newtonsoft attributes giving its JSON names: identity, background
 * settings, thumbnail, playback rule, duration, repeat count, order, constraints, audio group and
 * page. The default constructor starts a new scene with a fresh Uuid and the TIMES rule, while the
 * copy constructor clones another scene through the property setters. Only Rules, Duration,
 * RepeatCount, Page, AudioGroup and IsUserBkMusicDuration raise change notifications. The other
 * setters write their fields silently, so a bound view does not see changes to them.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Program.Model.Data
{
    /// <summary>
    /// 场景数据
    /// </summary>
    [Serializable]
    public class SceneData : ViewModelBase
    {
        public SceneData()
        {
            // Each new scene gets its own Uuid. The TIMES rule is written to the field directly,
            // so no change notification fires during construction.
            Uuid = Guid.NewGuid();
            _rules = "TIMES";
        }

        /// <summary>
        /// Copies each property of model one at a time. Reference values such as the Constraints
        /// list and the Page object are shared with the source rather than duplicated, so an edit
        /// to the list or page through one scene shows in the other.
        /// </summary>
        public SceneData(SceneData model)
        {
            try
            {
                this.Id = model.Id;
                this.Uuid = model.Uuid;
                this.Name = model.Name;
                this.BackgroundColor = model.BackgroundColor;
                this.BackgroundDrawable = model.BackgroundDrawable;
                this.BackgroundMusic = model.BackgroundMusic;
                this.Thumbpath = model.Thumbpath;
                this.Thumbnail = model.Thumbnail;
                this.Enable = model.Enable;
                this.Type = model.Type;
                // Rules, Duration, RepeatCount, AudioGroup and Page go through SetProperty in this
                // copy, so these assignments can raise change notifications on the new object.
                this.Rules = model.Rules;
                this.Duration = model.Duration;
                this.RepeatCount = model.RepeatCount;
                this.OrderNumber = model.OrderNumber;
                this.ItemSourceId = model.ItemSourceId;
                this.IsUserBkMusicDuration = model.IsUserBkMusicDuration;
                this.Constraints = model.Constraints;
                this.AudioGroup = model.AudioGroup;
                // Reading model.Page creates an empty PageData on the source when it has none, so
                // copying can change the source, and both scenes then hold that same page.
                this.Page = model.Page;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private int _id;
        /// <summary>
        /// 编号
        /// </summary>
        [JsonProperty("id")]
        public int Id
        {
            get => _id;
            set
            {
                _id = value;
            }
        }

        private Guid _uuid;
        /// <summary>
        /// guid,场景唯一
        /// </summary>
        [JsonProperty("uuid")]
        public Guid Uuid
        {
            get => _uuid;
            set
            {
                _uuid = value;
            }
        }

        private string _name;
        /// <summary>
        /// 名称
        /// </summary>
        [JsonProperty("name")]
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
            }
        }

        private string _backgroundColor;
        /// <summary>
        /// 背景颜色
        /// </summary>
        [JsonProperty("backgroundColor")]
        public string BackgroundColor
        {
            get => _backgroundColor;
            set
            {
                _backgroundColor = value;
            }
        }

        private string _backgroundDrawable;
        /// <summary>
        /// 背景图片
        /// </summary>
        [JsonProperty("backgroundDrawable")]
        public string BackgroundDrawable
        {
            get
            {
                return _backgroundDrawable;
            }
            set
            {
                _backgroundDrawable = value;
            }
        }

        private string _backgroundMusic;
        /// <summary>
        /// 背景音乐
        /// </summary>
        [JsonProperty("backgroundMusic")]
        public string BackgroundMusic
        {
            get
            {
                return _backgroundMusic;
            }
            set
            {
                _backgroundMusic = value;
            }
        }

        private string _thumbpath;
        /// <summary>
        /// 缩略图
        /// </summary>
        [JsonIgnore]
        public string Thumbpath
        {
            // Marked JsonIgnore, so this path exists only in memory; Thumbnail is the value
            // written to and read from JSON.
            get => _thumbpath; set => _thumbpath = value;
        }

        private string _thumbnail;
        /// <summary>
        /// 缩略图相对值
        /// </summary>
        [JsonProperty("thumbnail")]
        public string Thumbnail
        {
            get
            {
                return _thumbnail;
            }
            set
            {
                _thumbnail = value;
            }
        }

        private bool _enable;
        /// <summary>
        /// 是否启用
        /// </summary>
        [JsonProperty("enable")]
        public bool Enable
        {
            get
            {
                return _enable;
            }
            set
            {
                _enable = value;
            }
        }

        private string _type;
        /// <summary>
        /// 场景类型
        /// </summary>
        [JsonProperty("type")]
        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        private string _rules;
        /// <summary>
        /// 规则 [SEC,TIMES]
        /// </summary>
        [JsonProperty("rules")]
        public string Rules
        {
            // Defaults to TIMES from the default constructor, so a deserialised scene whose JSON
            // has no rules field keeps TIMES.
            set => SetProperty(ref _rules, value);
            get => _rules;
        }

        private long? _duration;
        /// <summary>
        /// 播放时长
        /// </summary>
        [JsonProperty("duration")]
        public long? Duration
        {
            // Null means no duration has been set. This setter notifies views, while SetDuration
            // below stores a value without notification.
            set => SetProperty(ref _duration, value);
            get => _duration;
        }

        public void SetDuration(long value)
        {
            // Writes the backing field directly, so bound views are not told of the new duration;
            // use the Duration setter when they must be.
            _duration = value;
        }

        /// <summary>
        /// Carries no JsonProperty name, and its setter raises the change event by hand on every
        /// assignment, including one that keeps the same value.
        /// </summary>
        private int _isUserBkMusicDuration;
        public int IsUserBkMusicDuration
        {
            get { return _isUserBkMusicDuration; }
            set
            {
                _isUserBkMusicDuration = value;
                RaisePropertyChanged("IsUserBkMusicDuration");
            }
        }

        /// <summary>
        /// Starts at 1; JSON without repeatCount leaves that default in place.
        /// </summary>
        private long _repeatcount = 1;
        /// <summary>
        /// 重复次数
        /// </summary>
        [JsonProperty("repeatCount")]
        public long RepeatCount
        {
            set => SetProperty(ref _repeatcount, value);
            get => _repeatcount;
        }

        private string _itemsourceid;
        /// <summary>
        /// 组件资源Id
        /// </summary>
        [JsonProperty("itemSourceId")]
        public string ItemSourceId
        {
            get
            {
                return _itemsourceid;
            }
            set
            {
                _itemsourceid = value;
            }
        }

        private int? _orderNumber;
        /// <summary>
        /// 排序,和在排播的顺序对应，null表示删除
        /// </summary>
        [JsonProperty("orderNumber")]
        public int? OrderNumber
        {
            get
            {
                return _orderNumber;
            }
            set
            {
                _orderNumber = value;
            }
        }

        /// <summary>
        /// May be null, because nothing here creates this list as it does for Page, so callers must
        /// check before iterating.
        /// </summary>
        private List<Constraints> _constraints;
        /// <summary>
        /// 排播信息
        /// </summary>
        [JsonProperty("constraints")]
        public List<Constraints> Constraints
        {
            get
            {
                return _constraints;
            }
            set
            {
                _constraints = value;
            }
        }

        private PageData _page;
        /// <summary>
        /// 页面数据
        /// </summary>
        [JsonProperty("page")]
        public PageData Page
        {
            set => SetProperty(ref _page, value);
            // Creates an empty PageData on first read, so this getter never returns null. A null
            // stored through the setter is replaced by a new PageData on the next read.
            get => _page ?? (_page = new PageData());
        }

        private string _audioGroup;
        [JsonProperty("audioGroup")]
        public string AudioGroup
        {
            set => SetProperty(ref _audioGroup, value);
            get => _audioGroup;
        }
    }
}
