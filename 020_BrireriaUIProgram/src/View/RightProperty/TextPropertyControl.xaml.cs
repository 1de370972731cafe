/*
 * Code-behind for a WPF text property panel. After the XAML layout loads, its slider handlers snap
 * rolling speed, skew, line spacing and word spacing to whole numbers. Each handler changes the
 * slider it names in code, not the sender.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Program.View.RightProperty
{
    /// <summary>
    /// TextPropertyControl.xaml 的交互逻辑
    /// </summary>
    public partial class TextPropertyControl : UserControl
    {
        public TextPropertyControl()
        {
            InitializeComponent();
        }

        private void WatermarkTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void SpeedPixelSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // This handler ignores sender and always truncates RollingSpeedPixel. If it is wired
            // to another slider, it still changes this one.
            RollingSpeedPixel.Value = (int)RollingSpeedPixel.Value;
        }

        private void SpeedLevelSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            RollingSpeedLevel.Value = (int)RollingSpeedLevel.Value;
        }

        private void SkewSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The cast truncates toward zero, so -4.6 becomes -4, not -5. The reassignment raises
            // ValueChanged once more, and that pass changes nothing.
            SkewSlider.Value = (int)SkewSlider.Value;
        }

        private void LineSpaceSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            LineSpaceSlider.Value = (int)LineSpaceSlider.Value;
        }

        private void WordSpaceSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            WordSpaceSlider.Value = (int)WordSpaceSlider.Value;
        }

        private void StaticFontSize_check(object sender, RoutedEventArgs e)
        {

        }

        private void AutoFontSize_check(object sender, RoutedEventArgs e)
        {

        }
    }
}
