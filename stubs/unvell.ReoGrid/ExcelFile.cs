// Stand-in for unvell.ReoGrid: reads and writes the worksheets as Excel files through NPOI.
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using NPOI.XSSF.UserModel.Extensions;
using unvell.ReoGrid.DataFormat;
using unvell.ReoGrid.Graphics;

namespace unvell.ReoGrid
{
    internal static class ExcelFile
    {
        public static List<Worksheet> Load(string path)
        {
            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            using var workbook = WorkbookFactory.Create(stream);
            var sheets = new List<Worksheet>();
            for (var i = 0; i < workbook.NumberOfSheets; i++)
            {
                sheets.Add(ReadSheet(workbook, workbook.GetSheetAt(i)));
            }
            return sheets;
        }

        public static void Save(string path, IEnumerable<Worksheet> worksheets)
        {
            IWorkbook workbook = string.Equals(Path.GetExtension(path), ".xls", StringComparison.OrdinalIgnoreCase)
                ? new HSSFWorkbook()
                : new XSSFWorkbook();
            foreach (var worksheet in worksheets)
            {
                WriteSheet(workbook, worksheet);
            }
            using var stream = new FileStream(path, FileMode.Create, FileAccess.Write);
            workbook.Write(stream, false);
        }

        private static Worksheet ReadSheet(IWorkbook workbook, ISheet sheet)
        {
            var rows = sheet.LastRowNum + 1;
            var cols = 1;
            for (var r = 0; r < rows; r++)
            {
                cols = Math.Max(cols, (int)(sheet.GetRow(r)?.LastCellNum ?? 0));
            }
            for (var i = 0; i < sheet.NumMergedRegions; i++)
            {
                var region = sheet.GetMergedRegion(i);
                rows = Math.Max(rows, region.LastRow + 1);
                cols = Math.Max(cols, region.LastColumn + 1);
            }
            var worksheet = new Worksheet(sheet.SheetName, Math.Max(rows, 1), cols);
            for (var c = 0; c < cols; c++)
            {
                worksheet.SetColumnsWidth(c, 1, (ushort)Math.Round(sheet.GetColumnWidthInPixels(c)));
            }
            for (var r = 0; r < rows; r++)
            {
                var row = sheet.GetRow(r);
                worksheet.SetRowsHeight(r, 1, (ushort)Math.Round((row?.HeightInPoints ?? sheet.DefaultRowHeightInPoints) * 96 / 72));
                if (row == null)
                {
                    continue;
                }
                foreach (var source in row.Cells)
                {
                    var cell = worksheet.CreateAndGetCell(r, source.ColumnIndex);
                    cell.Data = ReadValue(source, source.CellType);
                    ReadStyle(workbook, source.CellStyle, cell);
                }
            }
            for (var i = 0; i < sheet.NumMergedRegions; i++)
            {
                var region = sheet.GetMergedRegion(i);
                worksheet.MergeRange(region.FirstRow, region.FirstColumn, region.LastRow - region.FirstRow + 1, region.LastColumn - region.FirstColumn + 1);
            }
            return worksheet;
        }

        private static object ReadValue(ICell cell, CellType type)
        {
            return type switch
            {
                CellType.String => cell.StringCellValue,
                CellType.Numeric => cell.NumericCellValue,
                CellType.Boolean => cell.BooleanCellValue,
                CellType.Formula => ReadValue(cell, cell.CachedFormulaResultType),
                _ => null,
            };
        }

        private static void ReadStyle(IWorkbook workbook, ICellStyle source, Cell cell)
        {
            var style = cell.Style;
            var font = source.GetFont(workbook);
            style.FontName = font.FontName;
            style.FontSize = (float)font.FontHeightInPoints;
            style.Bold = font.IsBold;
            style.Italic = font.IsItalic;
            style.Strikethrough = font.IsStrikeout;
            style.Underline = font.Underline != FontUnderlineType.None;
            style.TextColor = (font is XSSFFont xssfFont ? ToColor(xssfFont.GetXSSFColor()) : ToColor(workbook, font.Color)) ?? SolidColor.Black;
            style.BackColor = source.FillPattern == FillPattern.SolidForeground
                ? ToColor(source.FillForegroundColorColor) ?? SolidColor.Transparent
                : SolidColor.Transparent;
            style.HAlign = source.Alignment switch
            {
                HorizontalAlignment.Left => ReoGridHorAlign.Left,
                HorizontalAlignment.Center or HorizontalAlignment.CenterSelection => ReoGridHorAlign.Center,
                HorizontalAlignment.Right => ReoGridHorAlign.Right,
                _ => ReoGridHorAlign.General,
            };
            style.VAlign = source.VerticalAlignment switch
            {
                VerticalAlignment.Top => ReoGridVerAlign.Top,
                VerticalAlignment.Center => ReoGridVerAlign.Middle,
                VerticalAlignment.Bottom => ReoGridVerAlign.Bottom,
                _ => ReoGridVerAlign.General,
            };
            style.TextWrap = source.WrapText ? TextWrapMode.WordBreak : TextWrapMode.NoWrap;
            if (source.GetDataFormatString() == "@")
            {
                cell.DataFormat = CellDataFormatFlag.Text;
            }

            var xssfStyle = source as XSSFCellStyle;
            RangeBorderStyle Border(BorderStyle line, short colorIndex, XSSFColor xssfColor) => line == BorderStyle.None
                ? null
                : new RangeBorderStyle((xssfStyle != null ? ToColor(xssfColor) : ToColor(workbook, colorIndex)) ?? SolidColor.Black, ToLineStyle(line));
            var (r, c) = (cell.Row, cell.Column);
            SetIfAny(cell, true, r, c, Border(source.BorderTop, source.TopBorderColor, xssfStyle?.TopBorderXSSFColor));
            SetIfAny(cell, true, r + 1, c, Border(source.BorderBottom, source.BottomBorderColor, xssfStyle?.BottomBorderXSSFColor));
            SetIfAny(cell, false, r, c, Border(source.BorderLeft, source.LeftBorderColor, xssfStyle?.LeftBorderXSSFColor));
            SetIfAny(cell, false, r, c + 1, Border(source.BorderRight, source.RightBorderColor, xssfStyle?.RightBorderXSSFColor));
        }

        private static void SetIfAny(Cell cell, bool horizontal, int row, int col, RangeBorderStyle border)
        {
            if (border != null)
            {
                var worksheet = cell.Sheet;
                Worksheet.SetBorder(horizontal ? worksheet.HBorders : worksheet.VBorders, row, col, border);
            }
        }

        private static void WriteSheet(IWorkbook workbook, Worksheet worksheet)
        {
            var sheet = workbook.CreateSheet(worksheet.Name);
            var styles = new Dictionary<string, ICellStyle>();
            for (var c = 0; c < worksheet.ColumnCount; c++)
            {
                sheet.SetColumnWidth(c, (int)Math.Round(worksheet.GetColumnWidth(c) * 256 / 7.0));
            }
            for (var r = 0; r < worksheet.RowCount; r++)
            {
                (sheet.GetRow(r) ?? sheet.CreateRow(r)).HeightInPoints = worksheet.GetRowHeight(r) * 72f / 96f;
            }

            // Cells are written where there is a cell or a border line next to one.
            var positions = new HashSet<(int Row, int Col)>(worksheet.Cells.Select(x => (x.Row, x.Column)));
            positions.UnionWith(worksheet.HBorders.Keys.Select(k => k.Row < worksheet.RowCount ? k : (k.Row - 1, k.Col)));
            positions.UnionWith(worksheet.VBorders.Keys.Select(k => k.Col < worksheet.ColumnCount ? k : (k.Row, k.Col - 1)));
            foreach (var (r, c) in positions.Where(p => p.Row >= 0 && p.Col >= 0 && p.Row < worksheet.RowCount && p.Col < worksheet.ColumnCount))
            {
                var source = worksheet.GetCell(r, c);
                var target = sheet.GetRow(r).CreateCell(c);
                switch (source?.Data)
                {
                    case null:
                        break;
                    case bool value:
                        target.SetCellValue(value);
                        break;
                    case double or float or int or long or short or decimal when source.DataFormat != CellDataFormatFlag.Text:
                        target.SetCellValue(Convert.ToDouble(source.Data));
                        break;
                    default:
                        target.SetCellValue(Convert.ToString(source.Data));
                        break;
                }
                target.CellStyle = GetStyle(workbook, styles, worksheet, r, c, source);
            }
            foreach (var range in worksheet.MergedRanges)
            {
                sheet.AddMergedRegion(new CellRangeAddress(range.Row, range.EndRow, range.Col, range.EndCol));
            }
        }

        private static ICellStyle GetStyle(IWorkbook workbook, Dictionary<string, ICellStyle> styles, Worksheet worksheet, int r, int c, Cell cell)
        {
            var style = cell?.Style ?? WorksheetRangeStyle.CreateDefault();
            var borders = new[]
            {
                worksheet.GetBorder(worksheet.HBorders, r, c),
                worksheet.GetBorder(worksheet.HBorders, r + 1, c),
                worksheet.GetBorder(worksheet.VBorders, r, c),
                worksheet.GetBorder(worksheet.VBorders, r, c + 1),
            };
            var key = string.Join("|", style.FontName, style.FontSize, style.Bold, style.Italic, style.Strikethrough, style.Underline,
                style.TextColor, style.BackColor, style.HAlign, style.VAlign, style.TextWrap, cell?.DataFormat,
                string.Join(",", borders.Select(b => b == null ? "-" : $"{b.Style}{b.Color}")));
            if (styles.TryGetValue(key, out var cellStyle))
            {
                return cellStyle;
            }

            var font = workbook.CreateFont();
            font.FontName = style.FontName;
            font.FontHeightInPoints = style.FontSize;
            font.IsBold = style.Bold;
            font.IsItalic = style.Italic;
            font.IsStrikeout = style.Strikethrough;
            font.Underline = style.Underline ? FontUnderlineType.Single : FontUnderlineType.None;
            cellStyle = workbook.CreateCellStyle();
            if (font is XSSFFont xssfFont)
            {
                xssfFont.SetColor(ToXssfColor(style.TextColor));
            }
            else
            {
                font.Color = ToIndex(workbook, style.TextColor);
            }
            cellStyle.SetFont(font);
            if (style.BackColor.A > 0)
            {
                cellStyle.FillPattern = FillPattern.SolidForeground;
                if (cellStyle is XSSFCellStyle xssfFill)
                {
                    xssfFill.SetFillForegroundColor(ToXssfColor(style.BackColor));
                }
                else
                {
                    cellStyle.FillForegroundColor = ToIndex(workbook, style.BackColor);
                }
            }
            cellStyle.Alignment = style.HAlign switch
            {
                ReoGridHorAlign.Left => HorizontalAlignment.Left,
                ReoGridHorAlign.Center => HorizontalAlignment.Center,
                ReoGridHorAlign.Right => HorizontalAlignment.Right,
                _ => HorizontalAlignment.General,
            };
            cellStyle.VerticalAlignment = style.VAlign switch
            {
                ReoGridVerAlign.Top => VerticalAlignment.Top,
                ReoGridVerAlign.Bottom => VerticalAlignment.Bottom,
                _ => VerticalAlignment.Center,
            };
            cellStyle.WrapText = style.TextWrap == TextWrapMode.WordBreak;
            if (cell?.DataFormat == CellDataFormatFlag.Text)
            {
                cellStyle.DataFormat = workbook.CreateDataFormat().GetFormat("@");
            }

            var sides = new[] { BorderSide.TOP, BorderSide.BOTTOM, BorderSide.LEFT, BorderSide.RIGHT };
            for (var i = 0; i < borders.Length; i++)
            {
                if (borders[i] == null)
                {
                    continue;
                }
                var line = ToBorderStyle(borders[i].Style);
                var color = borders[i].Color;
                switch (sides[i])
                {
                    case BorderSide.TOP:
                        cellStyle.BorderTop = line;
                        cellStyle.TopBorderColor = ToIndex(workbook, color);
                        break;
                    case BorderSide.BOTTOM:
                        cellStyle.BorderBottom = line;
                        cellStyle.BottomBorderColor = ToIndex(workbook, color);
                        break;
                    case BorderSide.LEFT:
                        cellStyle.BorderLeft = line;
                        cellStyle.LeftBorderColor = ToIndex(workbook, color);
                        break;
                    default:
                        cellStyle.BorderRight = line;
                        cellStyle.RightBorderColor = ToIndex(workbook, color);
                        break;
                }
                (cellStyle as XSSFCellStyle)?.SetBorderColor(sides[i], ToXssfColor(color));
            }
            styles[key] = cellStyle;
            return cellStyle;
        }

        private static BorderLineStyle ToLineStyle(BorderStyle style) => style switch
        {
            BorderStyle.Medium or BorderStyle.MediumDashed or BorderStyle.MediumDashDot or BorderStyle.MediumDashDotDot => BorderLineStyle.BoldSolid,
            BorderStyle.Thick => BorderLineStyle.BoldSolidStrong,
            BorderStyle.Dashed or BorderStyle.DashDot or BorderStyle.DashDotDot => BorderLineStyle.Dashed,
            BorderStyle.Dotted or BorderStyle.Hair => BorderLineStyle.Dotted,
            BorderStyle.Double => BorderLineStyle.DoubleLine,
            _ => BorderLineStyle.Solid,
        };

        private static BorderStyle ToBorderStyle(BorderLineStyle style) => style switch
        {
            BorderLineStyle.BoldSolid => BorderStyle.Medium,
            BorderLineStyle.BoldSolidStrong => BorderStyle.Thick,
            BorderLineStyle.Dashed => BorderStyle.Dashed,
            BorderLineStyle.Dotted => BorderStyle.Dotted,
            BorderLineStyle.DoubleLine => BorderStyle.Double,
            _ => BorderStyle.Thin,
        };

        private static SolidColor? ToColor(IColor color)
        {
            var rgb = color is XSSFColor xssfColor ? xssfColor.RGBWithTint : color?.RGB;
            return rgb is { Length: >= 3 } ? new SolidColor(255, rgb[0], rgb[1], rgb[2]) : null;
        }

        private static SolidColor? ToColor(IWorkbook workbook, short index)
        {
            var rgb = (workbook as HSSFWorkbook)?.GetCustomPalette().GetColor(index)?.RGB;
            return rgb is { Length: >= 3 } ? new SolidColor(255, rgb[0], rgb[1], rgb[2]) : null;
        }

        private static XSSFColor ToXssfColor(SolidColor color) => new XSSFColor(new[] { color.R, color.G, color.B });

        private static short ToIndex(IWorkbook workbook, SolidColor color)
        {
            return (workbook as HSSFWorkbook)?.GetCustomPalette().FindSimilarColor(color.R, color.G, color.B)?.Indexed
                ?? NPOI.HSSF.Util.HSSFColor.Black.Index;
        }
    }
}
