/*
 * Converts a Word document into a set of image files by driving an installed WPS instance through
 * late-bound COM. GetImages validates the inputs and copies the source file into the output
 * directory. It then hands that copy to ConvertWordToImagesThroughWps, which opens it hidden,
 * optionally rewrites the page size and margins, and exports a temporary PDF. The PDF is rendered
 * to one temporary JPEG, and that JPEG is split into the final images. Failures at each stage are
 * logged and mapped to an OfficeHelperResultCode rather than thrown, and every exit from the
 * conversion's try block closes and releases the COM objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Brireria.Base.Log;
using Application = System.Windows.Application;
using Marshal = System.Runtime.InteropServices.Marshal;
using System.Runtime.InteropServices;
namespace Brireria.Base.Utils.Helper.Office.Word
{
    public class WordHelperByWps : IOfficeHelper
    {
        /// <summary>
        /// 通过wps工具将word文件转换为一系列图片。
        /// </summary>
        /// <param name="filePath">word文件的绝对路径。</param>
        /// <param name="outputPath">导出的一系列图片的输出目录。</param>
        /// <param name="outputImages">导出的一系列图片的绝对路径。</param>
        /// <param name="conversionParameters">转换参数类。</param>
        public OfficeHelperResultCode GetImages(string filePath, string outputPath, out List<string> outputImages,
            IOfficeConversionParameters conversionParameters)
        {
            // Assigned first so callers get a non-null, empty list on every failure return.
            outputImages = new List<string>();
            //如果验证不成功时，返回报错码
            if (!ParameterVerification(filePath, outputPath, conversionParameters, out var code))
            {
                return code;
            }

            //如果接口类型不正确
            if (!(conversionParameters is WordConversionParameters))
            {
                // The shared validation only sees the interface, but the cast below needs the
                // Word-specific type, so any other parameter type stops here.
                return OfficeHelperResultCode.InconsistentRequestParameterTypes;
            }

            //原文件拷贝到工作目录
            var newFilePath = Path.Combine(outputPath, Path.GetFileName(filePath));
            // WPS works on a copy inside the output directory. Any exception from the copy is
            // reported as FileOccupied, whatever its cause.
            try
            {
                FileManager.CopyFile(filePath, newFilePath);
            }
            catch (Exception e)
            {
                NLogHelper.LogError("文件复制失败", e);
                return OfficeHelperResultCode.FileOccupied;
            }

            //使用wps工具转换文件
            var (result, officeHelperResultCode) = ConvertWordToImagesThroughWps(
                (WordConversionParameters)conversionParameters, newFilePath, outputPath);
            // A null or empty list ends here with the conversion's own code. An empty list that
            // came back with Success is therefore returned as Success, with outputImages still
            // empty.
            if (result is null || result.Count == 0)
            {
                return officeHelperResultCode;
            }

            outputImages = result;
            return OfficeHelperResultCode.Success;
        }

        /// <summary>
        /// 通过wps转换获取图片组
        /// </summary>
        /// <param name="conversionParameters">转换参数</param>
        /// <param name="pptfile">word文件</param>
        /// <param name="saveDirectory">存放图片的目录</param>
        public static (List<string> files, OfficeHelperResultCode code) ConvertWordToImagesThroughWps(
            WordConversionParameters conversionParameters, string pptfile, string saveDirectory = "")
        {
            var imagesList = new List<string>();
            //获取WPS type
            var shell = Type.GetTypeFromProgID("KWps.Application");
            // A null type means the ProgID is not registered on this machine, which is reported as
            // WPS not installed.
            if (shell == null)
            {
                NLogHelper.LogDebug("type为null");
                return (null, OfficeHelperResultCode.OfflineAndWpsNotInstalled);
            }
            // Declared outside the try block so the finally block can release whatever was created
            // before a failure.
            dynamic wordApp = null;
            dynamic document = null;
            try
            {
                wordApp = Activator.CreateInstance(shell);
                if (wordApp == null)
                {
                    NLogHelper.LogDebug("wordApp为null");
                    return (null, OfficeHelperResultCode.OfflineAndWpsNotInstalled);
                }

                document = wordApp.Documents.Open(pptfile, Visible: false);

                if (document == null)
                {
                    NLogHelper.LogDebug("document为null");
                    return (null, OfficeHelperResultCode.OfflineAndWpsNotInstalled);
                }
                #region 如果没有边距
                // Automatic typesetting takes precedence over IsHasMargin. Margins become zero and
                // the page takes the requested Width and Height, so each exported page matches the
                // target image size.
                if (conversionParameters.IsAutomaticTypesetting)
                {
                    // 页边距设置为0
                    document.PageSetup.LeftMargin = 0;
                    document.PageSetup.RightMargin = 0;
                    document.PageSetup.BottomMargin = 0;
                    document.PageSetup.TopMargin = 0;
                    document.PageSetup.PageHeight = conversionParameters.Height; //首关键
                    document.PageSetup.PageWidth = conversionParameters.Width; //首关键
                }
                #endregion

                else if (!conversionParameters.IsHasMargin)
                {
                    // 获取源文档的页边距
                    document.PageSetup.PageWidth = (int)(document.PageSetup.PageWidth -
                        document.PageSetup.LeftMargin -
                        document.PageSetup.RightMargin);
                    // The width above and the height here are each reduced by their own margins
                    // and truncated to int. For example, a width of 595 with left and right
                    // margins of 90 becomes 415, so the page shrinks to its former content area.
                    document.PageSetup.PageHeight = (int)(document.PageSetup.PageHeight -
                        document.PageSetup.BottomMargin -
                        document.PageSetup.TopMargin);

                    // 设置目标文档的页边距为0
                    document.PageSetup.LeftMargin = 0;
                    // Margins are zeroed only after the new sizes are computed, because those
                    // calculations read the original margin values.
                    document.PageSetup.RightMargin = 0;
                    document.PageSetup.BottomMargin = 0;
                    document.PageSetup.TopMargin = 0;
                }

                // Every call writes the intermediate PDF under this fixed name in saveDirectory.
                var tempFile = Path.Combine(saveDirectory, "temp.pdf");
                document.ExportAsFixedFormat(tempFile, 17/*WPS 是17*/);
                // Success of the export is judged only by whether the PDF file now exists.
                if (!File.Exists(tempFile))
                {
                    NLogHelper.LogInfo("wordPdf文件不存在");
                    return (null, OfficeHelperResultCode.OtherError);
                }

                var tempImg = Path.Combine(saveDirectory, "pdf_temp.jpg");
                // The PDF is rendered to a single JPEG at the requested width. The file's
                // existence is then the only success check.
                IOfficeHelper.GetImagesByPdf(tempFile, tempImg, conversionParameters.Width);
                if (!File.Exists(tempImg))
                {
                    NLogHelper.LogInfo("tempImg文件不存在");
                    return (null, OfficeHelperResultCode.OtherError);
                }

                // The rendered JPEG is split using the target width and height. The resulting
                // paths are collected in imagesList, which is the list this method returns on
                // success.
                IOfficeHelper.GetImagesByImage(tempImg, saveDirectory, imagesList,
                    conversionParameters.Width, conversionParameters.Height, 0);
                NLogHelper.LogDebug("ConvertWordToImagesThroughWPS Success");
            }
            catch (COMException ex)
            {
                NLogHelper.LogError($"ConvertWordToImagesThroughWPS COMException:{ex.Message}", ex);
                // Only this specific COM error code is treated as WPS not installed; every other
                // COMException becomes OtherError.
                if (ex.ErrorCode == -2147221164)
                {
                    return (null, OfficeHelperResultCode.OfflineAndWpsNotInstalled);
                }
                return (null, OfficeHelperResultCode.OtherError);
            }
            catch (Exception ex)
            {
                NLogHelper.LogError($"ConvertWordToImagesThroughWPS Exception:{ex.Message}", ex);
                return (null, OfficeHelperResultCode.OtherError);
            }
            finally
            {
                // Runs for every return inside the try block, including the null-check returns,
                // successful completion and both catch paths.
                ReleaseDocument(document, wordApp);
            }

            return (imagesList, OfficeHelperResultCode.Success);
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="document"></param>
        /// <param name="wordApp"></param>
        private static void ReleaseDocument(dynamic document, dynamic wordApp)
        {
            // Close and Quit are called before ReleaseComObject so that the document and the WPS
            // instance are shut down before the runtime wrappers are released.
            dynamic temp = document;
            if (temp != null)
            {
                temp.Close();
            }

            temp = wordApp;
            if (temp != null)
            {
                temp.Quit();
            }
                 
            if (document != null)
            {
                Marshal.ReleaseComObject(document);
            }

            if (wordApp != null)
            {
                Marshal.ReleaseComObject(wordApp);
            }
        }

        /// <summary>
        /// word转换的参数验证。
        /// </summary>
        /// <param name="filePath">word文件的绝对路径。</param>
        /// <param name="outputPath">导出的一系列图片的输出目录。</param>
        /// <param name="conversionParameters">转换参数类。</param>
        /// <param name="officeHelperResultCode">返回的错误码。</param>
        /// <returns>false：参数验证不通过，需要终止转换；true：参数验证通过。</returns>
        public bool ParameterVerification(string filePath, string outputPath,
            IOfficeConversionParameters conversionParameters, out OfficeHelperResultCode officeHelperResultCode)
        {
            // Validation is delegated entirely to the shared helper, which supplies the failure
            // code through the out parameter.
            return IOfficeHelper.ParameterVerificationCommon(filePath, outputPath, conversionParameters, out officeHelperResultCode);
        }

    }
}
