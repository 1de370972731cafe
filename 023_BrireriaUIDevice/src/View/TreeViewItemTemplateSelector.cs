using Brireria.Bll.Model.Device;
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Device.View
{
    public class TreeViewItemTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// 群组的模板
        /// </summary>
        public DataTemplate GroupTemplate { get; set; }

        /// <summary>
        /// 设备的模板
        /// </summary>
        public DataTemplate DeviceTemplate { get; set; }

        /// <summary>
        /// TreeItemModel items get GroupTemplate when IsGroup is true and DeviceTemplate otherwise.
        /// Any other item falls back to the base selector's behaviour. Either template property may
        /// be unset, in which case that item gets no template from here.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var md = item as TreeItemModel;

            if (md is not null)
            {
                return md.IsGroup ? this.GroupTemplate : this.DeviceTemplate;
            }

            return base.SelectTemplate(item, container);
        }
    }
}
