using Brireria.UI.Common.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Common.View
{
    /// <summary>
    /// GeneralListPromptBox.xaml 的交互逻辑
    /// </summary>
    public partial class GeneralListPromptBox : Window
    {
        public GeneralListPromptBox()
        {
            InitializeComponent();
            this.DataContext = new GeneralPromptBoxViewModel(null);
            this.Owner = Application.Current.MainWindow;
            this.ResizeMode = ResizeMode.CanResize;
            // Reads the main window's size directly, so Application.Current.MainWindow must be set before
            // this prompt is built.
            this.Width = Application.Current.MainWindow.ActualWidth;
            this.Height = Application.Current.MainWindow.ActualHeight;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
