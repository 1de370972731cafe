/*
 * Describes fonts for preview as JSON: PriviewFonts holds the list under "externalFontMap", and
 * each FontInfo entry maps the JSON key "key" to FontName and "font" to FontPath.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Brireria.Core.Program.Models
{
    /// <summary>
    /// 字体信息
    /// </summary>
    public class FontInfo
    {
        [JsonProperty("key")]
        public string FontName { get; set; } = string.Empty;

        [JsonProperty("font")]
        public string FontPath { get; set; } = string.Empty;
    }


    /// <summary>
    /// 预览字体
    /// </summary>
    public class PriviewFonts
    {
        [JsonProperty("externalFontMap")]
        public List<FontInfo> FontInfos { get; set; } = new List<FontInfo>();
    }
}
