using BLL.Program;
using Brireria.Core.Program.Model.Data;
using Xunit;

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
    }
}
