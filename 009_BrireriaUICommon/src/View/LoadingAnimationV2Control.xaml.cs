/*
 * Code-behind for a second loading control; it only loads its markup in the constructor.
 */
using System.Windows.Controls;

namespace Brireria.UI.Common.View;

/// <summary>
/// LoadingAnimationV2Control.xaml 的交互逻辑
/// </summary>
public partial class LoadingAnimationV2Control : UserControl
{
    public LoadingAnimationV2Control()
    {
        InitializeComponent();
    }
}
