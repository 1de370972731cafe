using System.Text.Json.Serialization;

namespace brireria.Core.Device.Control.NetWork
{
	/// <summary>
	/// WIFI连接状态码
	/// </summary>
	[JsonConverter(typeof(JsonStringEnumConverter))]
	public enum AccessPointState : byte
	{
		/// <summary>
		/// Stored as a byte. The attribute is the System.Text.Json one, with its own string enum
		/// converter; Newtonsoft reads and writes the numbers the device sends.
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
