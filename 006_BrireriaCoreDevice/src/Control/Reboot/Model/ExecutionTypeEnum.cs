/*
 * StringEnumConverter writes members by name, such as "IMMEDIATELY", not 0 or 1.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace brireria.Core.Device.Control.Reboot.Model
{
	[JsonConverter(typeof(StringEnumConverter))]
	public enum ExecutionTypeEnum
	{
		IMMEDIATELY = 0,
		BY_CONDITIONS = 1
	}
}
