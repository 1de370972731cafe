/*
 * Code-behind for a dialog that edits the custom width and height of the input source held by an
 * InputSourceControlVM in its DataContext. Confirm gives the view model a callback that closes
 * this window and then calls SetCustomizeBase(false), so the view model can close the dialog
 * through that callback. The close button and a click on the grid close the window directly. When
 * the width or height field loses focus, its value is rounded down to an even number.
 */
using Brireria.UI.Common.ViewModel;
using Brireria.UI.MonitorControl.ViewModel.ControlChildVM;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.View.UserControlView.ControlChildView
{
    /// <summary>
    /// 播放窗口设置
    /// </summary>
    public partial class PlayWindowConfigSettingWindow : MaskWindow
    {
        public PlayWindowConfigSettingWindow()
        {
            InitializeComponent();
        }
        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            // If the DataContext is not an InputSourceControlVM, confirming does nothing and the
            // window stays open.
            if (this.DataContext is InputSourceControlVM inputSourceControlVM)
            {
                // The callback is assigned first so that it is already in place when
                // SetCustomizeBase runs.
                inputSourceControlVM.InputSourceInfo.CloseDialogAction = OnCloseDialogAction;
                inputSourceControlVM.InputSourceInfo.SetCustomizeBase(false);

            }
        }
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            OnCloseDialogAction();
        }

        private void OnCloseDialogAction()
        {
            this.Close();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            (sender as UIElement).Focus();
            this.Close();
        }

        private void InputSourceInfo_WidthLostFocus(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is InputSourceControlVM inputSourceControlVM)
            {
                // The even value is written back to the view model, so the bound field shows the
                // corrected width.
                inputSourceControlVM.InputSourceInfo.CustomerWidth = CheckEvenNumber(inputSourceControlVM.InputSourceInfo.CustomerWidth);
            }
        }

        private void InputSourceInfo_HeightLostFocus(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is InputSourceControlVM inputSourceControlVM)
            {
                inputSourceControlVM.InputSourceInfo.CustomerHeight = CheckEvenNumber(inputSourceControlVM.InputSourceInfo.CustomerHeight);
            }
        }

        /// <summary>
        /// 校验偶数
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        private static int CheckEvenNumber(int number)
        {
            // Odd values move down to the next even number, for example 1921 becomes 1920. In C#,
            // -3 % 2 is -1, so -3 becomes -4.
            if (number % 2 == 0)
                return number; // 如果 number 是偶数，直接返回 number
            else
                return number - 1; // 如果 number 是奇数，返回 number - 1

        }
    }
}
