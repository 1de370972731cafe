/*
 * Carries one brightness ratio, written to JSON as "ratio" and set through the constructor.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace brireria.Core.Device.Control.Brightness.Model
{
	[DataContract]
	public class BrightValue
	{
		[JsonProperty("ratio")]
		public float Ratio { get; set; }

		public BrightValue(float radio)
		{
			Ratio = radio;
		}
	}
}
