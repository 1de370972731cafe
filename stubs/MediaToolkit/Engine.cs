// Stand-in for MediaToolkit.Engine: runs the ffmpeg executable (VideoConverter\ffmpeg.exe beside the
// program, else ffmpeg on PATH) and reads media facts from what ffmpeg prints.
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using MediaToolkit.Model;

namespace MediaToolkit
{
    public class Engine : IDisposable
    {
        private readonly string _ffmpegPath;

        public Engine()
        {
            var bundled = Path.Combine(AppContext.BaseDirectory, "VideoConverter",
                OperatingSystem.IsWindows() ? "ffmpeg.exe" : "ffmpeg");
            _ffmpegPath = File.Exists(bundled) ? bundled : "ffmpeg";
        }

        /// <summary>
        /// Fills inputFile.Metadata from "ffmpeg -i"; throws when the file is missing or ffmpeg cannot read it.
        /// </summary>
        public void GetMetadata(MediaFile inputFile)
        {
            if (!File.Exists(inputFile.Filename))
            {
                throw new FileNotFoundException("Input file not found", inputFile.Filename);
            }
            var output = Run(new[] { "-hide_banner", "-i", inputFile.Filename });
            var duration = Regex.Match(output, @"Duration: (\d+):(\d{2}):(\d{2}(?:\.\d+)?)");
            if (!duration.Success)
            {
                throw new InvalidOperationException("ffmpeg could not read " + inputFile.Filename + ": " + output.Trim());
            }
            var metadata = new Metadata
            {
                Duration = TimeSpan.FromHours(int.Parse(duration.Groups[1].Value))
                           + TimeSpan.FromMinutes(int.Parse(duration.Groups[2].Value))
                           + TimeSpan.FromSeconds(double.Parse(duration.Groups[3].Value, CultureInfo.InvariantCulture))
            };
            var frameSize = Regex.Match(output, @"Stream #.*?Video: .*?, (\d+x\d+)");
            if (frameSize.Success)
            {
                metadata.VideoData = new Metadata.Video { FrameSize = frameSize.Groups[1].Value };
            }
            inputFile.Metadata = metadata;
        }

        /// <summary>
        /// Runs ffmpeg with the given command line and waits for it to end.
        /// </summary>
        public void CustomCommand(string ffmpegCommand)
        {
            var startInfo = NewStartInfo();
            startInfo.Arguments = ffmpegCommand;
            Run(startInfo);
        }

        public void Dispose()
        {
        }

        private string Run(IEnumerable<string> arguments)
        {
            var startInfo = NewStartInfo();
            foreach (var argument in arguments)
            {
                startInfo.ArgumentList.Add(argument);
            }
            return Run(startInfo);
        }

        private ProcessStartInfo NewStartInfo()
        {
            return new ProcessStartInfo(_ffmpegPath)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardInput = true,
                RedirectStandardError = true,
                RedirectStandardOutput = true
            };
        }

        /// <summary>
        /// ffmpeg writes its report to stderr; it is returned whole once the process has ended.
        /// </summary>
        private static string Run(ProcessStartInfo startInfo)
        {
            using var process = Process.Start(startInfo)!;
            process.StandardInput.Close();
            var stdout = process.StandardOutput.ReadToEndAsync();
            var stderr = process.StandardError.ReadToEnd();
            process.WaitForExit();
            stdout.Wait();
            return stderr;
        }
    }
}
