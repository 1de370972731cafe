namespace Brireria.Core.Device.Models.Publish
{
    /// <summary>
    /// 节目传输错误类型
    /// </summary>
    public enum ProgramRunningErrorType
    {
        /// <summary>
        /// 节目异常
        /// </summary>
        ProgramException = -1,

        /// <summary>
        /// 节目超载
        /// </summary>
        Overloading = -2,

        /// <summary>
        /// 转码失败
        /// </summary>
        TranscodingFailed = -3,

        /// <summary>
        /// 转码终止
        /// </summary>
        CancelTranscoding = -4,

        /// <summary>
        /// All values are negative from -1 to -8, so a zero or positive code never maps to a
        /// member.
        /// </summary>
        FileDoesNotExist = -5,

        TimeOut = -6,

        DeviceStorageSpace = -7,

        /// <summary>
        /// Casting an unlisted negative number yields an unnamed value rather than an error.
        /// </summary>
        CancelPublish = -8
    }

}
