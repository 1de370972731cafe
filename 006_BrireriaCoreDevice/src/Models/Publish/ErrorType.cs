using Brireria.Base.Network.Tcp;


namespace Brireria.Core.Device.Models.Publish
{
    /// <summary>
    /// Implicit values 0 to 2; the lowercase fileTransferError name matters wherever names are
    /// serialized.
    /// </summary>
    public enum ErrorType
    {
        /// <summary>
        /// 请求错误
        /// </summary>
        RequestError,
        /// <summary>
        /// 文件传输错误
        /// </summary>
        fileTransferError,
        /// <summary>
        /// 节目播放错误
        /// </summary>
        ProgramRunningError
    }

}
