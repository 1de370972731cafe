using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel.Table;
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
}
