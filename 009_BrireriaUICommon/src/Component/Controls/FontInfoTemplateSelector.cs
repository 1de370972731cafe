using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Common.Component.Controls;

/// <summary>
/// Picks the item template of the font combo box by item type: the DataTemplate found under the
/// key "{type name}Template" in the resources of ResourceOwner (the theme of the owning control).
/// Without an owner or such a resource the default template is used.
/// </summary>
public class FontInfoTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// 用于查找主题资源的控件
    /// </summary>
    public FrameworkElement ResourceOwner { get; set; }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        if (item != null && ResourceOwner?.TryFindResource(item.GetType().Name + "Template") is DataTemplate template)
        {
            return template;
        }
        return base.SelectTemplate(item, container);
    }
}
