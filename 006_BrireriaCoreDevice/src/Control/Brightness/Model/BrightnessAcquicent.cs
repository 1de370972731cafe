/*
 * Pairs an acquisition period and a count, serialized as "period" and "count"; the constructor
 * takes them in that order.
 */
using Newtonsoft.Json;

namespace brireria.Core.Device.Control.Brightness.Model
{
	public class BrightnessAcquicent
	{
		[JsonProperty("period")]
		public int Period { get; set; }

		[JsonProperty("count")]
		public int Count { get; set; }

		public BrightnessAcquicent(int period, int count)
		{
			Period = period;
			Count = count;
		}
	}
}
