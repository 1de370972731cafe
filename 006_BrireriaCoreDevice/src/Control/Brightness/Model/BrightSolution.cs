/*
 * Describes a brightness solution sent as JSON with a source, a list of conditions and a segment
 * config. The constructor fills every field except TimeStamp: the BRIGHTNESS type, a Nova platform
 * source from the computer terminal, conditions enabled, and empty condition and segment objects.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using brireria.Core.Device.Control.CommonModel;

namespace brireria.Core.Device.Control.Brightness.Model;

[DataContract]
public class BrightSolution
{
	[JsonProperty("type")]
	public string Type { get; set; }

	[JsonProperty("source")]
	public Source? Source { get; set; }

	[JsonProperty("enable")]
	public bool IsConditionsEnable { get; set; }

	[JsonProperty("conditions")]
	public List<Condition>? Conditions { get; set; }

	[JsonProperty("segmentConfig")]
	public SegmentConfig? SegmentConfig { get; set; }

	[JsonProperty("timeStamp")]
	public string? TimeStamp { get; set; }

	public BrightSolution()
	{
		Type = CommonEnum.ModuleType.BRIGHTNESS.ToString();
		Source = new Source(CommonEnum.PlatFormType.Nova_PlatForm, CommonEnum.PlatForm.ComputerTerminal);
		IsConditionsEnable = true;
		Conditions = new List<Condition>();
		SegmentConfig = new SegmentConfig();
	}
}
