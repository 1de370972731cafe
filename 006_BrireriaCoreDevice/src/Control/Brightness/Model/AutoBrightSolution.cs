/*
 * Holds an automatic brightness policy as JSON: a switch flag, environment-to-screen segments,
 * optical failure settings and a start and end time. The constructor sets the type to the
 * BRIGHTNESS module name, an empty segment list, optical failure off at brightness 50, and fixed
 * time strings.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using brireria.Core.Device.Control.CommonModel;

namespace brireria.Core.Device.Control.Brightness.Model;

[DataContract]
public class AutoBrightSolution
{
	[JsonProperty("type")]
	public string Type { get; set; }

	[JsonProperty("isSwitchMode")]
	public bool IsSwitchMode { get; set; }

	[JsonProperty("segments")]
	public List<Segment> SegmentList { get; set; }

	[JsonProperty("opticalFailureInfo")]
	public OpticalFailureInfo OpticalFailureInfo { get; set; }

	[JsonProperty("startTime")]
	public string StartTime { get; set; }

	[JsonProperty("endTime")]
	public string EndTime { get; set; }

	public AutoBrightSolution()
	{
		Type = CommonEnum.ModuleType.BRIGHTNESS.ToString();

		SegmentList = new List<Segment>();
		OpticalFailureInfo = new OpticalFailureInfo() { Enable = false, ScreenBrightness = 50f };
		StartTime = "2025-01-01 00:00:00";
		EndTime = "4016-06-06 23:59:59";
	}
}
