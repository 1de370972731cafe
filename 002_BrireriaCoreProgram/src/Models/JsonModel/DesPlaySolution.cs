/*
 * JSON shape of a backup program: an id, an optional name, layout and background color, and a
 * z-order. Missing numbers read as 0 and missing references as null.
 */
using Newtonsoft.Json;
namespace Brireria.Core.Program.Models.JsonModel
{
    /// <summary>
    /// 备份节目配置文件
    /// </summary>
    public class DesPlaySolution
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string? Name { get; set; }

        [JsonProperty("layout")]
        public Layout? Layout { get; set; }

        [JsonProperty("zOrder")]
        public int ZOrder { get; set; }

        [JsonProperty("backgroundColor")]
        public string? BackgroundColor { get; set; }

    }
}
