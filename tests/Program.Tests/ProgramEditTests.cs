using System.Collections.ObjectModel;
using BLL.Program;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.UndoableHelper;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The editor's view model (PlayListEditViewModel) holds WPF types, so its commands cannot run
    /// here; this covers the model steps they rest on: the page's window list, the layout, the
    /// undo history and the playlist store the editor saves to.
    /// </summary>
    [Collection(nameof(ProgramCoreTests))]
    public class ProgramEditTests
    {
        public ProgramEditTests() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);

        private static Layout Rect(string x, string y, string w, string h) => new Layout { x = x, y = y, width = w, height = h };

        [Fact]
        public void WidgetAddMoveResizeUndoRedoDeleteAndSaveLoad()
        {
            var page = new PageData { Name = "P1" };
            var program = new PlayListData { Name = "edit", Uuid = Guid.NewGuid().ToString(), Width = 400, Height = 200, SceneItems = { new SceneData { Page = page, Duration = 10000, Uuid = Guid.NewGuid() } } };
            Assert.True(PlayListService.Instance.AddPlayList(program));

            var container = new WidgetContainerData { Name = "w1", Layout = Rect("0", "0", "200", "100"), Contents = new Contents { Widgets = new ObservableCollection<WidgetData>() } };
            page.WidgetContainers.Add(container);
            Layout before = container.Layout, after = Rect("50", "20", "100", "60");
            container.Layout = after;
            var history = UndoableHelper.GetInstance();
            history.Clear();
            history.Add(() => container.Layout = before, () => container.Layout = after);

            history.Undo();
            Assert.Same(before, container.Layout);
            Assert.True(history.IsCanRedo);
            history.Redo();
            Assert.Same(after, container.Layout);

            Assert.True(PlayListService.Instance.UpdatePlayList(program));
            var saved = Assert.Single(PlayListService.Instance.GetPlayListDataByUuid(program.Uuid).SceneItems[0].Page.WidgetContainers).Layout;
            Assert.Equal(("50", "20", "100", "60"), (saved.x, saved.y, saved.width, saved.height));

            page.WidgetContainers.Remove(container);
            history.Add(() => page.WidgetContainers.Add(container), () => page.WidgetContainers.Remove(container));
            Assert.True(PlayListService.Instance.UpdatePlayList(program));
            Assert.Empty(PlayListService.Instance.GetPlayListDataByUuid(program.Uuid).SceneItems[0].Page.WidgetContainers);

            // A new step after an undo drops the undone branch.
            history.Undo();
            history.Undo();
            history.Add(() => { }, () => { });
            Assert.False(history.IsCanRedo);
            Assert.Single(page.WidgetContainers);
        }
    }
}
