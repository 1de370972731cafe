/*
 * Turns a widget's table metadata into one "form" line made of a single JSON object.
 * ToTrafficModel reads TableInfo from WidgetData and, when it is present, calls ConvertToJtTable.
 * That method rebuilds the protected _jtTable from scratch each time from the container's X, Y, W
 * and H and from the table's animation, column widths, row heights, cell text, colors, font and
 * merged ranges. ToTrafficProtocol only serializes _jtTable, so ToTrafficModel has to succeed
 * first; until then the field is still null.
 */
using Newtonsoft.Json;
using Brireria.Base.Log;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel.Table;

namespace Brireria.Core.Program.JtProgram.MediaWidget
{
    public class JtTableWidget : JtWidgetContainer
    {
        /// <summary>
        /// Replaced on every ConvertToJtTable call and read only by ToTrafficProtocol; subclasses
        /// that override ConvertToJtTable must still assign it.
        /// </summary>
        protected JtTable _jtTable;
        public override JtTranslatorCode ToTrafficModel<T>(T translateData)
        {
            if (translateData is WidgetData widgetData)
            {
                // Missing table metadata returns the same IsNotWidgetData code as a wrong input
                // type, so callers cannot tell the two cases apart.
                var tableInfo = widgetData?.GetMetadata<TableInfo>();
                if (tableInfo != null)
                {
                    ConvertToJtTable(tableInfo);
                    return JtTranslatorCode.Success;
                }
                NLogHelper.LogInfo("JtTableWidget ToTrafficModel is not");
                return JtTranslatorCode.IsNotWidgetData;
            }
            NLogHelper.LogInfo("JtTableWidget ToTrafficModel is not");
            return JtTranslatorCode.IsNotWidgetData;
        }
        public override string ToTrafficProtocol()
        {
            var js = new JsonSerializerSettings()
            {
                Formatting = Formatting.None,
                NullValueHandling = NullValueHandling.Include,
            };
            // Produces "form", the Z value, "=" and compact JSON, ending in CRLF;
            // NullValueHandling.Include keeps null members as explicit nulls instead of dropping
            // them.
            return $"form{Z}={JsonConvert.SerializeObject(_jtTable, js)}\r\n";
        }
        // 将TableInfo转为JtTable
        protected virtual void ConvertToJtTable(TableInfo tableInfo)
        {
            _jtTable = new();
            _jtTable.X = X;
            _jtTable.Y = Y;
            _jtTable.Width = W;
            _jtTable.Height = H;
            _jtTable.JtTableInfo = new JtTableInfo();

            // Static maps to animation code 0, scroll to 1 and page switch to 2, and any other
            // type falls back to the static zeros; for scroll the speed goes through
            // GetScrollSpeedByPix, while page switch sends the page height as its value.
            switch (tableInfo.Content.DisplayStyle.Type)
            {
                case SwitchingType.STATIC:
                    _jtTable.JtTableInfo.AnimationType = 0;
                    _jtTable.JtTableInfo.AnimationValue = 0;
                    _jtTable.JtTableInfo.AnimationWaitValue = 0;
                    break;
                case SwitchingType.SCROLL:
                    _jtTable.JtTableInfo.AnimationType = 1;
                    _jtTable.JtTableInfo.AnimationValue = JtWidgetContainer.GetScrollSpeedByPix(tableInfo.Content.DisplayStyle.ScrollAttributes.Effect.Speed);
                    _jtTable.JtTableInfo.AnimationWaitValue = tableInfo.Content.DisplayStyle.ScrollAttributes.TabEffects.RemainDuration;
                    break;
                case SwitchingType.PAGE_SWITCH:
                    _jtTable.JtTableInfo.AnimationType = 2;
                    _jtTable.JtTableInfo.AnimationValue = tableInfo.Content.DisplayStyle.PageSwitchAttributes.PageHeight;
                    _jtTable.JtTableInfo.AnimationWaitValue = tableInfo.Content.DisplayStyle.PageSwitchAttributes.RemainDuration;
                    break;
                default:
                    _jtTable.JtTableInfo.AnimationType = 0;
                    _jtTable.JtTableInfo.AnimationValue = 0;
                    _jtTable.JtTableInfo.AnimationWaitValue = 0;
                    break;
            }

            // Each width goes to its column's own Index, so indices must run from 0 to Count-1; an
            // index out of range throws, and a duplicate index leaves a slot at 0. For example,
            // columns with Index 0, 1, 2 and widths 80, 120, 80 give [80, 120, 80].
            _jtTable.JtTableInfo.XTableWidthArray = new int[tableInfo.Content.Columns?.Count ?? 0];
            foreach (TableColumn column in tableInfo.Content.Columns ?? new())
            {
                _jtTable.JtTableInfo.XTableWidthArray[column.Index] = column.Width;
            }
            _jtTable.JtTableInfo.YTableHightArray = new int[tableInfo.Content.Rows?.Count ?? 0];
            foreach (TableRow row in tableInfo.Content.Rows ?? new())
            {
                _jtTable.JtTableInfo.YTableHightArray[row.Index] = row.Height;
            }
            // The grid is indexed [column, row], not [row, column]; every slot is set to "" first
            // so that cells without text serialize as empty strings instead of null.
            _jtTable.JtTableInfo.YXDate2DArray = new string[tableInfo.Content.Columns?.Count ?? 0, tableInfo.Content.Rows?.Count ?? 0];

            for (int i = 0; i < (tableInfo.Content.Columns?.Count ?? 0); i++)
            {
                for (int j = 0; j < (tableInfo.Content.Rows?.Count ?? 0); j++)
                {
                    _jtTable.JtTableInfo.YXDate2DArray[i, j] = "";
                }
            }

            // Cells with null content keep the "" default; a cell whose ColIndex or RowIndex lies
            // outside the grid throws.
            foreach (Cell cell in tableInfo.Content.Cells ?? new())
            {
                if (cell?.Content != null)
                {
                    _jtTable.JtTableInfo.YXDate2DArray[cell.ColIndex, cell.RowIndex] = cell.Content;
                }
            }
            // Only the first text attribute entry is used. Substring(3, 6) skips three characters
            // and takes six, so the string needs at least nine characters, e.g. "#FF1F1F1F" gives
            // "1F1F1F".
            if (tableInfo.Content.TextAttributes!=null&&tableInfo.Content.TextAttributes.Count>0)
            {
                _jtTable.JtTableInfo.BackgroudColor = tableInfo.Content.TextAttributes[0].BackgroundColor.Substring(3, 6); // #1F1F1F
                _jtTable.JtTableInfo.ContentFontColor = tableInfo.Content.TextAttributes[0].TextColor.Substring(3, 6);
                // The int cast drops any fractional part of the font size.
                _jtTable.JtTableInfo.ContentFontSize = (int)tableInfo.Content.TextAttributes[0].Font.Size;
                // The font name is set only when the family list has entries; otherwise it keeps
                // the JtTableInfo default.
                if (tableInfo.Content.TextAttributes[0].Font?.Family?.Count > 0)
                {
                    _jtTable.JtTableInfo.ContentFontName = tableInfo.Content.TextAttributes[0].Font.Family[0];
                }
            }
            
            // The border color is read without a null check and needs the same nine-character form
            // as the colors above.
            _jtTable.JtTableInfo.ContentGridColor = tableInfo.Content.Border.Color.Substring(3, 6); // #3F3F3F
            // Each merged region becomes one row of four inclusive bounds in the order first row,
            // last row, first column, last column: RowIndex 1, RowSpan 2, ColumnIndex 0 and
            // ColumnSpan 3 give {1, 2, 0, 2}.
            _jtTable.JtTableInfo.UserCellRange = new int[tableInfo.Content.MultiCells?.Count ?? 0, 4];
            if (tableInfo.Content.MultiCells != null)
            {
                for (int j = 0; j < tableInfo.Content.MultiCells.Count; j++)
                {
                    _jtTable.JtTableInfo.UserCellRange[j, 0] = tableInfo.Content.MultiCells[j].RowIndex;
                    _jtTable.JtTableInfo.UserCellRange[j, 1] = tableInfo.Content.MultiCells[j].RowIndex + tableInfo.Content.MultiCells[j].RowSpan - 1;
                    _jtTable.JtTableInfo.UserCellRange[j, 2] = tableInfo.Content.MultiCells[j].ColumnIndex;
                    _jtTable.JtTableInfo.UserCellRange[j, 3] = tableInfo.Content.MultiCells[j].ColumnIndex + tableInfo.Content.MultiCells[j].ColumnSpan - 1;
                }
            }
        }
    }

}
