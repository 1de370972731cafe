/*
 * Request body naming a package to run; the name defaults to empty.
 */
using Newtonsoft.Json;

namespace Brireria.Core.Device.Control.Tools.Model
{
    public class RunSoftwareRequest
    {
        [JsonProperty("packageName")]
        public string PackageName { get; set; } = string.Empty;
    }
}
