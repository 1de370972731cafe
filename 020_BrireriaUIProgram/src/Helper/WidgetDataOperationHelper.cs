/*
 * Turns spreadsheet templates and media files into WidgetData records, and writes table metadata
 * back into spreadsheet files. For tables and databases, a template is copied under the widget's
 * Uuid and loaded into an off-screen ReoGrid control. Row heights, column widths, cells, merged
 * ranges, the border and deduplicated text styles are then read into a TableInfo or DataBaseInfos
 * metadata object. InitTableFileFromTableInfo does the reverse: it replays that metadata onto a
 * workbook and saves it. The static lists multiCells and textAttributes are cleared at the start
 * of each extraction and filled while cells are read, so one extraction must finish before the
 * next begins. Picture, GIF and video widgets are built from a file path or a WidgetMediaStore
 * entry, and GetGif reads GIF dimensions from the file header.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.UI.Program.Models;
using Brireria.Base.Utils.Models.Enum;
using Config;
using Brireria.Core.Program.Helper;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Model.Data;
using Brireria.UI.Program.View;
using unvell.ReoGrid;
using unvell.ReoGrid.Graphics;
using Brireria.Core.Program.Models.JsonModel.Table;
using Brireria.Core.Program.Models.JsonModel.DataBase;
using Cell = Brireria.Core.Program.Models.JsonModel.Table.Cell;

namespace Brireria.UI.Program.Helper
{
    /// <summary>
    /// Holds one lazily created instance for its two instance methods; every other member is static
    /// and is called without GetInstance.
    /// </summary>
    public class WidgetDataOperationHelper
    {
        /// <summary>
        /// Created on the first GetInstance call and reused by every later call.
        /// </summary>
        private static WidgetDataOperationHelper _instance;

        private WidgetDataOperationHelper()
        {
        }

        public static WidgetDataOperationHelper GetInstance()
        {
            if (_instance == null)
            {
                _instance = new WidgetDataOperationHelper();
            }
            return _instance;
        }

        /// <summary>
        /// Returns null, leaving the widget untouched, when the copied workbook cannot be loaded.
        /// Otherwise it fills widget.Metadata and OriginalDataSource and returns the same widget
        /// object.
        /// </summary>
        public static WidgetData InitTableWidgetDataByFilePath(WidgetData widget, string templateExcelPath)
        {
            // GetCellsList only appends to these shared lists, so they must be emptied first or
            // styles and merges from an earlier widget would leak into this one.
            multiCells.Clear();
            textAttributes.Clear();
            string targetFile = CreateTableFile(widget.Uuid + ".xlsx",templateExcelPath);
            TableInfo tableInfo = new TableInfo();
            TableContent table = tableInfo.Content;
            var tableControl = GetTableControl(targetFile);
            if (tableControl == null)
            {
                return null;
            }
            table.Rows = GetRowList(tableControl);
            table.Columns = GetColumnList(tableControl);
            // Must run before the next two lines, because reading the cells is what fills
            // textAttributes and multiCells.
            table.Cells = GetCellsList(tableControl);
            table.Border = GetTableBorder(tableControl);
            // Copies are stored so that clearing the shared lists on the next call does not empty
            // this widget's metadata.
            table.TextAttributes = new List<TextAttribute>(textAttributes);
            table.MultiCells = new List<MultiCell>(multiCells);
            tableInfo.Content = table;
            widget.Metadata = tableInfo;
            widget.OriginalDataSource = targetFile;
            // Shrinks the sheet to the counted rows and columns before saving, so the saved file
            // has the same size as the metadata.
            tableControl.CurrentWorksheet.SetRows(table.Rows.Count);
            tableControl.CurrentWorksheet.SetCols(table.Columns.Count);
            tableControl.Save(targetFile);
            return widget;
        }


        /// <summary>
        /// Copies the template from the table media folder to targetName in that same folder,
        /// overwriting any existing file. If templateExcelPath is absolute, Path.Combine returns it
        /// unchanged. On any failure it logs and returns an empty string.
        /// </summary>
        private static string CreateTableFile(string targetName,string templateExcelPath)
        {
            try
            {
                string sourceFile = Path.Combine(CommonFolderHelper.TableMediaFolder, templateExcelPath);
                string targetFile = Path.Combine(CommonFolderHelper.TableMediaFolder, targetName);
                File.Copy(sourceFile, targetFile, true);
                return targetFile;
            }
            catch (Exception ex)
            {
                NLogHelper.LogError(LogModuleType.Business, "表格文档创建文件失败", ex);
                return "";
            }
        }

        /// <summary>
        /// Derives one border for the whole table from the top edge of cell (0,0) only. With no
        /// control it returns "#FFFF0000" with Solid; with no current worksheet it returns a
        /// CellBorder with its constructor defaults.
        /// </summary>
        private static CellBorder GetTableBorder(ReoGridControl tableControl)
        {
            var cellBoard = new CellBorder();
            if (tableControl == null)
            {
                cellBoard.Color = "#FFFF0000";
                cellBoard.Style = "Solid";
                return cellBoard;
            }
            if (tableControl.CurrentWorksheet == null)
            {
                return cellBoard;
            }
            // A 1×1 range starting at (0,0) with skip-empty off, so the callback runs once and the
            // cell may be null.
            tableControl.CurrentWorksheet.IterateCells(0, 0, 1, 1, false, (row, col, cell) =>
            {
                if (cell != null)
                {
                    // Black and transparent top borders are both treated as unset and replaced
                    // with the fixed default color.
                    if (cell.Border.Top.Color == unvell.ReoGrid.Graphics.SolidColor.Black
                        || cell.Border.Top.Color == unvell.ReoGrid.Graphics.SolidColor.Transparent)
                    {
                        cellBoard.Color = "#FFFF0000";
                    }
                    else
                    {
                        cellBoard.Color = "#" + cell.Border.Top.Color.ToStringHex();
                    }
                    if (cell.Border.Top.Style != unvell.ReoGrid.BorderLineStyle.None)
                    {
                        // Stores the enum name, such as "Dashed", which InitTableFileFromTableInfo
                        // parses back with Enum.TryParse.
                        cellBoard.Style = cell.Border.Top.Style.ToString();
                    }
                    else
                    {
                        cellBoard.Style = "Solid";
                    }
                }
                else
                {
                    cellBoard.Color = "#FFFF0000";
                    cellBoard.Style = "Solid";
                }
                return true; // 继续迭代
            });
            return cellBoard;
        }

        /// <summary>
        /// Merged ranges found while reading cells; copied into metadata by the two Init*ByFilePath
        /// methods.
        /// </summary>
        private static List<MultiCell> multiCells = new List<MultiCell>();

        /// <summary>
        /// Records the cell's position and its row and column spans when ReoGrid reports it as
        /// merged; InitTableFileFromTableInfo replays each entry with MergeRange.
        /// </summary>
        private static void GetMultiCells(unvell.ReoGrid.Cell cell)
        {
            if (cell.IsMergedCell)
            {
                var multiCell = new MultiCell();
                multiCell.RowIndex = cell.Row;
                multiCell.ColumnIndex = cell.Column;
                multiCell.RowSpan = (int)cell.GetRowspan();
                multiCell.ColumnSpan = (int)cell.GetColspan();
                multiCells.Add(multiCell);
            }
        }


        /// <summary>
        /// Sets both the number of TableRow entries and the row bound for cell iteration, so rows
        /// and cells always cover the same area. A null control gives 0.
        /// </summary>
        public static int GetRowCount(ReoGridControl tableControl)
        {
            if (tableControl == null)
            {
                return 0;
            }
            var curWorkSheet = tableControl.CurrentWorksheet;
            // MaxContentRow is a zero-based index; one is added only when any column of that row
            // holds a cell. For MaxContentRow 4 with a cell at (4,0), the count is 5.
            int cnt = curWorkSheet.MaxContentRow;
            for (int c = 0; c <= curWorkSheet.MaxContentCol; c++)
            {
                // Only the last content row is probed; stopping at the first non-null cell adds at
                // most one.
                if (curWorkSheet.GetCell(curWorkSheet.MaxContentRow, c) != null)
                {
                    cnt += 1;
                    break;
                }
            }
            return cnt;
        }

        /// <summary>
        /// Sets both the column list length and the column bound for cell iteration in
        /// GetCellsList.
        /// </summary>
        public static int GetColCount(ReoGridControl tableControl)
        {
            if (tableControl == null)
            {
                return 0;
            }
            var curWorkSheet = tableControl.CurrentWorksheet;
            // Same rule as GetRowCount applied to columns: the last column is counted when any
            // row has a cell in it.
            int cnt = curWorkSheet.MaxContentCol;
            for (int r = 0; r <= curWorkSheet.MaxContentRow; r++)
            {
                if (curWorkSheet.GetCell(r, curWorkSheet.MaxContentCol) != null)
                {
                    cnt += 1;
                    break;
                }
            }
            return cnt;
        }

        /// <summary>
        /// Walks the counted rows × columns from (0,0) and builds one Cell per non-null ReoGrid
        /// cell. As a side effect it adds styles to textAttributes and merged ranges to multiCells.
        /// </summary>
        private static List<Cell> GetCellsList(ReoGridControl tableControl)
        {
            if (tableControl == null)
            {
                return new List<Cell>();
            }
            List<Cell> cells = new List<Cell>();
            var curWorkSheet = tableControl.CurrentWorksheet;
            if (curWorkSheet == null)
            {
                return new List<Cell>();
            }
            // Skip-empty is false, so null cells reach the callback and are filtered out below.
            curWorkSheet.IterateCells(0, 0, GetRowCount(tableControl), GetColCount(tableControl), false, (r, c, cell) =>
            {
                if (cell == null)
                {
                    return true;
                }
                var targetCell = new Cell(cell.Position.Row, cell.Position.Col);
                targetCell.RowIndex = cell.Row;
                targetCell.ColIndex = cell.Column;
                // Runs before Content is read. It can replace the cell's font name with the
                // default and trims the cell's data in place. It returns the index of the cell's
                // style in textAttributes.
                targetCell.TextAttributeIndex = GetTextAttributeList(cell);
                if (cell.Data != null)
                {
                    // Trailing CR and LF characters are removed, so "abc\r\n" is stored as "abc".
                    targetCell.Content = cell.Data.ToString()?.TrimEnd('\r', '\n') ?? string.Empty;
                }
                cells.Add(targetCell);
                // Called for every non-null cell, but only cells reported as merged are added.
                GetMultiCells(cell);
                return true; // 继续迭代
            });
            return cells;
        }




        /// <summary>
        /// Rebuilds a workbook at filePath from the widget's TableInfo. It sizes the sheet and sets
        /// row heights and column widths, then merges ranges, applies one border to every cell
        /// edge, and finally writes cell data and styles. It returns false when there is no
        /// metadata, when the file cannot be loaded, or when anything throws (which is logged).
        /// </summary>
        public static bool InitTableFileFromTableInfo(WidgetData widget, string filePath)
        {
            try
            {
                TableInfo? tableInfo = widget.GetMetadata<TableInfo>();
                if (tableInfo == null)
                {
                    return false;
                }
                var tableContent = tableInfo.Content;
                var tableControl = GetTableControl(filePath);
                if (tableControl == null || tableControl.CurrentWorksheet == null)
                {
                    return false;
                }
                var workSheet = tableControl.CurrentWorksheet;
                // Sizing comes first so that every row, column and cell index below falls inside
                // the sheet.
                workSheet.SetRows(tableContent.Rows.Count);
                workSheet.SetCols(tableContent.Columns.Count);
                //行
                foreach (var row in tableContent.Rows)
                {
                    workSheet.SetRowsHeight(row.Index, 1, (ushort)row.Height);
                }
                //列
                foreach(var column in tableContent.Columns)
                {
                    workSheet.SetColumnsWidth(column.Index, 1, (ushort)column.Width);
                }
                foreach (var multiCell in tableContent.MultiCells)
                {
                    // Merges are applied before data is written, so each value lands in the
                    // already merged block.
                    workSheet.MergeRange(multiCell.RowIndex, multiCell.ColumnIndex, multiCell.RowSpan, multiCell.ColumnSpan);
                }
                //设置边框
                BorderLineStyle style = BorderLineStyle.Solid;
                // Unrecognised style names, including an empty one, fall back to Solid.
                if (Enum.TryParse(tableContent.Border.Style, out BorderLineStyle type))
                {
                    style = type;
                }
                // One border style and color is applied to all edges of every cell from (0,0)
                // across Rows.Count × Columns.Count.
                workSheet.SetRangeBorders(new RangePosition(0, 0, tableContent.Rows.Count, tableContent.Columns.Count), BorderPositions.All, new RangeBorderStyle(
                    new SolidColor(tableContent.Border.Color), style));
                foreach (var cellItem in tableContent.Cells)
                {
                    workSheet.SetCellData(cellItem.RowIndex, cellItem.ColIndex, cellItem.Content);
                    // Cells whose index is -1 or past the end of the list keep the workbook's own
                    // style; only their data is written.
                    if (cellItem.TextAttributeIndex >= 0 && cellItem.TextAttributeIndex < tableInfo.Content.TextAttributes.Count)
                    {
                        var textAttri = tableInfo.Content.TextAttributes[cellItem.TextAttributeIndex];
                        var range = new RangePosition(cellItem.RowIndex,cellItem.ColIndex,1,1);
                        ReoGridHorAlign hor_Align;
                        // Comparison ignores case: "CENTER" maps to Center, "RIGHT" to Right, and
                        // anything else to Left. A null string throws here and is caught below, so
                        // the whole call returns false.
                        switch (textAttri.HorizontalAlignment.ToUpper())
                        {
                            case "CENTER":
                                hor_Align = ReoGridHorAlign.Center;
                                break;
                            case "RIGHT":
                                hor_Align = ReoGridHorAlign.Right;
                                break;
                            default:
                                hor_Align = ReoGridHorAlign.Left;
                                break;
                        }
                        ReoGridVerAlign ver_Align;
                        // Mirrors GetTextAttributeList. A ReoGrid Middle cell is stored as
                        // "CENTER" and maps back to Middle, while "TOP" or any unknown value
                        // becomes Top.
                        switch (textAttri.VertialAlignment.ToUpper())
                        {
                            case "CENTER":
                                ver_Align = ReoGridVerAlign.Middle;
                                break;
                            case "BOTTOM":
                                ver_Align = ReoGridVerAlign.Bottom;
                                break;
                            default:
                                ver_Align = ReoGridVerAlign.Top;
                                break;
                        }
                        // The flag set decides which properties SetRangeStyles actually applies.
                        // FontName is the first listed family, or null when the list is empty.
                        var style_Setting = new WorksheetRangeStyle()
                        {
                            BackColor = new SolidColor(textAttri.BackgroundColor),
                            TextColor = new SolidColor(textAttri.TextColor),
                            FontName = textAttri.Font.Family.FirstOrDefault(),
                            FontSize = textAttri.Font.Size,
                            HAlign = hor_Align,
                            VAlign = ver_Align,
                            Bold = textAttri.Font.IsBold,
                            Italic = textAttri.Font.IsItalic,
                            Underline = textAttri.Font.IsUnderLine,
                            Flag = PlainStyleFlag.FontName
                                    | PlainStyleFlag.FontSize
                                    | PlainStyleFlag.FontStyleBold
                                    | PlainStyleFlag.FontStyleItalic
                                    | PlainStyleFlag.FontStyleStrikethrough
                                    | PlainStyleFlag.FontStyleUnderline
                                    | PlainStyleFlag.TextColor
                                    | PlainStyleFlag.BackColor
                                    | PlainStyleFlag.HorizontalAlign
                                    | PlainStyleFlag.VerticalAlign
                        };
                        workSheet.SetRangeStyles(range, style_Setting);
                    }
                }
                // Overwrites filePath with the rebuilt workbook.
                tableControl.Save(filePath);
                return true;
            }
            catch (Exception ex)
            {
                NLogHelper.LogError(LogModuleType.Business, "表格文档初始化失败", ex);
                return false;
            }
        }

        /// <summary>
        /// Converts a cell's style into a TextAttribute and returns its index in the shared
        /// textAttributes list, adding the style when it is new. It also changes the cell itself:
        /// an unknown font name becomes CustomFontManager.DefaultFontName, and trailing CR and LF
        /// characters are removed from the data.
        /// </summary>
        private static int GetTextAttributeList(unvell.ReoGrid.Cell cell)
        {
            // A font counts as known only when its name equals a FontFamilyName in
            // CustomFontManager's list.
            if (CustomFontManager.Instance.AllFontList.FirstOrDefault(x => x.FontFamilyName == cell.Style.FontName) == null)
            {
                cell.Style.FontName = CustomFontManager.DefaultFontName;
            }
            if (cell.Data != null)
            {
                cell.Data = cell.Data.ToString()?.TrimEnd('\r', '\n') ?? string.Empty;
            }
            int index = 0;
            var font = new CellFont()
            {
                Family = new List<string>() { cell.Style.FontName},
                IsBold = cell.Style.Bold,
                IsItalic = cell.Style.Italic,
                IsUnderLine = cell.Style.Underline,
                Size = (float)TableEditWindow.PtToPx(cell.Style.FontSize)
            };
            var fontColor = cell.Style.TextColor;
            // When background and text are each black or transparent, the text color becomes
            // SolidColor.Red.
            if (cell.Style.BackColor == unvell.ReoGrid.Graphics.SolidColor.Black
                || cell.Style.BackColor == unvell.ReoGrid.Graphics.SolidColor.Transparent)
            {
                if (cell.Style.TextColor == unvell.ReoGrid.Graphics.SolidColor.Black
                    || cell.Style.TextColor == unvell.ReoGrid.Graphics.SolidColor.Transparent)
                {
                    fontColor = unvell.ReoGrid.Graphics.SolidColor.Red;
                }
            }
            // TextColor is always written with an ff alpha and lowercase hex: R=16, G=32, B=48
            // gives "#ff102030". Vertical alignment is stored as "TOP", "BOTTOM" or "CENTER".
            // Horizontal alignment is stored as "LEFT", "RIGHT" or "CENTER", with any other
            // ReoGrid value stored as "LEFT".
            var textAttribute = new TextAttribute()
            {
                Font = font,
                TextColor = string.Format("#{0:x2}{1:x2}{2:x2}{3:x2}", 255, fontColor.R, fontColor.G, fontColor.B),
                VertialAlignment = cell.Style.VAlign.ToString() is "Top" or "Bottom" ? cell.Style.VAlign.ToString().ToUpper() : "CENTER",
                HorizontalAlignment = cell.Style.HAlign.ToString() is "Left" or "Right" or "Center" ? cell.Style.HAlign.ToString().ToUpper() : "LEFT",
                BackgroundColor = "#" + cell.Style.BackColor.ToStringHex(),
            };
            // A new style is appended, so its index is the list length minus one. The order of
            // this list therefore fixes the indices stored in each cell.
            if (!textAttributes.Contains(textAttribute, TextAttributeComparer.Default))
            {
                textAttributes.Add(textAttribute);
                index = textAttributes.Count - 1;
            }
            else
            {
                const double epsilon = 0.0001;
                // Finds the first entry that matches field by field, with font sizes equal within
                // 0.0001. If none matches, FindIndex returns -1, which InitTableFileFromTableInfo
                // treats as no style.
                index = textAttributes.FindIndex(x => x.BackgroundColor == textAttribute.BackgroundColor && x.HorizontalAlignment == textAttribute.HorizontalAlignment &&
                x.TextColor == textAttribute.TextColor && x.VertialAlignment == textAttribute.VertialAlignment && x.Font.Family.SequenceEqual(textAttribute.Font.Family) &&
                x.Font.IsBold == textAttribute.Font.IsBold && x.Font.IsItalic == textAttribute.Font.IsItalic && x.Font.IsUnderLine == textAttribute.Font.IsUnderLine 
                && Math.Abs(x.Font.Size - textAttribute.Font.Size) < epsilon);
            }
            return index;
        }

        /// <summary>
        /// Deduplicated styles in first-seen order; cells refer to them by index.
        /// </summary>
        private static List<TextAttribute> textAttributes = new List<TextAttribute>();

        /// <summary>
        /// 表格资源
        /// </summary>
        /// <param name="file"></param>
        private static ReoGridControl? GetTableControl(string file)
        {
            // A new control is created on every call, so loaded workbooks are never shared between
            // callers. The sheet tabs and scrollbars are turned off before loading. The file
            // format is detected from the file, and text is read as UTF-8. Any load error is
            // logged and gives null.
            var tableControl = new ReoGridControl();
            try
            {
                tableControl.SetSettings(WorkbookSettings.View_ShowSheetTabControl, false);
                tableControl.SetSettings(WorkbookSettings.View_ShowHorScroll, false);
                tableControl.SetSettings(WorkbookSettings.View_ShowVerScroll, false);
                tableControl.SetSettings(WorkbookSettings.View_ShowScrolls, false);
                tableControl.Load(file, unvell.ReoGrid.IO.FileFormat._Auto, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("表格文件加载失败：", ex);
                return null;
            }
            return tableControl;
        }

        /// <summary>
        /// 获取表格行列表
        /// </summary>
        /// <param name="tableControl"></param>
        /// <returns></returns>
        private static List<TableRow> GetRowList(ReoGridControl tableControl)
        {
            // Empty lists are returned for a null control or worksheet, so callers can go on
            // without checking.
            if (tableControl == null)
            {
                return new List<TableRow>();
            }
            int rows = GetRowCount(tableControl);
            List<TableRow> list = new List<TableRow>();
            var curWorkSheet = tableControl.CurrentWorksheet;
            if (curWorkSheet == null)
            {
                return new List<TableRow>();
            }
            // Builds one TableRow per counted row, with Index equal to the sheet row.
            // InitTableFileFromTableInfo uses that Index directly with SetRowsHeight.
            for (int i = 0; i != rows; i++)
            {
                int height = (int)curWorkSheet.GetRowHeight(i);
                list.Add(new TableRow(i, height));
            }
            return list;
        }

        /// <summary>
        /// 获取表格列列表
        /// </summary>
        /// <param name="tableControl"></param>
        /// <returns></returns>
        private static List<TableColumn> GetColumnList(ReoGridControl tableControl)
        {
            // Works like GetRowList, with column widths and GetColCount instead of row heights and
            // GetRowCount.
            if (tableControl == null)
            {
                return new List<TableColumn>();
            }
            List<TableColumn> list = new List<TableColumn>();
            int cols = GetColCount(tableControl);
            var curWorkSheet = tableControl.CurrentWorksheet;
            if (curWorkSheet == null)
            {
                return new List<TableColumn>();
            }
            // TableColumn.Index equals the sheet column and is later used with SetColumnsWidth.
            for (int i = 0; i != cols; i++)
            {
                int width = (int)curWorkSheet.GetColumnWidth(i);
                list.Add(new TableColumn(i, width));
            }
            return list;
        }

        /// <summary>
        /// Same extraction as InitTableWidgetDataByFilePath, but it uses the database media folder
        /// and never returns null. If loading fails, the row, column and cell lists are empty and
        /// the border is the default from GetTableBorder. The workbook is neither resized nor saved
        /// here.
        /// </summary>
        public static WidgetData InitDataBaseWidgetDataByFilePath(WidgetData widget, string templateExcelPath)
        {
            // Cleared for the same reason as in InitTableWidgetDataByFilePath: GetCellsList
            // appends to these shared lists.
            multiCells.Clear();
            textAttributes.Clear();
            string targetFile = CreateDataBaseFile(widget.Uuid + ".xlsx",templateExcelPath);
            var databaseInfo = new DataBaseInfos();
            var database = databaseInfo.Content;
            var tableControl = GetTableControl(targetFile);
            database.Rows = GetRowList(tableControl);
            database.Columns = GetColumnList(tableControl);
            database.Cells = GetCellsList(tableControl);
            database.Border = GetTableBorder(tableControl);
            database.TextAttributes = new List<TextAttribute>(textAttributes);
            database.MultiCells = new List<MultiCell>(multiCells);
            databaseInfo.Content = database;
            widget.Metadata = databaseInfo;
            widget.OriginalDataSource = targetFile;
            return widget;
        }

        /// <summary>
        /// Counterpart of CreateTableFile that works in CommonFolderHelper.DataBaseMediaFolder; on
        /// failure it logs and returns an empty string.
        /// </summary>
        private static string CreateDataBaseFile(string targetName, string templateExcelPath)
        {
            try
            {
                string sourceFile = Path.Combine(CommonFolderHelper.DataBaseMediaFolder, templateExcelPath);
                string targetFile = Path.Combine(CommonFolderHelper.DataBaseMediaFolder, targetName);
                File.Copy(sourceFile, targetFile, true);
                return targetFile;
            }
            catch (Exception ex)
            {
                NLogHelper.LogError(LogModuleType.Business, "数据库文档创建文件失败", ex);
                return "";
            }
        }

        /// <summary>
        /// The extension is the text after the last '.', and the name is the text after the last
        /// backslash. For "D:\media\clip.final.mp4" this gives "mp4" and "clip.final.mp4". A path
        /// with no dot uses the whole path as its extension. DataSource is the file's MD5 plus the
        /// extension, so two files with the same content get the same DataSource.
        /// </summary>
        public static WidgetData InitWidgetDataByFilePath(string filePath, MediaTypeEnum type)
        {
            string[] arg = filePath.Split('.');
            string fileExtension = arg[arg.Length - 1];
            string[] pathParams = filePath.Split('\\');
            string fileName = pathParams[pathParams.Length - 1];
            WidgetData widget = new WidgetData();
            widget.Name = fileName;
            widget.OriginalDataSource = filePath;
            widget.Type = type.ToString();
            string curMediaFolderPath = CommonFolderHelper.MediaFolder;
            // Creates the media folder before any copy into it below.
            if (!Directory.Exists(curMediaFolderPath))
            {
                Directory.CreateDirectory(curMediaFolderPath);
            }
            switch (type)
            {
                case MediaTypeEnum.PICTURE:
                    widget.DataSource = FileManager.GetMD5WithFilePath(filePath) + "." + fileExtension;
                    widget.Duration = 10000;
                    widget.FileSize = FileManager.GetFileSizeByFilePath(filePath);
                    widget.RepeatCount = 1;
                    // Picture and video files are copied into the media folder under their
                    // DataSource name; GIF files are not copied.
                    FileManager.CopyFile(filePath, curMediaFolderPath + "\\" + widget.DataSource);
                    break;
                // GIF widgets get no Duration here, unlike pictures and videos.
                case MediaTypeEnum.GIF:
                    string gifMd5 = FileManager.GetMD5WithFilePath(filePath);
                    widget.FileSize = FileManager.GetFileSizeByFilePath(filePath);
                    widget.DataSource = gifMd5 + "." + fileExtension;
                    widget.RepeatCount = 1;
                    break;
                case MediaTypeEnum.VIDEO:
                    widget.DataSource = FileManager.GetMD5WithFilePath(filePath) + "." + fileExtension;
                    widget.FileSize = FileManager.GetFileSizeByFilePath(filePath);
                    widget.Duration = 10000;
                    widget.RepeatCount = 1;
                    FileManager.CopyFile(filePath, curMediaFolderPath + "\\" + widget.DataSource);
                    break;
            }
            // For media types not listed in the switch, only Name, OriginalDataSource and Type are
            // set.
            return widget;

        }

        /// <summary>
        /// Same path splitting and type switch as the static overload, but it takes the MD5, size
        /// and thumbnail already stored in the WidgetMediaStore entry. It neither reads nor copies
        /// the file and does not create the media folder.
        /// </summary>
        public WidgetData InitWidgetDataByFilePath(WidgetMediaStore item)
        {
            MediaStoreType type = item.FileExtendType;
            var filePath = item.FilePath;
            string[] arg = filePath.Split('.');
            string fileExtension = arg[arg.Count() - 1];
            string[] pathParams = filePath.Split('\\');
            string fileName = pathParams[pathParams.Count() - 1];
            WidgetData widget = new WidgetData();
            widget.Name = fileName;
            widget.OriginalDataSource = filePath;
            widget.Type = type.ToString();
            switch (type)
            {
                case MediaStoreType.PICTURE:
                    widget.DataSource = item.Md5 + "." + fileExtension;
                    widget.Duration = 10000;
                    widget.FileSize = item.FileSize;
                    widget.RepeatCount = 1;
                    widget.ShowPic = item.ThumbnailPath;
                    break;
                case MediaStoreType.GIF:
                    string gifMd5 = item.Md5;
                    widget.FileSize = item.FileSize;
                    widget.DataSource = gifMd5 + "." + fileExtension;
                    widget.RepeatCount = 1;
                    widget.ShowPic = item.ThumbnailPath;
                    break;
                case MediaStoreType.VIDEO:
                    widget.DataSource = item.Md5 + "." + fileExtension;
                    widget.FileSize = item.FileSize;
                    widget.Duration = 10000;
                    widget.RepeatCount = 1;
                    widget.ShowPic = item.ThumbnailPath;
                    break;
            }
            return widget;
        }

        /// <summary>
        /// Reads the whole file into memory and checks that the first three bytes are "gif" in any
        /// letter case. It then takes width and height from the 16-bit little-endian fields at
        /// bytes 6 and 8 of the GIF header. For example, bytes 0x40 0x01 at offset 6 give a width
        /// of 320. On false, width and height are left unchanged.
        /// </summary>
        public bool GetGif(string _imgPath, ref int width, ref int height)
        {
            // FileShare.ReadWrite lets the file be read while another process has it open for
            // writing. A missing file throws here, and the exception is not caught in this method.
            FileStream fs = new FileStream(_imgPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            MemoryStream ms = new MemoryStream();
            fs.CopyTo(ms);
            fs.Close();
            byte[] bytes = new byte[ms.Length];
            ms.Position = 0;
            ms.Read(bytes, 0, Convert.ToInt32(ms.Length));
            if (Encoding.ASCII.GetString(bytes, 0, 3).ToLower().Equals("gif"))
            {
                ms.Dispose();
                ms.Close();
                // BitConverter follows the machine's byte order, which matches GIF's little-endian
                // fields on little-endian hosts. A file shorter than 10 bytes that starts with
                // "gif" makes these calls throw.
                width = BitConverter.ToUInt16(bytes, 6);
                height = BitConverter.ToUInt16(bytes, 8);
                return true;
            }
            else
            {
                ms.Dispose();
                ms.Close();
                return false;
            }
        }
    }
}
