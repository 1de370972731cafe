/*
 * JSON shape holding the solutions list and the partialUpdates integer list, both starting empty
 * rather than null.
 */
using Newtonsoft.Json;

using System.Collections.Generic;


namespace brireria.Core.Device.Model.Publish;
public class SolutionListData
{
    [JsonProperty("solutions")]
    public List<SolutionData> Solutions { get; set; } = [];

    [JsonProperty("partialUpdates")]
    public List<int> PartialUpdates { get; set; } = [];
}
