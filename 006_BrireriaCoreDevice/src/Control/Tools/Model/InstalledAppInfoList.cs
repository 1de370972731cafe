/*
 * Wraps the appInfos array; the list starts empty, so it is non-null when the key is missing.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Brireria.Core.Device.Control.Tools.Model
{
    public class InstalledAppInfoList
    {
        [JsonProperty("appInfos")]
        public List<InstalledAppInfo> AppInfos { get; set; } = new List<InstalledAppInfo>();

    }
}
