using brireria.Core.Device.Model.Device;
using BLL.Program;
using Brireria.Bll.ProgramScheduleCommon;
using Brireria.Bll.Schedule;
using Brireria.Core.Program;
using Brireria.Core.Program.Convert;
using Brireria.Core.Program.DbAccess.DataAccess;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Entity;
using Brireria.Core.Program.Models.JsonModel;
using Newtonsoft.Json.Linq;
using Xunit;
using FileInfo = brireria.Core.Device.Model.Publish.FileInfo;

namespace Program.Tests
{
    /// <summary>
    /// The schedule editor beneath its screen: choosing a device loads the programs an item can
    /// play (ScheduleEditViewModel.LoadPlaylist, which sits on WPF types).
    /// </summary>
    [Collection(nameof(ProgramCoreTests))]
    public class ScheduleViewTests
    {
        public ScheduleViewTests() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);

        [Fact]
        public void EditorOffersTheSavedCommonProgramsOnly()
        {
            var common = new PlayListData { Name = "common", Uuid = Guid.NewGuid().ToString(), Width = 400, Height = 100 };
            var traffic = new PlayListData { Name = "traffic", Uuid = Guid.NewGuid().ToString(), Width = 400, Height = 100, ProgramType = ProgramType.JtProgram };
            Assert.True(PlayListService.Instance.AddPlayList(common));
            Assert.True(PlayListService.Instance.AddPlayList(traffic));

            var offered = PlayListService.Instance.GetPlayListDatasByProgramType(ProgramType.Common).Select(p => p.Uuid).ToList();

            Assert.Contains(common.Uuid, offered);
            Assert.DoesNotContain(traffic.Uuid, offered);
        }

        // The schedule rows' copy, rename and export (LocalScheduleListUCViewModel.RightButton and
        // RenameScheduleName) hand a ScheduleData, which holds WPF types, to ScheduleListService and
        // ScheduleExportBLL; these tests take the steps beneath it: the schedule's row, its relations
        // and the export folder.
        private readonly ScheduleDataAccess _rows = new ScheduleDataAccess();

        private ScheduleEntity SavedSchedule(string name, PlayListData program)
        {
            var row = _rows.Insert(new ScheduleEntity { Uuid = Guid.NewGuid().ToString(), Name = name, Width = 400, Height = 100 });
            Assert.True(PlayListService.Instance.AddPlayList(program));
            Assert.True(Schedule2PlayListService.Instance.AddScheduleRelation(new Schedule2Playlist { Uuid = Guid.NewGuid().ToString(), ScheduleUuid = row.Uuid, PlaylistUuid = program.Uuid }));
            return row;
        }

        private static PlayListData NewProgram(string name) => new PlayListData { Name = name, Uuid = Guid.NewGuid().ToString(), Width = 400, Height = 100, SceneItems = { new SceneData { Page = new PageData { Name = "P1" } } } };

        [Fact]
        public void CopiedScheduleGetsItsOwnRowPlayingTheSourcesPrograms()
        {
            var program = NewProgram("copied");
            var source = SavedSchedule("plan", program);
            var copy = new ScheduleEntity { Uuid = Guid.NewGuid().ToString(), Name = "plan_copy1", Width = 400, Height = 100 };

            // CopyScheduleData: the source's relations re-keyed to the copy, then the copy's row.
            foreach (var relation in Schedule2PlayListService.Instance.GetScheduleRelationsByScheduleUuid(source.Uuid))
            {
                relation.Uuid = Guid.NewGuid().ToString();
                relation.ScheduleUuid = copy.Uuid;
                Assert.True(Schedule2PlayListService.Instance.AddScheduleRelation(relation));
            }
            _rows.Insert(copy);

            Assert.Equal(program.Uuid, Schedule2PlayListService.Instance.GetScheduleRelationsByScheduleUuid(copy.Uuid).Single().PlaylistUuid);
            Assert.Single(Schedule2PlayListService.Instance.GetScheduleRelationsByScheduleUuid(source.Uuid));
            Assert.Equal(new[] { "plan", "plan_copy1" }, new[] { source.Uuid, copy.Uuid }.Select(u => _rows.SelectByPrimaryKey(u).Name));
        }

        [Fact]
        public void RenamedScheduleIsStoredUnderTheNewNameOnly()
        {
            var row = SavedSchedule("plan", NewProgram("renamed"));

            // ModifyScheduleData writes the row with the name from the row's name box.
            row.Name = "plan 2";
            Assert.True(_rows.Update(row));

            Assert.Equal("plan 2", _rows.SelectByPrimaryKey(row.Uuid).Name);
            Assert.Equal(0, _rows.Count(r => r.Name == "plan"));
        }

        [Fact]
        public void ExportedScheduleWritesItsProgramsUnderItsNameInTheChosenFolder()
        {
            var program = NewProgram("exported");
            var row = SavedSchedule("plan", program);
            var chosen = Directory.CreateTempSubdirectory().FullName;

            // ExportSchedule: the programs the schedule's relations lead to, converted and written
            // to <chosen>/<export folder>/program/<schedule name>.
            var programs = Schedule2PlayListService.Instance.GetScheduleRelationsByScheduleUuid(row.Uuid).Select(r => PlayListManager.Instance.QueryPlayList(r.PlaylistUuid)).ToList();
            var convert = ConvertProtocolFactory.CreateProtocolConvert(ProtocolType.Normal);
            var planlist = convert.ConvertPlanlist([], [convert.ConvertPlaySolution()], convert.ConvertPlaylist(programs, new DeviceModel { Sn = "SN1", MaxWidth = 1920 }), [], [], [], row.Name, new List<FileInfo>());
            new ConvertToJsonFile().ExportConvertProtocolToFile(planlist, Path.Combine(ImportExportShared.GetExportPath(chosen), "program", row.Name));

            var folder = Path.Combine(Directory.GetDirectories(chosen).Single(), "program", "plan");
            Assert.Equal("exported", (string)JObject.Parse(File.ReadAllText(Path.Combine(folder, "playlist0.json")))["name"]);
        }
    }
}
