/*
 * Turns the first worksheet of a spreadsheet into a set of image files by driving WPS Spreadsheets
 * through COM late binding. GetImages validates the input, copies the file into the output
 * directory and hands the copy to ConvertExcelToImagesThroughWps. That method sets the sheet's
 * page layout, saves, exports a PDF, and then renders and slices the PDF into images with
 * IOfficeHelper helpers. Failures come back as an OfficeHelperResultCode paired with a null list
 * rather than as exceptions. ReleaseApplication runs in the conversion's finally block, so every
 * exit path, early returns included, closes and frees the COM objects.
 */
using System.IO;
using System.Runtime.InteropServices;
using Brireria.Base.Log;

namespace Brireria.Base.Utils.Helper.Office.Excel;

public class ExcelHelperByWps : IOfficeHelper
{
    public OfficeHelperResultCode GetImages(
        string filePath,
        string outputPath,
        out List<string> outputImages,
        IOfficeConversionParameters conversionParameters)
    {
        // Assigned first so the out list is empty, not unset, on every failure return.
        outputImages = new List<string>();
        if (!ParameterVerification(filePath, outputPath, conversionParameters, out var resultCode))
        {
            return resultCode;
        }

        // ParameterVerification only checks the common interface, but the conversion needs the
        // Excel-specific width, height, row and scroll settings.
        if (conversionParameters is not ExcelConversionParameters)
        {
            return OfficeHelperResultCode.InconsistentRequestParameterTypes;
        }

        // The conversion saves page-setup changes into the workbook, so working on this copy
        // leaves the file at filePath unchanged. Any copy exception is reported as FileOccupied.
        var sourceFile = Path.Combine(outputPath, Path.GetFileName(filePath));
        try
        {
            FileManager.CopyFile(filePath, sourceFile);
        }
        catch (Exception exception)
        {
            NLogHelper.LogError("文件复制失败 Exception", exception);
            return OfficeHelperResultCode.FileOccupied;
        }

        var (imageList,conversionCode)= ConvertExcelToImagesThroughWps(sourceFile, outputPath, conversionParameters as ExcelConversionParameters);
        // A null list marks failure, and conversionCode then carries the reason.
        if (imageList == null)
        {
            return conversionCode;
        }

        outputImages = imageList;
        return OfficeHelperResultCode.Success;
    }

    public static (List<string>? Images,OfficeHelperResultCode Code ) ConvertExcelToImagesThroughWps(string excelFile, string saveDirectory, ExcelConversionParameters conversionParameters)
    {
        NLogHelper.LogDebug($"conversionParameters:Width:{conversionParameters.Width},Height:{conversionParameters.Height},FixedRows:{conversionParameters.FixedRows}");
        var outputImages = new List<string>();
        // Returns null when the ProgID is not registered, which is reported as WPS not installed.
        var excelType = Type.GetTypeFromProgID("KET.Application");
        if (excelType == null)
        {
            NLogHelper.LogDebug("type为null");
            return (null,OfficeHelperResultCode.OfflineAndWpsNotInstalled);
        }

        dynamic? excelApp = null;
        dynamic? workbook = null;
        dynamic? newWorksheet = null;
        try
        {
            excelApp = Activator.CreateInstance(excelType);
            if (excelApp == null)
            {
                NLogHelper.LogDebug("excelApp为null");
                return (null,OfficeHelperResultCode.OfflineAndWpsNotInstalled);
            }

            workbook = excelApp.Workbooks.open(excelFile);
            if (workbook == null)
            {
                NLogHelper.LogDebug("workbook为null");
                return (null,OfficeHelperResultCode.OfflineAndWpsNotInstalled);
            }

            if (workbook.Sheets.Count == 0)
            {
                NLogHelper.LogDebug("workbook.Sheets.Count == 0");
                return (null,OfficeHelperResultCode.OtherError);
            }

            // COM sheet collections are 1-based, so index 1 is the first sheet, and only this
            // sheet is exported.
            newWorksheet = workbook.Sheets[1];
            newWorksheet.Activate();
            // Frozen panes are cleared on the active window, which is why the sheet is activated
            // first.
            excelApp.ActiveWindow.FreezePanes = false;
            newWorksheet.PageSetup.LeftMargin =0;
            newWorksheet.PageSetup.RightMargin =0;
            newWorksheet.PageSetup.TopMargin =0;
            newWorksheet.PageSetup.BottomMargin =0;
            newWorksheet.PageSetup.FooterMargin =0;
            newWorksheet.PageSetup.HeaderMargin =0;
            var usedRange = newWorksheet.UsedRange;
            // The print area is set to the used range's address so that empty cells around the
            // data do not add pages.
            newWorksheet.PageSetup.PrintArea = usedRange.Address;
            newWorksheet.PageSetup.CenterFooter = "";
            newWorksheet.PageSetup.LeftFooter = "";
            newWorksheet.PageSetup.RightFooter = "";
            newWorksheet.PageSetup.PrintTitleRows = "";
            newWorksheet.PageSetup.PaperSize = 9;
            newWorksheet.PageSetup.Orientation = 1;
            newWorksheet.PageSetup.Zoom = false;
            newWorksheet.PageSetup.FitToPagesTall = false;
            // One page wide with no height limit keeps all columns within the page width while
            // rows flow onto further pages.
            newWorksheet.PageSetup.FitToPagesWide = 1;
            workbook.Save();
            double totalHeight=0;
            // Scales the combined height of the first FixedRows rows to the output width. Example:
            // FixedRows 3, range height 45, Width 800, used range width 400 gives height = 45 + 10
            // + 1.5 × 4 = 61, and totalHeight = 800 × 61 / 400 = 122.
            if (conversionParameters.IsFixedRows)
            {
                var fixedRange=newWorksheet.Range[$"A1:A{conversionParameters.FixedRows}"];
                double height = fixedRange.Height + 10 + 1.5 * (conversionParameters.FixedRows + 1);
                totalHeight = (conversionParameters.Width * height) / usedRange.Width;
            }
            var pdf = Path.Combine(saveDirectory, Path.GetFileNameWithoutExtension(excelFile) + ".pdf");
            newWorksheet.ExportAsFixedFormat(
                0, 
                pdf,
                OpenAfterPublish: false,
                IgnorePrintAreas: true, 
                FixedFormatExtClassPtr: null
                );

            // The whole PDF is rendered at the target width into this single temporary image
            // before being cut into outputImages.
            var image = Path.Combine(saveDirectory, "pdf_temp.jpg");
            IOfficeHelper.GetImagesByPdf(pdf, image, conversionParameters.Width);
            // Without scroll, slicing gets 0 as its last argument. With scroll it gets the
            // rounded-up totalHeight, which stays 0 when IsFixedRows is false.
            if (!conversionParameters.IsScroll)
            {
                IOfficeHelper.GetImagesByImage(image, saveDirectory, outputImages, conversionParameters.Width,
                    conversionParameters.Height, 0);
            }
            else
            {

                IOfficeHelper.GetImagesByImage(image, saveDirectory, outputImages, conversionParameters.Width,
                    conversionParameters.Height, (int)Math.Ceiling(totalHeight));
            }
        }
        catch (COMException ex)
        {
            NLogHelper.LogError("ConvertExcelToImagesThroughWPS COMException", ex);
            // ErrorCode is a signed int. Only the listed value maps to WPS not installed, and
            // every other COM error becomes OtherError.
            return ex.ErrorCode switch
            {
                -2147221164 => (null,OfficeHelperResultCode.OfflineAndWpsNotInstalled),
                _ => (null,OfficeHelperResultCode.OtherError)
            };
        }
        catch (Exception ex)
        {
            NLogHelper.LogError("ConvertExcelToImagesThroughWPS Exception",ex);
            return (null,OfficeHelperResultCode.OtherError);
        }
        finally
        {
            // Also runs after the early returns inside try, so the application is quit even when
            // the workbook failed to open.
            ReleaseApplication(newWorksheet, workbook, excelApp);
        }
        return (outputImages, OfficeHelperResultCode.Success);
    }

    /// <summary>
    /// The workbook is closed and the application quit before the references are released. Null
    /// arguments are skipped, so partially built setups can be passed in.
    /// </summary>
    private static void ReleaseApplication(dynamic? worksheet, dynamic? presentation, dynamic? wordApp)
    {
        presentation?.Close();
        wordApp?.Quit();
        if (worksheet != null)
        {
            Marshal.ReleaseComObject(worksheet);
        }

        if (presentation != null)
        {
            Marshal.ReleaseComObject(presentation);
        }

        if (wordApp != null)
        {
            Marshal.ReleaseComObject(wordApp);
        }
    }

    /// <summary>
    /// Delegates entirely to the shared check in IOfficeHelper.
    /// </summary>
    public bool ParameterVerification(string filePath, string outputPath,
        IOfficeConversionParameters conversionParameters, out OfficeHelperResultCode officeHelperResultCode)
    {
        return IOfficeHelper.ParameterVerificationCommon(filePath, outputPath, conversionParameters, out officeHelperResultCode);
    }
}
