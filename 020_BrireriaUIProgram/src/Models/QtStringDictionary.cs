/*
 * Shape of a JSON translation file: an info array of key and errorDescription pairs. The required
 * properties must be set when built in code.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Brireria.UI.Program.Models;

/// <summary>
/// 字符串翻译
/// </summary>
public class QtStringDictionary
{
   
    [JsonProperty("info")]
    public required List<InfoItem> Info { get; set; }
}

public class InfoItem
{
    [JsonProperty("key")]
    public required PreviewLanguageKey Key { get; set; }
    
    [JsonProperty("errorDescription")]
    public required string ErrorDescription { get; set; }
}
