using Newtonsoft.Json;
using brireria.Core.Device.Control.CommonModel;
using System.Runtime.Serialization;

namespace brireria.Core.Device.Control.ScreenStatus.Model
{
	/// <summary>
	/// 屏幕工作模式（手动 / 按条件定时）
	/// </summary>
	[DataContract]
	public class ScreenStatusMode
	{
		[JsonProperty("source")]
		public Source? Source { get; set; } = new Source(CommonEnum.PlatFormType.Nova_PlatForm, CommonEnum.PlatForm.ComputerTerminal);

		[JsonProperty("type")]
		public string Type { get; set; } = CommonEnum.ModuleType.SCREENPOWER.ToString();

		[JsonProperty("mode")]
		public CommonEnum.AdjustModel AdjustModel { get; set; }
	}
}
