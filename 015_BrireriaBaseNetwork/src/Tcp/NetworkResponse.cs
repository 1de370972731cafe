namespace Brireria.Base.Network.Tcp
{
	/// <summary>
	/// Represents a network message containing command information and optional binary data.
	/// </summary>
	public class NetworkResponse
	{
		/// <summary>
		/// The command identifier.
		/// </summary>
		public readonly short What;
		/// <summary>
		/// The operation code.
		/// </summary>
		public readonly byte Action;
		/// <summary>
		/// Additional command data.
		/// </summary>
		public readonly short Arg;

		/// <summary>
		/// The binary data <b>payload</b>.
		/// </summary>
		public readonly byte[] Data;
		/// <summary>
		/// The length <b>of</b> the binary data.
		/// </summary>
		public readonly int DataLength;

		/// <summary>
		/// Initializes a <b>new</b> instance of the NetworkResponse <b>class</b>.
		/// </summary>
		/// <param name="what">The command identifier.</param>
		/// <param name="action">The operation code.</param>
		/// <param name="arg">Additional command data.</param>
		/// <param name="buffer">The binary data payload.</param>
		/// <param name="dataLength">The length of the binary data.</param>
		/// <remarks>
		/// This <b>constructor</b> <b>creates</b> a <b>new</b> <b>network</b> <b>response</b> message <b>with</b> the <b>specified</b> command <b>parameters</b> 
		/// <b>and</b> <b>optional</b> <b>binary</b> <b>data</b> <b>payload</b>. <b>The</b> <b>parameters</b> <b>define</b> <b>the</b> <b>command</b> <b>identifier</b>,
		/// <b>operation</b> <b>type</b>, <b>additional</b> <b>data</b>, <b>and</b> <b>optional</b> <b>payload</b>. <b>The</b> <b>dataLength</b> <b>parameter</b> <b>specifies</b> the 
		/// <b>size</b> <b>of</b> the <b>binary</b> <b>data</b> <b>payload</b> <b>when</b> <b>provided</b>.
		/// </remarks>
		public NetworkResponse(short what, byte action, short arg, byte[] buffer, int dataLength)
		{
			What = what;
			Action = action;
			Arg = arg;
			Data = buffer;
			DataLength = dataLength;
		}

		/// <summary>
		/// Parses the action/type from a 32-bit integer value.
		/// </summary>
		/// <param name="value">The 32-bit integer value trying to <b>parse</b>.</param>
		/// <returns>The action/type as a byte.</returns>
		public static byte ParseType(int value)
		{
			// Top byte of the 32-bit word; e.g. 0x12345678 gives 0x12.
			return (byte)((value >> 24) & 0xFF);
		}

		///<summary>
		/// Parses the action from the provided value.
		/// </summary>
		/// <param name="value">The input value to parse the action from.</param>
		/// <returns>The action as a byte.</returns>
		public static byte ParseAction(int value)
		{
			// Second byte from the top; e.g. 0x12345678 gives 0x34.
			return (byte)((value >> 16) & 0xFF);
		}

		/// <summary>
		/// Parses the command arg from a given value.
		/// </summary>
		/// <param name="value">The input integer value to parse.</param>
		/// <returns>The parsed command argument as a short integer.</returns>
		/// <remarks>
		/// This <b>method</b> extracts the command argument portion from the provided integer value.
		/// It performs bit <b>masking</b> <b>and</b> <b>casting</b> to return the appropriate numeric value
		/// representing the command <b>argument</b> <b>within</b> the <b>command</b> <b>processing</b> <b>system</b>.
		/// </remarks>
		public static short ParseArgument(int value)
		{
			// Low 16 bits, cast to a signed short, so 0xFFFF reads as -1; e.g. 0x12345678 gives
			// 0x5678.
			return (short)(value & 0xFFFF);
		}
	}
}
