/*
 * Builds a bordered tile that shows a preview of a file, its file name and its pixel size, all
 * worked out once in the constructor from the path. The file extension decides each branch. Image
 * files are decoded into a small thumbnail and measured with System.Drawing. Video files get a
 * packaged placeholder picture and a fixed notice text. Any other file gets no picture and an
 * empty size text.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Brireria.UI.Common.Component.Controls
{
    /// <summary>
    /// 用于显示媒体文件的自定义控件
    /// </summary>
    public class MediaItemControl : Border
    {
        public MediaItemControl(string filePath)
        {
            //控件样式
            this.BorderBrush = Brushes.Gray;
            this.BorderThickness = new Thickness(1);
            this.CornerRadius = new CornerRadius(5);
            this.Margin = new Thickness(5);
            this.Padding = new Thickness(5);
            // The order in which children are added fixes the layout from top to bottom:
            // thumbnail, then file name, then resolution.
            StackPanel stackPanel = new() { Orientation = Orientation.Vertical };
            Image image = new()
            {
                Source = GetThumbnail(filePath),
                Stretch = Stretch.Uniform
            };
            stackPanel.Children.Add(image);
            TextBlock textFileName = new()
            {
                Text = Path.GetFileName(filePath) // 文件名
            };
            stackPanel.Children.Add(textFileName);
            TextBlock textResolution = new()
            {
                Text = GetResolution(filePath) // 文件分辨率
            };
            stackPanel.Children.Add(textResolution);
            this.Child = stackPanel;
        }
        /// <summary>
        /// 获取缩略图
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private BitmapSource GetThumbnail(string filePath)
        {
            // new Uri needs an absolute path, so a relative path such as "a.jpg" throws
            // UriFormatException here and falls into the catch, which returns the generic
            // placeholder.
            try
            {
                if (IsImageFile(filePath))
                {
                    BitmapImage image = new();
                    image.BeginInit();
                    image.UriSource = new Uri(filePath);
                    // Only the width is set, so WPF decodes at 150 pixels wide and scales the
                    // height to keep the aspect ratio; a 3000x2000 photo is held as 150x100.
                    image.DecodePixelWidth = 150; // 设置缩略图大小
                    image.EndInit();
                    return image;
                }
                else if (IsVideoFile(filePath))
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/video_placeholder.png"));

                }
            }
            catch (Exception)
            {
                // 如果出现异常, 则返回占位符图
                return new BitmapImage(new Uri("pack://application:,,,/Resources/placeholder.png"));
            }
            // Reached for any extension that is neither an image nor a video, so the Image shows
            // nothing.
            return null;
        }
        /// <summary>
        /// 获取文件分辨率
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private string GetResolution(string filePath)
        {
            // Like GetThumbnail this catches load failures, so a missing or corrupt image file
            // yields an empty resolution text.
            if (IsImageFile(filePath))
            {
                try
                {
                    using System.Drawing.Bitmap bitmap = new(filePath);
                    // The using declaration disposes the bitmap when this returns, which releases
                    // the file; a 1920 by 1080 image yields "1920x1080".
                    return $"{bitmap.Width}x{bitmap.Height}";
                }
                catch (Exception)
                {
                    return "";
                }
            }
            else if (IsVideoFile(filePath))
            {
                // Videos get a fixed notice string in place of a measured size.
                return "暂不支持获取视频分辨率";
            }
            return "";
        }

        private bool IsImageFile(string filePath)
        {
            // Lowercasing makes the test case-insensitive, so ".JPG" matches; a path with no
            // extension gives an empty string and matches neither list.
            string extension = Path.GetExtension(filePath).ToLower();
            return extension == ".jpg" || extension == ".jpeg" || extension == ".png" || extension == ".bmp";
        }

        private bool IsVideoFile(string filePath)
        {
            string extension = Path.GetExtension(filePath).ToLower();
            return extension == ".mp4" || extension == ".avi" || extension == ".mov";
        }
    }
}
