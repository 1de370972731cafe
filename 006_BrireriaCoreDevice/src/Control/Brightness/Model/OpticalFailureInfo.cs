/*
 * An enable flag and a screen brightness, nested in conditions, segment configs and auto
 * solutions.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace brireria.Core.Device.Control.Brightness.Model;

[DataContract]
public class OpticalFailureInfo
{
	[JsonProperty("enable")]
	public bool Enable { get; set; }

	[JsonProperty("screenBrightness")]
	public float ScreenBrightness { get; set; }
}
