/*
 * Loads the control's XAML-defined content and adds no logic of its own.
 */
using System.Windows.Controls;

namespace Brireria.UI.MonitorControl.View.UserControlView;

public partial class PowerView : UserControl
{
    public PowerView()
    {
        InitializeComponent();
    }
}
