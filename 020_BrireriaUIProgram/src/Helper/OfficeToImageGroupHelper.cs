/*
 * Renders Word, Excel and PowerPoint widgets into lists of image files on a background task, then
 * writes the paths back into the widget's office metadata. Each format's synchronous worker first
 * looks for cached images in a folder under OfficeImagesFolder named from the file name (plus
 * conversion settings for Word and Excel), and it converts only on a cache miss. Word and
 * PowerPoint try a WPS-based helper first and fall back to an Office interop helper when WPS fails
 * or throws. The result is marshalled to the UI thread, where the metadata is updated before
 * completeCallback runs with the result code.
 */
using Brireria.Base.Utils.Helper.Office.Excel;
using Brireria.Base.Utils.Helper.Office.PPT;
using Brireria.Base.Utils.Helper.Office.Word;
using Brireria.Base.Utils.Helper.Office;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Brireria.Core.Program.Models.Enums;
using Config;
using System.IO;
using Brireria.Base.Log;
using System.Windows.Documents;

namespace Brireria.UI.Program.Helper
{
    public static class OfficeToImageGroupHelper
    {
        public static void OfficeToImageGroup(WidgetData widgetData,Action<OfficeHelperResultCode> completeCallback)
        {
            Core.Program.Models.JsonModel.Office.OfficeData officeData = null;
            // Metadata may already be a typed OfficeData; otherwise its string form is parsed as
            // JSON.
            if(widgetData.Metadata is Core.Program.Models.JsonModel.Office.OfficeData)
            {
                officeData=widgetData.Metadata as Core.Program.Models.JsonModel.Office.OfficeData;
            }else
            {
                officeData = Base.Utils.Helper.iJsonConvert.DeserializeObject<Core.Program.Models.JsonModel.Office.OfficeData>(widgetData.Metadata.ToString());
            }
            // When the metadata cannot be parsed, the method returns without ever calling
            // completeCallback.
            if (officeData is null) return;
            // Runs on the conversion task's callback. Dispatcher.Invoke is synchronous, so the
            // metadata update and completeCallback happen on the UI thread before the worker
            // continues.
            Action<OfficeConvertImageGroupResult> action = (OfficeConvertImageGroupResult result) => {
                if (result.Code == OfficeHelperResultCode.Success)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // Only Excel results carry a header image, the frozen rows; the other
                        // formats leave HeadImagePath untouched.
                        if (officeData.OfficeType == OfficeDataType.Excel)
                        {
                            officeData.HeadImagePath = result.Header;
                        }
                        officeData.ImagePaths = result.ImagePaths;
                        completeCallback(OfficeHelperResultCode.Success);
                    }));
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        completeCallback(result.Code);
                    }));
                }
            };

            // Office types other than these three start no conversion, and completeCallback is not
            // called.
            switch (officeData.OfficeType)
            {
                case OfficeDataType.Word:
                    // Layout sizes are truncated to int, so 799.9 becomes 799; that truncated
                    // value also goes into the cache folder name.
                    WordToImageGroup(widgetData, (int)widgetData.Layout.widthNum, (int)widgetData.Layout.heightNum, officeData.IsAuto, officeData.HasMargin, action);
                    break;
                case OfficeDataType.Excel:
                    // Scroll switching is passed as the scroll flag.
                    ExcelToImageGroup(widgetData, (int)widgetData.Layout.widthNum, (int)widgetData.Layout.heightNum, officeData.Type == SwitchingType.SCROLL, officeData.FixedRows, action);
                    break;
                case OfficeDataType.Ppt:
                    PptToImageGroup(widgetData, action);
                    break;
            }
        }
        /// <summary>
        /// Wraps the Excel parameters and runs the synchronous conversion through TaskAsyncHelper,
        /// then forwards the result to convertCallback; a null callback is tolerated.
        /// </summary>
        private static void ExcelToImageGroup(WidgetData widgetData, int width, int height, bool isScroll, int fixedRows, Action<OfficeConvertImageGroupResult> convertCallback)
        {
            ExcelConversionParameters conversionParameters = new ExcelConversionParameters(width, height, isScroll, fixedRows);

            Base.Utils.Helper.TaskAsyncHelper.RunWithParam(new Base.Utils.Helper.TaskAsyncHelper.AsyncFunctionWithParam<OfficeConvertImageGroupResult, ExcelConversionParameters>((param) =>
            {
                // The null guard checks the parameter handed to the task, while the conversion
                // itself uses the captured conversionParameters.
                if (param is null) return new OfficeConvertImageGroupResult(OfficeHelperResultCode.OtherError, new List<string>(), "");
                return ExcelToImageGroupSync(widgetData, conversionParameters);

            }), conversionParameters, (result) => { convertCallback?.Invoke(result); });

        }
        private static OfficeConvertImageGroupResult ExcelToImageGroupSync(WidgetData widgetData, ExcelConversionParameters conversionParameters)
        {
            var file_name = Path.GetFileName(widgetData.DataSource) ;
            // The cache key joins the file name, size, scroll flag, fixed rows and screen DPI, for
            // example "report.xlsx-1920-1080-False-0-<dpi>". A change to any of these makes a
            // separate folder and forces a fresh conversion.
            string cacheFolder = $"{file_name}-{conversionParameters.Width}-{conversionParameters.Height}-{conversionParameters.IsScroll}-{conversionParameters.FixedRows}-{Base.Utils.Helper.ScreenDpiHelper.GetDpi()}";
            NLogHelper.LogDebug($"conversionParameters  Width:{conversionParameters.Width} Height:{conversionParameters.Height}");
            NLogHelper.LogDebug($"cacheFolder:{cacheFolder}");
            var outFolder = Path.Combine(CommonFolderHelper.OfficeImagesFolder, cacheFolder);
            try
            {
                IOfficeHelper officeHelper = new ExcelHelperByOfficeInterop();
                List<string> outputImages;
                OfficeHelperResultCode code = OfficeHelperResultCode.Success;
                // On a cache hit the helper is not called and code stays Success.
                if (!GetCacheOfficeResult(outFolder, out outputImages))
                {
                    code = officeHelper.GetImages(widgetData.OriginalDataSource, outFolder, out outputImages, conversionParameters);
                }
                var header = "";
                // The header image is looked up only when rows are frozen. It is found by its
                // "Head.png" ending and taken out of the list, so ImagePaths holds only body
                // images.
                if (conversionParameters.FixedRows > 0)
                {
                    var headIndex = outputImages.FindIndex(x => x.EndsWith("Head.png"));
                    if (headIndex >=0)
                    {
                        header =outputImages[headIndex];
                        outputImages.RemoveAt(headIndex);
                    }
                }
                return new OfficeConvertImageGroupResult(code, outputImages,header);
            }
            catch (Exception ex)
            {
                // Any exception becomes OtherError with an empty image list and an empty header.
                NLogHelper.LogError("ExcelToImageGroup error", ex);
                return new OfficeConvertImageGroupResult(OfficeHelperResultCode.OtherError, new List<string>(),"");
            }
        }


        /// <summary>
        /// Same task pattern as the Excel path, with the Word typesetting and margin options as
        /// parameters.
        /// </summary>
        private static void WordToImageGroup(WidgetData widgetData, int width, int height, bool isAutomaticTypesetting, bool isHasMargin, Action<OfficeConvertImageGroupResult> convertCallback)
        {

            WordConversionParameters conversionParameters = new WordConversionParameters(width, height, isAutomaticTypesetting, isHasMargin);
            Base.Utils.Helper.TaskAsyncHelper.RunWithParam(new Base.Utils.Helper.TaskAsyncHelper.AsyncFunctionWithParam<OfficeConvertImageGroupResult, WordConversionParameters>((param) =>
            {
                if (param is null) return new OfficeConvertImageGroupResult(OfficeHelperResultCode.OtherError, new List<string>(),"");
                return WordToImageGroupSync(widgetData, conversionParameters);

            }), conversionParameters, (result) => { convertCallback?.Invoke(result); });

           

        }
        private static OfficeConvertImageGroupResult WordToImageGroupSync(WidgetData widgetData, WordConversionParameters conversionParameters)
        {
            try
            {
                IOfficeHelper officeHelper = new WordHelperByWps();
                // The cache key covers the file name, size, automatic typesetting and margin
                // flags, but not DPI.
                string cacheFolder = $"{Path.GetFileName(widgetData.DataSource)}-{conversionParameters.Width}-{conversionParameters.Height}-{conversionParameters.IsAutomaticTypesetting}-{conversionParameters.IsHasMargin}";
                var outFolder = Path.Combine(CommonFolderHelper.OfficeImagesFolder, cacheFolder);
                List<string> outputImages;
                OfficeHelperResultCode code= OfficeHelperResultCode.Success;
                if (!GetCacheOfficeResult(outFolder, out outputImages))
                {
                    code = officeHelper.GetImages(widgetData.OriginalDataSource, outFolder, out outputImages, conversionParameters);
                }
                // A non-success code from WPS does not return; control falls through to the Office
                // interop attempt below.
                if (code == OfficeHelperResultCode.Success)
                {
                    return new OfficeConvertImageGroupResult(code, outputImages, "");
                }
            }
            catch (Exception ex)
            {
                // A WPS exception is only logged, and the interop attempt still runs.
                NLogHelper.LogError("Wps WordToImageGroup error", ex);
            }

            try
            {
                // The fallback uses the same cache folder name, so a cache hit here also skips
                // conversion.
                IOfficeHelper officeHelper = new WordHelperByOfficeInterop();
                string cacheFolder = $"{Path.GetFileName(widgetData.DataSource)}-{conversionParameters.Width}-{conversionParameters.Height}-{conversionParameters.IsAutomaticTypesetting}-{conversionParameters.IsHasMargin}";
                var outFolder = Path.Combine(CommonFolderHelper.OfficeImagesFolder, cacheFolder);
                List<string> outputImages;
                OfficeHelperResultCode code = OfficeHelperResultCode.Success;
                if (!GetCacheOfficeResult(outFolder, out outputImages))
                {
                    code = officeHelper.GetImages(widgetData.OriginalDataSource, outFolder, out outputImages, conversionParameters);
                }
                // The interop result is returned whatever its code, so its failure is what the
                // caller sees.
                return new OfficeConvertImageGroupResult(code, outputImages, "");
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("WordToImageGroup error", ex);
                return new OfficeConvertImageGroupResult(OfficeHelperResultCode.OtherError, new List<string>(), "");
            }

           
        }



        /// <summary>
        /// PowerPoint needs no conversion parameters, so the parameterless TaskAsyncHelper.Run is
        /// used.
        /// </summary>
        private static void PptToImageGroup(WidgetData widgetData, Action<OfficeConvertImageGroupResult> convertCallback)
        {
            Base.Utils.Helper.TaskAsyncHelper.Run(new Base.Utils.Helper.TaskAsyncHelper.AsyncFunction<OfficeConvertImageGroupResult>(() =>
            {
                return PptToImageGroupSync(widgetData);
            }),(result) => { convertCallback?.Invoke(result); });

          
        }
        private static OfficeConvertImageGroupResult PptToImageGroupSync(WidgetData widgetData)
        {
            try
            {
                IOfficeHelper officeHelper = new PptHelperByWps();
                var file_name = Path.GetFileName(widgetData.DataSource) ?? "";
                // The PowerPoint cache folder is named by the file name alone, so the same file
                // reuses its images whatever the widget size.
                var outFolder = Path.Combine(CommonFolderHelper.OfficeImagesFolder, file_name);
                List<string> outputImages;
                OfficeHelperResultCode code = OfficeHelperResultCode.Success;
                if (!GetCacheOfficeResult(outFolder, out outputImages))
                {
                    code = officeHelper.GetImages(widgetData.OriginalDataSource, outFolder, out outputImages, new PptConversionParameters());
                }
                // As with Word, only a WPS success returns here; a failure or an exception goes on
                // to the Office interop helper.
                if (code == OfficeHelperResultCode.Success)
                {
                    return new OfficeConvertImageGroupResult(code, outputImages, "");
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("Wps PptToImageGroup error", ex);
            }

            try
            {
                IOfficeHelper officeHelper = new PptHelperByOfficeInterop();
                var file_name = Path.GetFileName(widgetData.DataSource) ?? "";
                var outFolder = Path.Combine(CommonFolderHelper.OfficeImagesFolder, file_name);
                List<string>? outputImages = null;
                // This fallback skips the cache lookup and always calls the interop helper.
                return new OfficeConvertImageGroupResult(officeHelper.GetImages(widgetData.OriginalDataSource, outFolder, out outputImages, new PptConversionParameters()), outputImages, "");
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("Office PptToImageGroup error", ex);
                return new OfficeConvertImageGroupResult(OfficeHelperResultCode.OtherError, new List<string>(), "");
            }
        }
        /// <summary>
        /// Returns true when outPath already holds at least one usable image, and fills
        /// outputImages in display order. outputImages is never null, even on a miss.
        /// </summary>
        private static bool GetCacheOfficeResult(string outPath, out List<string> outputImages)
        {
            outputImages = new List<string>();
            // A missing or empty folder counts as a cache miss, so the caller converts.
            if (!Directory.Exists(outPath) || Directory.GetFiles(outPath).Length == 0)
            {
                return false;
            }
            var files = Directory.GetFiles(outPath);
            // Names that parse as integers come first in numeric order, and the rest follow in
            // ordinal order. Example: 10.png, 2.png, Head.png, 1.png sort to 1, 2, 10, Head.
            Array.Sort(files, (x, y) =>
            {
                string xName = Path.GetFileNameWithoutExtension(x);
                string yName = Path.GetFileNameWithoutExtension(y);

                bool xIsNum = int.TryParse(xName, out int xNum);
                bool yIsNum = int.TryParse(yName, out int yNum);

                if (xIsNum && yIsNum) return xNum.CompareTo(yNum);
                if (xIsNum) return -1;
                if (yIsNum) return 1;
                return string.Compare(xName, yName, StringComparison.Ordinal);
            });

            for (int i = 0; i < files.Length; i++)
            {
                var file = files[i];
                var fileName = Path.GetFileName(file);

                // Files whose names contain "temp." in any case are left out of the result.
                if (fileName.Contains("temp.", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // Only .png and .jpg files count as images, in any case.
                if (fileName.EndsWith(".png", StringComparison.OrdinalIgnoreCase)
                    || fileName.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase))
                {
                    outputImages.Add(file);
                }
            }


            if (outputImages.Count > 0)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Carries a conversion result to the UI thread: the status code, the ordered body image paths,
    /// and the header image path, which is empty when there is none.
    /// </summary>
    public class OfficeConvertImageGroupResult
    {

        public List<string> ImagePaths { get; }
        public string Header { get; }
        public OfficeHelperResultCode Code { get; }
        public OfficeConvertImageGroupResult(OfficeHelperResultCode code,List<string> imagePaths, string header)
        {
            ImagePaths = imagePaths;
            Header = header;
            Code = code;
        }
    }
}
