/*
 * Carries the adjustment mode as the integer JSON field "mode".
 */
using Newtonsoft.Json;
using brireria.Core.Device.Control.CommonModel;
using System.Runtime.Serialization;

namespace brireria.Core.Device.Control.Brightness.Model
{
	[DataContract]
	public class BrightnessNewMode
	{
		[JsonProperty("mode")]
		public int ModelInt { get; set; }

		private CommonEnum.AdjustModel _adjustModel;

		public CommonEnum.AdjustModel AdjustModel
		{
			get
			{
				// Reads map 0 to MANUALLY, 1 to TIMES and every other number to AUTO; the setter
				// stores the enum's numeric value.
				if (ModelInt == 0) _adjustModel = CommonEnum.AdjustModel.MANUALLY;
				else if (ModelInt == 1) _adjustModel = CommonEnum.AdjustModel.TIMES;
				else _adjustModel = CommonEnum.AdjustModel.AUTO;

				return _adjustModel;
			}
			set
			{
				_adjustModel = value;
				ModelInt = (int)_adjustModel;
			}
		}

		public BrightnessNewMode()
		{
			ModelInt = 0;
		}
	}
}
