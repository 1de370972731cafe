using System.Windows.Controls;
using Brireria.UI.Program.ViewModel;

namespace Brireria.UI.Program.View;

/// <summary>
/// 节目编辑控件（单例），DataContext 为 PlayListEditViewModel
/// </summary>
public class PlayListEdit : UserControl
{
    public static PlayListEdit Instance { get; } = new PlayListEdit();

    private PlayListEdit()
    {
        // The layout-border and preview hooks have no surface to draw on in this plain view.
        DataContext = new PlayListEditViewModel((border, isAdd) => { }, () => { });
    }
}
