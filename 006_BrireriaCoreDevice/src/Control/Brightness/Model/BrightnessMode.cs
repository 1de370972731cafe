/*
 * Carries the brightness adjustment mode as the JSON string "mode", together with a source and a
 * module type.
 */
using Newtonsoft.Json;
using brireria.Core.Device.Control.CommonModel;
using System.Runtime.Serialization;

namespace brireria.Core.Device.Control.Brightness.Model
{
	[DataContract]
	public class BrightnessMode
	{
		[JsonProperty("source")]
		public Source? Source { get; set; }

		[JsonProperty("type")]
		public string ModuleTypeString { get; set; }

		[JsonProperty("mode")]
		public string ModelString { get; set; }

		private CommonEnum.AdjustModel _AdjustModel;

		public CommonEnum.AdjustModel AdjustModel
		{
			// Recomputed from ModelString on every read, so the backing field only mirrors the
			// string. Empty or MANUALLY gives MANUALLY, TIMES gives TIMES, and any other text,
			// including unknown values, falls to AUTO.
			get
			{
				if (ModelString == "" || ModelString == CommonEnum.AdjustModel.MANUALLY.ToString()) _AdjustModel = CommonEnum.AdjustModel.MANUALLY;
				else if (ModelString == CommonEnum.AdjustModel.TIMES.ToString()) _AdjustModel = CommonEnum.AdjustModel.TIMES;
				else _AdjustModel = CommonEnum.AdjustModel.AUTO;

				return _AdjustModel;
			}
			set
			{
				_AdjustModel = value;
				// Setting the enum rewrites the serialized string to the enum's name.
				ModelString = _AdjustModel.ToString();
			}
		}

		public BrightnessMode()
		{
			Source = new Source(CommonEnum.PlatFormType.Nova_PlatForm, CommonEnum.PlatForm.ComputerTerminal);
			ModuleTypeString = CommonEnum.ModuleType.SCREEN_BRIGHTNESS.ToString().ToUpper();
			ModelString = CommonEnum.AdjustModel.MANUALLY.ToString().ToUpper();
		}
	}
}
