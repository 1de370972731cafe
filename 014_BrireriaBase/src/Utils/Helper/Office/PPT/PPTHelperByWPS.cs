/*
 * Converts a presentation into one JPG per slide by driving WPS Presentation through late-bound
 * COM automation. GetImages checks its arguments, copies the source file into the output folder
 * and passes that copy to ConvertPptToImagesThroughWPS. The converter opens the copy, exports each
 * slide, resizes it into a numbered file and returns the list of paths with a result code. A null
 * list means failure. Each call starts its own WPS instance and releases it before returning.
 */
using System.IO;
using Brireria.Base.Log;
using System.Runtime.InteropServices;

namespace Brireria.Base.Utils.Helper.Office.PPT
{
    /// <summary>
    /// 使用WPS转换PPT文件到图片
    /// </summary>
    public class PptHelperByWps : IOfficeHelper
    {
        /// <inheritdoc/>
        public OfficeHelperResultCode GetImages(string filePath, string outputPath, out List<string> outputImages, IOfficeConversionParameters conversionParameters)
        {
            // The out list is assigned first, so every early return leaves it empty rather than
            // unset.
            outputImages = new List<string>();
            if (!ParameterVerification(filePath, outputPath, conversionParameters, out var officeHelperResultCode))
            {
                return officeHelperResultCode;
            }

            // This rejects any parameter object other than PptConversionParameters, even after the
            // common check has passed.
            if (conversionParameters is not PptConversionParameters pptConversionParameters)
            {
                return OfficeHelperResultCode.InconsistentRequestParameterTypes;
            }

            // The copy keeps the source file name: "C:\a\deck.pptx" with outputPath "D:\out" gives
            // "D:\out\deck.pptx". WPS then opens this copy, not the original.
            string newFilePath = Path.Combine(outputPath, Path.GetFileName(filePath));
            try
            {
                FileManager.CopyFile(filePath, newFilePath);
            }
            catch (Exception ex)
            {
                NLogHelper.LogError($"文件复制失败 Exception", ex);
                // Any exception from the copy is reported as FileOccupied, whatever its actual
                // cause.
                return OfficeHelperResultCode.FileOccupied;
            }

            (List<string>? outPutImages, OfficeHelperResultCode officeHelperResultCode1) = ConvertPptToImagesThroughWPS(newFilePath, outputPath);
            // A null list marks failure, and its result code is passed on unchanged.
            if (outPutImages is null)
            {
                return officeHelperResultCode1;
            }

            outputImages = outPutImages;
            return OfficeHelperResultCode.Success;
        }

        /// <summary>
        /// 使用WPS程序将pptfile逐页转换为jpg图片，并将图片存储在saveDirectory目录下。
        /// </summary>
        /// <param name="pptfile">要转换的ppt/pptx文件</param>
        /// <param name="saveDirectory">图片的保存目录</param>
        /// <returns>图片路径列表（失败时为null）及结果码</returns>
        public static (List<string>? outputImages, OfficeHelperResultCode officeHelperResultCode) ConvertPptToImagesThroughWPS(string pptfile, string saveDirectory = "")
        {
            List<string> imagesList = new List<string>();
            // The type is resolved from the ProgID at run time. A null type means the ProgID is
            // not registered, which is reported as WPS not installed.
            var type = Type.GetTypeFromProgID("KWPP.Application");
            if (type == null)
            {
                NLogHelper.LogDebug("type为null");
                return (null, OfficeHelperResultCode.OfflineAndWpsNotInstalled);
            }
            dynamic pptApp = null;
            dynamic presentation = null;

            try
            {
                pptApp = Activator.CreateInstance(type);
                if (pptApp == null)
                {
                    NLogHelper.LogDebug("pptApp为null");
                    return (null, OfficeHelperResultCode.OfflineAndWpsNotInstalled);
                }
                presentation = pptApp.Presentations.Open(pptfile);
                if (presentation == null)
                {
                    NLogHelper.LogDebug("presentation为null");
                    return (null, OfficeHelperResultCode.OfflineAndWpsNotInstalled);
                }
                int slideCount = presentation.Slides.Count;
                // The COM slide collection is indexed from 1, and the output names follow the
                // slide number: 1.jpg, 2.jpg and so on.
                for (int i = 1; i <= slideCount; i++)
                {
                    dynamic slide = presentation.Slides[i];
                    string saveFile = Path.Combine(saveDirectory, i.ToString() + ".jpg");
                    // Every slide is exported to the same temp.jpg, and ResizeImage reads it to
                    // write the numbered file. Each export therefore overwrites the previous
                    // temporary image.
                    string tempSaveFile = Path.Combine(saveDirectory, "temp.jpg");
                    slide.Export(tempSaveFile, "JPG", 2835);

                    // 压缩到指定大小
                    ImageHelper.ResizeImage(tempSaveFile, saveFile);
                    imagesList.Add(saveFile);
                }
            }
            catch (COMException ex)
            {
                NLogHelper.LogError("ConvertPptToImagesThroughWPS COMException", ex);
                // Only this COM error code maps to not installed. Any other COM error becomes
                // OtherError.
                if (ex.ErrorCode == -2147221164)
                {
                    return (null, OfficeHelperResultCode.OfflineAndWpsNotInstalled);
                }
                return (null, OfficeHelperResultCode.OtherError);
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("ConvertPptToImagesThroughWPS Exception", ex);
                return (null, OfficeHelperResultCode.OtherError);
            }
            finally
            {
                // This block runs on every exit, including the early returns inside try. The
                // presentation is closed before the application quits, and both COM references are
                // released afterwards.
                presentation?.Close();
                pptApp?.Quit();
                if (presentation != null)
                {
                    Marshal.ReleaseComObject(presentation);
                }
                if (pptApp != null)
                {
                    Marshal.ReleaseComObject(pptApp);
                }
            }

            // This is reached only after every slide has been exported. A presentation with zero
            // slides returns an empty list with Success.
            return (imagesList, OfficeHelperResultCode.Success);
        }

        /// <summary>
        /// Verification is delegated entirely to the shared check in IOfficeHelper.
        /// </summary>
        public bool ParameterVerification(string filePath, string outputPath, IOfficeConversionParameters conversionParameters, out OfficeHelperResultCode officeHelperResultCode)
        {
            return IOfficeHelper.ParameterVerificationCommon(filePath, outputPath, conversionParameters, out officeHelperResultCode);
        }
    }
}
