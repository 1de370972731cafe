/*
 * Pairs an environment brightness with the screen brightness to use there, as one entry in the
 * segment lists of brightness solutions and conditions.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace brireria.Core.Device.Control.Brightness.Model
{
	[DataContract]
	public class Segment
	{
		[JsonProperty("environmentBrightness")]
		public float EnvironmentBrightness { get; set; }

		[JsonProperty("screenBrightness")]
		public float ScreenBrightness { get; set; }

		public Segment(float environmentBrightness, float screenBrightness)
		{
			EnvironmentBrightness = environmentBrightness;
			ScreenBrightness = screenBrightness;
		}
	}
}
