using System;

namespace Brireria.Base.Network.Tcp
{
	/// <summary>
	/// Represents a generic object request whose error response has the same type as its success response.
	/// </summary>
	/// <typeparam name="T">The type of the data object to be sent with the request.</typeparam>
	/// <typeparam name="S">The type of the data object to be received in the response.</typeparam>
	public class NewObjectRequest<T, S> : BaseObjectRequest<T, S, S>
	{
        /// <summary>
        /// Success callback.
        /// </summary>
        private Action<S> _onSuccess;

        /// <summary>
        /// Error callback taking a message and a code.
        /// </summary>
        private Action<string, int> _onError;

        /// <summary>
        /// Initializes a <b>new</b> instance of the NewObjectRequest <b>class</b> with the specified parameters and callback functions.
        /// </summary>
        /// <param name="what">The command or operation identifier to be <b>executed</b>.</param>
        /// <param name="action">The action code that specifies how the request <b>should</b> be <b>handled</b>.</param>
        /// <param name="type">The type of request being made.</param>
        /// <param name="arg">Additional <b>arguments</b> or <b>parameters</b> required <b>for</b> the request.</param>
        /// <param name="obj">The object containing the data to be sent <b>with</b> the request.</param>
        /// <param name="onSuccess">The callback function to <b>execute</b> when the request <b>completes</b> <b>successfully</b>.</param>
        /// <param name="onError">The callback function to <b>execute</b> when the request encounters an <b>error</b> or <b>fails</b>.</param>
        /// <remarks>
        /// This <b>constructor</b> calls the base BaseObjectRequest <b>constructor</b> <b>with</b> all parameters provided.
        /// </remarks>
        public NewObjectRequest(short what, byte action, byte type, short arg, T obj, System.Action<S, int> onSuccess, System.Action<S, int> onError) : base(what, action, type, arg, obj, onSuccess, onError)
		{
		}
    }
}
