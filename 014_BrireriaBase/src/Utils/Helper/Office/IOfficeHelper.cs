/*
 * Shared pieces for turning office documents into PNG images: a result-code constant, the two
 * members each implementation supplies, and static helpers. The clipboard helpers each do their
 * clipboard work on a separate STA thread and join it. Callers therefore block until an image is
 * written or the attempt fails, and they get a flag back rather than an exception.
 * GetImagesByImage cuts one tall image into an optional header and fixed-height pages.
 * GetImagesByPdf stacks every PDF page into one tall PNG. All helpers write only to paths the
 * caller supplies.
 */
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using Brireria.Base.Log;
using Brireria.Base.Uitls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ImageFormat = System.Drawing.Imaging.ImageFormat;

namespace Brireria.Base.Utils.Helper.Office
{
    public interface IOfficeHelper
	{
		// 脱机或 WPS 未安装
		public const int OfflineAndWpsNotInstalledExcetionCode = -2147221164;

		OfficeHelperResultCode GetImages(string filePath, string outputPath, out List<string> outputImages,
			IOfficeConversionParameters conversionParameters);

		bool ParameterVerification(string filePath, string outputPath,
			IOfficeConversionParameters conversionParameters,
			out OfficeHelperResultCode officeHelperResultCode);

		/// <summary>
		/// File name for the header slice written by GetImagesByImage; a second run into the same
		/// outputPath overwrites it.
		/// </summary>
		private const string HEAD = "Head.png";

		/// <summary>
		/// Only makes sure outputPath exists, and Directory.CreateDirectory also succeeds when it
		/// already does. filePath and conversionParameters are not checked here. On any exception
		/// it logs at debug level, sets CreateOutputPathFailed and returns false.
		/// </summary>
		protected static bool ParameterVerificationCommon(string filePath, string outputPath,
			IOfficeConversionParameters conversionParameters, out OfficeHelperResultCode officeHelperResultCode)
		{
			officeHelperResultCode = OfficeHelperResultCode.Success;
			try
			{
				Directory.CreateDirectory(outputPath);
			}
			catch (Exception ex)
			{
				NLogHelper.LogDebug($"IOfficeHelper ParameterVerificationCommon Exception:{ex.Message}\n{ex.StackTrace}");
				officeHelperResultCode = OfficeHelperResultCode.CreateOutputPathFailed;
				return false;
			}
			return true;
		}

		protected static bool GetImageByClipboard(string outputFilePath)
		{
			// Clipboard access needs a single-threaded apartment, so the work runs on a new STA
			// thread and Join makes the call synchronous. result is written inside that thread and
			// read only after Join. It stays false when the clipboard holds no metafile picture or
			// no metafile can be fetched.
			var result = false;

			var thread = new Thread(() =>
			{
				try
				{
				var iData = Clipboard.GetDataObject();
				if (iData != null &&
					iData.GetDataPresent(DataFormats.MetafilePict))
				{
					var data = iData.GetData(DataFormats.MetafilePict);
					var img = ClipboardMetafileHelper.GetEnhMetafileOnClipboard(IntPtr.Zero);                              //获取剪贴板上的图片

					if (img != null)
					{
						int width = img.Width;
						int height = img.Height;
						// The picture is drawn over a white fill, so its transparent areas come
						// out white in the saved file.
						var image = new Bitmap(width, height);
						using (var graph = Graphics.FromImage(image))
						{
							graph.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
							graph.FillRectangle(Brushes.White, 0, 0, width, height);
							graph.DrawImage(img, 0, 0, width, height);
						}
						image.Save(outputFilePath);
						// The clipboard is cleared only after a successful save, so the same
						// picture is not read a second time.
						Clipboard.Clear();
						result = true;
					}
				}
				}
				catch (Exception ex)
				{
					result = false;
					NLogHelper.LogError("GetImageByClipboard 生成错误", ex);
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			return result;
		}
		/// <summary>
		/// 从剪贴板获取图片并按指定尺寸保存
		/// </summary>
		/// <param name="outputFilePath">输出文件路径</param>
		/// <param name="width">目标宽度（0表示使用原图宽度）</param>
		/// <param name="height">目标高度（0表示使用原图高度）</param>
		/// <returns>操作是否成功</returns>
		protected static bool GetImageByClipboardV2(string outputFilePath, int width = 0, int height = 0)
		{
			var result = false;

			// As in GetImageByClipboard, an STA thread is started and joined. A return inside the
			// lambda ends only that thread, which leaves result false.
			var thread = new Thread(() =>
			{
				try
				{
					if (Clipboard.ContainsImage())
					{
						var clipboardImage = Clipboard.GetImage();
						if (clipboardImage == null)
						{
							NLogHelper.LogInfo("clipboardImage = null");
							return;
						}

						// 处理尺寸参数：0表示使用原图尺寸
						int widthTemp = width == 0 ? clipboardImage.Width : width;
						int heightTemp = height == 0 ? clipboardImage.Height : height;
						NLogHelper.LogInfo($"GetImageByClipboardV2 clipboardImage.Width:{clipboardImage.Width} clipboardImage.Height:{clipboardImage.Height} widthTemp:{widthTemp} heightTemp:{heightTemp}");

						// 确保最终尺寸有效
						if (widthTemp > 0 && heightTemp > 0)
						{
							// 创建指定大小的新图像
							using (Bitmap bitmap = new Bitmap(widthTemp, heightTemp))
							{
								// Source and destination rectangles are equal, so this crops from
								// the top-left corner at 1:1 with no scaling. For example, a
								// 1000x800 clipboard image with width 600 and height 0 gives a
								// 600x800 PNG. A target larger than the image leaves the extra
								// area transparent.
								using (Graphics graphics = Graphics.FromImage(bitmap))
								{
									// 按目标尺寸裁剪绘制
									graphics.DrawImage(
										clipboardImage,
										new Rectangle(0, 0, widthTemp, heightTemp),
										new Rectangle(0, 0, widthTemp, heightTemp),
										GraphicsUnit.Pixel
									);
								}
								bitmap.Save(outputFilePath, ImageFormat.Png);
								result = true;
							}
						}
						else
						{
							// Reached when a nonzero argument is negative, or when the clipboard
							// image itself has a zero side.
							NLogHelper.LogInfo("GetImageByClipboardV2 width or height is 0");
							result = false;
						}
					}
				}
				catch (Exception ex)
				{
					result = false;
					NLogHelper.LogError("GetImageByClipboardV2 生成错误", ex);
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			return result;
		}

		/// <summary>
		/// 压缩单张剪贴板图片
		/// 裁剪指定尺寸并保存为PNG
		/// 根据目标宽度按原始图片比例缩放，高度按比例计算
		/// </summary>
		/// <param name="outputFilePath">输出文件路径</param>
		/// <param name="targetWidth">目标宽度（像素）</param>
		/// <param name="targetHeight">目标高度（像素，可选，0时按比例计算）</param>
		/// <param name="actualHeight">输出参数：实际压缩后的图片高度</param>
		/// <returns>操作是否成功</returns>
		public static bool CompressClipboardImage(string outputFilePath, int targetWidth, int targetHeight, out int actualHeight)
		{
			var result = false;
			// An out parameter cannot be used inside a lambda, so the thread writes this local and
			// actualHeight is copied from it after Join. It stays 0 on any failure.
			var height = 0;
			var thread = new Thread(() =>
			{
				try
				{
					if (Clipboard.ContainsImage())
					{
						var clipboardImage = Clipboard.GetImage();
						if (clipboardImage == null)
						{
							NLogHelper.LogInfo("CompressClipboardImage: clipboardImage = null");
							return;
						}

						// 获取原始图片尺寸
						int originalWidth = clipboardImage.Width;
						int originalHeight = clipboardImage.Height;

						// 检查目标宽度是否有效
						if (targetWidth <= 0)
						{
							NLogHelper.LogInfo("CompressClipboardImage: targetWidth is invalid");
							result = false;
							return;
						}

						// 计算按宽度缩放后的高度
						double scale = (double)originalHeight / originalWidth;
						int calculatedHeight = (int)(targetWidth * scale);

						// 确定最终输出尺寸
						int finalWidth = targetWidth;
						int finalHeight;

						// With targetHeight 0 or less, the example output is 800x600. Any positive
						// targetHeight is used as given, even when it is larger than
						// calculatedHeight.
						if (targetHeight <= 0)
						{
							// 未指定高度，使用按比例计算的高度
							finalHeight = calculatedHeight;
							NLogHelper.LogInfo($"CompressClipboardImage 原始尺寸 - Width:{originalWidth} Height:{originalHeight}, " +
											 $"目标宽度 - {targetWidth}, 未指定高度限制, " +
											 $"最终尺寸 - Width:{finalWidth} Height:{finalHeight}");
						}
						else
						{
							// 指定了高度，使用目标高度
							finalHeight = targetHeight;
							NLogHelper.LogInfo($"CompressClipboardImage 原始尺寸 - Width:{originalWidth} Height:{originalHeight}, " +
											 $"目标尺寸 - Width:{targetWidth} Height:{targetHeight}, " +
											 $"计算高度 - {calculatedHeight}, " +
											 $"最终尺寸 - Width:{finalWidth} Height:{finalHeight}");
						}

						// 创建输出图像
						using (Bitmap bitmap = new Bitmap(finalWidth, finalHeight))
						{
							using (Graphics graphics = Graphics.FromImage(bitmap))
							{
								// 设置高质量插值
								graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
								graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
								graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
								graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

								// 清除背景为透明
								graphics.Clear(Color.Transparent);

								// 绘制从图片顶部裁剪的内容
								// 计算实际绘制高度（不超过目标高度和缩放后的高度）
								int drawHeight = Math.Min(calculatedHeight, finalHeight);
								// sourceHeight maps drawHeight back to original rows. With
								// targetHeight 400 in the example, drawHeight is 400 and
								// sourceHeight is 400*1600/800 = 800, so the top 800 of 1200 rows
								// are scaled into 800x400. With targetHeight 1000, drawHeight 600
								// and sourceHeight 1200 draw the whole image, and the bottom 400
								// rows stay transparent.
								int sourceHeight = originalWidth > 0 ? (int)((drawHeight * originalWidth) / targetWidth) : originalHeight;
								sourceHeight = Math.Min(sourceHeight, originalHeight);

								graphics.DrawImage(
									clipboardImage,
									new Rectangle(0, 0, finalWidth, drawHeight),
									new Rectangle(0, 0, originalWidth, sourceHeight),
									GraphicsUnit.Pixel
								);
							}
							bitmap.Save(outputFilePath, ImageFormat.Png);
							height = finalHeight;
						}

						NLogHelper.LogInfo($"CompressClipboardImage: 图片压缩成功，保存至 {outputFilePath}，高度: {height}px");
						result = true;
					}
					else
					{
						NLogHelper.LogInfo("CompressClipboardImage: 剪贴板中没有图像数据");
					}
				}
				catch (Exception ex)
				{
					result = false;
					NLogHelper.LogError("CompressClipboardImage 生成错误", ex);
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			actualHeight = height;
			return result;
		}

		/// <summary>
		/// Saves the top headHeight rows as Head.png when headHeight is nonzero. It then saves
		/// pages of height - headHeight rows each as 1.png, 2.png and so on, and appends every path
		/// to outputImages in that order. Pixels are copied 1:1 from x = 0 at the given width, so
		/// nothing is scaled.
		/// </summary>
		protected static void GetImagesByImage(string inputFilePath, string outputPath, List<string> outputImages, int width,int height, int headHeight = 0)
		{
			using (Bitmap image = new Bitmap(inputFilePath))
			{
				if (headHeight != 0)
				{
					using (Bitmap bitmap = new Bitmap(width, headHeight))
					{
						using (Graphics graph = Graphics.FromImage(bitmap))
						{
							graph.DrawImage(image, new Rectangle(0, 0, width, headHeight), new Rectangle(0, 0, width, headHeight), GraphicsUnit.Pixel);
						}
						string filePath = Path.Combine(outputPath, HEAD);
						bitmap.Save(filePath, ImageFormat.Png);
						outputImages.Add(filePath);
					}
				}
				// A page is produced while its first row lies inside the image. Example: image
				// height 2500, height 1000 and headHeight 200 give 800-row pages starting at rows
				// 200, 1000 and 1800; the next start, 2600, ends the loop.
				for (int index = 0; index * (height - headHeight) + headHeight < image.Height; ++index)
				{
					using (Bitmap bitmap = new Bitmap(width, height - headHeight))
					{
						using (Graphics graph = Graphics.FromImage(bitmap))
						{
							// In that example the last page would reach row 2600, past the
							// 2500-row image, so its lower 100 rows are left transparent.
							if ((index + 1) * (height - headHeight) + headHeight > image.Height)
							{
								graph.Clear(Color.Transparent);
							}
							graph.DrawImage(image, new Rectangle(0, 0, width, height - headHeight), new Rectangle(0, index * (height - headHeight) + headHeight, width, height - headHeight), GraphicsUnit.Pixel);
						}

						string filePath = Path.Combine(outputPath, $"{index + 1}.png");
						bitmap.Save(filePath, ImageFormat.Png);
						outputImages.Add(filePath);
					}
				}
			}
		}

		protected static void GetImagesByPdf(string inputFilePath, string outputImagePath, int width)
		{
			// Every page gets the size derived from the first page, so pages of a different size
			// are stretched to fit it. The result is one vertical strip saved as a single PNG.
			using (var pdfDocument = PdfiumViewer.PdfDocument.Load(inputFilePath))
			{
				var seatWidth = 0f;
				var seatHeight = 0f;
				var totalHeight = 0f;
                foreach (SizeF pageSize in pdfDocument.PageSizes)
                {
                    int pageWidth = (int)pageSize.Width;
                    int pageHeight = (int)pageSize.Height;
                    // seatWidth and seatHeight come from the first page whose truncated size is
                    // nonzero on both sides; totalHeight is only logged.
                    if (seatWidth == 0 || seatHeight == 0)
                    {
                        seatWidth = pageWidth;
                        seatHeight = pageHeight;
                    }
                    totalHeight += pageHeight;
                }
				// A width of 0 keeps the first page's own width.
				if (width == 0)
				{
					width = (int)seatWidth;
				}
				var dpi = 300;
				// Example: a 595x842 first page with width 1190 gives actualWidth 300*1190/595 =
				// 600 and pageheight (int)(842*1190/595) = 1684. For 3 pages, actualHeight is
				// 5052.
				var actualWidth = (int)(dpi * width / seatWidth);
				var actualHeight = (int)(seatHeight * width / seatWidth) * pdfDocument.PageCount;
				var pageheight = (int)(seatHeight * width / seatWidth);
				NLogHelper.LogInfo($"GetImagesByPdf-Width:{width},Height:{actualHeight},pageWidth:{seatWidth},pdfHeight:{totalHeight}");
                if (width < 0 || actualHeight < 0)
                {
                    throw new ArgumentOutOfRangeException("width，height");
                }

                using (Bitmap combinedImage = new Bitmap(width, actualHeight))
				{
					using (Graphics graph = Graphics.FromImage(combinedImage))
					{
						// 白色填充背景，避免透明导致的输出问题
						graph.Clear(Color.White);
						graph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
						graph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
						int pageCount = pdfDocument.PageCount;
						// Each page is rendered at width x pageheight, with actualWidth passed as
						// both the horizontal and the vertical resolution.
						for (int i = 0; i < pageCount; i++)
						{
							// 渲染页面，确保既符合目标尺寸，又保持文档比例
							using var img = pdfDocument.Render(i, width, pageheight, actualWidth, actualWidth, true);

							// Pages are stacked at y = i * pageheight, and Math.Min keeps the last
							// draw inside the bitmap.
							graph.DrawImage(img, 0, i * pageheight, width, Math.Min(pageheight, actualHeight - i * pageheight));
						}
					}
					combinedImage.Save(outputImagePath, ImageFormat.Png);
				}
			}
		}

    }
}
