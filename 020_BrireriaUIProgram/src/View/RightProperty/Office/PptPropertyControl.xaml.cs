/*
 * Code-behind for a WPF property panel that only loads its XAML layout.
 */
using Brireria.UI.Common.Component.Controls;
using Brireria.UI.Program.ViewModel.RightProperty.Office;

using System.Windows.Controls;


namespace Brireria.UI.Program.View.RightProperty.Office
{
    /// <summary>
    /// PptPropertyControl.xaml 的交互逻辑
    /// </summary>
    public partial class PptPropertyControl : UserControl
    {
        public PptPropertyControl()
        {
            // Creates the elements declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
