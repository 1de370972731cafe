using Newtonsoft.Json;
using brireria.Core.Device.Control.CommonModel;
using System.Runtime.Serialization;

namespace brireria.Core.Device.Control.ScreenStatus.Model
{
	/// <summary>
	/// 屏幕开关机状态，Status 为 StatusModel 的大写名称（如 "NORMAL"、"BLACK"）
	/// </summary>
	[DataContract]
	public class ScreenStatusData
	{
		[JsonProperty("source")]
		public Source? Source { get; set; } = new Source(CommonEnum.PlatFormType.Nova_PlatForm, CommonEnum.PlatForm.ComputerTerminal);

		[JsonProperty("type")]
		public string Type { get; set; } = CommonEnum.ModuleType.SCREENPOWER.ToString();

		[JsonProperty("state")]
		public string Status { get; set; }
	}
}
