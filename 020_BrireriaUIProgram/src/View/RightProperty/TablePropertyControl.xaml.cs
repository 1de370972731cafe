/*
 * Code-behind for the table property panel, which loads its XAML and keeps the volume slider on
 * whole numbers.
 */
using System.Windows;
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace Brireria.UI.Program.View.RightProperty
{
    /// <summary>
    /// TablePropertyControl.xaml 的交互逻辑
    /// </summary>
    public partial class TablePropertyControl : UserControl
    {
        public TablePropertyControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 数值取整
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Always truncates VolumeSlider, whichever slider raised the event; 4.9 becomes 4, and
            // the re-raised event finds the value already whole.
            this.VolumeSlider.Value = (int)this.VolumeSlider.Value;
        }
    }
}
