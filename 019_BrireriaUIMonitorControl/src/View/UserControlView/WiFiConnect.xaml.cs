/*
 * Dialog for entering a Wi-Fi SSID and password. The confirm button is enabled only when the SSID
 * has 1 to 64 characters and the password passes the 8-to-64-character check. Each text handler
 * updates its own localized error message. Copy and cut shortcuts are blocked in the boxes, and
 * the close button, cancel and a border click all close the window.
 */
using Brireria.Base.Utils.Helper;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.View.UserControlView
{
    /// <summary>
    /// WiFiConnect.xaml 的交互逻辑
    /// </summary>
    public partial class WiFiConnect : MaskWindow
    {
        public WiFiConnect()
        {
            InitializeComponent();
            // The button stays disabled until a text handler finds both fields valid.
            this.WifiLoginConfirm.IsEnabled = false;
        }

        void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Swallows Ctrl+C, Ctrl+X and Shift+Insert, so the box never receives these key
            // combinations.
            if ((e.Key == Key.C && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) ||
                (e.Key == Key.Insert && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) ||
                (e.Key == Key.X && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
            {
                e.Handled = true;
            }
        }
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // There are three outcomes. If both fields are valid, the button is enabled. If only
            // the SSID is valid, the SSID error is cleared but the button stays disabled, and the
            // password error is left to the password handler. Otherwise, the SSID error is shown.
            // For example, SSID "Office" with a 7-character password takes the middle branch.
            if (this.SSIDBox.Text != null && this.SSIDBox.Text.Length > 0 && this.SSIDBox.Text.Length <= 64 
                && ConfirmPasswordBox.Password!=null && RegexHelper.IsTryMatch(ConfirmPasswordBox.Password, "^.{8,64}$"))
            {
                ConfirmSSIDError.Text = "";
                WifiLoginConfirm.IsEnabled = true;
            }
            else if (this.SSIDBox.Text != null && this.SSIDBox.Text.Length > 0 && this.SSIDBox.Text.Length <= 64)
            {
             
                ConfirmSSIDError.Text = "";
                WifiLoginConfirm.IsEnabled = false;
            }
            else
            {
                ConfirmSSIDError.Text = ResourceDictionaryManager.GetResource("ScreenCtl_WifiConfig_NameisNull");
                WifiLoginConfirm.IsEnabled = false;
            }
        }
        private void ConfirmPasswordBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This handler tests the password by length rather than with the pattern. In its
            // middle branch the password is valid but the SSID is not: the password error is
            // cleared and the button stays disabled.
            if (this.SSIDBox.Text != null && this.SSIDBox.Text.Length > 0 && this.SSIDBox.Text.Length <= 64 
                && ConfirmPasswordBox.Password!=null && ConfirmPasswordBox.Password.Length >= 8 && ConfirmPasswordBox.Password.Length <= 64)
            {
                ConfirmPasswordError.Text = "";
                WifiLoginConfirm.IsEnabled = true;
            }
            else if(ConfirmPasswordBox.Password != null && RegexHelper.IsTryMatch(ConfirmPasswordBox.Password, "^.{8,64}$"))
            {
                ConfirmPasswordError.Text = "";
                WifiLoginConfirm.IsEnabled = false;
            }
            else
            {
                ConfirmPasswordError.Text = ResourceDictionaryManager.GetResource("ScreenCtl_WifiConfig_PWDLength");
                WifiLoginConfirm.IsEnabled = false;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Shows the requirement messages at load time for fields that start out invalid,
            // before the user types anything.
            if (ConfirmPasswordBox.Password == null || !RegexHelper.IsTryMatch(ConfirmPasswordBox.Password, "^.{8,64}$"))
            {
                ConfirmPasswordError.Text = ResourceDictionaryManager.GetResource("ScreenCtl_WifiConfig_PWDLength");
            }
            if (this.SSIDBox.Text == null || !(this.SSIDBox.Text.Length > 0 && this.SSIDBox.Text.Length <= 64))
            {
                ConfirmSSIDError.Text = ResourceDictionaryManager.GetResource("ScreenCtl_WifiConfig_NameisNull");
            }
        }

        /// <summary>
        /// A closed dialog lets go of the subscriptions its model took.
        /// </summary>
        private void Window_Closed(object sender, System.EventArgs e)
        {
            (this.DataContext as WiFiConnectVM)?.Dispose();
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click on the border closes the dialog, just like cancel.
            this.Close();
        }
    }
}
