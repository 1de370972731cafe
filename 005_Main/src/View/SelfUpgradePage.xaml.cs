/*
 * Constructs the self-upgrade page, loading only its XAML-defined layout with no extra logic.
 */
using System.Windows.Controls;


namespace Main.View
{
    /// <summary>
    /// SelfUpgradePage.xaml 的交互逻辑
    /// </summary>
    public partial class SelfUpgradePage : Page
    {
        public SelfUpgradePage()
        {
            InitializeComponent();
        }
    }
}
