/*
 * Wraps one CouldHttpHelper made per instance to fetch an RcfgxResponseV2 from a server URL,
 * download a URL into a file path, and build cache file paths under a fixed media name.
 */
using Newtonsoft.Json;
using PingBoss;
using PingBoss.Mode;
using Config;

namespace Brireria.Bll.PingBoss
{
    public class PingBossServer
    {
        private readonly CouldHttpHelper _couldHelper;
        /// <summary>
        /// Passed as the media name on each GetTempFilePath call, so temp paths share one cache
        /// folder name.
        /// </summary>
        private const string _mediaName = "CouldFile";

        public PingBossServer()
        {
            _couldHelper = new CouldHttpHelper();
        }
        public RcfgxResponseV2? GetRcfgxResponseNew(string serverUrl)
        {
            return _couldHelper.GetObjectResponse<RcfgxResponseV2>(serverUrl, "");
        }
        public bool DownLoadResponse(string desFilePath, string url)
        {
            return _couldHelper.DownLoadResponse(desFilePath, url);
        }
        public string GetTempFilePath(string fileName)
        {
            return CommonFolderHelper.GetCachePath(fileName, _mediaName);
        }
    }
}
