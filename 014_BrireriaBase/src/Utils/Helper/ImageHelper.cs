/*
 * Resizes, crops, thumbnails and measures image and video files, and adds small helpers for WPF
 * bitmaps, rectangles, screens and visual trees. Downscaling runs ResizeImage through
 * GetTargetPicSize and GetPicSize, which give orientation-corrected dimensions, and then through
 * an ImageSharp pass that first makes the pixels upright. GetThumbnail builds a cache path in the
 * thumbnail folder, returns that file if it already exists, and otherwise sends WebP, other images
 * and videos to separate generators. Cropping maps a selection drawn on a displayed grid back to
 * source pixels, and saving picks PNG or JPEG from the target extension. The class has no fields,
 * so calls share only the files on disk.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MediaToolkit;
using MediaToolkit.Model;
using Brireria.Base.Log;
using Brireria.Base.Uitls;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.Formats.Bmp;
using SixLabors.ImageSharp.Formats.Tga;
using SixLabors.ImageSharp.Formats.Tiff;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using SixLabors.ImageSharp.Metadata.Profiles.Exif;
using SixLabors.ImageSharp.Formats;
using Path = System.IO.Path;
using Rect = System.Windows.Rect;
using Point = System.Windows.Point;
using Size = System.Drawing.Size;
using ResizeMode = SixLabors.ImageSharp.Processing.ResizeMode;
using GifDecoder = SixLabors.ImageSharp.Formats.Gif.GifDecoder;
using JpegDecoder = SixLabors.ImageSharp.Formats.Jpeg.JpegDecoder;
using Image = SixLabors.ImageSharp.Image;
using Config;

namespace Brireria.Base.Utils.Helper;

/// <summary>
/// Static and stateless. Several members are extension methods on GDI+ and WPF types and on double.
/// </summary>
public static class ImageHelper
{
    /// <summary>
    /// Replaces imagefile with a downscaled copy of imageFileTemp, or with the temp file itself
    /// when no downscaling is needed.
    /// </summary>
    public static void ResizeImage(string imageFileTemp, string imagefile)
    {
        // An empty size means the orientation-corrected pixel area already fits within 4096×2160,
        // or that the size could not be read.
        var size = GetTargetPicSize(imageFileTemp); //scale with PowerPoint
        if (size != System.Drawing.Size.Empty)
        {
            // Writes a new file at imagefile. The temp file is left where it is on this path.
            ResizeImage(imageFileTemp, imagefile, size.Width, size.Height);
        }
        else
        {
            // The destination is removed first because the two-argument File.Move throws when the
            // target already exists.
            if (File.Exists(imagefile))
                File.Delete(imagefile);
            File.Move(imageFileTemp, imagefile);
        }
    }

    /// <summary>
    ///     图片等比例缩小
    /// </summary>
    /// <param name="sourcePath">原图片URL</param>
    /// <param name="destinationPath">输出图片URL</param>
    /// <param name="width">输出图片宽度</param>
    /// <param name="height">输出图片高度</param>
    /// <returns>是否保存成功</returns>
    public static bool ResizeImage(string sourcePath, string destinationPath, int width, int height)
    {
        // 1. 输入验证
        if (!File.Exists(sourcePath)) return false;
        // Zero or negative target sizes return false before the file is opened.
        if (width <= 0 || height <= 0) return false;

        try
        {
            // ImageSharp detects the format from the file content, not from the extension.
            using (var image = Image.Load(sourcePath))
            {
                // The EXIF orientation value (1–8) is turned into real pixel transforms, so the
                // resize below works on the image as it is meant to be shown.
                if (image.Metadata.ExifProfile != null &&
                    image.Metadata.ExifProfile.GetValue(ExifTag.Orientation) is { } orientationTag) // 如果图片有exif方向，先正确旋转
                {
                    switch (orientationTag.Value)
                    {
                        case 2: // 水平翻转
                            image.Mutate(x => x.Flip(FlipMode.Horizontal));
                            break;
                        case 3: // 顺时针旋转180度
                            image.Mutate(x => x.Rotate(180));
                            break;
                        case 4: // 垂直翻转
                            image.Mutate(x => x.Flip(FlipMode.Vertical));
                            break;
                        case 5: // 水平翻转，顺时针旋转90度
                            image.Mutate(x => x.Rotate(90).Flip(FlipMode.Horizontal));
                            break;
                        case 6: // 顺时针旋转90度
                            image.Mutate(x => x.Rotate(90));
                            break;
                        case 7: // 水平翻转，顺时针旋转270度
                            image.Mutate(x => x.Rotate(270).Flip(FlipMode.Horizontal));
                            break;
                        case 8: // 顺时针旋转270度
                            image.Mutate(x => x.Rotate(270));
                            break;
                        default:
                            // 未知方向，保持原样
                            break;
                    }

                    // Once the pixels are transformed, the tag is removed so that viewers do not
                    // apply the same rotation a second time.
                    image.Metadata.ExifProfile.RemoveValue(ExifTag.Orientation); // 清除EXIF标签
                }
                // Resizes to exactly width×height with no aspect-ratio correction. Callers pass
                // sizes from GetTargetPicSize, which were worked out on the already swapped
                // dimensions, so they match the upright image.
                image.Mutate(x => x.Resize(width, height));

                image.Save(destinationPath); // 保存图片（格式由文件扩展名自动决定）
            }
        }
        catch (Exception ex)
        {
            // Any load, transform or save exception is logged and turned into a false result.
            NLogHelper.LogError(LogModuleType.Utils, "ResizeImage Failed！", ex);
            return false;
        }

        return true;
    }

    /// <summary>
    /// 加载WebP文件并转换为BitmapImage
    /// </summary>
    /// <param name="webpPath">WebP文件路径</param>
    /// <returns>转换后的BitmapImage对象</returns>
    public static BitmapImage LoadWebPAsBitmapImage(string webpPath)
    {

        // 使用ImageSharp加载WebP文件
        using (var webpImage = SixLabors.ImageSharp.Image.Load<SixLabors.ImageSharp.PixelFormats.Rgba32>(webpPath))
        {
            // 将ImageSharp的Image转换为WPF可用的BitmapSource
            using (MemoryStream ms = new MemoryStream())
            {
                // The image is re-encoded as PNG in memory because WPF decodes PNG natively, and
                // PNG keeps the alpha channel of the Rgba32 pixels.
                webpImage.SaveAsPng(ms);
                ms.Position = 0;

                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = ms;
                // OnLoad decodes everything during EndInit, so the returned bitmap no longer needs
                // the MemoryStream that is disposed on return.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                // A frozen bitmap is read-only and can be used from threads other than the one
                // that created it.
                bitmapImage.Freeze();

                return bitmapImage;
            }
        }
    }

    /// <summary>
    /// 转换文件格式到专用的缓存目录并修改文件路径（gif/webp）
    /// </summary>
    /// <param name="webpPath"></param>
    /// <param name="outPath"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <returns></returns>
    public static string ConvertWebPToCachePng(string webpPath, string outPath, int width = 360, int height = 360)
    {
        try
        {
            var newPath = outPath;
            // 使用ImageSharp加载WebP文件
            using (var webpImage = SixLabors.ImageSharp.Image.Load<SixLabors.ImageSharp.PixelFormats.Rgba32>(webpPath))
            {
                // The longer side is fitted to the box. For example, an 800×400 WebP with the
                // default 360×360 box becomes 360×180.
                var size = GetImageSizeOnScale(webpImage.Width, webpImage.Height, width, height);
                webpImage.Mutate(x => x.Resize(size.width, size.height));
                // The PNG encoder is set explicitly, so the file content is PNG whatever extension
                // newPath has, including the ".jpg" names that GetThumbnail passes.
                webpImage.Save(newPath, new PngEncoder
                {
                    CompressionLevel = PngCompressionLevel.DefaultCompression
                });
                return newPath;
            }
        }
        catch (Exception ex)
        {
            // The same path is returned on failure as on success, so callers must check whether
            // the file exists to know if conversion worked.
            NLogHelper.LogError(LogModuleType.Utils, "ConvertWebPToCachePng Failed！ " + webpPath, ex);
            return outPath;
        }
    }

    /// <summary>
    /// Fits width×height into the max box along the longer side. For 800×400 with 360×360, scale is
    /// 2 and the result is 360×180. For 400×800, scale is 0.5 and the result is 180×360.
    /// </summary>
    private static (int width, int height) GetImageSizeOnScale(int width, int height, int scaleMaxWidth, int scaleMaxHeight)
    {
        // A zero height is treated as square, which gives scaleMaxHeight×scaleMaxHeight.
        var scale = height == 0 ? 1 : width / (double)height;
        var w = 0;
        var h = 0;
        // The test is strict, so square images take the height branch. For 500×500 with 360×360,
        // the result is 360×360.
        if (scale > 1)
        {
            w = scaleMaxWidth;
            h = (int)(scaleMaxWidth / scale);
        }
        else
        {
            w = (int)(scaleMaxHeight * scale);
            h = scaleMaxHeight;
        }
        return (w, h);
    }

    /// <summary>
    ///     获取建议压缩尺寸
    /// </summary>
    /// <param name="picPath"></param>
    /// <returns></returns>
    public static Size GetTargetPicSize(string picPath)
    {
        // Reads the orientation-corrected size and then applies the default 4096×2160 area limit.
        return GetTargetPicSize(GetPicSize(picPath));
    }

    /// <summary>
    ///     获取图片尺寸,含旋转之后的
    /// </summary>
    /// <param name="picPath"></param>
    /// <returns></returns>
    public static Size GetPicSize(string picPath)
    {
        // A missing file gives Size.Empty, which the callers treat as "no size available".
        if (!FileHelper.IsExistFile(picPath)) return Size.Empty;
        try
        {
            // The extension test is case-sensitive, so ".ICO" goes to the ImageSharp path instead.
            if (picPath.EndsWith(".ico"))
            {
                using (var stream = new System.IO.FileStream(picPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                using (var desImage = new Icon(stream))
                {
                    // If constructing the Icon throws, the catch below returns Size.Empty. The
                    // size itself comes from reading the icon directory entries directly.
                    return GetLargestIconSize(picPath);
                }

            }
            // All non-icon files are measured from header metadata, with width and height swapped
            // for rotated EXIF orientations.
            return GetImageDimensionsWithRotation(picPath);
        }
        catch (Exception ex)
        {
            NLogHelper.LogError("GetPicSize Failed！", ex);
        }

        return Size.Empty;
    }

    /// <summary>
    /// 获取图像实际尺寸（考虑EXIF旋转信息）
    /// </summary>
    /// <param name="imagePath">图像文件路径</param>
    /// <returns>实际显示时的宽高</returns>
    public static System.Drawing.Size GetImageDimensionsWithRotation(string imagePath)
    {
        try
        {
            // 使用ImageSharp读取图像信息（不加载完整像素数据）
            var imageInfo = SixLabors.ImageSharp.Image.Identify(imagePath);
            // A null result from Identify is treated as an unreadable image.
            if (imageInfo == null)
                return System.Drawing.Size.Empty;

            int originalWidth = imageInfo.Width;
            int originalHeight = imageInfo.Height;
            
            // 获取EXIF方向信息
            var orientation = GetExifOrientation(imageInfo);
            
            // 根据EXIF方向调整宽高
            return AdjustDimensionsByOrientation(originalWidth, originalHeight, orientation);
        }
        catch (Exception ex)
        {
            // Failures here go to the console rather than to the log, and give Size.Empty.
            Console.WriteLine($"获取图像尺寸失败: {ex.Message}");
            return System.Drawing.Size.Empty;
        }
    }
    
    /// <summary>
    /// 获取EXIF方向标记
    /// </summary>
    private static ExifOrientation GetExifOrientation(SixLabors.ImageSharp.IImageInfo imageInfo)
    {
        try
        {
            if (imageInfo.Metadata?.ExifProfile != null)
            {
                // The tag is looked up only when the metadata and its EXIF profile are both
                // present.
                if (imageInfo.Metadata.ExifProfile.GetValue(ExifTag.Orientation) is { } orientationValue)
                {
                    // The boxed tag value is turned into a string and parsed. For example, 6
                    // becomes "6" and then RightTop. A numeric string outside 1–8 still parses, to
                    // an undefined enum value, which the switch below treats as the default case.
                    if (Enum.TryParse(orientationValue.GetValue()?.ToString(), out ExifOrientation result))
                    {
                        return result;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            NLogHelper.LogError(LogModuleType.Utils, "GetExifOrientation Failed！", ex);
        }
        
        // Missing tags, values that do not parse, and exceptions all end up as Unknown.
        return ExifOrientation.Unknown;
    }
    
    /// <summary>
    /// 根据EXIF方向调整宽高
    /// </summary>
    private static System.Drawing.Size AdjustDimensionsByOrientation(int width, int height, ExifOrientation orientation)
    {
        // For example, a 4000×3000 header with RightTop (6) is reported as 3000×4000, the size it
        // has once shown upright.
        switch (orientation)
        {
            case ExifOrientation.TopLeft:       // 正常方向
            case ExifOrientation.TopRight:      // 水平翻转
            case ExifOrientation.BottomRight:   // 旋转180度
            case ExifOrientation.BottomLeft:    // 垂直翻转
                return new System.Drawing.Size(width, height);
                
            // Orientations 5–8 involve a quarter turn, so width and height are swapped.
            case ExifOrientation.LeftTop:       // 水平翻转，顺时针旋转90度
            case ExifOrientation.RightTop:      // 顺时针旋转90度
            case ExifOrientation.RightBottom:   // 水平翻转，顺时针旋转270度
            case ExifOrientation.LeftBottom:    // 顺时针旋转270度
                return new System.Drawing.Size(height, width);
                
            default:
                return new System.Drawing.Size(width, height);
        }
    }

    /// <summary>
    /// Members use the EXIF Orientation tag numbers 1–8, so parsed tag values map onto them
    /// directly. 0 stands for absent or unparsed.
    /// </summary>
    public enum ExifOrientation
    {
        Unknown = 0,
        TopLeft = 1,
        TopRight = 2,
        BottomRight = 3,
        BottomLeft = 4,
        LeftTop = 5,
        RightTop = 6,
        RightBottom = 7,
        LeftBottom = 8
    }

    /// <summary>
    /// 获取ICO文件中最大尺寸的图标大小
    /// </summary>
    /// <param name="filePath">ICO文件路径</param>
    /// <returns>最大尺寸</returns>
    private static System.Drawing.Size GetLargestIconSize(string filePath)
    {
        // Stays 0×0 only if the loop never runs, which the header check below rules out.
        int width = 0, height = 0;

        using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
        using (var br = new BinaryReader(fs))
        {
            // 读取ICO文件头信息
            short reserved = br.ReadInt16();   // 应为0
            short type = br.ReadInt16();       // 1 表示ICO格式
            short count = br.ReadInt16();      // 图标数量

            // The six-byte header must have reserved 0, type 1 and at least one entry. Otherwise
            // the thrown exception is caught in GetPicSize.
            if (reserved != 0 || type != 1 || count <= 0)
                throw new InvalidDataException("不是有效的ICO文件!");

            // 读取每个ICONDIRENTRY（每个图标目录条目占16字节）
            for (int i = 0; i < count; i++)
            {
                // Each 16-byte directory entry starts with a width byte and a height byte. A byte
                // can only hold up to 255, so 0 stands for 256.
                byte w = br.ReadByte();   // 图标宽度 (0表示256)
                byte h = br.ReadByte();   // 图标高度 (0表示256)
                br.ReadBytes(14);          // 跳过剩余字段

                // For example, entries 16×16, 32×32 and 0×0 become 16×16, 32×32 and 256×256.
                int currentWidth = (w == 0) ? 256 : w;
                int currentHeight = (h == 0) ? 256 : h;

                // 更新最大尺寸
                if (currentWidth > width || currentHeight > height)
                {
                    width = currentWidth;
                    height = currentHeight;
                }
            }
        }

        // If the file ends before all the entries are read, BinaryReader throws and GetPicSize
        // returns Size.Empty.
        return new System.Drawing.Size(width, height);
    }

    /// <summary>
    /// 缩放图片，通过图片大小获取图片缩放后大小
    /// </summary>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <param name="scaleMaxWidth"></param>
    /// <param name="scaleMaxHeight"></param>
    /// <returns></returns>
    public static (int width, int height) GetPicSize(int width, int height, int scaleMaxWidth = 4096,
        int scaleMaxHeight = 2160)
    {
        // Returns (0, 0) when width×height is already within the limit, because GetTargetPicSize
        // returns Size.Empty in that case.
        var size = GetTargetPicSize(new Size(width, height), scaleMaxWidth, scaleMaxHeight);
        return (size.Width, size.Height);
    }

    /// <summary>
    ///     获取建议压缩尺寸
    /// </summary>
    /// <param name="resolution"></param>
    /// <returns></returns>
    private static Size GetTargetPicSize(Size resolution, int scaleMaxWidth = 4096, int scaleMaxHeight = 2160)
    {
        // The area is compared, not each side, so 5000×1000 passes as is because 5,000,000 is at
        // most 4096×2160 = 8,847,360.
        if (resolution.Width * resolution.Height > scaleMaxWidth * scaleMaxHeight)
        {
            var width = resolution.Width;
            var height = resolution.Height;
            var scale = 1;
            while (height * width > scaleMaxWidth * scaleMaxHeight)
            {
                // Each pass shrinks both sides by scale per mille with integer division, and scale
                // grows every pass. For 8000×4000, pass 1 gives 7992×3996 and pass 2 multiplies by
                // 998/1000, so the shrink speeds up until the area fits.
                width = width * (1000 - scale) / 1000;
                height = height * (1000 - scale) / 1000;
                scale++;
            }

            return new Size(width, height);
        }

        // Empty means "leave the image as is". ResizeImage then just moves the temp file into
        // place.
        return Size.Empty;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="bitmapSource"></param>
    /// <param name="cutR"></param>
    /// <returns></returns>
    public static List<string>? CutImageLiast(List<string> bitmapSource, Rect cutR)
    {
        // Each file is cropped with the same rectangle and overwritten in place.
        foreach (var image in bitmapSource)
        {
            CutImageString(image, cutR);
        }
        // The return value is always null. The results are the overwritten files.
        return null;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="bitmapSource"></param>
    /// <param name="cutR"></param>
    /// <returns></returns>
    public static string CutImageString(string bitmapSource, Rect cutR)
    {
        // The crop rectangle is in source pixels. It is not scaled from any display grid.
        var img = FileManager.GetImage(bitmapSource);
        var image = CutImage(img, cutR);
        // Saves over the source path, with the encoder chosen from that path's extension.
        SaveImageToFile(image, bitmapSource);

        return bitmapSource;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="bitmapSource"></param>
    /// <param name="desSource"></param>
    /// <param name="cutR"></param>
    /// <returns></returns>
    public static string CutImageString(string bitmapSource, string desSource, Rect cutR)
    {
        // Same as the overload above, but the crop is written to desSource and the source file is
        // left unchanged.
        var img = FileManager.GetImage(bitmapSource);
        var image = CutImage(img, cutR);
        SaveImageToFile(image, desSource);

        // Returns the source path, not desSource.
        return bitmapSource;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="bitmapSource"></param>
    /// <param name="cut1"></param>
    /// <returns></returns>
    public static BitmapSource CutImage(BitmapSource bitmapSource, Rect cut1)
    {
        // Fractional coordinates are truncated toward zero, so X = 10.9 starts the crop at pixel
        // 10.
        var cut = new Int32Rect
        {
            X = (int)cut1.X,
            Y = (int)cut1.Y,
            Width = (int)cut1.Width,
            Height = (int)cut1.Height
        };

        var bitmap = new CroppedBitmap(bitmapSource, cut);
        // The crop is wrapped in a BitmapFrame, which is the type encoders accept as a frame.
        return BitmapFrame.Create(bitmap);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="image"></param>
    /// <param name="filePath"></param>
    public static void SaveImageToFile1(BitmapSource image, string filePath)
    {
        // The image's own encoding is what ends up in the file.
        SaveImageToFile(image, filePath);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="image"></param>
    /// <param name="filePath"></param>
    public static void SaveImageToFile(BitmapSource image, string filePath)
    {
        // A ".png" path gets a PNG encoder and any other extension gets JPEG.
        var encoder = GetBitmapEncoder(filePath);
        encoder.Frames.Add(BitmapFrame.Create(image));
        // FileMode.Create truncates an existing file, so the previous content is replaced.
        var fsStream = new FileStream(filePath, FileMode.Create);
        using (fsStream)
        {
            encoder.Save(fsStream);
        }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="image"></param>
    /// <param name="filePath"></param>
    /// <param name="inEncoder"></param>
    public static void SaveImageToFile(Bitmap image, string filePath, BitmapEncoder inEncoder = null)
    {
        // A caller-supplied encoder takes precedence over the extension-based choice.
        BitmapEncoder encoder = null;
        if (inEncoder == null)
        {
            encoder = GetBitmapEncoder(filePath);
        }
        else
        {
            encoder = inEncoder;
        }
        encoder.Frames.Add(BitmapFrame.Create(image.ToBitmapSource()));
        var fsStream = new FileStream(filePath, FileMode.Create);
        using (fsStream)
        {
            encoder.Save(fsStream);
        }
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public static BitmapEncoder GetBitmapEncoder(string filePath)
    {
        // The comparison is case-insensitive through ToLower. For example, ".PNG" gives PNG, while
        // ".bmp" or ".gif" get JPEG bytes.
        if (Path.GetExtension(filePath).ToLower().Equals(".png"))
        {
            return new PngBitmapEncoder();
        }
        return new JpegBitmapEncoder();
    }
    /// <summary>
    /// 
    /// </summary>
    /// <param name="bmpPath"></param>
    /// <param name="selectedArea"></param>
    /// <param name="bmpGrid"></param>
    /// <returns></returns>
    public static BitmapSource CutImage(string bmpPath, Rect selectedArea, Rect bmpGrid)
    {
        // Returns null for a missing path. Otherwise the selection is scaled from bmpGrid
        // coordinates to pixels by the BitmapSource overload.
        if (File.Exists(bmpPath))
        {
            return CutImage(new BitmapImage(new Uri(bmpPath, UriKind.RelativeOrAbsolute)), selectedArea, bmpGrid);
        }
        return null;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="bmpPath"></param>
    /// <param name="selectedArea"></param>
    /// <param name="bmpGrid"></param>
    /// <returns></returns>
    public static BitmapSource CutImage1(string bmpPath, Rect selectedArea, Rect bmpGrid)
    {
        BitmapSource bitmapSource_Out = null;
        if (File.Exists(bmpPath))
        {
            try
            {
                // Reads only the first frame of the decoded file.
                var stream = new FileStream(bmpPath, FileMode.Open, FileAccess.Read);
                var decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                var source = decoder.Frames[0];
                // 获取图片被裁剪的参数信息
                var width = selectedArea.Width;
                var height = selectedArea.Height;
                var bmpGridWidth = bmpGrid.Width;
                var bmpGridHeight = bmpGrid.Height;
                //取小值能防止出现画面转动的可能性
                var outWidth = Math.Min(source.PixelWidth, (int)(width * 1.0 / bmpGridWidth * source.PixelWidth));
                var outHeight = Math.Min(source.PixelHeight, (int)(height * 1.0 / bmpGridHeight * source.PixelHeight));
                var x = (int)(selectedArea.X * 1.0 / bmpGridWidth * source.PixelWidth);
                var y = (int)(selectedArea.Y * 1.0 / bmpGridHeight * source.PixelHeight);
                //防止有一个像素没裁剪完全
                if ((x + outWidth) > source.PixelWidth)
                {
                    outWidth -= (x + outWidth - source.PixelWidth);
                }
                if ((y + outHeight) > source.PixelHeight)
                {
                    outHeight -= (y + outHeight - source.PixelHeight);

                }
                var sourceRect = new Int32Rect(x, y, outWidth, outHeight);
                // The crop is wrapped in a BitmapFrame so it can be encoded or displayed.
                bitmapSource_Out = BitmapFrame.Create(new CroppedBitmap(source, sourceRect));
            }
            catch (Exception)
            {
                // Any decode or crop failure returns null.
                bitmapSource_Out = null;
            }
        }
        else
        {
            return null;
        }

        return bitmapSource_Out;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="bmp"></param>
    /// <param name="selectedArea"></param>
    /// <param name="bmpGrid"></param>
    /// <returns></returns>
    public static BitmapSource CutImage(BitmapSource bmp, Rect selectedArea, Rect bmpGrid)
    {
        if (bmp != null)
        {
            try
            {
                // 获取图片被裁剪的参数信息
                var width = selectedArea.Width;
                var height = selectedArea.Height;
                var bmpGridWidth = bmpGrid.Width;
                var bmpGridHeight = bmpGrid.Height;
                // The same grid-to-pixel scaling as CutImage1, but the width and height are not
                // clamped to the image bounds.
                var outWidth = (int)(width * 1.0 / bmpGridWidth * bmp.PixelWidth);
                var outHeight = (int)(height * 1.0 / bmpGridHeight * bmp.PixelHeight);
                var x = (int)(selectedArea.X * 1.0 / bmpGridWidth * bmp.PixelWidth);
                var y = (int)(selectedArea.Y * 1.0 / bmpGridHeight * bmp.PixelHeight);
                // 根据参数新建一个Rect
                var sourceRect = new Int32Rect(x, y, outWidth, outHeight);

                // 从截取的范围复制出图片
                int stride = (bmp.Format.BitsPerPixel * sourceRect.Width + 7) / 8;
                // The stride rounds bits up to whole bytes, for example (32×1000+7)/8 = 4000 bytes
                // per row for Bgra32. The buffer holds one stride-sized row for each cropped row.
                byte[] data = new byte[sourceRect.Height * stride];
                // Copies only the selected rectangle, starting at offset 0 of the buffer.
                bmp.CopyPixels(sourceRect, data, stride, 0);

                // 将数据转换为位图ImageSource
                return BitmapSource.Create(outWidth, outHeight, 0, 0, bmp.Format, bmp.Palette, data, stride);

            }
            catch (Exception)
            {

            }
        }
        // Reached for a null input or after any exception in the copy. The catch above swallows
        // the exception without logging it.
        return null;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="r1"></param>
    /// <param name="r2"></param>
    /// <returns></returns>
    public static bool IsInRect(Rect r1, Rect r2)
    {
        // r1 is tested against r2's width and height as if r2 began at the origin. r2.X and r2.Y
        // are not read.
        if (r1.X + r1.Width > r2.Width)
        {
            return false;
        }
        if (r1.Y + r1.Height > r2.Height)
        {
            return false;
        }
        if (r1.Width > r2.Width)
        {
            return false;
        }
        if (r1.Height > r2.Height)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// 
    /// </summary>
    /// <param name="rectangle"></param>
    /// <returns></returns>
    public static Rect ToRect(this System.Drawing.Rectangle rectangle)
    {
        // Converts a GDI rectangle to a WPF Rect. Integer values carry over exactly.
        return new Rect(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
    }

    public static System.Drawing.Rectangle ToRectangle(this Rect rect)
    {
        // Each coordinate is truncated toward zero, so 10.7 becomes 10 and -0.5 becomes 0.
        return new System.Drawing.Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <returns></returns>
    public static Rect GetRectContainsAllScreens()
    {
        // Starting from Rect.Empty works because a union with an empty rect returns the other
        // rect. With no screens, the result stays empty.
        var rect = Rect.Empty;
        foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
        {
            // Rect is a struct, and Union changes this local copy in place.
            rect.Union(ToRect(screen.Bounds));
        }
        return rect;
    }

    /// <summary>
    /// image 转 bitmapsource
    /// </summary>
    /// <param name="bmp"></param>
    /// <returns></returns>
    public static BitmapSource ToBitmapSource(this Bitmap bmp)
    {
        try
        {
            // GetHbitmap creates a GDI handle that is released after the copy. Any failure returns null.
            var hBitmap = bmp.GetHbitmap();
            try
            {
                // A zero palette and Int32Rect.Empty convert the whole bitmap with its own pixel
                // format.
                return Imaging.CreateBitmapSourceFromHBitmap(
                              hBitmap,
                              IntPtr.Zero,
                              Int32Rect.Empty,
                              BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                // The handle from GetHbitmap is not freed by the garbage collector, so it is
                // released here whether the conversion succeeds or throws.
                DeleteObject(hBitmap);
            }

        }
        catch
        {
            return null;
        }


    }

    /// <summary>
    /// Native GDI call that frees the bitmap handle created in ToBitmapSource.
    /// </summary>
    [DllImport("gdi32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool DeleteObject(IntPtr hObject);

    /// <summary>
    /// 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="element"></param>
    /// <returns></returns>
    public static T GetAncestor<T>(this DependencyObject element)
    {
        // The walk starts with the element itself, so an element that is already a T is returned
        // unchanged.
        while (element != null && !(element is T))
        {
            element = VisualTreeHelper.GetParent(element);
        }
        if (element != null && element is T)
        {
            // The cast goes through object because T has no constraint. If nothing matches, the
            // method returns default(T), which is null for reference types.
            return (T)(object)element;
        }
        return default(T);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="element"></param>
    /// <returns></returns>
    public static T GetRenderTransform<T>(this UIElement element) where T : Transform
    {
        // An identity-valued transform, including an existing group whose children cancel out, is
        // replaced by a new Rotate/Translate/Scale/Skew group. Any references held to the old
        // children stop affecting the element.
        if (element.RenderTransform.Value.IsIdentity)
        {
            element.RenderTransform = CreateSimpleTransformGroup();
        }
        // A single transform of type T is returned directly. Otherwise the children of a group are
        // searched, and the first match is returned.
        if (element.RenderTransform is T)
        {
            return (T)element.RenderTransform;
        }
        if (element.RenderTransform is TransformGroup)
        {
            foreach (var item in ((TransformGroup)element.RenderTransform).Children)
            {
                if (item is T)
                {
                    return (T)item;
                }
            }
        }
        // Reached when the element has a non-identity transform that neither is a T nor is a group
        // containing one.
        throw new NotSupportedException($"Can not get instance of {typeof(T).Name} from {element}'s RenderTransform : {element.RenderTransform}");
    }

    /// <summary>
    /// 
    /// </summary>
    /// <returns></returns>
    public static TransformGroup CreateSimpleTransformGroup()
    {
        // Each call makes new children, all at identity. The group applies them in this order:
        // rotate, then translate, scale and skew.
        TransformGroup transformGroup = new TransformGroup();
        transformGroup.Children.Add(new RotateTransform());
        transformGroup.Children.Add(new TranslateTransform());
        transformGroup.Children.Add(new ScaleTransform());
        transformGroup.Children.Add(new SkewTransform());
        return transformGroup;
    }

    /// <summary>
    /// 检测Double是否可用（不是非数字，不是无穷大）
    /// </summary>
    /// <param name="d"></param>
    /// <returns></returns>
    public static bool IsNormalNumber(this double d)
    {
        // False for NaN and for both infinities. For example, 0.0/0.0 gives false and 1e308 gives
        // true.
        return !double.IsInfinity(d) &&
               !double.IsNaN(d) &&
               !double.IsNegativeInfinity(d) &&
               !double.IsPositiveInfinity(d);
    }

    /// <summary>
    ///  获取画面或视频的分辨率
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public static string GetResolution(string filePath)
    {
        // The extension is lower-cased before the type lists are checked, so ".JPG" and ".jpg" are
        // handled the same way.
        var picFormat = Path.GetExtension(filePath);
        if (string.IsNullOrEmpty(picFormat)) return "";
        picFormat = picFormat.ToLower();
        string resolutionStr;
        // The lists are checked in order, so an extension in PictureTypes never reaches the Gif
        // branch.
        if (FileHelper.PictureTypes.Contains(picFormat))
        {
            using var file = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            // DelayCreation reads the header dimensions without needing the full pixel decode.
            var desImage = BitmapFrame.Create(file, BitmapCreateOptions.DelayCreation, BitmapCacheOption.OnLoad);
            resolutionStr = $"{desImage.PixelWidth}*{desImage.PixelHeight}";
        }
        else if (FileHelper.VideoTypes.Contains(picFormat))
        {
            // For videos, the raw frame-size string from the media metadata is returned, not the
            // "W*H" form used for pictures.
            return GetVideoResolution(filePath);
        }
        else if (FileHelper.Gif.Contains(picFormat))
        {
            using var file = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            // Width and Height here are WPF device-independent units. They equal pixel counts only
            // at 96 DPI.
            var desImage = new GifBitmapDecoder(file, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default)
                .Frames[0];
            var height = (int)desImage.Height;
            var width = (int)desImage.Width;

            resolutionStr = $"{width}*{height}";
        }
        else
        {
            // Unknown extensions get a localized placeholder string instead of a size.
            return ResourceDictionaryManager.GetResource("Resolution_None");
        }

        return resolutionStr;
    }

    /// <summary>
    ///  获取画面或视频的分辨率
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public static (int width, int height) GetIntResolution(string filePath)
    {
        // Both values start at 0, which is returned for a missing file, no extension, an unknown
        // type or a video that does not parse.
        var width = (int)0.0;
        var height = (int)0.0;
        var picFormat = Path.GetExtension(filePath);
        // Unlike GetResolution, a missing file returns (0, 0) instead of throwing.
        if (string.IsNullOrEmpty(picFormat) || !File.Exists(filePath)) return (width, height);
        picFormat = picFormat.ToLower();
        if (FileHelper.PictureTypes.Contains(picFormat))
        {
            // Pictures use GetPicSize, so EXIF-rotated images report their upright size and icons
            // report their largest entry.
            var size = GetPicSize(filePath);
            height = size.Height;
            width = size.Width;
            return (width, height);
        }
        else if (FileHelper.VideoTypes.Contains(picFormat))
        {
            // The frame size is split on 'x'. For example, "1920x1080" becomes ["1920", "1080"].
            var resolutionStrs = GetVideoResolution(filePath).Split('x').ToArray();
            try
            {
                // The localized placeholder, or a string without 'x', makes int.Parse or the [1]
                // index throw, and the catch returns (0, 0).
                var resolutions = Array.ConvertAll(resolutionStrs, int.Parse);
                return (resolutions[0], resolutions[1]);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return (width, height);
            }
        }
        else if (FileHelper.Gif.Contains(picFormat))
        {
            // GIF sizes are read in device-independent units from the first frame and truncated to
            // int.
            using var file = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            var desImage = new GifBitmapDecoder(file, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default)
                .Frames[0];
            width = (int)desImage.Width;
            height = (int)desImage.Height;
            return (width, height);
        }
        else
        {
            return (width, height);
        }
    }

    /// <summary>
    /// Runs the MediaToolkit engine to fill the file's metadata and reads the video stream's frame
    /// size.
    /// </summary>
    private static string GetVideoResolution(string videoPath)
    {
        try
        {
            var inputFile = new MediaFile { Filename = videoPath };
            using (var engine = new Engine())
            {
                // The metadata is only filled after this call. Reading inputFile.Metadata before
                // it would not give the video data.
                engine.GetMetadata(inputFile);
            }
            var videoStream = inputFile.Metadata.VideoData;
            if (videoStream != null)
            {
                // Returned exactly as MediaToolkit reports it.
                return videoStream.FrameSize;
            }
        }
        catch (Exception ex)
        {
            NLogHelper.LogError($"获取视频信息时出错: {ex.Message}");
        }
        // A missing video stream and any exception both give the localized placeholder.
        return ResourceDictionaryManager.GetResource("Resolution_None");
    }

    /// <summary>
    /// 获取画面或视频的缩略图
    /// </summary>
    /// <param name="filePath"></param>
    /// <returns></returns>
    public static string GetThumbnail(string filePath, TimeSpan timeSpan, int width = 360, int height = 360)
    {
        // A missing file or a path with no extension gives "", which callers can use to mean no
        // thumbnail.
        if (!FileHelper.IsExistFile(filePath)) return "";
        var format = Path.GetExtension(filePath);
        if (string.IsNullOrEmpty(format)) return "";
        format = format.ToLower();
        if (FileHelper.PictureTypes.Contains(format) || FileHelper.Gif.Contains(format))
        {
            // Images and videos share one cache folder. The name comes from GetMD5WithFilePath
            // plus ".jpg".
            var imagePath = CommonFolderHelper.GetMediasThumbnailPath(
                filePath.GetMD5WithFilePath() + ".jpg"); //取md5 标记文件

            if (File.Exists(imagePath))
            {
                return imagePath;
            }

            // WebP goes through the PNG-writing converter. Other images, GIF included, get an
            // orientation-corrected JPEG at quality 90.
            var isSuccess = format == ".webp"
                ? GenerateWebpThumbnail(filePath, imagePath, width, height)
                : GenerateImageThumbnailV2(filePath, imagePath, width, height);

            // If generation fails, the original image path is returned, so callers can still show
            // the full image.
            return isSuccess ? imagePath : filePath;
        }
        else if (FileHelper.VideoTypes.Contains(format))
        {
            // Videos use the same cache naming as images.
            var imagePath = CommonFolderHelper.GetMediasThumbnailPath(
                filePath.GetMD5WithFilePath() + ".jpg"); //取md5 标记文件

            if (File.Exists(imagePath))
            {
                return imagePath;
            }
            // Unlike images, a failed video thumbnail returns "" instead of the source path.
            return GenerateVideoThumbnail(filePath, imagePath, timeSpan, width, height);
        }
        else return "";
    }

    private static bool GenerateWebpThumbnail(string filePath, string imagePath, int width, int height)
    {
        // Success is judged by whether the output file exists, because the converter returns the
        // output path even when it fails.
        return File.Exists(ConvertWebPToCachePng(filePath, imagePath, width, height));
    }

    /// <summary>
    /// System.Drawing version of the thumbnail: landscape images get a fixed width, others a fixed
    /// height. It does not apply EXIF orientation.
    /// </summary>
    private static bool GenerateImageThumbnail(string inputPath, string outputPath, int width, int height)
    {
        if (!File.Exists(inputPath))
            return false;

        // 加载原始图像
        using (System.Drawing.Image originalImage = System.Drawing.Image.FromFile(inputPath))
        {
            // 计算保持宽高比的新尺寸
            double ratio = (double)originalImage.Width / originalImage.Height;

            // Exceptions from Image.FromFile are outside the try below and reach the caller.
            int newWidth = 0;
            int newHeight = 0;
            if (ratio > 1)
            {
                newWidth = width;
                newHeight = (int)(width / ratio);
            }
            else
            {
                newWidth = (int)(height * ratio);
                newHeight = height;
            }

            // 创建缩略图
            try
            {
                // High-quality bicubic drawing onto a new bitmap of the computed size, saved as
                // JPEG whatever outputPath's extension is.
                using (System.Drawing.Image thumbnail = new System.Drawing.Bitmap(newWidth, newHeight))
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(thumbnail))
                {
                    graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                    graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    graphics.DrawImage(originalImage, 0, 0, newWidth, newHeight);
                    // 保存缩略图
                    thumbnail.Save(outputPath, System.Drawing.Imaging.ImageFormat.Jpeg);
                }
                return true;
            }
            catch (Exception ex)
            {
                NLogHelper.LogError(LogModuleType.Utils, "GenerateGifThumbnail Failed！", ex);
            }
            return false;
        }
    }

    private static bool GenerateImageThumbnailV2(string inputPath, string outputPath, int width, int height)
    {
        if (!File.Exists(inputPath)) return false;

        try
        {
            // The same orientation handling as ResizeImage runs first, so the aspect ratio is
            // measured on the upright image.
            using var image = Image.Load(inputPath); // 使用ImageSharp加载图片

            int cacheWidth;
            int cacheHeight;
            // For example, a 4000×3000 photo tagged 6 is 3000×4000 after rotation, so the portrait
            // branch below gives 270×360.
            if (image.Metadata.ExifProfile != null &&
                image.Metadata.ExifProfile.GetValue(ExifTag.Orientation) is { } orientationTag) // 如果图片有exif方向，先正确旋转
            {
                switch (orientationTag.Value)
                {
                    case 2: // 水平翻转
                        image.Mutate(x => x.Flip(FlipMode.Horizontal));
                        break;
                    case 3: // 顺时针旋转180度
                        image.Mutate(x => x.Rotate(180));
                        break;
                    case 4: // 垂直翻转
                        image.Mutate(x => x.Flip(FlipMode.Vertical));
                        break;
                    case 5: // 水平翻转，顺时针旋转90度
                        image.Mutate(x => x.Rotate(90).Flip(FlipMode.Horizontal));
                        break;
                    case 6: // 顺时针旋转90度
                        image.Mutate(x => x.Rotate(90));
                        break;
                    case 7: // 水平翻转，顺时针旋转270度
                        image.Mutate(x => x.Rotate(270).Flip(FlipMode.Horizontal));
                        break;
                    case 8: // 顺时针旋转270度
                        image.Mutate(x => x.Rotate(270));
                        break;
                    default:
                        // 未知方向，保持原样
                        break;
                }

                image.Metadata.ExifProfile.RemoveValue(ExifTag.Orientation); // 清除EXIF标签
            }

            // 计算缩略图尺寸

            double ratio = (double)image.Width / image.Height;

            // Strictly wider images fix the width, for example 1600×900 into 360×360 gives
            // 360×202. Square and taller images fix the height.
            if (ratio > 1)
            {
                cacheWidth = width;
                cacheHeight = (int)(width / ratio);
            }
            else
            {
                cacheWidth = (int)(height * ratio);
                cacheHeight = height;
            }

            // Resizes to the computed size, which keeps the upright aspect ratio apart from
            // integer truncation.
            image.Mutate(x => x.Resize(cacheWidth, cacheHeight));

            image.Save(outputPath, new JpegEncoder
            {
                Quality = 90 // 压缩质量
            });
            return true;
        }
        catch (Exception ex)
        {
            NLogHelper.LogError(LogModuleType.Utils, "GenerateImageThumbnail Failed!", ex);
            return false;
        }
    }

    /// <summary>
    /// Extracts one frame with ffmpeg through MediaToolkit. Returns the thumbnail path only if the
    /// file was actually written, and otherwise "".
    /// </summary>
    private static string GenerateVideoThumbnail(string filePath, string imagePath, TimeSpan timeSpan, int width,
        int height)
    {
        if (!File.Exists(filePath))
        {
            return string.Empty;
        }
        var moviePath = filePath;
        var desPath = imagePath;

        using (var engine = new Engine())
        {
            // Videos longer than five seconds are captured at 5 s, and shorter ones at 0 s, so the
            // seek point never passes the end of the video.
            var screenshotTime = timeSpan.TotalSeconds > 5
                ? TimeSpan.FromSeconds(5)
                : TimeSpan.FromSeconds(0)
                ; // Capture screenshot at 5 seconds into the video

            try
            {
                // The scale filter with force_original_aspect_ratio=decrease fits the frame inside
                // width×height without stretching. Putting -ss after -i makes ffmpeg decode up to
                // that time before taking the frame.
                engine.CustomCommand(
                    $"-i \"{moviePath}\" -vf \"scale={width}:{height}:force_original_aspect_ratio=decrease\" -ss {screenshotTime.TotalSeconds} -vframes 1 \"{desPath}\"");
                // The engine's success is judged only by whether the output file exists.
                return FileHelper.IsExistFile(desPath) ? desPath : "";
            }
            catch (Exception ex)
            {
                NLogHelper.LogError(LogModuleType.Utils, "UpdateWidgetDurationAndthumb Failed！", ex);
            }
        }
        return "";
    }
}
