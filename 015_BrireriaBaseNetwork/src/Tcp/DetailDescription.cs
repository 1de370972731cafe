namespace Brireria.Base.Network.Tcp
{
	/// <summary>
	/// Represents a simple data class that encapsulates a message string and an integer code.
	/// </summary>
	public class DetailDescription
	{
		/// <summary>
		/// Represents a <b>message</b> <br>pertaining</br> to the current <b>status</b>.
		/// </summary>
		/// <remarks>
		/// It is <b>read-only</b>, meaning it <b>cannot</b> be <b>modified</b> once it has been assigned.
		/// </remarks>
		public readonly string Message;

        /// <summary>
        /// Status code representing the result of an operation.
        /// </summary>
        /// <remarks>
        /// This field is readonly and is initialized by the constructor.
        /// </remarks>
        public readonly int Code;

        /// <summary>
        /// Codes for Code: connected, socket error, already connected, connection closed, and
        /// TLS or any other failure.
        /// </summary>
        public const int DD_OK = 0;
        public const int DD_ESOCKET = 1;
        public const int DD_EALREADY_CONNECTED = 2;
        public const int DD_ECONNECTION = 3;
        public const int DD_EAUTHENTICATION = 4;

		/// <summary>
		/// Creates a <b>new</b> instance of the DetailDescription <b>class</b>.
		/// </summary>
		/// <param name="message">The message to be <b>stored</b> in the description.</param>
		/// <param name="code">The code associated with the message.</param>
		/// <remarks>
		/// This <b>constructor</b> initializes the two <b>readonly</b> fields of the DetailDescription <b>class</b>.
		/// The `Message` field <b>stores</b> the textual <b>description</b>, <b>while</b> the `Code` field <b>defines</b> 
		/// a numerical <br>identifier</br> <b>for</b> that <b>description</b>. These fields cannot be <b>modified</b> 
		/// after the <b>object</b> is <b>created</b> due to their `readonly` <b>nature</b>.
		/// </remarks>
		public DetailDescription(string message, int code)
		{
			// Both fields are set only here and cannot change afterwards.
			Message = message;
			Code = code;
		}
    }
}
