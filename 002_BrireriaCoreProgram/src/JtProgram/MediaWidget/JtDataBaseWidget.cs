/*
 * Converts a database table widget into a JtTable model and writes it as one form line of JSON
 * keyed by Z. ToTrafficModel reads DataBaseInfos through GetMetadata, and ConvertToJtDataBase
 * builds the table from it. The table holds geometry from the base class, an animation mode from
 * the display style, column widths and row heights, a row-by-column grid of cell text, colors and
 * font from the first text attribute set, merged cell ranges and query connection settings.
 * ToTrafficProtocol only serializes what that conversion stored, so it needs a successful
 * ToTrafficModel first.
 */
using System.Linq;
using Newtonsoft.Json;
using Brireria.Core.Program.Models.JsonModel.AnalogClockMedia;
using Brireria.Core.Program.Models.JsonModel.CountdownMedia;
using Brireria.Core.Program.Models.JsonModel.DataBase;
using Brireria.Core.Program.Model.Data;
using Brireria.Base.Log;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel.Table;

namespace Brireria.Core.Program.JtProgram.MediaWidget
{
    public class JTDatabaseWidget : JtWidgetContainer
    {
        /// <summary>
        /// Stays null until ToTrafficModel succeeds; serializing it before then writes JSON null
        /// after the form key.
        /// </summary>
        protected JtTable _jtDataBase = null;

        public override JtTranslatorCode  ToTrafficModel<T>(T translateData)
        {
            if (translateData is WidgetData widgetData)
            {
                // Unlike the clock and countdown widgets, this one does not cast Metadata
                // directly; only GetMetadata is used, and a null result gives IsNotWidgetData.
                var dataBaseInfo=widgetData?.GetMetadata<DataBaseInfos>();
                if (dataBaseInfo != null)
                {
                    ConvertToJtDataBase(dataBaseInfo);
                    return JtTranslatorCode.Success;
                }
                else
                {
                    NLogHelper.LogInfo("JTDatabaseWidget ToTrafficModel is not");
                    return JtTranslatorCode.IsNotWidgetData;
                }
              
            }
            else
            {
                NLogHelper.LogInfo("JTDatabaseWidget ToTrafficModel is not");
                return JtTranslatorCode.IsNotWidgetData;
            }
           
        }



        public override string ToTrafficProtocol()
        {
            var jsonSettings = new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Include, // 保留null值属性
                Formatting = Formatting.None // 无格式化，输出的JSON字符串紧凑一些
            };

            // Writes one line per table: the key is "form" plus the Z value, followed by the whole
            // JtTable as compact JSON.
            return $"form{Z}={JsonConvert.SerializeObject(_jtDataBase, jsonSettings)}\r\n";
        }

        void ConvertToJtDataBase(DataBaseInfos databaseInfo)
        {
            // Each call builds a new table that replaces any earlier one.
            _jtDataBase = new JtTable();
            // X, Y, W and H must already hold the layout, which InitJtWidgetContainer sets before
            // it calls ToTrafficModel.
            _jtDataBase.X = X;
            _jtDataBase.Y = Y;
            _jtDataBase.Width = W;
            _jtDataBase.Height = H;

            _jtDataBase.JtTableInfo = new JtTableInfo();
            // Mode 0 is static, 1 is scroll and 2 is page switch; any other style type falls back
            // to static with zero values.
            switch (databaseInfo.Content.DisplayStyle.Type)
            {
                case SwitchingType.STATIC:
                    _jtDataBase.JtTableInfo.AnimationType = 0;
                    _jtDataBase.JtTableInfo.AnimationValue = 0;
                    _jtDataBase.JtTableInfo.AnimationWaitValue = 0;
                    break;
                case SwitchingType.SCROLL:
                    _jtDataBase.JtTableInfo.AnimationType = 1;
                    // Scroll speed goes through the shared mapping, so speed 5 gives a step of 3.
                    _jtDataBase.JtTableInfo.AnimationValue = GetScrollSpeedByPix(
                        databaseInfo.Content.DisplayStyle.ScrollAttributes.Effect.Speed);
                    _jtDataBase.JtTableInfo.AnimationWaitValue =
                        databaseInfo.Content.DisplayStyle.ScrollAttributes.TabEffects.RemainDuration;
                    break;
                case SwitchingType.PAGE_SWITCH:
                    _jtDataBase.JtTableInfo.AnimationType = 2;
                    // In page switch mode, AnimationValue carries the page height instead of a
                    // speed.
                    _jtDataBase.JtTableInfo.AnimationValue =
                        databaseInfo.Content.DisplayStyle.PageSwitchAttributes.PageHeight;
                    _jtDataBase.JtTableInfo.AnimationWaitValue =
                        databaseInfo.Content.DisplayStyle.PageSwitchAttributes.RemainDuration;
                    break;
                default:
                    _jtDataBase.JtTableInfo.AnimationType = 0;
                    _jtDataBase.JtTableInfo.AnimationValue = 0;
                    _jtDataBase.JtTableInfo.AnimationWaitValue = 0;
                    break;
            }

            // The array length is the column count, and each width is placed by the column's own
            // Index, so indexes must run from 0 to count minus 1. A repeated Index overwrites the
            // earlier width, and an unused slot stays 0.
            _jtDataBase.JtTableInfo.XTableWidthArray = new int[databaseInfo.Content.Columns.Count];

            foreach (var column in databaseInfo.Content.Columns)
            {
                _jtDataBase.JtTableInfo.XTableWidthArray[column.Index] = column.Width;
            }

            // Row heights follow the same rule, indexed by each row's Index.
            _jtDataBase.JtTableInfo.YTableHightArray = new int[databaseInfo.Content.Rows.Count];

            foreach (var row in databaseInfo.Content.Rows)
            {
                _jtDataBase.JtTableInfo.YTableHightArray[row.Index] = row.Height;
            }

            // The grid is rows by columns, and every slot starts as an empty string so that cells
            // without content serialize as "" rather than null.
            _jtDataBase.JtTableInfo.YXDate2DArray = new string[databaseInfo.Content.Rows.Count, databaseInfo.Content.Columns.Count];

            for (int i = 0; i < databaseInfo.Content.Rows.Count; i++)
            {
                for (int j = 0; j < databaseInfo.Content.Columns.Count; j++)
                {
                    _jtDataBase.JtTableInfo.YXDate2DArray[i, j] = "";
                }
            }

            foreach (var cell in databaseInfo.Content.Cells)
            {
                if (cell.Content != null)
                {
                    // Cells are placed by RowIndex and ColIndex, which must fall inside the grid;
                    // a later cell at the same place overwrites an earlier one.
                    _jtDataBase.JtTableInfo.YXDate2DArray[cell.RowIndex, cell.ColIndex]    = cell.Content;
                }
            }

            // Only the first text attribute set is used; with none, the colors, font size and font
            // name keep their defaults.
            if (databaseInfo.Content.TextAttributes.Count > 0)
            {
                // Substring(3, 6) takes the six characters after the first three, so "#FF1A2B3C"
                // gives "1A2B3C"; a string shorter than nine characters throws.
                _jtDataBase.JtTableInfo.BackgroudColor =
                    databaseInfo.Content.TextAttributes[0].BackgroundColor.Substring(3, 6);
                _jtDataBase.JtTableInfo.ContentFontColor =
                    databaseInfo.Content.TextAttributes[0].TextColor.Substring(3, 6);
                _jtDataBase.JtTableInfo.ContentFontSize = (int)databaseInfo.Content.TextAttributes[0].Font.Size;
                // The font name is set only when a family list exists and is not empty.
                if (databaseInfo.Content.TextAttributes[0].Font?.Family?.Count > 0)
                {
                    _jtDataBase.JtTableInfo.ContentFontName = databaseInfo.Content.TextAttributes[0].Font.Family[0];
                }
            }

            // The grid color uses the same slice and needs the same nine-character length.
            _jtDataBase.JtTableInfo.ContentGridColor = databaseInfo.Content.Border.Color.Substring(3, 6);

            // Each merged cell becomes one row of four inclusive bounds: first row, last row,
            // first column and last column.
            _jtDataBase.JtTableInfo.UserCellRange = new int[databaseInfo.Content.MultiCells.Count, 4];

            for (int i = 0; i < databaseInfo.Content.MultiCells.Count; i++)
            {
                _jtDataBase.JtTableInfo.UserCellRange[i, 0] = databaseInfo.Content.MultiCells[i].RowIndex;
                // The end is the start plus the span minus 1, so RowIndex 2 with RowSpan 3 covers
                // rows 2 to 4.
                _jtDataBase.JtTableInfo.UserCellRange[i, 1] = databaseInfo.Content.MultiCells[i].RowIndex +
                                                             databaseInfo.Content.MultiCells[i].RowSpan - 1;
                _jtDataBase.JtTableInfo.UserCellRange[i, 2] = databaseInfo.Content.MultiCells[i].ColumnIndex;
                _jtDataBase.JtTableInfo.UserCellRange[i, 3] = databaseInfo.Content.MultiCells[i].ColumnIndex +
                                                             databaseInfo.Content.MultiCells[i].ColumnSpan - 1;
            }

            // DBInfo is always created, so it appears in the JSON even when no query is
            // configured.
            _jtDataBase.JtTableInfo.DBInfo = new JtDataBaseInfo();

            // Without QueryDB, the connection fields keep their defaults.
            if ( databaseInfo.Content.QueryDB != null)
            {
                _jtDataBase.JtTableInfo.DBInfo.DBType = databaseInfo.Content.QueryDB.Type;
                _jtDataBase.JtTableInfo.DBInfo.DBTable = databaseInfo.Content.QueryDB.DBName;
                _jtDataBase.JtTableInfo.DBInfo.IP = databaseInfo.Content.QueryDB.DBIP;
                _jtDataBase.JtTableInfo.DBInfo.Port = databaseInfo.Content.QueryDB.DBPort;
                _jtDataBase.JtTableInfo.DBInfo.User = databaseInfo.Content.QueryDB.DBUsername;
                _jtDataBase.JtTableInfo.DBInfo.Password = databaseInfo.Content.QueryDB.DBPassword;
                _jtDataBase.JtTableInfo.DBInfo.CycleTime = databaseInfo.Content.QueryDB.DBCycleTime;
                _jtDataBase.JtTableInfo.DBInfo.DBSql = databaseInfo.Content.QueryDB.DBSql;
            }
        }
    }
}
