/*
 * Picks the template for tree group items. A TreeGroupItemModel gets EditTemplate while IsEditing
 * is true and DefaultTemplate otherwise. Any other item falls back to the base selector.
 */
using System.Windows;
using System.Windows.Controls;
using Brireria.Bll.Model.Device;

namespace Brireria.UI.Device.View;

public class GroupTemplateSelector : DataTemplateSelector
{
	public DataTemplate EditTemplate { get; set; }

	public DataTemplate DefaultTemplate { get; set; }

	public override DataTemplate SelectTemplate(object item, DependencyObject container)
	{
		if (item is TreeGroupItemModel treeGroupItemModel)
		{
			if (!treeGroupItemModel.IsEditing)
			{
				return DefaultTemplate;
			}
			return EditTemplate;
		}
		return base.SelectTemplate(item, container);
	}
}
