/*
 * Declares publishing files to a device. Publish takes the file list and request, reports progress
 * through ProgressCallback and the final outcome through RequestCallback, and accepts an optional
 * CancellationTokenSource. The integer constants are the result codes.
 */
using brireria.Core.Device.Model.Publish;
using Brireria.Core.TaskCenter;
using brireria.Core.Device.Model.Protocol;

namespace brireria.Core.Device.Control.Publish
{
	public delegate void ProgressCallback(CustomTaskStatus taskStatus, double progress);

	public delegate void RequestCallback(ResultData<string> resultData);

	public interface IPublishRepository
	{
		void Publish(ProgressCallback progressCallback,
			RequestCallback requestCallback,
			List<FileDetailInfo> fileDetailInfos,
			BasePublishRequest basePublishRequest,
			CancellationTokenSource cancellationTokenSource = null);

		/// <summary>
		/// The only negative code; 0 means success, 1 means still publishing, and 2 to 10 mark
		/// cancellation or specific failures.
		/// </summary>
		public const int PARAMETER_VERIFICATION_FAILED = -1;

		public const int SUCCESS = 0;
		public const int PUBLISHING = 1;

		public const int CANCEL = 2;

		public const int START_TRANSFER_ERROR = 3;

		public const int END_TRANSFER_ERROR = 4;

		public const int FILE_CHECK_ERROR = 5;

		public const int FILE_TRANSFER_ERROR = 6;

		public const int INSUFFICIENT_STORAGE_SPACE = 7;

		public const int GET_FONT_FAIL = 8;

		public const int UPLOAD_FONT_FAIL = 9;

		public const int OVER_SPEC = 10;
	}
}
