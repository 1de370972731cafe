/*
 * Holds args, segments and optical failure info for a BrightSolution; the constructor gives each
 * an empty or default object so none starts null.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace brireria.Core.Device.Control.Brightness.Model;

[DataContract]
public class SegmentConfig
{
	[JsonProperty("args")]
	public List<float>? Args { get; set; }

	[JsonProperty("segments")]
	public List<Segment>? Segments { get; set; }

	[JsonProperty("opticalFailureInfo")]
	public OpticalFailureInfo? OpticalFailureInfo { get; set; }

	public SegmentConfig()
	{
		Args = new List<float>();
		Segments = new List<Segment>();

		OpticalFailureInfo = new OpticalFailureInfo();
	}
}
