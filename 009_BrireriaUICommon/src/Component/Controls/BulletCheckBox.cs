using System.Windows.Controls;

namespace Brireria.UI.Common.Component.Controls;

/// <summary>
/// Switch-style check box; its look comes from the style.
/// </summary>
public class BulletCheckBox : CheckBox
{
}
