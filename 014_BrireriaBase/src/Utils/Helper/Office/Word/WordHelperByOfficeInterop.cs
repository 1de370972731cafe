/*
 * Turns a Word document into one image per page by driving a hidden Word instance through COM
 * interop. GetImages copies the source into the output folder and hands the copy to a background
 * task. The task opens the copy, adjusts its page setup from WordConversionParameters, and then
 * repeats one step: copy the remaining content as a picture, save the clipboard image, and delete
 * the first page. The caller blocks on an AutoResetEvent until the task's callback hands back the
 * list, and a null list means failure. Clean runs in the task's finally block to close Word,
 * release the COM objects and delete the copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using Brireria.Base.Log;
using Microsoft.Office.Core;

namespace Brireria.Base.Utils.Helper.Office.Word
{
    public class WordHelperByOfficeInterop : IOfficeHelper
    {
        public OfficeHelperResultCode GetImages(string? filePath, string? outputPath,
            out List<string> outputImages, IOfficeConversionParameters conversionParameters)
        {
            // Assigned first so the out parameter is a non-null empty list on every early return.
            outputImages = new List<string>();
            if (!ParameterVerification(filePath, outputPath, conversionParameters, out var officeHelperResultCode))
            {
                return officeHelperResultCode;
            }

            // Any other IOfficeConversionParameters implementation is rejected here, before Word
            // is started.
            if (conversionParameters is not WordConversionParameters wordConversionParameters)
            {
                return OfficeHelperResultCode.InconsistentRequestParameterTypes;
            }

            // Word opens and edits this copy, and its pages are deleted one by one, so the
            // original file is never opened; Clean deletes the copy afterwards.
            string relativeSourceFilePath = System.IO.Path.Combine(outputPath!, System.IO.Path.GetFileName(filePath)!);
            FileManager.CopyFile(filePath!, relativeSourceFilePath);

            var outputImagesTemp = new List<string>();
            // Starts unsignalled, so WaitOne below blocks the calling thread until the completion
            // callback runs.
            var waitEvent = new AutoResetEvent(false);
            TaskAsyncHelper.Run(() =>
                {
                    var pngList = new List<string>();
                    Microsoft.Office.Interop.Word.ApplicationClass? wordApplicationClass = null;
                    Microsoft.Office.Interop.Word.Document? document = null;
                    try
                    {
                        wordApplicationClass = new Microsoft.Office.Interop.Word.ApplicationClass { Visible = false };
                        InitDocument(ref document, wordApplicationClass, ref wordConversionParameters,
                            relativeSourceFilePath);
                        
                        GenerateImages(ref document, outputPath, ref pngList);
                        return pngList;
                    }
                    catch (Exception e)
                    {
                        // A null list is the failure marker; GetImages maps it to
                        // OfflineAndWpsNotInstalled, so every exception reaches the caller as that
                        // code, whatever its cause.
                        pngList = null;
                        NLogHelper.LogError("WordHelperByOfficeInterop Exception:", e);
                        return pngList;
                    }
                    finally
                    {
                        Clean(document, wordApplicationClass, relativeSourceFilePath);
                    }
                },
                (outputImgsTemp) =>
                {
                    // The task's result is stored before Set, so the waiting thread reads it only
                    // after it has been assigned.
                    outputImagesTemp = outputImgsTemp;
                    waitEvent.Set();
                });
            waitEvent.WaitOne();
            if (outputImagesTemp != null)
            {
                outputImages = outputImagesTemp;
                return OfficeHelperResultCode.Success;
            }
            else
            {
                outputImages = new List<string>();
                return OfficeHelperResultCode.OfflineAndWpsNotInstalled;
            }
        }

        /// <summary>
        /// The document is opened writable because GenerateImages deletes pages from it; all other
        /// Open arguments are left to Word's defaults through missing.
        /// </summary>
        private void InitDocument(ref Microsoft.Office.Interop.Word.Document document,
            Microsoft.Office.Interop.Word.ApplicationClass wordApplicationClass,
            ref WordConversionParameters conversionParameters, string filePath)
        {
            Object fileName = filePath;
            Object readOnly = false;
            document = wordApplicationClass.Documents.Open(ref fileName, ref missing, ref readOnly, ref missing,
                ref missing, ref missing,
                ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
                ref missing, ref missing, ref missing);
            //开启自动排版,设置页边距为0,输出一整张大图 和 导出为图片即可
            if (conversionParameters.IsAutomaticTypesetting)
            {
                //设置页边距为0
                document.PageSetup.LeftMargin = 0;
                document.PageSetup.RightMargin = 0;
                document.PageSetup.BottomMargin = 0;
                document.PageSetup.TopMargin = 0;
                //因为其已经置为0 ，可以直接将宽赋值给页宽
                document.PageSetup.PageHeight = (float)conversionParameters.Height;
                // The margins are zeroed first, so the whole page from Width and Height becomes
                // printable area and the image covers the full page.
                document.PageSetup.PageWidth = (float)conversionParameters.Width;
            }
            else
            {
                // Without margins, the page shrinks by the margin sizes so the text area keeps its
                // size, and the fraction is cut off: a 612-point page with two 89.85-point margins
                // gives 612 - 179.7 = 432.3, stored as 432.
                if (!conversionParameters.IsHasMargin)
                {
                    //设置页边距为0 
                    document.PageSetup.PageWidth = (int)(document.PageSetup.PageWidth -
                                                         document.PageSetup.LeftMargin -
                                                         document.PageSetup.RightMargin);
                    document.PageSetup.PageHeight = (int)(document.PageSetup.PageHeight -
                                                          document.PageSetup.BottomMargin -
                                                          document.PageSetup.TopMargin);
                    document.PageSetup.LeftMargin = 0;
                    document.PageSetup.RightMargin = 0;
                    document.PageSetup.BottomMargin = 0;
                    document.PageSetup.TopMargin = 0; 
                }
            }
        }
        
        /// <summary>
        /// Images are named 0.jpg, 1.jpg and so on in page order, because each pass captures
        /// whatever is now the first page and then removes it.
        /// </summary>
        private void GenerateImages(ref Microsoft.Office.Interop.Word.Document document,string? outputPath, ref List<string> outputImages)
        {
            bool isEnd = false;
            int i = 0;
            while (!isEnd)
            {
                //复制图片
                document.Content.CopyAsPicture();
                string tempFilePath = System.IO.Path.Combine(outputPath!, $"{i}.jpg");
                // When the clipboard yields no image, the conversion stops with an exception, so
                // the loop never copies the same page again without end.
                if (IOfficeHelper.GetImageByClipboard(tempFilePath))
                {
                    // Receives temp.jpg in the output folder and the saved page file; only the
                    // page file is added to the result.
                    ImageHelper.ResizeImage(System.IO.Path.Combine(outputPath!, "temp.jpg"), tempFilePath);
                    outputImages.Add(tempFilePath);
                    i++;
                    object gotoItemPageNumber = Microsoft.Office.Interop.Word.WdGoToItem.wdGoToPage;
                    object gotoPNext = Microsoft.Office.Interop.Word.WdGoToDirection.wdGoToFirst;
                    object pageNumber = "1";
                    // Moves the selection to page 1, which is always the page not yet captured,
                    // since earlier pages have been deleted.
                    document.ActiveWindow.Selection.GoTo(ref gotoItemPageNumber, ref gotoPNext, ref missing,
                        ref pageNumber);
                    Microsoft.Office.Interop.Word.Range curRange = document.ActiveWindow.Selection
                        .Paragraphs[1].Range;
                    Microsoft.Office.Interop.Word.Range nextRange = curRange.GoToNext(Microsoft
                        .Office.Interop.Word
                        .WdGoToItem.wdGoToPage);
                    // When GoToNext finds no later page, it returns a range at the same start, so
                    // this page is the last one.
                    isEnd = curRange.Start == nextRange.Start;
                    if (isEnd)
                    {
                        // For the last page, the deletion stretches to the end of the content so
                        // nothing remains.
                        nextRange.Start = document.Content.End;
                    }

                    object rangeStart = curRange.Start;
                    object rangeEnd = nextRange.Start;
                    // Removes the captured page from the copy, so the next CopyAsPicture starts at
                    // the former second page.
                    document.Range(ref rangeStart, ref rangeEnd).Delete(ref missing, ref missing);
                }
                else
                {
                    // Caught in GetImages, which discards every image gathered so far by returning
                    // a null list.
                    throw new InvalidOperationException($"Clipboard capture failed for page {i}.");
                }
            }
        }

        /// <summary>
        /// The document is closed before Word quits, and ReleaseComObject drops the interop
        /// references so the Word process can exit; only the copied source is deleted, not the
        /// images.
        /// </summary>
        private void Clean(Microsoft.Office.Interop.Word.Document? document,
            Microsoft.Office.Interop.Word.ApplicationClass? wordApplicationClass, string tempFilePath)
        {
            if (document != null)
            {
                document.Close(ref missing, ref missing, ref missing);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(document);
            }
            if (wordApplicationClass != null)
            {
                wordApplicationClass.Quit(ref missing, ref missing, ref missing);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(wordApplicationClass);
            }
            
                //释放文档缓存
                File.Delete(tempFilePath);
            
        }

        /// <summary>
        /// Passed by ref for every optional COM parameter, so Word uses its own default for each.
        /// </summary>
        object missing = Missing.Value;


        /// <summary>
        /// Delegates to the shared static check; when it returns false, GetImages returns the code
        /// it gives.
        /// </summary>
        public bool ParameterVerification(string? filePath, string? outputPath,
            IOfficeConversionParameters? conversionParameters, out OfficeHelperResultCode officeHelperResultCode)
        {
            return IOfficeHelper.ParameterVerificationCommon(filePath, outputPath, conversionParameters,
                out officeHelperResultCode);
        }
    }
}
