/*
 * Code-behind for a dialog derived from MaskWindow. It creates its own BrightnessMappingTableVM as
 * data context, takes the application's main window as owner and copies that window's size. The
 * view model ends the dialog by calling Confirm through CloseAction, and Confirm runs the caller's
 * ConfirmAction only when told there is data. The close button and a mouse-down on the grid close
 * the dialog without running ConfirmAction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.MonitorControl.ViewModel.ControlChildVM;

namespace Brireria.UI.MonitorControl.View.UserControlView.ControlChildView
{
    /// <summary>
    /// BrightnessMappingTableView.xaml 的交互逻辑
    /// </summary>
    public partial class BrightnessMappingTableView : MaskWindow
    {
        public Action ConfirmAction { get; set; }
        public BrightnessMappingTableVM BrightnessMappingTableVM { get; set; }

        public BrightnessMappingTableView()
        {
            InitializeComponent();
            this.BrightnessMappingTableVM = new BrightnessMappingTableVM();
            DataContext = BrightnessMappingTableVM;
            BrightnessMappingTableVM.CloseAction = Confirm;
            // The size is copied once from the main window's current ActualWidth and ActualHeight,
            // so a later resize of the main window does not change this dialog.
            this.Owner = Application.Current.MainWindow;
            this.Width = Application.Current.MainWindow.ActualWidth;
            this.Height = Application.Current.MainWindow.ActualHeight;
        }


        /// <summary>
        /// 窗口点击后移动
        /// </summary>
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
                this.ConfirmAction?.Invoke();
            }

            this.Close();
        }
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
