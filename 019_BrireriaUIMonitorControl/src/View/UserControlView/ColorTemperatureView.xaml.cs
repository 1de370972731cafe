/*
 * Commits color temperature input to the ColorTemperatureVM in DataContext through SetColorTemp. A
 * numeric box commits on Enter or lost focus, and a slider commits on mouse release; nothing
 * happens when DataContext is not a ColorTemperatureVM.
 */
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Brireria.UI.Common.Component.Controls;

namespace Brireria.UI.MonitorControl.View.UserControlView
{
    /// <summary>
    /// 温度的交互逻辑
    /// </summary>
    public partial class ColorTemperatureView : UserControl
    {
        public ColorTemperatureView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 输入值的时候回车聚焦
        /// </summary>
        private void Numer_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // The lost-focus handler ignores its event args, so Enter reuses it with null.
                Numer_LostFocus(sender, null);
            }
        }

        /// <summary>
        /// 色温数字输入值
        /// </summary>
        private void Numer_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is ColorTemperatureVM vm && sender is NumericControl numeric)
            {
                // The int cast truncates, so a typed 6500.8 becomes 6500.
                vm.SetColorTemp((int)numeric.Value);
            }
        }

        /// <summary>
        /// 色温数字滑动值
        /// </summary>
        private void Slider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.DataContext is ColorTemperatureVM vm && sender is Slider slider)
            {
                vm.SetColorTemp((int)slider.Value);
            }
        }
    }
}
