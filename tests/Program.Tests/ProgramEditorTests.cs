using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using BLL.Program;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.Table;
using Brireria.UI.Program.Helper;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.ViewModel;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The table editor (ReoGrid) is a WPF control, so the table widget is checked from its model:
    /// cells and styles saved into the program JSON and read back.
    /// </summary>
    public class ProgramEditorTests
    {
        [Fact]
        public void TableWidgetCellsAndStylesSurviveSaveAndLoad()
        {
            var table = new TableInfo();
            table.Content.Rows = new List<TableRow> { new TableRow(0, 30), new TableRow(1, 40) };
            table.Content.Columns = new List<TableColumn> { new TableColumn(0, 80) };
            table.Content.Border = new CellBorder("#FF00FF00", "Dashed");
            table.Content.TextAttributes = new List<TextAttribute>
            {
                new TextAttribute { HorizontalAlignment = "CENTER", VertialAlignment = "BOTTOM", BackgroundColor = "#FF000000", TextColor = "#ffff0000",
                    Font = new CellFont { Family = new List<string> { "Arial" }, IsBold = true, Size = 16 } }
            };
            table.Content.Cells = new List<Cell> { new Cell(0, 0, "A1") { TextAttributeIndex = 0 }, new Cell(1, 0, "A2") { TextAttributeIndex = -1 } };
            table.Content.MultiCells = new List<MultiCell> { new MultiCell { RowIndex = 0, ColumnIndex = 0, RowSpan = 2, ColumnSpan = 1 } };
            var widget = new WidgetData { Type = MediaTypeEnum.TABLE.ToString(), Metadata = table };

            var loaded = iJsonConvert.SerializeObject(widget).DeserializeObject<WidgetData>().GetMetadata<TableInfo>();

            var content = loaded.Content;
            Assert.Equal(new[] { "A1", "A2" }, content.Cells.Select(c => c.Content));
            Assert.Equal(new[] { 0, -1 }, content.Cells.Select(c => c.TextAttributeIndex));
            var style = content.TextAttributes[content.Cells[0].TextAttributeIndex];
            Assert.Equal(("CENTER", "BOTTOM", "#ffff0000", true, 16f, "Arial"),
                (style.HorizontalAlignment, style.VertialAlignment, style.TextColor, style.Font.IsBold, style.Font.Size, style.Font.Family.Single()));
            Assert.Equal(("#FF00FF00", "Dashed"), (content.Border.Color, content.Border.Style));
            Assert.Equal(2, content.MultiCells.Single().RowSpan);
            Assert.Equal(new[] { 30, 40 }, content.Rows.Select(r => r.Height));
        }
    }

    /// <summary>
    /// The editor's media list and picture panel, beneath their views: the widget the editor adds
    /// and the save it makes are the store calls of PlayListEditViewModel.SaveData.
    /// </summary>
    [Collection(nameof(ProgramCoreTests))]
    public class ProgramEditorMediaTests
    {
        private readonly string _dir = Directory.CreateTempSubdirectory().FullName;

        public ProgramEditorMediaTests() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dir);

        private static PlayListData Saved(WidgetData widget)
        {
            var program = new PlayListData { Name = "media", Uuid = Guid.NewGuid().ToString(), Width = 400, Height = 200, SceneItems = { new SceneData { Uuid = Guid.NewGuid(), Duration = 10000, Page = new PageData { Name = "P1", WidgetContainers =
                { new WidgetContainerData { Uuid = Guid.NewGuid(), Contents = new Contents { Widgets = new ObservableCollection<WidgetData> { widget } } } } } } } };
            Assert.True(PlayListService.Instance.AddPlayList(program));
            return program;
        }

        private static WidgetData SavedWidget(PlayListData program) =>
            Assert.Single(PlayListService.Instance.GetPlayListDataByUuid(program.Uuid).SceneItems[0].Page.WidgetContainers[0].Contents.Widgets);

        [Fact]
        public void GifFromMediaListBecomesGifWidgetSavedWithItsSource()
        {
            var path = Path.Combine(_dir, "anim.gif");
            File.WriteAllBytes(path, new byte[] { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61, 1, 0, 1, 0 });
            var media = WidgetMediaStore.CreateByFile(path);
            media.Md5 = FileManager.GetMD5WithFilePath(path);

            var preview = WidgetDataManager.Instance.CreateWidgetData(new DragWidgetItem<WidgetMediaStore>(WidgetTabType.Media, media));

            Assert.Equal(("GIF", path), (preview.Type, preview.DataSource));
            var saved = SavedWidget(Saved(WidgetDataManager.Instance.GetWidgetData(preview.Uuid.ToString())));
            Assert.Equal(("GIF", media.Md5 + ".gif", path), (saved.Type, saved.DataSource, saved.OriginalDataSource));
        }

        [Fact]
        public void PictureFromMediaListIsStoredAsLoaded()
        {
            var path = Path.Combine(_dir, "pic.png");
            File.WriteAllBytes(path, new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var media = WidgetMediaStore.CreateByFile(path);

            var preview = WidgetDataManager.Instance.CreateWidgetData(new DragWidgetItem<WidgetMediaStore>(WidgetTabType.Media, media));

            Assert.False(WidgetDataManager.Instance.GetWidgetData(preview.Uuid.ToString()).IsLoadingInfo);
        }

        [Fact]
        public void PictureThatCannotBeParsedGivesNoWidget()
        {
            var media = new WidgetMediaStore(MediaTypeEnum.PICTURE, "pic.png") { FilePath = null! };

            Assert.Null(WidgetDataManager.Instance.CreateWidgetData(new DragWidgetItem<WidgetMediaStore>(WidgetTabType.Media, media)));
        }

        /// <summary>The panel's constructor reads WPF resources, so it is made bare; the command is the one the panel's OK button runs.</summary>
        [Fact]
        public void ImageEffectDurationChangedThroughThePanelIsSaved()
        {
            var picture = new WidgetData { Type = "PICTURE", Uuid = Guid.NewGuid(), Duration = 10000, InAnimation = new InAnimation { Type = 1, Duration = 1000 } };
            var program = Saved(picture);
            var panel = (WidgetPropertyBaseViewModel)RuntimeHelpers.GetUninitializedObject(typeof(WidgetDataManager).Assembly.GetType("Brireria.UI.Program.ViewModel.RightProperty.Image.CommonImagePropertyViewModel")!);
            typeof(WidgetPropertyBaseViewModel).GetField("_selectWidget", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(panel, picture);
            panel.ResisterSaveCallBack(() => PlayListService.Instance.UpdatePlayList(program));

            picture.InAnimation.Duration = 2500;
            panel.GetType().GetMethod("OnInAnimationDurationChange")!.Invoke(panel, new object[] { null! });

            Assert.Equal(2500, SavedWidget(program).InAnimation.Duration);
        }
    }
}
