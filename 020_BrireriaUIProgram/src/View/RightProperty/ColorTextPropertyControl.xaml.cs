using System.Windows;
using System.Windows.Controls;
using Brireria.UI.Program.ViewModel.RightProperty.ColorText;

namespace Brireria.UI.Program.View.RightProperty
{
    /// <summary>
    /// ColorTextPropertyControl.xaml 的交互逻辑
    /// </summary>
    public partial class ColorTextPropertyControl : UserControl
    {
        /// <summary>
        /// Builds the colorful text property panel; its view model is set as DataContext by RightPropertyControlManager.
        /// </summary>
        public ColorTextPropertyControl()
        {
            InitializeComponent();
        }

        private void ColorRadio_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as ColorTextPropertyControlViewModel)?.SwitchTextStyleColor();
        }

        private void PictureRadio_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as ColorTextPropertyControlViewModel)?.SwitchTextStyleBackground();
        }
    }
}
