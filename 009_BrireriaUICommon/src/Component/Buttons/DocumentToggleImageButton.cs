using System.Windows.Controls.Primitives;

namespace Brireria.UI.Common.Component.Buttons;

/// <summary>
/// 文档列表中的一项文档按钮
/// </summary>
public class DocumentToggleImageButton : ToggleButton
{
}
