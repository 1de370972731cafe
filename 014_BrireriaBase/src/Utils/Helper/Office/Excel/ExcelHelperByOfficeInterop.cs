/*
 * Renders the first worksheet of an Excel workbook to PNG images through Excel automation over
 * COM. GetImages validates the request, copies the source file into the output folder and hands
 * the copy to GetExcelImagesByOfficeInterop. That method opens the copy, trims the sheet to its
 * used cells with GetUseRange, and then either saves one clipboard picture as Static.png or, in
 * scroll mode, calls GetScrollExcelImagesByRows. The scroll path captures optional header rows as
 * Head.png and the remaining rows in 50-row batches into a temp_pages folder, and
 * MergeAndSplitImages stitches those batches into numbered pages of a fixed size. Pictures pass
 * between steps through the system clipboard, and each CopyPicture replaces what the previous one
 * put there, so each save runs before the next copy.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Range = Microsoft.Office.Interop.Excel.Range;
using Rectangle = System.Drawing.Rectangle;

namespace Brireria.Base.Utils.Helper.Office.Excel
{
    /// <summary>
    /// Implements IOfficeHelper for spreadsheets and has no instance fields, so the static helpers
    /// below work only from their arguments and the clipboard.
    /// </summary>
    public class ExcelHelperByOfficeInterop : IOfficeHelper
    {
        /// <summary>
        /// File name for the single tall capture written by GetScrollExcelImagesByOfficeInterop
        /// into the output folder.
        /// </summary>
        private const string TEMP = "Temp.png";
        /// <summary>
        /// File name of the one-image result when scrolling is off.
        /// </summary>
        private const string STATIC = "Static.png";

        /// <summary>
        /// 获取Performance截图（Static/Temp）
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="outputPath"></param>
        /// <param name="outputImages"></param>
        /// <returns></returns>
        public OfficeHelperResultCode GetImages(string filePath, string outputPath, out List<string> outputImages, IOfficeConversionParameters conversionParameters)
        {
            // Assigned first so the out parameter holds an empty list on every early return.
            outputImages = new List<string>();
            // Shared validation; on failure its result code is returned unchanged.
            if (!ParameterVerification(filePath, outputPath, conversionParameters, out OfficeHelperResultCode officeHelperResultCode))
            {
                return officeHelperResultCode;
            }
            // The parameters must be the Excel-specific type, because Width, Height, IsScroll and
            // the fixed-row settings are read from it later.
            var conversionParametersForExcel = conversionParameters as ExcelConversionParameters;
            if (conversionParametersForExcel is null)
            {
                return OfficeHelperResultCode.InconsistentRequestParameterTypes;
            }

            // The copy keeps the source file name but lives in outputPath, so Excel opens the copy
            // rather than the caller's file.
            string copyFile = Path.Combine(outputPath, Path.GetFileName(filePath));

            try
            {
                //部分文件打开之后会被锁定或者调用接口之后文件会变，所以复制一份调用接口
                FileManager.CopyFile(filePath, copyFile);
            }
            catch (Exception ex)
            {
                Log.NLogHelper.LogError("文件复制失败 Exception", ex);
                // Any copy failure is reported as FileOccupied, whatever the exception was.
                return OfficeHelperResultCode.FileOccupied;
            }

            // outputImages is filled in place by the callee, and its result code is passed
            // straight back.
            return GetExcelImagesByOfficeInterop(copyFile, outputPath, outputImages, conversionParametersForExcel);
        }

        /// <summary>
        /// OfficeInterop图片输出
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="outputPath"></param>
        /// <param name="outputImages"></param>
        /// <returns></returns>
        private static OfficeHelperResultCode GetExcelImagesByOfficeInterop(string filePath, string outputPath, List<string> outputImages, ExcelConversionParameters conversionParameters)
        {
            Application excelApp = null;
            Workbook excelWorkbook = null;
            try
            {
                // Starts a new Excel instance through COM; if the class is not registered, this
                // throws the COMException handled below.
                excelApp = new ApplicationClass();
                // Every optional Open argument is passed as Missing.Value so Excel applies its
                // defaults.
                excelWorkbook = excelApp.Workbooks.Open(filePath, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                // Only the first sheet is rendered (sheet indexes start at 1); if that sheet is
                // not a Worksheet, the cast yields null and OfflineAndWpsNotInstalled is returned.
                Worksheet worksheet = excelWorkbook.Sheets[1] as Worksheet;
                if (worksheet is null)
                {
                    return OfficeHelperResultCode.OfflineAndWpsNotInstalled;
                }

                //获取使用范围
                Range useRange = GetUseRange(worksheet);

                // The page zoom is read only for the debug log and does not affect the capture.
                var zoom = ((Worksheet)worksheet).PageSetup.Zoom;
                Log.NLogHelper.LogDebug($"缩放比例{zoom}");

                if (useRange != null)
                {
                    // Puts a screen-appearance bitmap of the trimmed range on the clipboard; the
                    // static branch reads it back, while the scroll branch makes its own copies
                    // over it.
                    useRange.CopyPicture(XlPictureAppearance.xlScreen, XlCopyPictureFormat.xlBitmap);
                }

                //非分页截取
                if (!conversionParameters.IsScroll)
                {
                    string staticPath = Path.Combine(outputPath, STATIC);
                    Log.NLogHelper.LogDebug($"conversionParameters  Width:{conversionParameters.Width} Height:{conversionParameters.Height}");
                    // Writes the clipboard picture to Static.png using the requested width and
                    // height; a false result aborts with OtherError.
                    if (IOfficeHelper.CompressClipboardImage(staticPath, conversionParameters.Width, conversionParameters.Height, out _))
                    {
                        outputImages.Add(staticPath);
                    }
                    else
                    {
                        Log.NLogHelper.LogDebug("表格转换失败GetImageByClipboardV2");
                        return OfficeHelperResultCode.OtherError;
                    }
                }
                else
                {
                    //按行截取分页
                    return GetScrollExcelImagesByRows(worksheet, outputPath, outputImages, conversionParameters);
                }
            }
            catch (COMException ex)
            {
                Log.NLogHelper.LogError("GetImagesByOfficeInterop COMException", ex);
                // REGDB_E_CLASSNOTREG means the Excel COM class is not registered, so it maps to
                // the not-installed result; every other COM error maps to OtherError.
                if (ex.ErrorCode == -2147221164) // REGDB_E_CLASSNOTREG
                {

                    return OfficeHelperResultCode.OfflineAndWpsNotInstalled;
                }
                return OfficeHelperResultCode.OtherError;
            }
            catch (Exception ex)
            {
                Log.NLogHelper.LogError("GetImagesByOfficeInterop Exception", ex);
                return OfficeHelperResultCode.OtherError;
            }
            finally
            {
                // This cleanup also runs after the returns inside try, including the scroll
                // branch's result, so the workbook and Excel are closed on every path that got
                // past startup.
                if (excelWorkbook != null)
                {
                    object missing = Missing.Value;
                    // Closes without saving, so the capture does not write back to the copied
                    // file.
                    excelWorkbook.Close(false, missing, missing);
                    Marshal.ReleaseComObject(excelWorkbook);
                }

                // Quit runs before the reference is released, so the Excel process is told to exit
                // instead of being left without a caller.
                if (excelApp != null)
                {
                    excelApp.Quit();
                    Marshal.ReleaseComObject(excelApp);
                }
            }

            // Reached only by the static branch, after Static.png has been added.
            return OfficeHelperResultCode.Success;
        }

        /// <summary>
        /// 获取表格实际使用范围，排除不必要的空白区域
        /// </summary>
        /// <param name="worksheet"></param>
        /// <returns></returns>
        private static Range GetUseRange(Worksheet worksheet)
        {
            // Times the search only for the log lines below.
            var sw = Stopwatch.StartNew();
            try
            {
                // 方案1: 限制搜索范围，只在前600行和前50列中查找
                // 这样可以大幅减少数据量，避免COM对象传输超时
                const int maxSearchRows = 600;
                // The search is capped at 600 rows by 50 columns so Find works on a bounded block;
                // content beyond those limits never enters the returned range.
                const int maxSearchCols = 50;

                // Both start at 1 and rise only when Find locates a cell; if the pair is still 1
                // and 1 after both searches, that is the signal for the fallback below.
                int lastRow = 1;
                int lastCol = 1;

                // 获取UsedRange的实际范围用于日志
                Range rawUsedRange = worksheet.UsedRange;
                // UsedRange need not start at A1, so its last row is its first row plus its row
                // count minus one; a UsedRange of B3:D12 gives 3 + 10 - 1 = 12 rows and 2 + 3 - 1
                // = 4 columns.
                int totalRows = rawUsedRange.Row + rawUsedRange.Rows.Count - 1;
                int totalCols = rawUsedRange.Column + rawUsedRange.Columns.Count - 1;

                // 计算实际搜索范围
                int searchRows = Math.Min(maxSearchRows, totalRows);
                // For that example the search block is 12 by 4, while a 2000-row sheet is searched
                // only to row 600.
                int searchCols = Math.Min(maxSearchCols, totalCols);

                Log.NLogHelper.LogInfo($"GetUseRange - UsedRange: {totalRows}行×{totalCols}列, 搜索范围: {searchRows}行×{searchCols}列");

                // 只在限定范围内搜索
                Range searchRange = worksheet.Range[
                    worksheet.Cells[1, 1],
                    worksheet.Cells[searchRows, searchCols]
                ];

                // 获取值的最后行（从下往上查找第一个非空）
                Range lastCellWithValue = searchRange.Find(
                    What: "*",
                    LookAt: XlLookAt.xlWhole,
                    LookIn: XlFindLookIn.xlValues,
                    SearchOrder: XlSearchOrder.xlByRows,
                    SearchDirection: XlSearchDirection.xlPrevious,
                    MatchCase: false);

                // Searching "*" backwards by rows starts from the end of the block, so the first
                // hit lies in the lowest row holding a value.
                if (lastCellWithValue != null)
                {
                    lastRow = lastCellWithValue.Row;
                    Log.NLogHelper.LogInfo($"GetUseRange - 值的最后行: {lastCellWithValue.Row}");
                }
                else
                {
                    // 如果没有值，检查公式
                    Range lastCellWithFormula = searchRange.Find(
                        What: "*",
                        LookAt: XlLookAt.xlWhole,
                        LookIn: XlFindLookIn.xlFormulas,
                        SearchOrder: XlSearchOrder.xlByRows,
                        SearchDirection: XlSearchDirection.xlPrevious,
                        MatchCase: false);

                    // The formula search runs only when no value was found; it can still locate
                    // cells whose formulas display as empty.
                    if (lastCellWithFormula != null)
                    {
                        lastRow = lastCellWithFormula.Row;
                        Log.NLogHelper.LogInfo($"GetUseRange - 公式的最后行: {lastCellWithFormula.Row}");
                    }
                }

                // 获取值的最后列（从右往左查找第一个非空）
                Range lastCellWithValueCol = searchRange.Find(
                    What: "*",
                    LookAt: XlLookAt.xlWhole,
                    LookIn: XlFindLookIn.xlValues,
                    SearchOrder: XlSearchOrder.xlByColumns,
                    SearchDirection: XlSearchDirection.xlPrevious,
                    MatchCase: false);

                // The same search by columns finds the rightmost used column; row and column are
                // found independently and may come from different cells.
                if (lastCellWithValueCol != null)
                {
                    lastCol = lastCellWithValueCol.Column;
                    Log.NLogHelper.LogInfo($"GetUseRange - 值的最后列: {lastCellWithValueCol.Column}");
                }
                else
                {
                    // 如果没有值，检查公式
                    Range lastCellWithFormulaCol = searchRange.Find(
                        What: "*",
                        LookAt: XlLookAt.xlWhole,
                        LookIn: XlFindLookIn.xlFormulas,
                        SearchOrder: XlSearchOrder.xlByColumns,
                        SearchDirection: XlSearchDirection.xlPrevious,
                        MatchCase: false);

                    if (lastCellWithFormulaCol != null)
                    {
                        lastCol = lastCellWithFormulaCol.Column;
                        Log.NLogHelper.LogInfo($"GetUseRange - 公式的最后列: {lastCellWithFormulaCol.Column}");
                    }
                }

                // 如果没有找到任何内容，返回默认 UsedRange
                if (lastRow == 1 && lastCol == 1)
                {
                    // Reached when nothing was found or the only content is in A1; either way the
                    // untrimmed UsedRange is returned.
                    sw.Stop();
                    Log.NLogHelper.LogInfo($"GetUseRange - 未找到任何内容，使用默认 UsedRange, 耗时: {sw.ElapsedMilliseconds}ms");
                    return worksheet.UsedRange; // 使用默认整个范围
                }

                // 构建精确的使用范围
                Range actualRange = worksheet.Range[
                    worksheet.Cells[1, 1],
                    worksheet.Cells[lastRow, lastCol]
                ];

                sw.Stop();
                Log.NLogHelper.LogInfo($"GetUseRange - 最终范围: 行 1-{lastRow}, 列 1-{lastCol}, 耗时: {sw.ElapsedMilliseconds}ms");
                // The range always starts at A1, so empty leading rows and columns are kept in the
                // picture; the B3:D12 example becomes A1:D12.
                return actualRange;
            }
            catch (Exception ex)
            {
                // Any COM or search error falls back to the untrimmed UsedRange instead of failing
                // the capture.
                sw.Stop();
                Log.NLogHelper.LogError($"GetUseRange 异常，使用默认 UsedRange, 耗时: {sw.ElapsedMilliseconds}ms", ex);
                // 如果出现任何错误，回退到默认的UsedRange
                return worksheet.UsedRange;
            }
        }

        /// <summary>
        /// OfficeInterop图片输出滚动图
        /// </summary>
        /// <param name="outputPath"></param>
        /// <param name="outputImages"></param>
        /// <returns></returns>
        private static OfficeHelperResultCode GetScrollExcelImagesByOfficeInterop(string outputPath, List<string> outputImages, ExcelConversionParameters conversionParameters, int headHeight = 0)
        {
            // Writes one tall Temp.png at the requested width, passing 0 as the height, and then
            // GetImagesByImage cuts it into pages of the requested height with headHeight (0 by
            // default) passed along.
            string tempPath = Path.Combine(outputPath, TEMP);
            Log.NLogHelper.LogDebug($"conversionParameters  Width:{conversionParameters.Width} Height:{conversionParameters.Height}");
            //临时文件尺寸记得原图大小
            if (IOfficeHelper.GetImageByClipboardV2(tempPath, conversionParameters.Width, 0))
            {
                // Once the capture step returns true, Success is returned whatever
                // GetImagesByImage does.
                IOfficeHelper.GetImagesByImage(tempPath, outputPath, outputImages, conversionParameters.Width, conversionParameters.Height, headHeight);
            }
            else
            {
                Log.NLogHelper.LogDebug("表格转换图片失败GetImageByClipboardV2");
                return OfficeHelperResultCode.OtherError;
            }

            return OfficeHelperResultCode.Success;
        }

        /// <summary>
        /// 按行截取Excel并分页输出（行截取法）
        /// </summary>
        /// <param name="worksheet">Excel工作表对象</param>
        /// <param name="outputPath">输出路径</param>
        /// <param name="outputImages">输出图片列表</param>
        /// <param name="conversionParameters">转换参数</param>
        /// <returns>操作结果代码</returns>
        private static OfficeHelperResultCode GetScrollExcelImagesByRows(
            Worksheet worksheet,
            string outputPath,
            List<string> outputImages,
            ExcelConversionParameters conversionParameters)
        {
            // 1. 获取使用范围
            Range useRange = GetUseRange(worksheet);

            // 2. 获取固定行数（如果启用）
            int fixedHeadRows = conversionParameters.IsFixedRows ? conversionParameters.FixedRows : 0;

            // 3. 计算总行数和总列数
            int totalRows = Math.Min(useRange.Rows.Count, 600);
            // Rows are clamped to 600, matching the search cap in GetUseRange. The counts are then
            // used as absolute sheet indexes from A1, which fits the A1-anchored range GetUseRange
            // returns when its search succeeds.
            int totalCols = useRange.Columns.Count;

            // Exceeding the cap only logs; rows past 600 appear on no page.
            if (useRange.Rows.Count > 600)
            {
                Log.NLogHelper.LogInfo($"警告: 表格总行数({useRange.Rows.Count})超过最大限制({600})，仅处理前{600}行");
            }

            Log.NLogHelper.LogInfo($"开始分页截取Excel - 总行数:{totalRows}, 总列数:{totalCols}, 固定行数:{fixedHeadRows}, 每次截取行数:{50}, 图片高度限制:{8000}px");

            try
            {
                // 4. 处理固定行部分（如果启用）
                int headImageActualHeight = 0;
                // Header rows are captured once as Head.png and listed before any page, and their
                // pixel height is later subtracted from each page's height.
                if (fixedHeadRows > 0)
                {
                    Range headRange = worksheet.Range[
                        worksheet.Cells[1, 1],
                        worksheet.Cells[fixedHeadRows, totalCols]
                    ];

                    if (headRange != null)
                    {
                        // Replaces whatever picture is on the clipboard, including the one copied
                        // by the caller.
                        headRange.CopyPicture(XlPictureAppearance.xlScreen, XlCopyPictureFormat.xlBitmap);

                        string headImagePath = Path.Combine(outputPath, "Head.png");
                        // Height 0 is passed here and for the batches, unlike the static capture,
                        // and the saved image's height comes back in headImageActualHeight.
                        if (IOfficeHelper.CompressClipboardImage(headImagePath, conversionParameters.Width, 0, out headImageActualHeight))
                        {
                            outputImages.Add(headImagePath);
                            // The 8000 px check only logs a warning; the header is still used.
                            if (headImageActualHeight > 8000)
                            {
                                Log.NLogHelper.LogInfo($"警告: Head.png 高度({headImageActualHeight}px)超过安全限制({8000}px)，可能导致显示异常");
                            }
                            Log.NLogHelper.LogInfo($"Head.png 生成成功，行范围: 1-{fixedHeadRows}（共{fixedHeadRows}行），列范围: 1-{totalCols}，高度: {headImageActualHeight}px");
                        }
                        else
                        {
                            // A header failure ends the scroll output with OtherError before any
                            // batch is taken.
                            Log.NLogHelper.LogError($"Head.png 生成失败（可能是固定行数太多导致图片高度超限）", null);
                            return OfficeHelperResultCode.OtherError;
                        }
                    }
                }

                // 5. 创建临时文件夹用于存储中间截图
                string tempFolder = Path.Combine(outputPath, "temp_pages");
                // CreateDirectory does nothing if the folder already exists.
                Directory.CreateDirectory(tempFolder);

                // Holds batch paths in capture order, which MergeAndSplitImages follows when
                // stacking them top to bottom.
                var tempImages = new List<string>();

                // 6. 按行分批截图
                int startRow = fixedHeadRows + 1;
                // Batches begin right after the header rows; with 120 rows and 2 fixed rows, the
                // loop captures rows 3-52, 53-102 and 103-120 as batch_0 to batch_2. If the fixed
                // rows reach totalRows, the loop does not run and the list stays empty.
                int batchNumber = 0;

                while (startRow <= totalRows)
                {
                    // Each batch spans at most 50 rows and is clipped at totalRows for the final
                    // partial batch.
                    int endRow = Math.Min(startRow + 50 - 1, totalRows);

                    Log.NLogHelper.LogInfo($"截取批次 {batchNumber}，行范围: {startRow}-{endRow}（共{endRow - startRow + 1}行），列范围: 1-{totalCols}");

                    // 创建临时Range
                    Range tempRange = worksheet.Range[
                        worksheet.Cells[startRow, 1],
                        worksheet.Cells[endRow, totalCols]
                    ];

                    if (tempRange != null)
                    {
                        // 复制为图片
                        tempRange.CopyPicture(XlPictureAppearance.xlScreen, XlCopyPictureFormat.xlBitmap);

                        // 保存临时图片
                        string tempImagePath = Path.Combine(tempFolder, $"batch_{batchNumber}.png");
                        int tempHeight;
                        // Each batch is saved with the same width argument and no height limit,
                        // and its saved height is only logged.
                        if (IOfficeHelper.CompressClipboardImage(tempImagePath, conversionParameters.Width, 0, out tempHeight))
                        {
                            tempImages.Add(tempImagePath);
                            // 检查临时文件高度是否异常
                            if (tempHeight > 8000)
                            {
                                Log.NLogHelper.LogInfo($"警告: 批次 {batchNumber} 图片高度({tempHeight}px)超过安全限制({8000}px)，可能导致显示不完整");
                            }
                            Log.NLogHelper.LogInfo($"批次 {batchNumber} 临时图片生成成功，高度: {tempHeight}px");
                        }
                        else
                        {
                            Log.NLogHelper.LogError($"批次 {batchNumber} 临时图片生成失败（可能是图片高度超限或剪贴板限制）", null);
                            // One failed batch stops the loop with OtherError, so pages are built
                            // only when every batch was saved.
                            return OfficeHelperResultCode.OtherError;
                        }
                    }

                    // 下一批
                    startRow = endRow + 1;
                    // Starting at endRow + 1 keeps consecutive batches contiguous, with no overlap
                    // or gap.
                    batchNumber++;
                }

                // 7. 合并并按目标高度切割图片生成输出
                // 计算分页目标高度：原高度 - Head实际高度
                int targetHeight = conversionParameters.Height - headImageActualHeight;
                // Pages are shortened by the header height so that Head.png plus one page fills
                // the requested height; Height 1920 with a 120 px header gives 1800 px pages. A
                // header as tall as Height or taller leaves zero or less, so the Bitmap
                // constructor in MergeAndSplitImages throws and OtherError is returned.
                Log.NLogHelper.LogInfo($"分页目标高度: {targetHeight}px (原始高度: {conversionParameters.Height}px - Head高度: {headImageActualHeight}px)");
                return MergeAndSplitImages(
                    tempImages,
                    outputPath,
                    outputImages,
                    conversionParameters.Width,
                    targetHeight,
                    tempFolder);
            }
            catch (Exception ex)
            {
                // Errors from the COM range calls or file I/O end up here as OtherError.
                Log.NLogHelper.LogError($"GetScrollExcelImagesByRows 异常", ex);
                return OfficeHelperResultCode.OtherError;
            }
        }

        /// <summary>
        /// 合并图片并按目标尺寸切割
        /// </summary>
        /// <param name="sourceImages">源图片路径列表</param>
        /// <param name="outputPath">输出路径</param>
        /// <param name="outputImages">输出图片列表</param>
        /// <param name="targetWidth">目标宽度</param>
        /// <param name="targetHeight">目标高度</param>
        /// <param name="tempFolder">临时文件夹路径（需要删除）</param>
        /// <returns>操作结果代码</returns>
        private static OfficeHelperResultCode MergeAndSplitImages(
            List<string> sourceImages,
            string outputPath,
            List<string> outputImages,
            int targetWidth,
            int targetHeight,
            string tempFolder)
        {
            // Streams the batch images into fixed-size pages without building one huge image,
            // keeping at most one source Bitmap open while skipHeight records how far the previous
            // page read into it. With 1000 px pages and three 700 px sources, page 1 takes 700 px
            // from source 0 and 300 from source 1, and page 2 takes the other 400 plus 600 of
            // source 2. Page 3 then takes the last 100 px and leaves the rest transparent.
            try
            {
                // An empty list returns Success with no pages and skips the folder cleanup below.
                if (sourceImages.Count == 0)
                {
                    Log.NLogHelper.LogInfo("没有源图片需要处理");
                    return OfficeHelperResultCode.Success;
                }

                // 遍历所有源图片，高效切割
                int currentSourceIndex = 0;
                // Pixel offset of the first unused row in the currently loaded source.
                int skipHeight = 0;
                int pageNumber = 1;
                // Declared outside the page loop because a partly used source carries over to the
                // next page.
                Bitmap bitmap = null;

                while (currentSourceIndex < sourceImages.Count)
                {
                    Log.NLogHelper.LogInfo($"生成第 {pageNumber} 页");

                    // Set only when the last source is fully consumed; it ends the outer loop once
                    // that page is saved.
                    bool isLastPage = false;

                    // 创建输出Bitmap
                    using (Bitmap outputBitmap = new Bitmap(targetWidth, targetHeight))
                    {
                        using (Graphics g = Graphics.FromImage(outputBitmap))
                        {
                            // Clearing to transparent leaves any undrawn area, such as the tail of
                            // the last page, transparent in the PNG.
                            g.Clear(Color.Transparent);
                            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

                            int currentY = 0;
                            // Fills the page until it is full or the sources run out.
                            while (currentY < targetHeight && currentSourceIndex < sourceImages.Count)
                            {
                                // 加载当前源图片
                                if (bitmap == null)
                                {
                                    // A Bitmap built from a path keeps the file open until it is
                                    // disposed, which is why each source is disposed as soon as it
                                    // is used up.
                                    bitmap = new Bitmap(sourceImages[currentSourceIndex]);
                                    Log.NLogHelper.LogInfo($"加载源图片 {currentSourceIndex}: {sourceImages[currentSourceIndex]}, 高度: {bitmap.Height}");
                                }

                                // 计算从当前图片可取的高度
                                int availableHeightInSource = bitmap.Height - skipHeight;

                                // 计算还需要从当前图片取多少高度
                                int neededHeight = targetHeight - currentY;

                                // Equality counts as full consumption, so a source that ends
                                // exactly at the page bottom closes its page here and, if it was
                                // the last one, no empty extra page follows.
                                if (availableHeightInSource <= neededHeight)
                                {
                                    // 当前图片的所有内容都需要
                                    g.DrawImage(
                                        bitmap,
                                        new Rectangle(0, currentY, targetWidth, availableHeightInSource),
                                        new Rectangle(0, skipHeight, bitmap.Width, availableHeightInSource),
                                        GraphicsUnit.Pixel);

                                    // Source width is scaled to targetWidth while heights map 1:1,
                                    // so source offsets and page offsets stay in the same pixel
                                    // units.
                                    currentY += availableHeightInSource;

                                    // 释放当前图片资源
                                    bitmap.Dispose();
                                    bitmap = null;
                                    Log.NLogHelper.LogInfo($"源图片 {currentSourceIndex} 已用完并释放");

                                    // 移动到下一张图片
                                    currentSourceIndex++;
                                    skipHeight = 0;

                                    // continue moves to the next source on the same page; when
                                    // none is left, the page is marked as last.
                                    if (currentSourceIndex < sourceImages.Count)
                                        continue;
                                    else
                                    {
                                        // 已经是最后一个源图片，标记为最后一页
                                        isLastPage = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    // 当前图片的部分内容需要
                                    g.DrawImage(
                                        bitmap,
                                        new Rectangle(0, currentY, targetWidth, neededHeight),
                                        new Rectangle(0, skipHeight, bitmap.Width, neededHeight),
                                        GraphicsUnit.Pixel);

                                    // 更新偏移量（下一页从这里开始）
                                    skipHeight += neededHeight;
                                    // Setting currentY to targetHeight closes this page; the
                                    // loaded Bitmap is kept so the next page resumes at
                                    // skipHeight.
                                    currentY = targetHeight;
                                    Log.NLogHelper.LogInfo($"源图片 {currentSourceIndex} 还有剩余内容，偏移量: {skipHeight}/{bitmap.Height}");
                                    break;
                                }
                            }

                            // 如果是最后一页且高度不足，剩余部分保持透明
                            if (isLastPage && currentY < targetHeight)
                            {
                                Log.NLogHelper.LogInfo($"第 {pageNumber} 页是最后一页，高度不足已填充透明，实际内容高度: {currentY}");
                            }
                        }

                        // 保存输出图片
                        string outputPath_temp = Path.Combine(outputPath, $"{pageNumber}.png");
                        // Pages are named 1.png, 2.png and so on in outputPath, and they follow
                        // Head.png in outputImages when a header exists.
                        outputBitmap.Save(outputPath_temp, ImageFormat.Png);
                        outputImages.Add(outputPath_temp);
                        Log.NLogHelper.LogInfo($"第 {pageNumber} 页生成成功: {outputPath_temp}");
                    }

                    pageNumber++;

                    // 如果已经是最后一页，退出循环
                    if (isLastPage)
                        break;
                }

                // 释放最后的Bitmap
                if (bitmap != null)
                {
                    // Releases any source still held so its open file does not block the folder
                    // delete below.
                    bitmap.Dispose();
                    Log.NLogHelper.LogInfo("释放最后的Bitmap");
                }

                // 清理临时文件夹
                try
                {
                    // The recursive delete removes the batch images; a failure is only logged, and
                    // the result stays Success.
                    Directory.Delete(tempFolder, true);
                    Log.NLogHelper.LogInfo($"临时文件夹已删除: " + tempFolder);
                }
                catch (Exception deleteEx)
                {
                    Log.NLogHelper.LogError($"删除临时文件夹失败", deleteEx);
                }

                Log.NLogHelper.LogInfo($"分页处理完成，共生成 {outputImages.Count} 张图片");
                return OfficeHelperResultCode.Success;
            }
            catch (Exception ex)
            {
                // Any loading, drawing or saving error returns OtherError; pages already saved
                // stay listed in outputImages.
                Log.NLogHelper.LogError($"MergeAndSplitImages 异常", ex);
                return OfficeHelperResultCode.OtherError;
            }
        }

        /// <summary>
        /// Delegates to the shared IOfficeHelper validation so this helper applies the common
        /// checks.
        /// </summary>
        public bool ParameterVerification(string filePath, string outputPath, IOfficeConversionParameters conversionParameters, out OfficeHelperResultCode officeHelperResultCode)
        {
            return IOfficeHelper.ParameterVerificationCommon(filePath, outputPath, conversionParameters, out officeHelperResultCode);
        }
    }


}
