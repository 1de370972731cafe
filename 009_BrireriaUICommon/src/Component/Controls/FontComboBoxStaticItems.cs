using Brireria.Base.Uitls.Models;

namespace Brireria.UI.Common.Component.Controls;

/// <summary>
/// Base of the entries of the font combo box that are not fonts. Visibility is bound by the item
/// container style, which collapses the row while it is false.
/// </summary>
public abstract class FontComboBoxStaticItem : ViewModelBase, IFontComboBoxStaticItem
{
    private bool _visibility = true;

    public bool IsSelectable => false;

    public bool Visibility
    {
        get => _visibility;
        set => SetProperty(ref _visibility, value);
    }
}

/// <summary>
/// 最近使用字体的标题项
/// </summary>
public class FontRecentHeaderItem : FontComboBoxStaticItem
{
}

/// <summary>
/// 最近使用字体与全部字体之间的分隔线
/// </summary>
public class FontSectionDividerItem : FontComboBoxStaticItem
{
}

/// <summary>
/// 全部字体的标题项
/// </summary>
public class FontAllHeaderItem : FontComboBoxStaticItem
{
}
