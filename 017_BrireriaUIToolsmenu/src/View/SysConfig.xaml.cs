/*
 * Settings window code-behind that runs the view model's Loaded command once the window is shown,
 * closes and drags like the other dialogs, and keeps the confirm button disabled unless at least
 * one of the two checkboxes is ticked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Brireria.UI.Toolsmenu.ViewModel;

namespace  Brireria.UI.Toolsmenu.View
{
    public partial class SysConfig
    {
        /// <summary>
        /// Read once, right after InitializeComponent, so a DataContext assigned later is not
        /// picked up here.
        /// </summary>
        private SysLogSettingViewModel currentViewModel;
        public SysConfig()
        {
            InitializeComponent();
            currentViewModel = DataContext as SysLogSettingViewModel;
            // The settings are read back once the window is shown.
            Loaded += (_, _) => currentViewModel?.Loaded.Execute(this);
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// DragMove is called only while the left button is down, because WPF's DragMove requires
        /// it to be pressed.
        /// </summary>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Checked and Unchecked both re-evaluate the button: it is disabled with both flags false
        /// and enabled with either flag true.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (!currentViewModel.IsAndroidChecked && !currentViewModel.IsKernalChecked)
            {
                ConfirmButton.IsEnabled = false;
            }
            else
            {
                ConfirmButton.IsEnabled = true;
            }
        }
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!currentViewModel.IsAndroidChecked && !currentViewModel.IsKernalChecked)
            {
                ConfirmButton.IsEnabled = false;
            }
            else
            {
                ConfirmButton.IsEnabled = true;
            }
        }
    }
}
