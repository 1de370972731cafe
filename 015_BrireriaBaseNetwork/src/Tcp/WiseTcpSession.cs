/*
 * Adds a request, post and response layer on top of TcpSession. Each send method calls SendPacket
 * with a fixed type code. Incoming packets are dispatched on that same code to the matching
 * overridable handler, and packets with any other type code are dropped.
 */
namespace Brireria.Base.Network.Tcp
{
	public class WiseTcpSession : TcpSession
	{
		private const short WHAT_REQUEST = 21073;

		private const short WHAT_POST = 20559;

		private const short WHAT_REPONSE = 21072;

		public WiseTcpSession(bool isPrivate)
			: base(isPrivate)
		{
		}

		/// <summary>
		/// Sealed, so subclasses can hook only the three handlers. The header's type field picks
		/// the handler, and buffer is null for packets that carry no payload.
		/// </summary>
		protected sealed override void OnPacketReceived(int sequence, short type, short what, int arg, byte[] buffer, int offset, int count)
		{
			switch (type)
			{
			case WHAT_POST:
				OnPost(sequence, what, arg, buffer, offset, count);
				break;
			case WHAT_REPONSE:
				OnResponse(sequence, what, arg, buffer, offset, count);
				break;
			case WHAT_REQUEST:
				OnRequest(sequence, what, arg, buffer, offset, count);
				break;
			}
		}

		protected virtual void OnResponse(int sequence, short what, int param, byte[] buffer, int offset, int count)
		{
		}

		protected virtual void OnPost(int sequence, short what, int param, byte[] buffer, int offset, int count)
		{
		}

		protected virtual void OnRequest(int sequence, short what, int param, byte[] buffer, int offset, int count)
		{
		}

		/// <summary>
		/// Every send returns SendPacket's result: the byte count written, or -1 on failure. The
		/// overloads without a buffer send a header-only packet.
		/// </summary>
		public int Request(int sequence, short what, int arg1)
		{
			return SendPacket(sequence, WHAT_REQUEST, what, arg1, null, 0, 0);
		}

		public int Request(int sequence, short what, int arg1, byte[] buffer, int offset, int count)
		{
			return SendPacket(sequence, WHAT_REQUEST, what, arg1, buffer, offset, count);
		}

		public int Post(int sequence, short what, int arg1)
		{
			return SendPacket(sequence, WHAT_POST, what, arg1, null, 0, 0);
		}

		public int Post(int sequence, short what, int arg1, byte[] buffer, int offset, int count)
		{
			return SendPacket(sequence, WHAT_POST, what, arg1, buffer, offset, count);
		}

		public int Response(int sequence, short what, int arg1)
		{
			return SendPacket(sequence, WHAT_REPONSE, what, arg1, null, 0, 0);
		}

		public int Response(int sequence, short what, int arg1, byte[] buffer, int offset, int count)
		{
			return SendPacket(sequence, WHAT_REPONSE, what, arg1, buffer, offset, count);
		}
	}

}
