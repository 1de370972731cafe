using Newtonsoft.Json;
using System.Collections.Generic;

namespace Brireria.Core.Program.Models.JsonModel
{
    /// <summary>
    /// Download manifest of a plan. Every group starts as an empty list, so a missing JSON key
    /// yields an empty list rather than null.
    /// </summary>
    public class Planlist
    {
        /// <summary>
        /// 资源文件名称, 同时也是方案的名称
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// 资源来源信息
        /// </summary>
        [JsonProperty("source")]
        public Source Source { get; set; }

        /// <summary>
        /// 文件关系组
        /// </summary>
        [JsonProperty("playRelations")]
        public List<DesUnit> PlayRelations { get; set; } = new List<DesUnit>();

        /// <summary>
        /// 方案文件组
        /// </summary>
        [JsonProperty("playSolutions")]
        public List<DesUnit> PlaySolutions { get; set; } = new List<DesUnit>();

        /// <summary>
        /// 播放单文件组
        /// </summary>
        [JsonProperty("playlists")]
        public List<DesUnit> Playlists { get; set; } = new List<DesUnit>();

        /// <summary>
        /// 播放时间约束组
        /// </summary>
        [JsonProperty("scheduleConstraints")]
        public List<DesUnit> ScheduleConstraints { get; set; } = new List<DesUnit>();

        /// <summary>
        /// 独立音频组
        /// </summary>
        [JsonProperty("audiolists")]
        public List<DesUnit> Audiolists { get; set; } = new List<DesUnit>();

        /// <summary>
        /// 独立媒体组
        /// </summary>
        [JsonProperty("medialists")]
        public List<DesUnit> MediaLists { get; set; } = new List<DesUnit>();

        /// <summary>
        /// 资源文件组
        /// </summary>
        [JsonProperty("resources")]
        public List<DesUnit> Resources { get; set; } = new List<DesUnit>();

        /// <summary>
        /// 截图源文件
        /// </summary>
        [JsonProperty("thumbnails")]
        public List<Thumbnail> Thumbnails { get; set; } = new List<Thumbnail>();
    }

    /// <summary>
    /// 截图Model
    /// </summary>
    public class Thumbnail
    {
        /// <summary>
        /// id
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [JsonProperty("fileName")]
        public string FileName { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        [JsonProperty("size")]
        public int Size { get; set; }

        /// <summary>
        /// md5后缀
        /// </summary>
        [JsonProperty("md5")]
        public string Md5 { get; set; }

        /// <summary>
        /// 下载url
        /// </summary>
        [JsonProperty("url")]
        public string Url { get; set; }
    }

    /// <summary>
    /// Mirrors Planlist but has no list initializers and no audio or thumbnail groups, so any key
    /// missing from the JSON leaves that list null.
    /// </summary>
    public class CopyOfplanlist
    {
        /// <summary>
        /// 资源文件名称, 同时也是方案的名称
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// 资源来源信息
        /// </summary>
        [JsonProperty("source")]
        public Source Source { get; set; }


        /// <summary>
        /// 文件关系组
        /// </summary>
        [JsonProperty("playRelations")]
        public List<DesUnit> PlayRelations { get; set; }


        /// <summary>
        /// 方案文件组
        /// </summary>
        [JsonProperty("playSolutions")]
        public List<DesUnit> PlaySolutions { get; set; }

        /// <summary>
        /// 播放单文件组
        /// </summary>
        [JsonProperty("playlists")]
        public List<DesUnit> PlayLists { get; set; }

        /// <summary>
        /// 播放时间约束组
        /// </summary>
        [JsonProperty("scheduleConstraints")]
        public List<DesUnit> ScheduleConstraints { get; set; }

        /// <summary>
        /// 独立媒体组
        /// </summary>
        [JsonProperty("medialists")]
        public List<DesUnit> Medialists { get; set; }

        /// <summary>
        /// 资源文件组
        /// </summary>
        [JsonProperty("resources")]
        public List<DesUnit> Resources { get; set; }
    }
}
