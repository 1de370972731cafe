/*
 * Wraps a Request so callers can send UTF-8 text and get text results back. The constructors
 * encode the string and hand their own private handlers to Request. Those handlers decode the
 * response bytes before calling the caller's delegates. Queue, sequence, timeout, cancel and the
 * main-thread flag all pass straight through to the inner Request.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Brireria.Base.Network.Tcp
{
	public class StringRequest : IRequest
	{
		private readonly Request _request;

		private long _timoutMillisc;

		private StringRequestResult _successResult;

		private StringRequestResult _errorResult;

		public RequestQueue Queue
		{
			get
			{
				return _request.Queue;
			}
			set
			{
				_request.Queue = value;
			}
		}

		public int Sequence
		{
			get
			{
				return _request.Sequence;
			}
			set
			{
				_request.Sequence = value;
			}
		}

		public long Timeout
		{
			get
			{
				return _request.Timeout;
			}
			set
			{
				_request.Timeout = value;
			}
		}

		public Request Request => _request;

		public StringRequest(short what, byte action, byte type, short arg, string text, StringRequestResult onSuccess, StringRequestResult onError)
		{
			byte[] data = null;
			int length = 0;
			// Null or empty text sends no payload: data stays null and length stays 0.
			if (!string.IsNullOrEmpty(text))
			{
				data = Encoding.UTF8.GetBytes(text);
				if (data != null)
				{
					length = data.Length;
				}
			}
			_successResult = onSuccess;
			_errorResult = onError;
			// The private handlers are passed instead of the caller's delegates, so that responses
			// are decoded to strings before they reach the caller.
			_request = new Request(what, action, type, arg, data, length, onSuccessResult, onErrorResult);
		}

		public StringRequest(int destination, short ptype, short what, byte type, byte action, string text, StringRequestResult onSuccess, StringRequestResult onError)
		{
			byte[] data = null;
			int length = 0;
			if (!string.IsNullOrEmpty(text))
			{
				data = Encoding.UTF8.GetBytes(text);
				if (data != null)
				{
					length = data.Length;
				}
			}
			_successResult = onSuccess;
			_errorResult = onError;
			_request = new Request(destination, what, action, type, data, length, onSuccessResult, onErrorResult);
		}

		/// <summary>
		/// Decodes only the first DataLength bytes of Data as UTF-8. With no data, action 35 yields
		/// a fixed JSON error text and any other action yields null. Nothing happens if no success
		/// delegate was given.
		/// </summary>
		private void onSuccessResult(NetworkResponse response)
		{
			if (_successResult != null)
			{
				if (response.Data != null)
				{
					string text = Encoding.UTF8.GetString(response.Data, 0, response.DataLength);
					_successResult(text, response.Arg);
				}
                else if (response.Action == 35)
                {
                    _successResult("{\"error\":\"MandateExpires\"}", response.Arg);
                }
                else
				{
					_successResult(null, response.Arg);
				}
			}
		}

		/// <summary>
		/// Decodes the same way as the success path, but without the special case for action 35.
		/// </summary>
		private void onErrorResult(NetworkResponse response)
		{
			if (_errorResult != null)
			{
				if (response.Data != null)
				{
					string text = Encoding.UTF8.GetString(response.Data, 0, response.DataLength);
					_errorResult(text, response.Arg);
				}
				else
				{
					_errorResult(null, response.Arg);
				}
			}
		}

		public void Cancel()
		{
			if (_request != null)
			{
				_request.Cancel();
			}
		}

		public bool IsResultInMain
		{
			get
			{
				return _request.IsResultInMain;
			}
			set
			{
				_request.IsResultInMain = value;
			}
		}
	}
}
