/*
 * Code-behind for a WPF property panel: it loads its XAML layout and keeps its volume slider on
 * whole numbers.
 */
using Brireria.UI.Common;
using Brireria.UI.Common.Component.Controls;
using Brireria.UI.Program.ViewModel;
using Brireria.UI.Program.ViewModel.RightProperty.Office;

using System.Windows;
using System.Windows.Controls;


namespace Brireria.UI.Program.View.RightProperty.Office
{
    /// <summary>
    /// ExcelPropertyControl.xaml 的交互逻辑
    /// </summary>
    public partial class ExcelPropertyControl : UserControl
    {
        public ExcelPropertyControl()
        {
            InitializeComponent();
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The cast truncates toward zero, so 3.7 becomes 3. The new Value fires ValueChanged
            // again, but that pass changes nothing.
            this.VolumeSlider.Value = (int)this.VolumeSlider.Value;
        }
    }
}
