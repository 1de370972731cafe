/*
 * Newtonsoft.Json shapes for the log gateway's path replies: LogPathMode carries the generalUrl
 * folder and the zipUrl archive, and LogStateMode adds result and zipping flags for the zip-check
 * calls. Missing JSON fields leave the strings null and the flags false.
 */
using Newtonsoft.Json;

namespace Brireria.Core.Device.Log.Mode
{
    public class LogPathMode
    {
        /// <summary>
        /// 当前项目地址
        /// /sdcard/nova
        /// </summary>
        [JsonProperty("generalUrl")]
        public string GeneralUrl { get; set; }

        /// <summary>
        /// 压缩包设备地址
        /// /sdcard/nova/log_e07537b8.zip
        /// </summary>
        [JsonProperty("zipUrl")]
        public string ZipUrl { get; set; }
    }

    /// <summary>
    /// Returned by both the running-log and system-log check endpoints, and by their demo
    /// counterparts.
    /// </summary>
    public class LogStateMode
    {
        [JsonProperty("result")]
        public bool Result { get; set; }

        [JsonProperty("zipping")]
        public bool Zipping { get; set; }

        /// <summary>
        /// 当前项目地址
        /// /sdcard/nova
        /// </summary>
        [JsonProperty("generalUrl")]
        public string GeneralUrl { get; set; }

        /// <summary>
        /// 压缩包设备地址
        /// /sdcard/nova/log_e07537b8.zip
        /// </summary>
        [JsonProperty("zipUrl")]
        public string ZipUrl { get; set; }
    }

}
