/*
 * A timed brightness rule with start and end times, a cron list and an enable flag.
 */
using Newtonsoft.Json;

namespace brireria.Core.Device.Control.Brightness.Model
{
	public class TimeCondition
	{
		[JsonProperty("startTime")]
		public string StartTime { get; set; }

		[JsonProperty("endTime")]
		public string EndTime { get; set; }

		[JsonProperty("brightness")]
		public int Brightness { get; set; }
		[JsonProperty("cron")]
		public List<string> Cron { get; set; } = new();
		[JsonProperty("args")]
		public List<float> Args { get; set; }

		[JsonProperty("screenBrightness")]
		public float ScreenBrightness
		{
			get
			{
				// Args[0] wins when present; otherwise Brightness is scaled from 0–255 to a
				// percentage. Setting 50 stores Brightness 127 (127.5 truncated) and Args [50], so
				// a read returns 50.
				if (Args != null && Args.Count > 0) return Args[0];
				else return Brightness * 100f / 255f;
			}
			set
			{
				Brightness = (int)(value * 255 / 100);
				Args = new() { value };

			}
		}

		[JsonProperty("enable")]
		public bool Enable { get; set; }
	}
}
