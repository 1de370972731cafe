/*
 * Shows device details through AboutScreenViewModel, which InjectViewModel names for this page.
 * The copy buttons pass the text shown in ProductSN or IpTextBlock to CopyString. CopyString
 * writes that text to the clipboard on the application dispatcher, logs any failure, and then
 * shows a result notice through ResultBox.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;

namespace Brireria.UI.MonitorControl.View.UserControlView.ControlChildView
{
    using Brireria.Base.FrameRouter.Attributes;
    using Brireria.Base.Log;
    using Brireria.Base.Utils.Helper;
    using Brireria.UI.Common.Component.Lifecycle;
    using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
    using System.Windows.Controls;
    using System.Windows.Threading;

    /// <summary>
    /// AboutScreenPage.xaml 的交互逻辑
    /// </summary>
    [InjectViewModel(typeof(AboutScreenViewModel))]
    public partial class AboutScreenPage : LifecycleUserControl
    {
        public AboutScreenPage()
        {
            InitializeComponent();
        }

        private void Hyperlink_RetryDetection(object sender, RequestNavigateEventArgs e)
        {
        }

        /// <summary>
        /// 复制到剪贴板
        /// </summary>
        private void CopyString(string value)
        {
            try
            {
                // Invoke runs the write synchronously on the UI thread, because WPF clipboard
                // access needs the STA thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Empty or null text skips the clipboard write, so an unset field never clears
                    // what the clipboard already holds.
                    if (!string.IsNullOrEmpty(value))
                    {
                        Clipboard.SetText(value);
                    }
                });
            }
            catch (Exception ex)
            {
                // Clipboard.SetText can throw when another process holds the clipboard; the error
                // is logged instead of escaping the click handler.
                NLogHelper.LogError("复制到剪贴板失败" + ex.ToString());
            }
            finally
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ScreenCtl_CopyClipboard"), ResultType.Success);
                NLogHelper.LogError("复制到剪贴板");
            }
        }

        /// <summary>
        /// 产品编号复制
        /// </summary>
        private void ProductSNAssignValue_Click(object sender, RoutedEventArgs e)
        {
            CopyString(ProductSN.Text);
        }

        /// <summary>
        /// IP地址复制
        /// </summary>
        private void IpAssignValue_Click(object sender, RoutedEventArgs e)
        {
            CopyString(IpTextBlock.Text);
        }
    }
}
