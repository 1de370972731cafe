/*
 * A masked login window over the main window, whose logic lives in a HighLevelLoginViewModel that
 * receives this view and the page's authorization action. The view itself only closes the window,
 * blocks some clipboard keys in the password box and hides the error message once the password is
 * cleared.
 */
using Brireria.Base.FrameRouter.Attributes;
using Brireria.UI.Common.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using TextChangedEventArgs = System.Windows.Controls.TextChangedEventArgs;

namespace Brireria.UI.Common.View
{
    /// <summary>
    /// HighLevelLoginView.xaml 的交互逻辑
    /// </summary>
    public partial class HighLevelLoginView : MaskWindow
    {
        public HighLevelLoginView(IPageAuthAction authAction)
        {
            InitializeComponent();
            DataContext = new HighLevelLoginViewModel(this, authAction);
            this.Owner = Application.Current.MainWindow;
            // Reads the main window's size directly, so a null main window throws here.
            this.Width = Application.Current.MainWindow.ActualWidth;
            this.Height = Application.Current.MainWindow.ActualHeight;
        }



        private void Login_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void PasswordText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+C, Ctrl+X and Shift+Insert are marked handled, so the password box never
            // receives them.
            if ((e.Key == Key.C && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) ||
                (e.Key == Key.Insert && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) ||
                (e.Key == Key.X && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
            {
                e.Handled = true;
            }
        }

        private void PwdTextChange(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(PasswordText.Password))
            {
                // Hidden keeps the message's layout space, so the form does not shift.
                this.ErrorMessage.Visibility = Visibility.Hidden;
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog.
            this.DialogResult = false;
        }


        /// <summary>
        /// 点击遮罩关闭窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
