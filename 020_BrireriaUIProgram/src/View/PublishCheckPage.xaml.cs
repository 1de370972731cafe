/*
 * Loads the publish check page's XAML layout. The code-behind adds no logic and sets no data
 * context of its own.
 */
using Config;
using Brireria.Core.Program.ProgramCheck.Models;
using Brireria.UI.Program.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Program.View;

/// <summary>
/// PublishCheckPage.xaml 的交互逻辑
/// </summary>
public partial class PublishCheckPage : UserControl
{
    public PublishCheckPage()
    {
        InitializeComponent();
    }
}
