/*
 * A user control whose code-behind only loads its XAML markup.
 */
using Brireria.UI.Device.ViewModel.Configuration;
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Device.View.Configuration;

/// <summary>
/// UpgradeUC.xaml 的互動邏輯
/// </summary>
public partial class UpgradeUC : UserControl
{
    public UpgradeUC()
    {
        this.InitializeComponent();
    }
}
