namespace Brireria.Base.Network.Ftp
{
    /// <summary>
    /// libcurl option ids (CURLoption): long options count from 0, pointers from 10000, functions
    /// from 20000 and curl_off_t values from 30000.
    /// </summary>
    public enum CurlOption
    {
        WriteData = 10001,
        Url = 10002,
        UserPwd = 10005,
        ReadData = 10009,
        ErrorBuffer = 10010,
        WriteFunction = 20011,
        ReadFunction = 20012,
        Timeout = 13,
        LowSpeedLimit = 19,
        LowSpeedTime = 20,
        Quote = 10028,
        Verbose = 41,
        NoProgress = 43,
        NoBody = 44,
        Upload = 46,
        /// <summary>
        /// CURLOPT_DIRLISTONLY
        /// </summary>
        FtpListOnly = 48,
        /// <summary>
        /// CURLOPT_APPEND
        /// </summary>
        FtpAppend = 50,
        ConnectTimeout = 78,
        DebugFunction = 20094,
        NoSignal = 99,
        FtpCreateMissingDirs = 110,
        InFileSizeLarge = 30115,
        CURLOPT_XFERINFOFUNCTION = 20219
    }
}
