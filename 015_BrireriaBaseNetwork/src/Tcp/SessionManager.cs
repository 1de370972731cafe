/*
 * Keeps one network session per serial-number key and passes each session's connect, disconnect
 * and error events to the caller's callbacks, along with that key and its connection info.
 * ConnectAsync and ConnectLocalAsync create a NetworkSession, register it, tag it with a
 * ConnectionWrapper and start an asynchronous connect. DidSessionConnected then attaches the
 * disconnect handler. The disconnect and error handlers close the session and remove its entry.
 * All dictionary access goes through plock, and the lookup, add and queue accessors share
 * GetSessionWrapper, so callers can fetch a session's request and post queues by key once it is
 * registered.
 */
using System;
using System.Collections.Generic;
using Brireria.Base.Log;
using Brireria.Base.Network.Tcp;

namespace Brireria.Base.Network.Tcp
{
	public sealed class SessionManager
	{
		private ConnectionInfo _connectionInfo;

		private NetworkSession _session;

		/// <summary>
		/// An entry exists from the moment a connect is started until that session disconnects or
		/// errors, so having an entry does not mean the connection is up.
		/// </summary>
		private readonly IDictionary<string, SessionWrapper> mSnSessionDictionary;

		private Action<string, ConnectionInfo> mDidDisconnected;

		private Action<string, ConnectionInfo> mDidConnected;

		private Action<string, ConnectionInfo, DetailDescription> mDidError;

		/// <summary>
		/// One callback shared by every session. ConnectLocalAsync sets it, any session's connect
		/// fires it with true, and any session's disconnect fires it with false.
		/// </summary>
		private Action<bool> mLocalHostResult;

		private readonly object plock = new object();

		private object _locker = new object();

		private object locker = new object();

		public Action<string, ConnectionInfo> DidDisconnected
		{
			get
			{
				return mDidDisconnected;
			}
			set
			{
				lock (this)
				{
					mDidDisconnected = value;
				}
			}
		}

		public Action<string, ConnectionInfo> DidConnected
		{
			get
			{
				return mDidConnected;
			}
			set
			{
				lock (this)
				{
					mDidConnected = value;
				}
			}
		}

		public Action<string, ConnectionInfo, DetailDescription> DidError
		{
			get
			{
				return mDidError;
			}
			set
			{
				lock (this)
				{
					mDidError = value;
				}
			}
		}

		public SessionManager()
		{
			mSnSessionDictionary = new Dictionary<string, SessionWrapper>();
		}

		/// <summary>
		/// Replaces any session already registered under the same key. The old one goes through the
		/// disconnect path, which also fires DidDisconnected. After a 200 ms pause a new session is
		/// registered and connected. Exceptions during setup are swallowed, so a failed start
		/// produces no callback.
		/// </summary>
		public void ConnectAsync(string sn, ConnectionInfo connectionInfo, bool isPrivate)
		{
			try
			{
				SessionWrapper sessionWrapper = GetSessionWrapper(sn);
				if (sessionWrapper != null)
				{
					DidSessionDisconnected(sessionWrapper.Session);
					System.Threading.Thread.Sleep(200);
				}
				NetworkSession networkSession = new NetworkSession(sn, DidSessionConnected, DidSessionError, null, autoReceivingData: true, isPrivate);
				// The wrapper is registered before the connect starts, so Close in the disconnect
				// and error handlers can find it by key.
				AddSessionWrapper(sn, new SessionWrapper(networkSession, connectionInfo));
				NLogHelper.LogDebug("new session" + sn, nameof(ConnectAsync));
				// The tag carries the key and connection info that every event handler reads back,
				// so it must be set before the connect begins.
				networkSession.Tag = new ConnectionWrapper(sn, connectionInfo);
				networkSession.AsyncConnnectTo(connectionInfo.IpAddress, connectionInfo.Port);
			}
			catch (Exception)
			{
			}
		}

		public void DisSessionConnected(string sn)
		{
			SessionWrapper sessionWrapper = GetSessionWrapper(sn);
			if (sessionWrapper != null)
			{
				DidSessionDisconnected(sessionWrapper.Session);
			}
		}

		/// <summary>
		/// Connects the fixed local endpoint under the key "root". If a "root" session is already
		/// registered, no new connection is made. Instead, DidConnected and the local result
		/// callback fire at once with true, even if that session is still connecting.
		/// </summary>
		public void ConnectLocalAsync(Action<bool> localHostResult = null)
		{
			mLocalHostResult = localHostResult;
			ConnectionInfo connectionInfo = new ConnectionInfo("localhost", 16613);
			string sn = "root";
			SessionWrapper sessionWrapper = GetSessionWrapper(sn);
			if (sessionWrapper == null)
			{
				try
				{
					NetworkSession networkSession = new NetworkSession(sn, DidSessionConnected, DidSessionError, null, autoReceivingData: true, isPrivate: false);
					AddSessionWrapper(sn, new SessionWrapper(networkSession, connectionInfo));
					NLogHelper.LogDebug("new session" + sn, nameof(ConnectLocalAsync));
					networkSession.Tag = new ConnectionWrapper(sn, connectionInfo);
					networkSession.AsyncConnnectTo(connectionInfo.IpAddress, connectionInfo.Port);
					return;
				}
				catch (Exception)
				{
					_ = connectionInfo.Port;
					return;
				}
			}
			ConnectionWrapper connectionWrapper = sessionWrapper.Session.Tag as ConnectionWrapper;
			mDidConnected?.Invoke(connectionWrapper?.Sn, connectionWrapper?.ConnectionInfo);
			mLocalHostResult?.Invoke(obj: true);
		}

		/// <summary>
		/// Attaches the disconnect handler only once the connect has succeeded, then reports the
		/// key and connection info. Any exception, including one thrown by the caller's callback,
		/// is swallowed.
		/// </summary>
		private void DidSessionConnected(NetworkSession session)
		{
			try
			{
				ConnectionWrapper connectionWrapper = session.Tag as ConnectionWrapper;
				session.DidDisconnected = (Action<NetworkSession>)Delegate.Combine(session.DidDisconnected, new Action<NetworkSession>(DidSessionDisconnected));
				mDidConnected?.Invoke(connectionWrapper.Sn, connectionWrapper.ConnectionInfo);
				mLocalHostResult?.Invoke(obj: true);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Runs the close, removal and DidDisconnected report under plock, and the false local
		/// result outside it. Close takes plock again through GetSessionWrapper; this works because
		/// C# monitors are reentrant on the same thread.
		/// </summary>
		private void DidSessionDisconnected(NetworkSession session)
		{
			lock (plock)
			{
				ConnectionWrapper connectionWrapper = session.Tag as ConnectionWrapper;
				Close(connectionWrapper.Sn);
				mSnSessionDictionary.Remove(connectionWrapper.Sn);
				mDidDisconnected?.Invoke(connectionWrapper.Sn, connectionWrapper.ConnectionInfo);
			}
			mLocalHostResult?.Invoke(obj: false);
		}

		/// <summary>
		/// Does the same teardown as a disconnect but reports DidError with the detail, and does
		/// not fire the local result callback.
		/// </summary>
		private void DidSessionError(NetworkSession session, DetailDescription errDetail)
		{
			lock (plock)
			{
				ConnectionWrapper connectionWrapper = session.Tag as ConnectionWrapper;
				Close(connectionWrapper.Sn);
				mSnSessionDictionary.Remove(connectionWrapper.Sn);
				mDidError?.Invoke(connectionWrapper.Sn, connectionWrapper.ConnectionInfo, errDetail);
			}
		}

		/// <summary>
		/// Returns false for an unknown key. It releases resources before closing and leaves the
		/// dictionary entry in place; the event handlers above do the removal.
		/// </summary>
		public bool Close(string sn)
		{
			SessionWrapper sessionWrapper = GetSessionWrapper(sn);
			if (sessionWrapper != null)
			{
				sessionWrapper.Session.tryReleaseResource();
				sessionWrapper.Session.Close();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Closes every registered session but leaves all the dictionary entries in place.
		/// </summary>
		public void CloseAll()
		{
			lock (plock)
			{
				foreach (KeyValuePair<string, SessionWrapper> mSnSession in mSnSessionDictionary)
				{
					mSnSession.Value.Session.tryReleaseResource();
					mSnSession.Value.Session.Close();
				}
			}
		}

		/// <summary>
		/// True whenever the key is registered, including while a connect is still pending.
		/// </summary>
		public bool IsSessionAlive(string sn)
		{
			lock (plock)
			{
				return mSnSessionDictionary.TryGetValue(sn, out var _);
			}
		}

		public RequestQueue GetRequestQueue(string sn)
		{
			lock (plock)
			{
				SessionWrapper sessionWrapper = GetSessionWrapper(sn);
				if (sessionWrapper != null)
				{
					return sessionWrapper.Session.RequestQueue;
				}
				return null;
			}
		}

		public PostQueue GetPostQueue(string sn)
		{
			lock (plock)
			{
				SessionWrapper sessionWrapper = GetSessionWrapper(sn);
				if (sessionWrapper != null)
				{
					return sessionWrapper.Session.PostQueue;
				}
				return null;
			}
		}

		/// <summary>
		/// Ignores null wrappers and keys already present, so the first session registered for a
		/// key is the one kept.
		/// </summary>
		private void AddSessionWrapper(string sn, SessionWrapper wrapper)
		{
			lock (plock)
			{
				if (wrapper != null && GetSessionWrapper(sn) == null)
				{
					mSnSessionDictionary.Add(sn, wrapper);
				}
			}
		}

		/// <summary>
		/// Returns null for an unregistered key, and every caller in this class checks for that.
		/// </summary>
		public SessionWrapper GetSessionWrapper(string sn)
		{
			lock (plock)
			{
				if (mSnSessionDictionary.TryGetValue(sn, out var value))
				{
					return value;
				}
				return null;
			}
		}
	}
}
