/*
 * Masked dialog that creates its own brightness view model and sizes itself to the main window.
 * The view model reports completion through ClosedAction, routed to Confirm, which invokes
 * ConfirmAction only when data was reported and then closes. The close button and clicks on the
 * backdrop close without invoking it.
 */
using Brireria.UI.MonitorControl.ViewModel.ControlChildVM;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.View.UserControlView.ControlChildView
{
    /// <summary>
    /// TimeBrightnessSetView.xaml 的交互逻辑
    /// </summary>
    public partial class TimeBrightnessSetView : Brireria.UI.Common.ViewModel.MaskWindow
    {
        private TimeBrightnessSetVM TimeBrightnessSetVM { get; set; }

        /// <summary>
        /// Set by the caller before showing; invoked only from Confirm when isAnyData is true.
        /// </summary>
        public System.Action? ConfirmAction;
        public TimeBrightnessSetView()
        {
            InitializeComponent();
            this.TimeBrightnessSetVM = new TimeBrightnessSetVM();
            this.TimeBrightnessSetVM.ClosedAction = Confirm;
            this.DataContext = this.TimeBrightnessSetVM;

            // Owner and size are read from the main window once, at construction, so it must
            // already exist; later resizes are not followed.
            this.Owner = Application.Current.MainWindow;
            
            this.Width = Application.Current.MainWindow.ActualWidth;
            this.Height = Application.Current.MainWindow.ActualHeight;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }


        public void Confirm(bool isAnyData)
        {
            if (isAnyData)
            {
                ConfirmAction?.Invoke();
            }
            this.Close();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //透明的画布层用于点击空白区域关闭窗口
            this.Close();
        }
    }
}
