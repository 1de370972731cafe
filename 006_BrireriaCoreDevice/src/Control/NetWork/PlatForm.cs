namespace brireria.Core.Device.Control.NetWork
{
	/// <summary>
	/// Numbering starts at 1, so a value of 0 matches no platform.
	/// </summary>
	public enum PlatForm
	{
		/// <summary>
		/// 手机平台
		/// </summary>
		MobileTerminal = 1,

		/// <summary>
		/// 电脑平台
		/// </summary>
		ComputerTerminal = 2,

		/// <summary>
		///Pad平台 
		/// </summary>
		TabletPCTerminal = 3,

		/// <summary>
		/// This member has no description, unlike the others.
		/// </summary>
		WebTerminal = 4,

		/// <summary>
		/// Care平台
		/// </summary>
		Care = 5,

		/// <summary>
		/// LCT平台
		/// </summary>
		LCT = 6
	}
}
