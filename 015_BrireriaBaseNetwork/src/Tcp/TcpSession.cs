/*
 * Runs one framed TCP connection, with optional TLS. ConnectTo opens the socket and, when private,
 * performs the TLS handshake. SendPacket puts a fixed-size header with a checksum in front of each
 * payload. StartReceiving starts a background thread that reads bytes and feeds them to recvProc.
 * recvProc is a two-state parser: it fills and validates the header, then collects the payload and
 * hands each complete packet to OnPacketReceived. Subclasses supply the packet, connect and
 * disconnect hooks, and OnDisconnected runs on the receive thread when its loop exits.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using Brireria.Base.Log;
using Brireria.Base.Uitls;
using Brireria.Base.Utils.Helper;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Brireria.Base.Network.Tcp
{
	public class TcpSession
	{
		/// <summary>
		/// Parser states: collecting the fixed-size header, or collecting the payload whose length
		/// the header gave.
		/// </summary>
		public enum RecvState
		{
			RecvHeader = 1,
			RecvData = 2
		}

		private readonly TcpClient _tcpClient;

		private bool _isConnected;

		private Thread _recvThread;

		private readonly int _recvBufferSize = 4096;

		private RecvState _recvState = RecvState.RecvHeader;

		/// <summary>
		/// Write position inside _recvBuffer for the header or payload currently being collected.
		/// </summary>
		private int _wrOffset;

		/// <summary>
		/// Bytes still missing from the current header or payload; it starts at the header size.
		/// </summary>
		private int _needSize = MiscHelper.PACKET_HEADER_SIZE;

		private int _sequence;

		private short _type;

		private short _what;

		private int _arg;

		/// <summary>
		/// The current target buffer: the reused header buffer in RecvHeader, or a fresh array
		/// sized to the payload in RecvData.
		/// </summary>
		private byte[] _recvBuffer;

		private byte[] _recvHeadBuffer;

		private int _dataLen;

		private readonly bool _isPrivate;

		protected const string TAG = "TcpSession";

		private SslStream _sslStream;

		private readonly object sslStremLock = new object();

        public bool ValidateServerCertificate(object sender,X509Certificate certificate,X509Chain chain,SslPolicyErrors sslPolicyErrors)
        {
			return true;
        }

        public TcpSession(bool isPrivate)
		{
			_tcpClient = new TcpClient();
			_isPrivate = isPrivate;
			SendLocker = new object();
		}

		/// <summary>
		/// Makes a blocking connect. When private, it wraps the stream in an SslStream and
		/// authenticates with the host name before marking the session connected and calling
		/// OnConnected. Calling it on a session that is already connected throws
		/// AlreadyDoneException. Every exception is logged and rethrown.
		/// </summary>
		public void ConnectTo(string hostname, int port)
		{
			try
			{
				if (!_isConnected)
				{
					NLogHelper.LogInfo(LogModuleType.TRANSFERFILE, $"{hostname}:{port} Connect");
					_tcpClient.Connect(hostname, port);
                    if (_isPrivate)
                    {
                        lock (sslStremLock)
                        {
							_sslStream = new SslStream(_tcpClient.GetStream(), false, new RemoteCertificateValidationCallback(ValidateServerCertificate), null);
							_sslStream.AuthenticateAsClient(hostname);
						}
                    }
					_isConnected = true;
					OnConnected();
					NLogHelper.LogInfo(LogModuleType.TRANSFERFILE, $"{hostname}:{port} Connected");
				}
				else
				{
					throw new AlreadyDoneException("already connected to remote: hostname:" + hostname + ":" + port);
				}
			}
			catch (System.Security.Authentication.AuthenticationException ae)
			{
				NLogHelper.LogInfo(LogModuleType.TRANSFERFILE, "ConnectTo AuthenticationException:" + ae.Message + ";" + ae.StackTrace);
				throw;
			}
			catch (Exception ex)
			{
				NLogHelper.LogInfo(LogModuleType.TRANSFERFILE, "ConnectTo Exception:"+ex.Message + ";"+ex.StackTrace);
				throw;
			}
		}

		public Object SendLocker { get; set; }

		/// <summary>
		/// Returns count on success. Returns -1 when the session is not connected, when a write
		/// throws, or when the TLS stream does not exist yet. Only TLS writes are serialized by
		/// SendLocker.
		/// </summary>
		private int send(byte[] buffer, int offset, int count)
		{
			int result = -1;
			if (_isConnected)
			{
				try
				{
					if (_tcpClient != null && _tcpClient.Connected)
					{
						if (_isPrivate)
						{
							lock (SendLocker)
							{
								if (_sslStream != null)
								{
									_sslStream.Write(buffer, offset, count);
									_sslStream.Flush();
									result = count;
								}
							}
						}
						else
						{
                            _tcpClient.GetStream().Write(buffer, offset, count);
							result = count;
						}
					}
				}
				catch (Exception ex)
				{
					NLogHelper.LogError(LogModuleType.TRANSFERFILE, "send error ", ex);
					return -1;
				}
			}
			return result;
		}

		/// <summary>
		/// Header layout: flag at 0, sequence at 4, what at 8, param1 at 10, param2 at 12, payload
		/// length at 16, and a checksum at 22. The payload starts at PACKET_DATA_OFFSET. The
		/// receiver reads offset 8 as the type and offset 10 as what. For a 10-byte payload, the
		/// packet is PACKET_HEADER_SIZE + 10 bytes and the length field holds 10.
		/// </summary>
		public int SendPacket(int sequence, short what, short param1, int param2, byte[] buffer, int offset, int count)
		{
			byte[] packet;
			if (count > 0)
			{
				packet = new byte[count + MiscHelper.PACKET_HEADER_SIZE];
				Array.Copy(buffer, offset, packet, MiscHelper.PACKET_DATA_OFFSET, count);
			}
			else
			{
				packet = new byte[MiscHelper.PACKET_HEADER_SIZE];
			}
			XBitConverter.IntToBytes(packet, 0, MiscHelper.PACKET_FLAG);
			XBitConverter.IntToBytes(packet, 4, sequence);
			XBitConverter.ShortToBytes(packet, 8, what);
			XBitConverter.ShortToBytes(packet, 10, param1);
			XBitConverter.IntToBytes(packet, 12, param2);
			XBitConverter.IntToBytes(packet, 16, count);
			// The checksum covers bytes 0 to 21, so it is computed only after every other header
			// field has been written.
			short value = MiscHelper.CheckSum(packet, 0, 22);
			XBitConverter.ShortToBytes(packet, 22, value);
			return send(packet, 0, count + MiscHelper.PACKET_HEADER_SIZE);
		}

		protected virtual void OnPacketReceived(int sequence, short type, short what, int arg, byte[] buffer, int offset, int count)
		{
		}

		/// <summary>
		/// Does nothing unless ConnectTo succeeded. The header buffer is allocated once here and
		/// reused for every packet.
		/// </summary>
		public void StartReceiving()
		{
			if (_isConnected)
			{
				_recvHeadBuffer = new byte[MiscHelper.PACKET_HEADER_SIZE];
				_recvBuffer = _recvHeadBuffer;
				byte[] recvBuffer = new byte[_recvBufferSize];
				_recvThread = new Thread(delegate ()
				{
					int bytesRead;
					while (true)
					{
						try
						{
							if (!_tcpClient.Connected)
							{
								NLogHelper.LogInfo(LogModuleType.TRANSFERFILE, $"_tcpClient:{_tcpClient.Connected}");
								break;
							}
							// Plain TCP polls Available every 500 ms instead of blocking in Read.
							// The TLS path skips this check and blocks in Read.
							if (!_isPrivate && _tcpClient.Available <= 0)
							{
								Thread.Sleep(500);
								continue;
							}
							bytesRead = 0;
							if (_isPrivate)
							{
								bytesRead = ((_sslStream == null) ? (-1) : _sslStream.Read(recvBuffer, 0, _recvBufferSize));
								
							}
							else
							{
								bytesRead = _tcpClient.GetStream().Read(recvBuffer, 0, _recvBufferSize);
							}
							// A positive read goes to the parser. A read of 0 means the peer
							// closed, and -1 (no TLS stream) also ends the loop. Every exit,
							// including an exception, falls through to OnDisconnected.
							if (bytesRead > 0)
							{
								OnReceived(recvBuffer, 0, bytesRead);
								continue;
							}
							if (bytesRead == 0)
							{
								NLogHelper.LogInfo(LogModuleType.TRANSFERFILE, "the session elegently quit.");
								break;
							}
							NLogHelper.LogInfo(LogModuleType.TRANSFERFILE, "the session crudely quit.");
							break;
						}
						catch (Exception ex)
						{
							NLogHelper.LogInfo(LogModuleType.TRANSFERFILE, "TcpSession Exception:" + ex.Message + ";" + ex.StackTrace);
							break;
						}
					}
					OnDisconnected();
				});
				_recvThread.Start();
			}
		}

		protected void OnReceived(byte[] buffer, int offset, int count)
		{
			recvProc(buffer, offset, count);
		}

		/// <summary>
		/// Walks the received bytes in chunks of at most _needSize, so one read can complete
		/// several packets or only part of one. For example, with header size H and a 5-byte
		/// payload, a read of H+5 bytes becomes an H-byte header chunk and then a 5-byte payload
		/// chunk that triggers OnPacketReceived. Returns the number of bytes consumed.
		/// </summary>
		private int recvProc(byte[] buffer, int offset, int count)
		{
			int consumed = 0;
			int remaining = 0;
			int copyLength = 0;
			int totalCount = count;
			try
			{
				while (count > 0)
				{
					remaining = totalCount - consumed;
					copyLength = ((_needSize <= remaining) ? _needSize : remaining);
					if (_recvBuffer != null)
					{
						Array.Copy(buffer, offset + consumed, _recvBuffer, _wrOffset, copyLength);
					}
					int chunkLength = ((count > _needSize) ? _needSize : count);
					consumed += chunkLength;
					_wrOffset += chunkLength;
					switch (_recvState)
					{
						case RecvState.RecvHeader:
							_needSize -= chunkLength;
							if (_needSize == 0 && _recvBuffer != null)
							{
								// Reads the header fields back at the same offsets SendPacket
								// writes them.
								short computedCheckSum = MiscHelper.CheckSum(_recvBuffer, 0, 22);
								short receivedCheckSum = BitConverter.ToInt16(_recvBuffer, 22);
								if (computedCheckSum == receivedCheckSum)
								{
									_sequence = BitConverter.ToInt32(_recvBuffer, 4);
									_type = BitConverter.ToInt16(_recvBuffer, 8);
									_what = BitConverter.ToInt16(_recvBuffer, 10);
									_arg = BitConverter.ToInt32(_recvBuffer, 12);
									_dataLen = BitConverter.ToInt32(_recvBuffer, 16);
									// A payload length above PACKET_DATA_MAX_SIZE closes the
									// connection and stops parsing this read.
									if (_dataLen > 0)
									{
										if (_dataLen > MiscHelper.PACKET_DATA_MAX_SIZE)
										{
											NLogHelper.LogInfo(LogModuleType.TRANSFERFILE, "UDSProtocol::rcvProc() _dataLen bugs:" + _dataLen);
											Close();
											return consumed;
										}
										_wrOffset = 0;
										_needSize = _dataLen;
										_recvState = RecvState.RecvData;
										_recvBuffer = new byte[_dataLen];
										break;
									}
									// Header-only packet: resets for the next header and delivers
									// the packet with a null buffer.
									_needSize = MiscHelper.PACKET_HEADER_SIZE;
									_wrOffset = 0;
									_recvBuffer = _recvHeadBuffer;
									OnPacketReceived(_sequence, _type, _what, _arg, null, 0, 0);
								}
								else
								{
									// On a checksum mismatch the header is dropped and the
									// following bytes are read as a fresh header.
									NLogHelper.LogInfo(LogModuleType.TRANSFERFILE, $"recvProc header check failed:{computedCheckSum};{receivedCheckSum};{_tcpClient.ToString()}");
									_needSize = MiscHelper.PACKET_HEADER_SIZE;
									_wrOffset = 0;
								}
							}
							break;
						case RecvState.RecvData:
							_needSize -= chunkLength;
							if (_needSize != 0)
							{
								break;
							}
							// Each payload gets a new array, so the buffer handed to
							// OnPacketReceived is never overwritten by later packets.
							OnPacketReceived(_sequence, _type, _what, _arg, _recvBuffer, 0, _dataLen);
							_recvBuffer = _recvHeadBuffer;
							_needSize = MiscHelper.PACKET_HEADER_SIZE;
							_wrOffset = 0;
							_recvState = RecvState.RecvHeader;
							break;
						default:
							NLogHelper.LogInfo(LogModuleType.TRANSFERFILE, "UDSProtocol::rcvProc() default case shouldn't happened.\n");
							break;
					}
					count -= chunkLength;
				}
			}
			catch (Exception ex)
			{
				NLogHelper.LogInfo(LogModuleType.TRANSFERFILE, $"recvProc Exception:{ex.Message};{ex.StackTrace};");
			}
			return consumed;
		}

		/// <summary>
		/// Closes the socket only; the SslStream and the receive thread are not touched here.
		/// </summary>
		public void Close()
		{
			if (_tcpClient != null)
			{
				_tcpClient.Close();
			}
		}

		protected virtual void OnDisconnected()
		{
		}

		protected virtual void OnConnected()
		{
		}
	}

}
