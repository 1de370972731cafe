/*
 * Shows the change-password window for one device. The constructor builds a
 * ChangePasswordViewModel from the device, binds it as DataContext, and sizes the window over the
 * main window. Each of the three text boxes asks the view model to revalidate its own field and
 * update the button on every change. Key and mouse handlers block copy, cut and paste shortcuts
 * and close the window.
 */
using Brireria.Base.Log;
using Brireria.UI.Device.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.Device.View
{
    /// <summary>
    /// ChangePasswordView.xaml 的交互逻辑
    /// </summary>
    public partial class ChangePasswordView : Common.ViewModel.MaskWindow
    {
        readonly ChangePasswordViewModel _currentViewModel;

        public ChangePasswordView(brireria.Core.Device.Model.Device.DeviceModel device)
        {
            InitializeComponent();
            _currentViewModel = new ChangePasswordViewModel(device);
            DataContext = _currentViewModel;
            Owner = Application.Current.MainWindow;
            // With no main window, the size falls back to 1080 by 1920; otherwise it copies the
            // main window's current rendered size.
            Width = Application.Current.MainWindow?.ActualWidth ?? 1080;
            Height = Application.Current.MainWindow?.ActualHeight ?? 1920;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        // 处理输入事件
        private void OldPasswordBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            _currentViewModel.ValidateColumnAndSetBtn("OldPassword");
        }

        private void NewPasswordBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            _currentViewModel.ValidateColumnAndSetBtn("NewPassword");
        }

        private void ConfirmPasswordBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            _currentViewModel.ValidateColumnAndSetBtn("ConfirmPassword");
        }

        /// <summary>
        /// Ctrl+C, Ctrl+X and Shift+Insert are marked handled before the box sees them, so those
        /// shortcuts do nothing in the password fields; other keys pass through.
        /// </summary>
        private void PasswordBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //ctrl+C	复制
            //shift+Insert	粘贴
            //ctrl+X	剪切
            if ((e.Key == Key.C && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) ||
                (e.Key == Key.Insert && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) ||
                (e.Key == Key.X && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
            {
                e.Handled = true;
            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A mouse press reaching this grid handler closes the window, like the close button.
            Close();
        }
    }
}
