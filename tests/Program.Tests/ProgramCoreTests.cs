using System.Collections.ObjectModel;
using System.Globalization;
using brireria.Core.Device.Model.Device;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program;
using Brireria.Core.Program.Convert;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.Table;
using Brireria.Core.Program.ProgramCheck;
using Brireria.Core.Program.ProgramCheck.Models;
using Brireria.Core.ProgramImport.Common;
using Newtonsoft.Json.Linq;
using Xunit;
using FileInfo = brireria.Core.Device.Model.Publish.FileInfo;

namespace Program.Tests
{
    [CollectionDefinition(nameof(ProgramCoreTests), DisableParallelization = true)]
    public class ProgramCoreCollection
    {
    }

    /// <summary>
    /// Classes holding WPF types (ScheduleData, colorful text) cannot load here, so the whole-program
    /// ToJson and the schedule publish are covered through the steps beneath them.
    /// </summary>
    [Collection(nameof(ProgramCoreTests))]
    public class ProgramCoreTests
    {
        private readonly string _dir = Directory.CreateTempSubdirectory().FullName;

        public ProgramCoreTests() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dir);

        private static WidgetContainerData Container(string type, object metadata, string x, string file = null) => new WidgetContainerData
        {
            Name = type,
            Layout = new Layout { x = x, y = "0", width = "100", height = "50" },
            Contents = new Contents { Widgets = new ObservableCollection<WidgetData> { new WidgetData { Name = type, Type = type, Metadata = metadata, Duration = 10000, OriginalDataSource = file, DataSource = file == null ? null : "abc.png" } } }
        };

        private PlayListData NewProgram(string image) => new PlayListData
        {
            Name = "p1", Uuid = Guid.NewGuid().ToString(), Width = 400, Height = 100,
            SceneItems = { new SceneData { Page = new PageData { WidgetContainers = new ObservableCollection<WidgetContainerData>
            {
                Container(MediaTypeEnum.SingleLineText.ToString(), JObject.Parse("{\"text\":\"hi\"}"), "0"),
                Container(MediaTypeEnum.PICTURE.ToString(), null, "100", image),
                Container(MediaTypeEnum.DIGITAL_CLOCK.ToString(), JObject.Parse("{\"zone\":\"Asia/Shanghai\"}"), "200"),
            } } } }
        };

        [Fact]
        public void ProgramConvertsToTerminalJsonAndReadsBack()
        {
            var image = Path.Combine(_dir, "a.png");
            File.WriteAllBytes(image, new byte[] { 1, 2, 3 });
            var convert = ConvertProtocolFactory.CreateProtocolConvert(ProtocolType.Normal);
            var converted = convert.ConvertPlaylist(NewProgram(image), new DeviceModel { Sn = "SN1", MaxWidth = 1920 });
            var planlist = convert.ConvertPlanlist([], [convert.ConvertPlaySolution()], [converted], [], [], [], "p1", new List<FileInfo>());

            var planPath = new ConvertToJsonFile().ExportConvertProtocolToFile(planlist, _dir);

            var plan = JObject.Parse(File.ReadAllText(planPath));
            var playlistText = File.ReadAllText(Path.Combine(_dir, "playlist0.json"));
            Assert.Equal("playlist0.json", (string)plan["playlists"][0]["fileName"]);
            Assert.Equal(FileManager.GetMD5WithString(playlistText), (string)plan["playlists"][0]["md5"]);
            Assert.True(File.Exists(Path.Combine(_dir, "play_solution.json")));
            var containers = JObject.Parse(playlistText)["sceneItems"][0]["page"]["widgetContainers"];
            Assert.Equal(new[] { "SingleLineText", "PICTURE", "DIGITAL_CLOCK" }, containers.Select(c => (string)c["contents"]["widgets"][0]["type"]));
            Assert.Equal(new[] { "0%", "25%", "50%" }, containers.Select(c => (string)c["layout"]["x"]));
            Assert.Equal("Asia/Shanghai", (string)containers[2]["contents"]["widgets"][0]["metadata"]["zone"]);
        }

        [Fact]
        public void ConversionStoresRebuiltContainersAndLeavesTheProgramUnchanged()
        {
            var program = NewProgram(null);
            var table = new TableInfo();
            table.Content.DisplayStyle.PageSwitchAttributes.RemainDuration = 5000;
            program.SceneItems[0].Page.Widgets.Add(new WidgetData { Name = "t", Type = MediaTypeEnum.TABLE.ToString(), Metadata = table, Duration = 10000, Layout = new Layout { x = "300", y = "0", width = "100", height = "50" } });
            var convert = ConvertProtocolFactory.CreateProtocolConvert(ProtocolType.Normal);
            var device = new DeviceModel { Sn = "SN1", MaxWidth = 1920 };

            convert.ConvertPlaylist(program, device);
            var containers = convert.ConvertPlaylist(program, device).SceneItems[0].Page.WidgetContainers;

            Assert.Equal(new[] { 100000, 100001, 100002, 100003 }, containers.Select(c => c.Id));
            Assert.All(containers, c => Assert.Equal("ORDER", c.PickPolicy));
            Assert.Equal(5000, table.Content.DisplayStyle.PageSwitchAttributes.RemainDuration);
            Assert.Equal(5, containers[3].Contents.Widgets[0].GetMetadata<TableInfo>().Content.DisplayStyle.PageSwitchAttributes.RemainDuration);
        }

        [Fact]
        public void PublishListsTheFilesAfterAWidgetWithoutDataSource()
        {
            var media = new List<DesUnit>();

            BaseConvertProtocol.Convert_Widgets([new WidgetData { Type = "VIDEO", OriginalDataSource = "/x/a.mp4" }, new WidgetData { Type = "VIDEO", OriginalDataSource = "/x/b.mp4", DataSource = "b.mp4" }], ref media);

            Assert.Equal("b.mp4", Assert.Single(media).FileName);
        }

        [Fact]
        public void ProgramCheckReportsEmptyPageEmptyWindowAndMissingMedia()
        {
            var program = NewProgram(Path.Combine(_dir, "missing.png"));
            program.SceneItems[0].Page.WidgetContainers.Add(new WidgetContainerData { Contents = new Contents() });
            program.SceneItems.Add(new SceneData { Page = new PageData() });
            var errors = new ObservableCollection<PageErrorData>();
            var check = ProgramCheckManager.GetInstance();

            check.GetPlayListEmpty(program, errors, null, null);
            check.GetMediaNotExsit(program, errors, null, null);

            Assert.Equal(new[] { PublishErrorType.WidgetExistEmpty, PublishErrorType.MediaNotExist }, errors[0].Errors.Select(e => e.PublishErrorType));
            Assert.Equal("abc.png", errors[0].Errors[1].ErrorDataLists.Single().FileName);
            Assert.Equal(PublishErrorType.PageExistEmpty, errors[1].Errors.Single().PublishErrorType);
        }

        [Fact]
        public void ScheduleRelationsLeadToTheirPlaylists()
        {
            var program = NewProgram(null);
            var schedule = Guid.NewGuid().ToString();
            Assert.True(PlayListManager.Instance.AddPlayList(program));
            Assert.True(Schedule2PlaylistManager.Instance.AddData(new Schedule2Playlist { Uuid = Guid.NewGuid().ToString(), ScheduleUuid = schedule, PlaylistUuid = program.Uuid, ConstraintStartTime = "08:00:00" }));
            Assert.True(Schedule2PlaylistManager.Instance.AddData(new Schedule2Playlist { Uuid = Guid.NewGuid().ToString(), ScheduleUuid = "other", PlaylistUuid = program.Uuid }));

            var relation = Assert.Single(Schedule2PlaylistManager.Instance.QueryScheduleRelationsByScheduleUuid(schedule));

            Assert.Equal("08:00:00", relation.ConstraintStartTime);
            var playList = PlayListManager.Instance.QueryPlayList(relation.PlaylistUuid);
            Assert.Equal(3, playList.SceneItems.Single().Page.WidgetContainers.Count);
        }

        [Fact]
        public void ImportTurnsTerminalProgramBackIntoLocalProgram()
        {
            var playList = iJsonConvert.DeserializeObject<PlayListData>("""
                {"uuid":"u1","name":"p1","width":400,"height":100,"sceneItems":[{"page":{"widgetContainers":[
                 {"layout":{"x":"25%","y":"0%","width":"25%","height":"50%"},"contents":{"widgets":[{"type":"PICTURE","duration":10,"dataSource":"abc.png","originalDataSource":"/x/abc.png"}]}},
                 {"layout":{"x":"0%","y":"0%","width":"25%","height":"50%"},"contents":{"widgets":[]}}]}}]}
                """);

            var media = ImportProgram.GetMediaFiles(playList);

            var unit = Assert.Single(media);
            Assert.Equal((DesUnitType.Media, "abc", "abc.png"), (unit.DesType, unit.Md5, unit.FileName));
            var container = Assert.Single(playList.SceneItems.Single().Page.WidgetContainers);
            Assert.Equal(("100", "50"), (container.Layout.x, container.Layout.height));
            var widget = container.Contents.Widgets.Single();
            Assert.Equal((10000L, unit.Url), ((long)widget.Duration, widget.OriginalDataSource));
            Assert.Equal("10000", playList.Duration);
        }

        [Fact]
        public void ImportReadsFractionalPercentInCommaCulture()
        {
            var saved = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                var layout = new Layout();
                layout.SetxyzwhPercent(400, 100, "12.5%", "0%", "12,5%", "50%");
                Assert.Equal(("50", "50"), (layout.x, layout.width));
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
        }
    }
}
