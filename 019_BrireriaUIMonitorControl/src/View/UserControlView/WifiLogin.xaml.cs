/*
 * Code-behind for a password dialog derived from MaskWindow. The confirm button stays disabled
 * until the typed password is 8 to 64 characters long. Each password change checks the length
 * again, then either clears the error text and enables confirm, or shows a localized length
 * message and disables it. Copy and cut shortcuts are swallowed in the password box, and the close
 * button, the cancel handler and a mouse-down on the border all close the window.
 */
using Brireria.Base.Utils.Helper;
using Brireria.UI.Common.ViewModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Keyboard = System.Windows.Input.Keyboard;

namespace Brireria.UI.MonitorControl.View.UserControlView
{

    public partial class WifiLogin : MaskWindow
    {
        public WifiLogin()
        {
            InitializeComponent();
            // It starts disabled because no password has been typed yet, and only the password
            // handler below enables it.
            WifiLoginConfirm.IsEnabled = false;
        }

        /// <summary>
        /// 窗口点击后移动
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void OnCancel(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }


        #region 功能密码输入框
        /// <summary>
        /// 功能密码输入变化事件
        /// </summary>
        private void ConfirmPasswordBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The dot does not match a newline, so the pattern counts line-free characters: 7
            // characters fail, 8 and 64 pass, and 65 fails.
            if (ConfirmPasswordBox.Password != null && RegexHelper.IsTryMatch(ConfirmPasswordBox.Password, @"^.{8,64}$", RegexOptions.None))
            {
                ConfirmPasswordError.Text = "";
                this.WifiLoginConfirm.IsEnabled = true;
            }
            else
            {
                ConfirmPasswordError.Text = ResourceDictionaryManager.GetResource("ScreenCtl_WifiConfig_PWDLength");
                this.WifiLoginConfirm.IsEnabled = false;
            }
        }

        /// <summary>
        /// 屏蔽复制、剪切和粘贴功能
        /// </summary>
        private void ConfirmPasswordBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+C, Ctrl+X and Shift+Insert are marked handled during the preview pass, so the
            // password box never acts on them.
            if ((e.Key == Key.C && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) ||
                (e.Key == Key.Insert && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) ||
                (e.Key == Key.X && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
            {
                e.Handled = true;
            }
        }


        #endregion

        #region 旧远程界面代码
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
        #endregion

    }
}
