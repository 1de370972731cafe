/*
 * JSON-serialized page-switch animation setting with one pixel step, SwitchPixel, defaulting to
 * 10.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using System;

namespace Brireria.Core.Program.Models.JsonModel.RichText;

[Serializable]
public class JTPageSwitchAnimation: ViewModelBase
{
    /// <summary>
    /// 跳变单元格高度
    /// </summary>
    [JsonProperty("switchPixel")]
    public int SwitchPixel { get; set; } = 10;
}
