/*
 * Code-behind for a WPF video property panel that keeps its volume slider on whole numbers.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Program.View.RightProperty
{
    /// <summary>
    /// VideoPropertyControl.xaml 的交互逻辑
    /// </summary>
    public partial class VideoPropertyControl : UserControl
    {
        public VideoPropertyControl()
        {
            InitializeComponent();
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // This runs for whichever slider raised the event, but it always truncates
            // VolumeSlider, so 55.9 becomes 55.
            VolumeSlider.Value = (int)VolumeSlider.Value;
        }
    }
}
