/*
 * Defines numeric status codes as short constants, with OK as zero and each failure as a positive
 * value.
 */
namespace Brireria.Base.Network.Tcp
{
	public class StatusCode
	{

		/// <summary>
		/// Being const, these values are copied into calling code at compile time, so changing one
		/// requires rebuilding every caller.
		/// </summary>
		public const short OK = 0;

		public const short ERROR = 1;

		public const short ERR_NULL = 2;

		public const short ERR_INVALID_PARAM = 3;

		public const short ERR_TIMEOUT = 4;

		public const short ERR_IO_EXCEPTION = 5;

		public const short ERR_INTERRUPTED = 6;

		public const short ERR_INCOMPLETED = 7;

		public const short ERR_INCOMPLETED_SET = 8;

		public const short ERR_ALREADY_DONE = 9;

		public const short ERR_SECURITY = 10;

		public const short ERR_PERMISSION_DENIED = 11;

		public const short ERR_NOT_IMPLEMENTED = 12;

		public const short ERR_REMOTE_EXCEPTION = 13;

		/// <summary>
		/// Numbering jumps from 13 to 15; no constant here uses 14.
		/// </summary>
		public const short ERR_UNSUPPORTEDENCODING = 15;

		public const short ERR_JSON_EXCEPTION = 16;

		public const short ERR_FORBIDDEN = 17;

		public const short ERR_NO_SESSION = 18;

		public const short ERR_NOT_EXISTED = 19;

		public const short ERR_NO_SPACE = 20;

		public const short ERR_DATABASE_EXCEPTION = 21;

		public const short ERR_TOO_FREQUENTLY = 22;

		public const short ERR_ALREADY_EXISTED = 23;

		public const short ERR_VERIFY_FAILED = 24;

        public const short ERR_FTP_FAILED = 25;

    }
}
