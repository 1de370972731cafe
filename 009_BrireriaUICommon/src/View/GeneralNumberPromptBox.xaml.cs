/*
 * A number prompt window bound to a new GeneralNumberPromptBoxViewModel; it closes from its close
 * button.
 */
using Brireria.UI.Common.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Brireria.UI.Common.View
{
    /// <summary>
    /// GeneralNumberPromptBox.xaml 的交互逻辑
    /// </summary>
    public partial class GeneralNumberPromptBox : Window
    {
        public GeneralNumberPromptBox(Window owner = null)
        {
            InitializeComponent();
            // Without an owner, the window keeps its markup size and resize mode; with one, it
            // becomes resizable and copies the owner's current size.
            if (owner != null)
            {
                Owner = owner;
                ResizeMode = ResizeMode.CanResize;
                Width = owner.ActualWidth;
                Height = owner.ActualHeight;
            }
            DataContext = new GeneralNumberPromptBoxViewModel();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
