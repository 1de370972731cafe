/*
 * Obtains a media file's duration as an h:mm:ss style string and stores it in _songTime. The value
 * comes either from the Windows shell details for the file or from the stderr output of a bundled
 * ffmpeg. Both getters return the same instance for chaining. ConverteToMillSecond and ToString
 * rely on one of them having set the value first, since _songTime starts as null.
 */
using Shell32;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace Brireria.Base.Utils.Helper
{
    /// <summary>
    /// 音频文件助手
    /// </summary>
    public class AudioHelper
    {
        private string _songTime;

        /// <summary>
        /// 获取音频文件的时长，适用于mp3格式
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns></returns>
        public AudioHelper GetMP3Duration(string filePath)
        {
            var dir = Path.GetDirectoryName(filePath);
            var file = Path.GetFileName(filePath);
            Folder folder = new ShellClass().NameSpace(dir);
            FolderItem folderitem = folder.ParseName(file);
            // Column -1 asks the shell for the item's info-tip text. The regex keeps the first
            // time of the form d:dd:dd, so only single-digit hours match, and no match leaves an
            // empty string.
            _songTime = Regex.Match(folder.GetDetailsOf(folderitem, -1), @"\d:\d{2}:\d{2}").Value;
            return this;
        }

        /// <summary>
        /// 转换为毫秒
        /// </summary>
        public int ConverteToMillSecond()
        {
            var times = _songTime.Split(':');
            // For "1:02:03" this gives (3600 + 120 + 3) * 1000 = 3723000.
            return (Convert.ToInt32(times[0]) * 60 * 60 + Convert.ToInt32(times[1]) * 60 + Convert.ToInt32((times[2]))) *
                   1000;
        }

        public override string ToString()
        {
            return _songTime;
        }

        /// <summary>
        /// 获取多媒体文件时长
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public AudioHelper GetMP3DurationByffmpeg(string filePath)
        {
            using (Process p = new Process())
            {
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.ErrorDialog = false;
                p.StartInfo.RedirectStandardError = true;
                //ffmeg从环境变量里取的话对命令行java的支持不好
                p.StartInfo.FileName = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath,
                    @"VideoConverter\ffmpeg.exe");
                p.StartInfo.ArgumentList.Add("-i");
                p.StartInfo.ArgumentList.Add(filePath);
                p.Start();
                StreamReader reader = p.StandardError;
                // The wait is capped at 1000 ms, and ReadToEnd then reads the rest of stderr.
                p.WaitForExit(1000);
                string end = reader.ReadToEnd();
                if (!string.IsNullOrEmpty(end))
                {
                    // Takes the eight characters after "Duration: ", so "Duration: 00:03:25.40"
                    // yields "00:03:25" and the fraction is dropped.
                    end = end.Substring((end.IndexOf("Duration: ") + "Duration: ".Length), "00:00:00".Length);
                    _songTime = end;
                }
            }

            return this;
        }
    }
}
