using System.Collections.Generic;

namespace Brireria.Core.Device.Model.Publish
{
    /// <summary>
    /// 终端书写数据
    /// </summary>
    public class FontData
    {
        /// <summary>
        /// 支持的字体列表
        /// </summary>
        [Newtonsoft.Json.JsonProperty("supportFonts")]
        public List<FontItem> SupportFonts { get; set; } = new();
    }
    /// <summary>
    /// 终端书写数据
    /// </summary>
    public class FontItem
    {
        /// <summary>
        /// 字体名称
        /// </summary>
        [Newtonsoft.Json.JsonProperty("name")]
        public string FontName { get; set; } = string.Empty;
    }
    /// <summary>
    /// 终端书写数据
    /// </summary>
    public class FontPathData
    {
        /// <summary>
        /// .ttf文件全路径，含名称
        /// </summary>
        [Newtonsoft.Json.JsonProperty("fontPath")]
        public string FontPath { get; set; } = string.Empty;
    }
    /// <summary>
    /// 带参数的下发字体包资源的请求
    /// </summary>
    public class FontUpdateModel
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="fontList"></param>
        /// <param name="supportAutoClean"></param>
        public FontUpdateModel(List<FontUpdateItem> fontList, bool supportAutoClean = true)
        {
            // fontList is stored as given, with no copy and no null check.
            FontList = fontList;
            SupportAutoClean = supportAutoClean;
        }
        /// <summary>
        /// .ttf文件路径
        /// </summary>
        [Newtonsoft.Json.JsonProperty("fonts")]
        public List<FontUpdateItem> FontList { get; set; }
        /// <summary>
        /// 是否支持auotClean，true：支持固件安装后通知vplayer自动安装终端下的字体（或固件通知vplayer安装终端下的字体）
        /// </summary>
        [Newtonsoft.Json.JsonProperty("supportAutoClean")]
        public bool SupportAutoClean { get; set; } = true;
    }
    /// <summary>
    /// 字体附加资源条目
    /// </summary>
    public class FontUpdateItem
    {
        /// <summary>
        /// 以字体名称和终端上的字体文件名构造
        /// </summary>
        public FontUpdateItem(string name, string file)
        {
            Name = name;
            Style = new List<string>();
            File = new List<string> { file };
        }
        /// <summary>
        /// 字体名称
        /// </summary>
        [Newtonsoft.Json.JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// 字体格式表
        /// </summary>
        [Newtonsoft.Json.JsonProperty("style")]
        public List<string> Style { get; set; }
        /// <summary>
        /// 字体文件表
        /// </summary>
        [Newtonsoft.Json.JsonProperty("file")]
        public List<string> File { get; set; }
    }
}
