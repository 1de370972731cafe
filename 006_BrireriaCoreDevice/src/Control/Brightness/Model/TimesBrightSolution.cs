/*
 * A timed brightness policy: a switch flag and a list of TimeCondition entries, starting with the
 * BRIGHTNESS type and an empty list.
 */
using Newtonsoft.Json;
using brireria.Core.Device.Control.CommonModel;

namespace brireria.Core.Device.Control.Brightness.Model;

public class TimesBrightSolution
{
	[JsonProperty("type")]
	public string? Type { get; set; }

	[JsonProperty("isSwitchMode")]
	public bool IsSwitchMode { get; set; }

	[JsonProperty("conditions")]
	public List<TimeCondition>? Conditions { get; set; }

	public TimesBrightSolution()
	{
		Type = CommonEnum.ModuleType.BRIGHTNESS.ToString();
		Conditions = new List<TimeCondition>();
	}
}
