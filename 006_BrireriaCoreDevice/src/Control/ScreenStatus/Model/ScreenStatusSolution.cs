using Newtonsoft.Json;
using brireria.Core.Device.Control.CommonModel;
using System.Runtime.Serialization;

namespace brireria.Core.Device.Control.ScreenStatus.Model
{
	/// <summary>
	/// 定时开关屏方案
	/// </summary>
	[DataContract]
	public class ScreenStatusSolution
	{
		[JsonProperty("source")]
		public Source? Source { get; set; } = new Source(CommonEnum.PlatFormType.Nova_PlatForm, CommonEnum.PlatForm.ComputerTerminal);

		[JsonProperty("type")]
		public string Type { get; set; } = CommonEnum.ModuleType.SCREENPOWER.ToString();

		[JsonProperty("conditions")]
		public List<Condition> Conditions { get; set; } = new List<Condition>();
	}

	/// <summary>
	/// 定时条件，Action 为 "OPEN" 或 "CLOSE"
	/// </summary>
	[DataContract]
	public class Condition
	{
		[JsonProperty("action")]
		public string Action { get; set; }

		[JsonProperty("cron")]
		public List<string> Cron { get; set; } = new List<string>();

		[JsonProperty("enable")]
		public bool Enable { get; set; }

		[JsonProperty("startTime")]
		public string StartTime { get; set; }

		[JsonProperty("endTime")]
		public string EndTime { get; set; }
	}
}
