namespace Brireria.Base.Network.Tcp
{
	/// <summary>
	/// Represents a generic request object that handles serialization and deserialization of data.
	/// </summary>
	/// <typeparam name="T">The type of the object to be serialized when constructing the request.</typeparam>
	/// <typeparam name="S">The type of the object to be deserialized when handling successful responses.</typeparam>
	/// <remarks>
	/// This class extends BaseObjectRequest with ErrorResult <b>as</b> the error response <b>type</b>.
	/// </remarks>
	public class ObjectRequest<T, S> : BaseObjectRequest<T, S, ErrorResult>
	{
        /// <summary>
        /// Success callback.
        /// </summary>
        private System.Action<S> _onSuccess;
        /// <summary>
        /// Error callback taking a message and a code.
        /// </summary>
        private System.Action<string, int> _onError;

		/// <summary>
		/// Initializes a <b>new</b> instance of the ObjectRequest <b>class</b> with the specified parameters and callbacks.
		/// </summary>
		/// <param name="what">The command identifier.</param>
		/// <param name="action">The action code to perform.</param>
		/// <param name="type">The type parameter <b>specifying</b> the request category.</param>
		/// <param name="arg">The argument value <b>associated</b> with the request.</param>
		/// <param name="obj">The data object that <b>will</b> be serialized <b>as</b> part of the request.</param>
		/// <param name="onSuccess">The callback function to invoke when the request succeeds.</param>
		/// <param name="onError">The callback function to invoke when the request fails, providing an ErrorResult object.</param>
		/// <remarks>
		/// This <b>constructor</b> passes all parameters to BaseObjectRequest.
		/// </remarks>
		public ObjectRequest(short what, byte action, byte type, short arg, T obj, System.Action<S, int> onSuccess, System.Action<ErrorResult, int> onError) : base(what, action, type, arg, obj, onSuccess, onError)
		{
		}
	}
}
