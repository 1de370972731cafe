/*
 * Models for streaming and video media settings that serialize to JSON and notify on change
 * through SetProperty. SteamMediaData wraps a subtype string, default "STREAM", and a nested
 * SteamMediaItem holding the stream URL, volume and format, while VideoMediaData holds only a
 * volume.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Program.Models.JsonModel
{
    public class SteamMediaData : ViewModelBase
    {
        /// <summary>
        /// Excluded from JSON and starts true; nothing in this file clears it.
        /// </summary>
        [JsonIgnore]
        public bool IsLoadingInfo { set; get; } = true;
        private string _subType = "STREAM";
        private SteamMediaItem _modelData;
        public SteamMediaData()
        {
            // Creating the nested item here keeps ModelData non-null when a JSON object omits
            // "modelData".
            ModelData = new SteamMediaItem();
        }

        [JsonProperty("subType")]
        public string SubType
        {
            set
            {
                SetProperty(ref _subType, value);
            }
            get
            {
                return _subType;
            }
        }
        [JsonProperty("modelData")]
        public SteamMediaItem ModelData
        {
            set
            {
                SetProperty(ref _modelData, value);
            }
            get
            {
                return _modelData;
            }
        }
        /// <summary>
        /// Defaults are volume 100, type "m3u8" and protocol "hls"; Url starts null until "src" is
        /// read.
        /// </summary>
        public class SteamMediaItem : ViewModelBase
        {
            private string _url;
            [JsonProperty("src")]
            public string Url { set { SetProperty(ref _url, value); } get { return _url; } }
            private int _volume = 100;
            [JsonProperty("volume")]
            public int Volume { set { SetProperty(ref _volume, value); } get { return _volume; } }
            private string _streamMediaType = "m3u8";
            [JsonProperty("stream_media_type")]
            public string StreamMediaType { set { SetProperty(ref _streamMediaType, value); } get { return _streamMediaType; } }
            private string _streamMediaProtocolType = "hls";
            [JsonProperty("stream_media_protocol_type")]
            public string StreamMediaProtocolType { set { SetProperty(ref _streamMediaProtocolType, value); } get { return _streamMediaProtocolType; } }
        }
    }
    public class VideoMediaData : ViewModelBase
    {
        public VideoMediaData()
        {
            // Assigning through the property rather than the field runs SetProperty, so the
            // default 100 goes through the same setter path as later edits.
            Volume = 100;
        }

        [JsonIgnore]
        public bool IsLoadingInfo = true;
        private int _volume;
        [JsonProperty("volume")]
        public int Volume
        {
            set
            {
                SetProperty(ref _volume, value);
            }
            get
            {
                return _volume;
            }
        }
    }
}
