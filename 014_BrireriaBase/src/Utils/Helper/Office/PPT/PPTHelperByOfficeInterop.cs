/*
 * Turns a presentation into per-slide JPEG images through PowerPoint COM interop. GetImages checks
 * the arguments and the parameter type, then copies the source file into the output directory. It
 * passes that copy to ConvertPptToImagesThroughOffice, which exports each slide and resizes it
 * into the same directory. Failures are logged and returned as OfficeHelperResultCode values
 * rather than thrown.
 */
using System.IO;
using System.Runtime.InteropServices;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper.Office;

namespace Brireria.Base.Utils.Helper.Office.PPT;

public class PptHelperByOfficeInterop : IOfficeHelper
{
    /// <summary>
    /// 获取ppt图片集合
    /// </summary>
    /// <param name="filePath">文件路径</param>
    /// <param name="outputPath">输出路径</param>
    /// <param name="outputImages">输出图片集合</param>
    /// <param name="conversionParameters">保留字段</param>
    /// <returns>返回码</returns>
    public OfficeHelperResultCode GetImages(string filePath, string outputPath, out List<string> outputImages,
        IOfficeConversionParameters conversionParameters)
    {
        // Assigned first so the out list is an empty list rather than null on every early return.
        outputImages = new List<string>();
        if (!ParameterVerification(filePath, outputPath, conversionParameters, out var checkReturnCodeResult)) return checkReturnCodeResult;
        if (conversionParameters is not PptConversionParameters)
            return OfficeHelperResultCode.InconsistentRequestParameterTypes;
        // The copy keeps the source file name, so a file already in outputPath is copied onto the
        // same path.
        var destinationFilePath = Path.Combine(outputPath, Path.GetFileName(filePath));
        try
        {
            FileManager.CopyFile(filePath, destinationFilePath);
        }
        catch (Exception e)
        {
            NLogHelper.LogError("文件复制失败 Exception", e);
            // Every copy exception is reported as FileOccupied, whatever its actual cause.
            return OfficeHelperResultCode.FileOccupied;
        }
        
        var (convertImages, conversionResultCode) = ConvertPptToImagesThroughOffice(destinationFilePath, outputPath);
        
        // A presentation with zero slides yields an empty list with Success, so this also returns
        // Success with no images.
        if (convertImages.Count == 0) return conversionResultCode;
        
        outputImages = convertImages;
        return OfficeHelperResultCode.Success;
    }

    /// <summary>
    /// Convert ppt To Images  Through Office
    /// </summary>
    /// <param name="pptfile">路径</param>
    /// <param name="saveDirectory">保存多个文档图片的文件夹,JPG路径</param>
    /// <returns></returns>
    public static (List<string>, OfficeHelperResultCode) ConvertPptToImagesThroughOffice(string pptfile,string saveDirectory="")
    {
        List<string> imageFileList = new List<string>();
        Microsoft.Office.Interop.PowerPoint.Application pptApplication = null;
        Microsoft.Office.Interop.PowerPoint.Presentation pptPresentation = null;

        try
        {
            pptApplication = new Microsoft.Office.Interop.PowerPoint.Application();

            // The arguments are ReadOnly true, Untitled false and WithWindow false, so the copy is
            // opened read-only with no visible window.
            pptPresentation = pptApplication.Presentations.Open(pptfile, Microsoft.Office.Core.MsoTriState.msoTrue,
                Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoFalse);

            int slidecount = pptPresentation.Slides.Count;

            // PowerPoint's Slides collection is 1-based, so slide i is saved as "i.jpg", for
            // example slides 1..3 give 1.jpg, 2.jpg and 3.jpg.
            for (int i = 1; i <= slidecount; i++)
            {
                Microsoft.Office.Interop.PowerPoint.Slide slide = pptPresentation.Slides[i];

                // 导出为图片
                var imagePath = Path.Combine(saveDirectory, i + ".jpg");
                // Every slide is exported to the same temp.jpg, which the next iteration
                // overwrites, and the resized copy becomes the kept file.
                string tempFolder = Path.Combine(saveDirectory, "temp.jpg");
                slide.Export(tempFolder, "JPG", 2835, 0);

                ImageHelper.ResizeImage(tempFolder, imagePath);
                imageFileList.Add(imagePath);
            }
            
            return (imageFileList, OfficeHelperResultCode.Success);
        }
        catch (COMException e)
        {
            NLogHelper.LogError("ConvertPptToImagesThroughOffice COMException", e);
            ///未检测到本地安装WPS软件
            if (e.ErrorCode == unchecked((int)0x80040154))
            {
                // Each failure path returns an empty list, so GetImages passes this code through
                // unchanged.
                return (new List<string>(), OfficeHelperResultCode.OfflineAndWpsNotInstalled);
            }
            return (new List<string>(), OfficeHelperResultCode.OtherError);
        }
        catch (Exception e)
        {
            NLogHelper.LogError("ConvertPptToImagesThroughOffice Exception", e);
            return (new List<string>(), OfficeHelperResultCode.OtherError);
        }

        finally
        {
            // Closes the presentation before quitting the application, then releases both COM
            // references so the PowerPoint process can exit. The null checks cover a failure
            // during construction or Open.
            if (pptPresentation != null)
            {
                pptPresentation.Close();
            }
            if (pptApplication != null)
            {
                pptApplication.Quit();
            }
            if (pptPresentation != null)
            {
                Marshal.ReleaseComObject(pptPresentation);
            }
            if (pptApplication != null)
            {
                Marshal.ReleaseComObject(pptApplication);
            }
        }
    }
    
    /// <summary>
    /// 通用参数验证
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="outputPath"></param>
    /// <param name="conversionParameters"></param>
    /// <param name="officeHelperResultCode"></param>
    /// <returns></returns>
    public bool ParameterVerification(string filePath, string outputPath, IOfficeConversionParameters conversionParameters, out OfficeHelperResultCode officeHelperResultCode)
    {
        // Shared checks from IOfficeHelper; GetImages returns the code this sets when the result
        // is false.
        return IOfficeHelper.ParameterVerificationCommon(filePath, outputPath, conversionParameters, out officeHelperResultCode);
    }
}
