/*
 * A window that shows one device screenshot, sized and placed over the main window, draggable,
 * with buttons to close it or save the image. Saving takes the ScreenShot from the
 * ScreenShotViewModel, asks the user for a folder and builds a file name from the device SN and
 * the screenshot time. It then encodes the BitmapImage, writes the file, and reports success or
 * failure through ResultBox and the log.
 */
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device;
using Brireria.UI.Common.Component.Buttons;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.ViewModel;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Brireria.UI.Common.View
{
    /// <summary>
    /// ScreenShotWindows.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenShotWindows : MaskWindow
    {
        public ScreenShotWindows()
        {
            InitializeComponent();
            // Copies the main window's size and position once, at construction, so
            // Application.Current.MainWindow must exist; later moves of the main window are not
            // followed.
            this.Width = Application.Current.MainWindow.ActualWidth;
            this.Height = Application.Current.MainWindow.ActualHeight;
            this.Left = Application.Current.MainWindow.Left;
            this.Top = Application.Current.MainWindow.Top;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            SaveScreenShot();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws InvalidOperationException unless the left button is down, hence the
            // check first.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void SaveScreenShot()
        {
            ScreenShotViewModel viewModel = this.DataContext as ScreenShotViewModel;
            // A missing view model, screenshot or image all end here with an error message, before
            // any dialog opens.
            if (viewModel?.ScreenShot?.Image == null)
            {
                // 截图数据为空，记录警告并显示错误消息
                Brireria.Base.Log.NLogHelper.LogWarn(Brireria.Base.Log.LogModuleType.UI, "尝试保存截图但没有可用的截图数据");
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_SaveFailed"), ResultType.Error);
                return;
            }

            using (var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                folderBrowserDialog.Description = ResourceDictionaryManager.GetResource("UDiskPlay_SelectSavePath");
                folderBrowserDialog.ShowNewFolderButton = true;

                // If the dialog is cancelled or closed, nothing is saved and no message is shown.
                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        // 生成文件名：监视器序列号_时间
                        string fileName = GenerateFileName(viewModel.ScreenShot);
                        // Example: the folder D:\Shots and the name ABC_20000101_120000.jpg
                        // combine to D:\Shots\ABC_20000101_120000.jpg.
                        string fullPath = System.IO.Path.Combine(folderBrowserDialog.SelectedPath, fileName);

                        Brireria.Base.Log.NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.UI, $"开始保存截图到路径: {fullPath}");

                        // Encoding and file errors thrown here are caught below and reported as a
                        // save failure.
                        SaveImageToFile(viewModel.ScreenShot.Image, fullPath);

                        Brireria.Base.Log.NLogHelper.LogInfo(Brireria.Base.Log.LogModuleType.UI, $"截图保存成功: {fullPath}");
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_SaveSuccess"), ResultType.Success);
                    }
                    catch (Exception ex)
                    {
                        Brireria.Base.Log.NLogHelper.LogError(Brireria.Base.Log.LogModuleType.UI, $"截图保存失败: {ex.Message}", ex);
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_SaveFailed"), ResultType.Error);
                    }
                }
            }
        }

        private static string GenerateFileName(DeviceModelScreenShotInfo screenShot)
        {
            if (screenShot == null)
                return "ScreenShot.jpg";

            // 格式：监视器SN_时间
            string deviceSn = screenShot.Sn ?? "Unknown";
            // When ScreenShotTime is null, the current local time is used instead; a screenshot
            // with no SN and no time is saved as "Unknown_" plus the current time in
            // yyyyMMdd_HHmmss, then ".jpg".
            string timestamp = screenShot.ScreenShotTime?.ToString("yyyyMMdd_HHmmss") ?? DateTime.Now.ToString("yyyyMMdd_HHmmss");

            return $"{deviceSn}_{timestamp}.jpg";
        }

        private static void SaveImageToFile(BitmapImage bitmapImage, string filePath)
        {
            BitmapEncoder encoder;

            // 根据文件扩展名选择编码器
            string extension = System.IO.Path.GetExtension(filePath).ToLower();
            // Names from GenerateFileName always end in .jpg, so saving from this window always
            // takes the JPEG branch at quality 90.
            if (extension == ".png")
            {
                encoder = new PngBitmapEncoder();
            }
            else
            {
                // 默认使用JPEG格式，可以调整质量
                encoder = new JpegBitmapEncoder() { QualityLevel = 90 };
            }

            encoder.Frames.Add(BitmapFrame.Create(bitmapImage));

            // FileMode.Create overwrites an existing file of the same name, such as a second save
            // of the same screenshot.
            using (var stream = new System.IO.FileStream(filePath, System.IO.FileMode.Create))
            {
                encoder.Save(stream);
            }
        }
    }
}
