using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Brireria.Base.Uitls;
using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Model.Device;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Overspec;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.qt.widgets;
using Config;
using MediaToolkit;
using MediaToolkit.Model;
using Newtonsoft.Json;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The editor's canvas and the publish's over-spec check call native libraries
    /// (apppreviewcore, cbbofspecmedia); these run the program's side of them on this machine.
    /// </summary>
    [Collection(nameof(ProgramCoreTests))]
    public class PreviewAndOverspecTests
    {
        private readonly string _dir = Directory.CreateTempSubdirectory().FullName;

        public PreviewAndOverspecTests() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dir);

        /// <summary>A short test video made with Debian's ffmpeg.</summary>
        internal static string MakeVideo(string folder, string size)
        {
            var path = Path.Combine(folder, $"clip{size}.mp4");
            using var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", $"-v error -y -f lavfi -i testsrc=size={size}:rate=25 -t 2 -pix_fmt yuv420p \"{path}\"") { UseShellExecute = false })!;
            ffmpeg.WaitForExit();
            Assert.True(File.Exists(path), "ffmpeg made no video");
            return path;
        }

        /// <summary>A video's duration as a video widget gets it (FileHelper, through MediaToolkit's ffmpeg).</summary>
        [Fact]
        public void VideoDurationIsReadFromTheFile()
        {
            Assert.InRange(FileHelper.GetFileDuration(MakeVideo(_dir, "320x180")).TotalMilliseconds, 1900, 2100);
        }

        /// <summary>
        /// The editor's scene load (PlayListEditViewModel.InitSceneDataImpl, AddWidgetContainerPreview):
        /// the container limit, then one preview per widget, whose native id is read back as a Guid.
        /// </summary>
        [Fact]
        public void SceneLoadBuildsItsWidgetPreviews()
        {
            Assert.Equal(0, RtPreviewDll.SetContainerMaxWidget(999));
            var text = new WidgetData { Type = "ARCH_TEXT", Uuid = Guid.NewGuid(), Duration = 5000, Layout = new Layout { x = "0", y = "0", width = "100", height = "50" } };
            var container = new WidgetContainerData { Uuid = Guid.NewGuid(), Layout = text.Layout, Contents = new Contents { Widgets = new ObservableCollection<WidgetData> { text } } };
            var containerPreview = new ContainerPreview(container, false);

            var preview = new TextWidgetPreview(containerPreview.GetId(), text);
            PreviewManager.Instance.AddWidgetPreview(text.Uuid.ToString(), preview);

            Assert.True(Guid.TryParse(Marshal.PtrToStringAnsi(preview.GetId()), out _));
            Assert.Same(preview, PreviewManager.Instance.GetWidgetPreview(text.Uuid.ToString()));
            var image = Path.Combine(_dir, "widget.png");
            Assert.True(preview.GrabWidgetImage(image));
            Assert.True(File.Exists(image));
            Assert.True(WidgetPreviewBase.RemoveWidgetById(Marshal.PtrToStringAnsi(preview.GetId())));
        }

        /// <summary>
        /// A video above the limits the media metadata gives is found over spec and transcoded down
        /// to them before it is published (OverspecManager.VideoTranscodingProtocolConversion).
        /// </summary>
        [Fact]
        public void VideoAboveTheLimitsIsTranscodedDownToThem()
        {
            var limits = "{\"targetSpecInfo\":[{\"platform\":\"standin\",\"maxWidth\":\"320\",\"maxHeight\":\"180\"}]}";
            FileManager.WriteToFileWithBase64(CommonFolderHelper.GetConfigPath("MediaMetadata.cfg", "ConfigFiles"),
                JsonConvert.SerializeObject(new { version = "1.0.0", configJson = limits }));
            var video = new WidgetData { Type = "VIDEO", Name = "clip", Uuid = Guid.NewGuid(), OriginalDataSource = MakeVideo(_dir, "640x360") };
            var program = new PlayListData
            {
                Name = "v", Uuid = Guid.NewGuid().ToString(), Width = 640, Height = 360,
                SceneItems = { new SceneData { Page = new PageData { WidgetContainers = new ObservableCollection<WidgetContainerData>
                    { new WidgetContainerData { Contents = new Contents { Widgets = new ObservableCollection<WidgetData> { video } } } } } } }
            };

            var errorMsg = "";

            var result = new OverspecManager().VideoTranscodingProtocolConversion(new List<PlayListData> { program },
                new DeviceModel { Sn = "SN1", Platform = "standin", MaxWidth = 4096 }, new CancellationTokenSource(), (_, _) => { }, ref errorMsg);

            Assert.Equal(OverspecManager.OverSpecCode.Success, result);
            Assert.StartsWith(CommonFolderHelper.GetVideoConvertPath("", false), video.OriginalDataSource);
            // ImageHelper (the program's own reader) loads WPF types; its ffmpeg engine reads the size.
            var converted = new MediaFile { Filename = video.OriginalDataSource };
            new Engine().GetMetadata(converted);
            Assert.Equal("320x180", converted.Metadata.VideoData.FrameSize);
        }
    }
}
