namespace Brireria.Base.Network.Tcp
{
	/// <summary>
	/// Uses the header's type field to mark each packet as a request, post or response, and routes
	/// each kind to its own overridable handler.
	/// </summary>
	public class WiseTcpSession : TcpSession
	{
		private const short WHAT_REQUEST = 21073;

		private const short WHAT_POST = 20559;

		private const short WHAT_REPONSE = 21072;

		public WiseTcpSession(bool isPrivate)
			: base(isPrivate)
		{
		}

		protected sealed override void OnPacketReceived(int sequence, short type, short what, int arg, byte[] buffer, int offset, int count)
		{
			// Packets whose type matches none of the three constants are dropped without notice.
			switch (type)
			{
			case 20559:
				OnPost(sequence, what, arg, buffer, offset, count);
				break;
			case 21072:
				OnResponse(sequence, what, arg, buffer, offset, count);
				break;
			case 21073:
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

		public int Request(int sequence, short what, int arg1)
		{
			// The kind goes in the type slot at offset 8 and what at offset 10, matching how
			// TcpSession reads the header back.
			return SendPacket(sequence, 21073, what, arg1, null, 0, 0);
		}

		public int Request(int sequence, short what, int arg1, byte[] buffer, int offset, int count)
		{
			return SendPacket(sequence, 21073, what, arg1, buffer, offset, count);
		}

		public int Post(int sequence, short what, int arg1)
		{
			return SendPacket(sequence, 20559, what, arg1, null, 0, 0);
		}

		public int Post(int sequence, short what, int arg1, byte[] buffer, int offset, int count)
		{
			return SendPacket(sequence, 20559, what, arg1, buffer, offset, count);
		}

		public int Response(int sequence, short what, int arg1)
		{
			return SendPacket(sequence, 21072, what, arg1, null, 0, 0);
		}

		public int Response(int sequence, short what, int arg1, byte[] buffer, int offset, int count)
		{
			return SendPacket(sequence, 21072, what, arg1, buffer, offset, count);
		}
	}

}
