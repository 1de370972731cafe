using Brireria.Base.Utils.Helper;
using System;
using System.Text;

namespace Brireria.Base.Network.Tcp
{
	/// <summary>
	/// Represents an abstract base class for network requests with object serialization support.
	/// </summary>
	/// <typeparam name="T">The type of the request object that will be serialized.</typeparam>
	/// <typeparam name="S">The type of the successful response object.</typeparam>
	/// <typeparam name="E">The type of the error response object.</typeparam>
	/// <remarks>
	/// This class extends IRequest and provides functionality to handle serializable requests with callback support.
	/// It can work with both string requests and object requests that are JSON-serialized.
	/// </remarks>
	public class BaseObjectRequest<T, S, E> : IRequest
	{
        /// <summary>
        /// The underlying string request that carries the serialized body.
        /// </summary>
        private StringRequest _stringRequest;
        /// <summary>
        /// Callback invoked with the deserialized success response and its code.
        /// </summary>
        private Action<S, int> _successResult;
        /// <summary>
        /// Callback invoked with the deserialized error response and its code.
        /// </summary>
        private Action<E, int> _errorResult;

        private byte arg_Action;
        private int arg_Param;
        private byte arg_Type;
        private byte[]? body;
        private int dataLength;
        private short what;
        #region 非线路仪后台接口初定义

        /// <summary>
        /// Initializes a new instance of the BaseObjectRequest class with specified parameters and callback functions.
        /// </summary>
        /// <param name="what">The "what" parameter indicates the type of request operation.</param>
        /// <param name="action">The "action" parameter represents the specific action to be performed.</param>
        /// <param name="type">The "type" parameter defines the category or classification of the request.</param>
        /// <param name="arg">The "arg" parameter stores additional register.</param>
        /// <param name="obj">The "obj" parameter contains the data to be sent in the request.</param>
        /// <param name="onSuccess">The "onSuccess" parameter is a callback function that is called when the request is successful.</param>
        /// <param name="onError">The "onError" parameter is a callback function that is called when the request fails.</param>
        public BaseObjectRequest(short what, byte action, byte type, short arg, T obj, Action<S, int> onSuccess, Action<E, int> onError)
        {
            _successResult = onSuccess;
            _errorResult = onError;
            // A string payload is sent as it stands; any other object is serialized to JSON by
            // data contract.
            string requestBody = null;
            if (obj != null)
            {
                if (obj is string)
                {
                    requestBody = obj as string;
                }
                else
                {
                    requestBody = XBitConverter.DataContractJsonSerialize<T>(obj);
                }
            }
            _stringRequest = new StringRequest(what, action, type, arg, requestBody, onSuccessResult, onErrorResult);
        }



        #endregion



        #region 线路仪协议规定的报文格式

        /// <summary>
        /// Initializes a new instance of the BaseObjectRequest class with specified parameters and callback functions.
        /// </summary>
        /// <param name="destination">The "destination" parameter specifies the target network location for the request.</param>
        /// <param name="version">The "version" parameter indicates the protocol version used for the request.</param>
        /// <param name="ptype">The "ptype" parameter defines the packet type of the request.</param>
        /// <param name="what">The "what" parameter indicates the type of request operation.</param>
        /// <param name="type">The "type" parameter defines the category or classification of the request.</param>
        /// <param name="action">The "action" parameter represents the specific action to be performed.</param>
        /// <param name="obj">The "obj" parameter contains the data to be sent in the request.</param>
        /// <param name="onSuccess">The "onSuccess" parameter is a callback function that is called when the request is successful.</param>
        /// <param name="onError">The "onError" parameter is a callback function that is called when the request fails.</param>
        public BaseObjectRequest(int destination, ProtoVersion version, byte ptype, short what, byte type, byte action, T obj, Action<S, int> onSuccess, Action<E, int> onError)
        {
            _successResult = onSuccess;
            _errorResult = onError;
            string requestBody = null;
            if (obj != null)
            {
                requestBody = XBitConverter.DataContractJsonSerialize<T>(obj);
            }

            arg_Action = action;
            arg_Param = 0;
            arg_Type = type;
            // Body bytes are UTF-8 of the JSON, empty when obj is null, and dataLength follows
            // them.
            body = requestBody != null ? Encoding.UTF8.GetBytes(requestBody) : Array.Empty<byte>();
            dataLength = body.Length;
            this.what = what;
            _stringRequest = new StringRequest(destination, (short)ptype, what, type, action, requestBody, onSuccessResult, onErrorResult);
        }

        /// <summary>
        /// Handles successful response processing by deserializing the returned JSON string into an object.
        /// </summary>
        /// <param name="text">The response content string, either empty or containing JSON data.</param>
        /// <param name="code">The response status code.</param>
        /// <remarks>
        /// For empty responses, the method invokes the success callback with a default (empty) response object. 
        /// For non-empty responses, it deserializes the JSON data using XBitConverter
        /// and invokes the success callback with the resulting object.</remarks>
        private void onSuccessResult(string text, int code)
        {
            // A non-empty reply that deserializes to null invokes no callback at all, while an
            // empty reply invokes it with default(S).
            if (!string.IsNullOrEmpty(text))
            {
                S retObj = XBitConverter.DataContractJsonDeserialize<S>(text);
                if (retObj != null)
                {
                    _successResult?.Invoke(retObj, code);
                }
            }
            else
            {
                _successResult?.Invoke(default(S), code);
            }
        }



        /// <summary>
        /// Handles error responses by deserializing the text and invoking the error callback.
        /// </summary>
        /// <param name="text">The error message text to deserialize.</param>
        /// <param name="code">The error code associated with the failure.</param>
        private void onErrorResult(string text, int code)
        {
            if (!string.IsNullOrEmpty(text))
            {
                E retObj = XBitConverter.DataContractJsonDeserialize<E>(text);
                if (retObj != null)
                {
                    _errorResult?.Invoke(retObj, code);
                }
            }
            else
            {
                _errorResult?.Invoke(default(E), code);
            }
        }


        #endregion




        /// <summary>
        /// Gets or sets the request queue associated with this object request.
        /// </summary>
        /// <value>The RequestQueue that manages this specific request.</value>
        public RequestQueue Queue
        {
            get
            {
                return _stringRequest.Queue;
            }
            set
            {
                _stringRequest.Queue = value;
            }
        }


        /// <summary>
        /// Gets or sets the sequence number for the current request.
        /// </summary>
        /// <value>An integer representing the unique identifier for the request sequence.</value>
        public int Sequence
        {
            get
            {
                return _stringRequest.Sequence;
            }
            set
            {
                _stringRequest.Sequence = value;
            }
        }

        /// <summary>
        /// Gets or sets the timeout duration for the request in milliseconds.
        /// </summary>
        /// <value>The timeout value in milliseconds, which determines how long to wait for a response before considering the request timed out.</value>
        public long Timeout
        {
            get
            {
                return _stringRequest.Timeout;
            }
            set
            {
                _stringRequest.Timeout = value;
            }
        }

		/// <summary>
		/// Cancels the current request and invokes the error callback.
		/// </summary>
		/// <remarks>
		/// This method terminates the ongoing request and triggers the error result callback with the error code 4.
		/// </remarks>
		public void Cancel()
        {
            if (_stringRequest != null)
            {
                _stringRequest.Cancel();
                // Cancelling always reports code 4 to the error callback with a default error
                // object.
                _errorResult?.Invoke(default(E), 4);
            }
        }
        /// <summary>
        /// Gets the Request object containing the network request details.
        /// </summary>
        /// <value>The Request instance that represents the underlying network request.</value>
        public Request Request
        {
            get
            {
                return _stringRequest.Request;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the request result should be processed in the main thread.
        /// </summary>
        /// <value>true if the result should be processed in the main thread, false otherwise.</value>
        public bool IsResultInMain
        {
            get
            {
                return _stringRequest.IsResultInMain;
            }
            set
            {
                _stringRequest.IsResultInMain = value;
            }
        }

        /// <summary>
        /// Represents the different versions of the protocol.
        /// </summary>
        public enum ProtoVersion
        {
            /// <summary>
            /// ALPHA版本
            /// </summary>
            ALPHA,
            /// <summary>
            /// BETA版本
            /// </summary>
            BETA
        }
    }
}
