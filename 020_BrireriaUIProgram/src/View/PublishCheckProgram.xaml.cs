/*
 * Loads the publish check program view's XAML and adds no behaviour in code.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Program.View;

/// <summary>
/// PublishCheckProgram.xaml 的交互逻辑
/// </summary>
public partial class PublishCheckProgram : UserControl
{
    public PublishCheckProgram()
    {
        InitializeComponent();
    }
}
