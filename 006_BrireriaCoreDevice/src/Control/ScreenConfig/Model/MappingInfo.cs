/*
 * Body of the mapping status request sent by SetMappingStatus: a single boolean, "state".
 */
using Newtonsoft.Json;

namespace Brireria.Core.Device.Control.ScreenConfig.Model
{
    public class MappingInfo
{
    [JsonProperty("state")]
    public bool State { get; set; }
}
}
