/*
 * Extends SoftwareVersionInfo with an integer app type read from the appType JSON key.
 */
using Newtonsoft.Json;
using brireria.Core.Device.Control.NetWork;

namespace Brireria.Core.Device.Control.Tools.Model
{
    public class InstalledAppInfo : SoftwareVersionInfo
    {

        [JsonProperty("appType")]
        public int AppType { get; set; }
    }
}
