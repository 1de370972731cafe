/*
 * Code-behind for a WPF property panel that only loads its layout.
 */
using Brireria.UI.Program.ViewModel.RightProperty.Office;

using System.Windows.Controls;


namespace Brireria.UI.Program.View.RightProperty.Office
{
    /// <summary>
    /// WordPropertyControl.xaml 的交互逻辑
    /// </summary>
    public partial class WordPropertyControl : UserControl
    {
        public WordPropertyControl()
        {
            // Builds the elements declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
