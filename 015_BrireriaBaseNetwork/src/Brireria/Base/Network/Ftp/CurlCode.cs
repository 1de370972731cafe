namespace Brireria.Base.Network.Ftp
{
    /// <summary>
    /// libcurl result codes (CURLcode) that the code checks for; other codes keep their numeric
    /// value.
    /// </summary>
    public enum CurlCode
    {
        Ok = 0,
        UnsupportedProtocol = 1,
        /// <summary>
        /// CURLE_REMOTE_ACCESS_DENIED
        /// </summary>
        FtpAccessDenied = 9,
        PartialFile = 18,
        /// <summary>
        /// CURLE_UNKNOWN_OPTION
        /// </summary>
        UnknownTelnetOption = 48,
        /// <summary>
        /// CURLE_REMOTE_FILE_NOT_FOUND
        /// </summary>
        FileNotExist = 78
    }
}
