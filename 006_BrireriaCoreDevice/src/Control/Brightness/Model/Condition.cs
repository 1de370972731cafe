/*
 * One rule of a BrightSolution: its type, cron expressions, a start and end time, numeric args,
 * segments, optical failure settings and an enable flag, all as JSON.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace brireria.Core.Device.Control.Brightness.Model;

[DataContract]
public class Condition
{
	[JsonProperty("type")]
	public ConditionType ConditionType { get; set; }

	[JsonProperty("cron")]
	public List<string>? Cron { get; set; }

	[JsonProperty("startTime")]
	public string? StartTime { get; set; }

	[JsonProperty("endTime")]
	public string? EndTime { get; set; }

	[JsonProperty("args")]
	public List<float>? Args { get; set; }

	[JsonProperty("segments")]
	public List<Segment>? Segments { get; set; }

	[JsonProperty("opticalFailureInfo")]
	public OpticalFailureInfo? OpticalFailureInfo { get; set; }

	[JsonProperty("enable")]
	public bool IsConditionEnable { get; set; }

	public Condition()
	{
		// The lists and the optical failure object start empty rather than null; the two times
		// stay null.
		Args = new List<float>();
		Segments = new List<Segment>();
		Cron = new List<string>();
		OpticalFailureInfo = new OpticalFailureInfo();
	}
}
