/*
 * Checks for a newer build of the application and installs a downloaded package. CheckUpdate reads
 * a local JSON config, picks a description file by release channel, queries it over HTTPS and
 * reports the result through the callback. It returns the interval the caller should wait before
 * the next check. InstallAppAndReboot extracts the executables from a downloaded zip into a folder
 * beside it and starts the one it finds as an elevated, silent setup.
 */
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;
using Config;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Brireria.Base.Log;
using Brireria.Base.Network.Http.Interface;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Base.Uitls;
using Brireria.Bll.Model.CheckUpdate;

namespace Brireria.Bll.Software.CheckUpdate
{
    public class CheckUpdateService : NormalSingleton<CheckUpdateService>
    {
        private UpdateConfig? GetUpdateConfig()
        {
  
            // Reads SoftwareConfig.json from the Config folder under the startup path; null or
            // empty content returns null before any deserialisation.
            string updateConfigPath = CommonFolderHelper.GetStartupPath("SoftwareConfig.json", "Config");
            string content = FileManager.StringFromFile(updateConfigPath);
            if (string.IsNullOrEmpty(content))
            {
                return null;
            }
            return iJsonConvert.DeserializeObject<UpdateConfig>(content);
        }

        const string CheckUpdateOnlinePath = "ViplexExpressV4.0/ProductUpgradeDescription.json";

        const string CheckUpdateBetaPath = "ViPlexExpressBeta/ProductUpgradeDescription.json";
        public async Task<int> CheckUpdate(Action<ResultData<CheckUpdateResult>> callback)
        {
            // Reads the config on the thread pool, so the file read does not block the calling
            // thread.
            var updateConfig = await Task.Run(GetUpdateConfig);
            if (updateConfig == null)
            {
                callback(ResultData<CheckUpdateResult>.Error(CheckUpdateResult.ErrorCodeConfigNull, "update config null"));
                // Without a config, the callback gets an error and 1440 is returned as the next
                // interval.
                return 1440;
            }
            else
            {
                // Builds whose VersionName contains CTM (case-sensitive) skip the network; the
                // callback gets a success result built from the app's own type and version values.
                if (Config.CommonAppConfig.VersionName.Contains("CTM"))
                {
                    callback(ResultData<CheckUpdateResult>.Success(new CheckUpdateResult()
                    {
                        ProductType = Config.CommonAppConfig.DefaultAppDataFolderName,
                        ProductModel = Config.CommonAppConfig.DefaultAppDataFolderName,
                        ProductVersion = Config.CommonAppConfig.VersionName,
                        UpgradeDescription = new UGDescription(),
                        Md5 = "00000000000000000000",
                        Size = "10240",
                        DownloadAddress = "",
                        AnnexesDescription = new AnnexesDescription()
                        {
                            VersionName = Config.CommonAppConfig.VersionName,
                            VersionCode = Config.CommonAppConfig.VersionCode.ToString()
                        }
                    }));
                    // Returns CheckCycle from the config when it is set, otherwise 1440.
                    return updateConfig.CheckCycle ?? 1440;
                }
                var checkUpdateHostAddress = updateConfig.UpdateUrl;
                // A slash is added when missing so that host and path join correctly, e.g. host
                // becomes host/ and then host/ followed by the description path. A null UpdateUrl
                // leaves the URL starting with the path alone.
                if (checkUpdateHostAddress != null && !checkUpdateHostAddress.EndsWith("/"))
                {
                    checkUpdateHostAddress += "/";
                }
                // A VersionName containing Beta, in any letter case, selects the beta description
                // path; every other build uses the online path.
                var updateDescriptionPath = Config.CommonAppConfig.VersionName.Contains("Beta", StringComparison.OrdinalIgnoreCase) ? CheckUpdateBetaPath : CheckUpdateOnlinePath;
                // The seconds since the Unix epoch are appended as the query string, so each
                // request URL differs from the previous one.
                string url =$"{checkUpdateHostAddress}{updateDescriptionPath}?{Convert.ToInt64(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds)}";
                // The response handler turns HTTP 200 with a body into success and anything else
                // into an error carrying the response code and message. The callback is called
                // from this handler, not in this method's own flow.
                HttpsProtocol.Instance.GetAsync<CheckUpdateResult>(response =>
                {
                    if (response.Code == 200 && response.Data != null)
                    {
                        callback(ResultData<CheckUpdateResult>.Success(response.Data));
                    }
                    else
                    {
                        callback(ResultData<CheckUpdateResult>.Error(response.Code, response.Message?.ToString()));
                    }
                }, url, null);
                return updateConfig.CheckCycle ?? 1440;
            }
        }

        /// <summary>
        /// 安装程序并重启应用程序
        /// </summary>
        /// <returns></returns>
        public void InstallAppAndReboot(string zipFilePath)
        {
            // If extraction fails, the zip is deleted and a ZipException is thrown to the caller,
            // and no installer is started.
            string promptFolder = UnpackZip(zipFilePath);
            if (string.IsNullOrEmpty(promptFolder))
            {
                string failedMessage = $"unzip file {zipFilePath} failed";
                FileHelper.TryDeleteFile(zipFilePath);
                throw new ICSharpCode.SharpZipLib.Zip.ZipException(failedMessage);
            }

            var setupProcess = new Process();
            // Prepare the process to run
            ProcessStartInfo start = new ProcessStartInfo();
            // Enter the executable to run, including the complete path
            start.FileName = promptFolder;
            // Runs the installer silently with message boxes suppressed. The runas verb asks for
            // elevation, which .NET only honours when UseShellExecute is true.
            start.Arguments = "/silent /suppressmsgboxes";
            start.Verb = "runas";
            start.UseShellExecute = true;
            start.WorkingDirectory = Path.GetDirectoryName(promptFolder);
            setupProcess.StartInfo = start;
            // The process is started but not waited on, so the method returns while setup is still
            // running.
            setupProcess.Start();
        }

        /// <summary>
        /// 解压文件，返回解压后的安装程序文件路径。
        /// </summary>
        /// <param name="zipFilePath"></param>
        /// <returns></returns>
        private string UnpackZip(string zipFilePath)
        {
            string zipFileName = Path.GetFileNameWithoutExtension(zipFilePath);
            // Extracts into a folder named after the zip, in the zip's own directory; for example,
            // dl\pkg.zip goes to dl\pkg. The cache folder is used only when the zip path has no
            // directory.
            string unzipFolderPath = Path.Combine(Path.GetDirectoryName(zipFilePath) ?? CommonFolderHelper.GetCachePath("", "SoftWareUpdate"), zipFileName);
            DirectoryInfo directory = new DirectoryInfo(unzipFolderPath);
            if (directory.Exists)
            {
                // Any old extraction folder is deleted first; if deletion fails, the error is only
                // logged and extraction goes ahead on top of it.
                try
                {
                    directory.Delete(true);
                }
                catch (Exception ex)
                {
                    NLogHelper.LogError("FileHelper.UnzipFile Folder delete error", ex);
                }
            }

            using (var file = new FileStream(zipFilePath, FileMode.Open))
            {
                if (file == null)
                {
                    return null;
                }
                using (var zipArchive = new ZipArchive(file, ZipArchiveMode.Read))
                {
                    if (zipArchive == null)
                    {
                        return null;
                    }
                    // The root gets a trailing separator so that the prefix check below cannot
                    // match a sibling folder such as pkg2.
                    string rootPath = Path.GetFullPath(unzipFolderPath);
                    if (!rootPath.EndsWith(Path.DirectorySeparatorChar))
                    {
                        rootPath += Path.DirectorySeparatorChar;
                    }
                    foreach (var entry in zipArchive.Entries)
                    {
                        // Only entries ending in .exe (case-sensitive) are extracted; every other
                        // file in the zip is skipped.
                        if (entry.FullName.EndsWith(".exe"))
                        {
                            string fileName = Path.GetFullPath(Path.Combine(rootPath, entry.FullName));
                            // An entry whose path resolves outside the extraction root stops the
                            // whole unpack and returns null.
                            if (!fileName.StartsWith(rootPath, StringComparison.OrdinalIgnoreCase))
                            {
                                return null;
                            }
                            string fileDirPath = Path.GetDirectoryName(fileName);
                            if (!Directory.Exists(fileDirPath))
                            {
                                Directory.CreateDirectory(fileDirPath);
                            }

                            // A failed entry extraction also stops the unpack and returns null.
                            if (!ZipHelper.ExtractZipEntry(entry, fileName))
                            {
                                return null;
                            }
                        }
                    }
                }
            }
            
            // GetFiles lists only the top level, so an .exe placed in a subfolder of the zip is
            // extracted but not returned. Which top-level .exe is returned depends on GetFiles
            // order.
            return directory.GetFiles().FirstOrDefault(x => x.FullName.EndsWith(".exe"))?.FullName;
        }
        
    }
}
