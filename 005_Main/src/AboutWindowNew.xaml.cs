/*
 * Shows the about dialog, filling its text blocks from localized resources and centring it
 * vertically on the main window. The link opens the address held in the link text, and
 * Ctrl+I/W/E/D switches the log level. Five quick left-button releases toggle automatic
 * screenshots, using two fields that track a burst of clicks. The toggled value is written both to
 * the in-memory app config and to CommonConfigSp, so the two stay in step.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Config;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Core.CommonConfig.Config;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;

namespace Main
{
    /// <summary>
    /// Interaction logic for AboutWindowNew.xaml
    /// </summary>
    public partial class AboutWindowNew : Window
    {
        /// <summary>
        /// Start of the current 3-second click window. It is set at construction and reset only
        /// when a gap of 3 s or more starts a new burst, so clicks soon after opening count from
        /// construction time.
        /// </summary>
        private DateTime _lastClickTime = DateTime.Now;
        /// <summary>
        /// One more than the number of releases already counted in this burst. Releases 1 to 4
        /// raise it from 1 to 5, and the fifth release sees 5 and toggles.
        /// </summary>
        private int _clickCount = 1;
        public AboutWindowNew()
        {
            InitializeComponent();

            this.Owner = Application.Current.MainWindow;

            AppName.Text = ResourceDictionaryManager.GetResource("AppName") == ResourceDictionaryManager.GetResource("Default_Tips") ? "" : ResourceDictionaryManager.GetResource("AppName");
            RetryLink.Text = ResourceDictionaryManager.GetResource("MainAbout_link") == ResourceDictionaryManager.GetResource("Default_Tips") ? "" : ResourceDictionaryManager.GetResource("MainAbout_link");
            CopyrightText.Text = string.Format(ResourceDictionaryManager.GetResource("MainAbout_copyright"), DateTime.Now.Year) == ResourceDictionaryManager.GetResource("Default_Tips") ? "" : string.Format(ResourceDictionaryManager.GetResource("MainAbout_copyright"), DateTime.Now.Year);
            VersionText.Text = string.Format(ResourceDictionaryManager.GetResource("MainAbout_version"), CommonAppConfig.VersionName) == ResourceDictionaryManager.GetResource("Default_Tips") ? "" : string.Format(ResourceDictionaryManager.GetResource("MainAbout_version"), CommonAppConfig.VersionName);
            ConnectNum.Text = ResourceDictionaryManager.GetResource("ConnectNum") == ResourceDictionaryManager.GetResource("Default_Tips") ? "" : ResourceDictionaryManager.GetResource("ConnectNum");

            this.Loaded += (s, e) =>
            {
                if (this.Owner != null)
                {
                    // Only the vertical position is computed here. For example, an owner at top
                    // 100 with height 800 and a 400-high dialog gives 100 + 400 - 200 = 300.
                    this.Top = this.Owner.Top + this.Owner.Height / 2 - this.Height / 2;
                }
                else
                {
                    this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
            };
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Hyperlink_RetryDetection(object sender, RequestNavigateEventArgs e)
        {
            // The address comes from the link's displayed text, not from e.Uri, so the resource
            // string shown is what gets launched.
            string url = RetryLink.Text; // 链接地址
            try
            {
                // 启动默认浏览器打开链接
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // Only a Win32Exception with this exact error code shows the warning. Other
                // Win32Exception codes produce neither a message nor a log entry.
                if (ex.ErrorCode == unchecked((int)0x80004005))
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("About_ViplexExpress"), ResultType.Warning);
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("无法打开链接: " + ex.Message);
            }

            // Marks the navigation handled so the Hyperlink does not also navigate on its own.
            e.Handled = true;
        }

        private void AboutWindowNew_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!e.IsRepeat && e.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                switch (e.Key)
                {
                    case Key.I:
                        NLogHelper.SetLogLevel(NLogDevel.INFO);
                        ResultBox.Instance.ShowResult("Info", ResultType.Success);
                        break;
                    case Key.W:
                        NLogHelper.SetLogLevel(NLogDevel.WARN);
                        ResultBox.Instance.ShowResult("Warn", ResultType.Success);
                        break;
                    case Key.E:
                        NLogHelper.SetLogLevel(NLogDevel.ERROR);
                        ResultBox.Instance.ShowResult("Error", ResultType.Success);
                        break;
                    case Key.D:
                        NLogHelper.SetLogLevel(NLogDevel.DEBUG);
                        ResultBox.Instance.ShowResult("Debug", ResultType.Success);
                        break;
                }
            }
        }

        private void UIElement_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (DateTime.Now - _lastClickTime >= TimeSpan.FromSeconds(3))
            {
                _clickCount = 1;
                _lastClickTime = DateTime.Now;
            }

            // After a reset the count is 1, so this branch is reached only on the fifth release
            // inside one window. The count then restarts, so the next toggle needs another five
            // releases.
            if (_clickCount >= 5)
            {
                if (DateTime.Now - _lastClickTime < TimeSpan.FromSeconds(3))
                {
                    Config.CommonAppConfig.UpdateAutoScreenShot(!Config.CommonAppConfig.IsAutoScreenShot);
                    CommonConfigSp.GetInstance().UpdateAutoScreenShot(Config.CommonAppConfig.IsAutoScreenShot);

                    NLogHelper.LogInfo("自动截图已切换为："+ Config.CommonAppConfig.IsAutoScreenShot);
                    ResultBox.Instance.ShowResult(Config.CommonAppConfig.IsAutoScreenShot?"Open":"Close", ResultType.Success);
                }

                _clickCount = 1;
                _lastClickTime = DateTime.Now;
            }
            else
            {
                _clickCount++;
            }
        }
    }
}
