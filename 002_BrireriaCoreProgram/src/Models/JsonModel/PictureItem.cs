/*
 * Describes one picture in a list: its id, original and current data source, enabled flag, display
 * duration, and entry and exit animations, each serialized under its JsonProperty key. Only
 * InAnimation reports changes through SetProperty; the other setters write their fields directly.
 * A new item gets an entry Animation of type 0 lasting 1000. OutAnimation stays null until it is
 * set or read from JSON.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using System;

namespace Brireria.Core.Program.Models.JsonModel
{
    public class PictureItem : ViewModelBase
    {
        private int _id;
        private string _originalDataSource;
        private string _dataSource;
        private bool _isEnable;
        private long _duration;

        private Animation _inanimation;
        private Animation _outanimation;

        public PictureItem()
        {
            InAnimation = new Animation() { Type = 0, Duration = 1000 };
        }

        [JsonProperty("id")]
        public int Id { get => _id; set => _id = value; }

        [JsonProperty("originalDataSource")]
        public string OriginalDataSource { get => _originalDataSource; set => _originalDataSource = value; }

        [JsonProperty("dataSource")]
        public string DataSource { get => _dataSource; set => _dataSource = value; }

        /// <summary>
        /// IsEnable is stored under the key "enable" and defaults to false.
        /// </summary>
        [JsonProperty("enable")]
        public bool IsEnable { get => _isEnable; set => _isEnable = value; }

        [JsonProperty("duration")]
        public long Duration { get => _duration; set => _duration = value; }

        [JsonProperty("inAnimation")]
        public Animation InAnimation
        {
            set
            {
                SetProperty(ref _inanimation, value);
            }
            get
            {
                return _inanimation;
            }
        }

        [JsonProperty("outAnimation")]
        public Animation OutAnimation { get => _outanimation; set => _outanimation = value; }

        
    }
}
