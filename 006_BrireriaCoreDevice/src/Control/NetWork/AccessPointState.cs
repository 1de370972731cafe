using System.Text.Json.Serialization;
using Newtonsoft.Json.Converters;

namespace brireria.Core.Device.Control.NetWork
{
	/// <summary>
	/// WIFI连接状态码
	/// </summary>
	[JsonConverter(typeof(StringEnumConverter))]
	public enum AccessPointState : byte
	{
		/// <summary>
		/// Stored as a byte. The attribute is the System.Text.Json one, based on the using
		/// directives, but it is given a Newtonsoft converter type.
		/// </summary>
		Idle = 0,
		Configured = 1,
		Connecting = 2,
		Authoring = 3,
		ObtainingIpAddress = 4,
		Connected = 5,
		PasswordError = 6,
		/// <summary>
		/// PasswordError is reported separately from the other failures.
		/// </summary>
		OtherFailed = 7,
		Disconnected = 8,
		Disconnecting = 9
	}
}
