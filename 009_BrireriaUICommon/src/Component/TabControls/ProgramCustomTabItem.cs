/*
 * A TabItem that carries two image sources for its style or template to bind, one for the normal
 * look and one for the selected look. The class itself never reads them and does not react to
 * IsSelected.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Brireria.UI.Common.Component.TabControls
{
    /// <summary>
    /// 标签控件
    /// </summary>
    public class ProgramCustomTabItem : TabItem
    {
        // 绑定属性
        public ImageSource TabItemImagePath
        {
            get { return (ImageSource)GetValue(TabItemImagePathProperty); }
            set { SetValue(TabItemImagePathProperty, value); }
        }

        public ImageSource TabItemSelectedImagePath
        {
            get { return (ImageSource)GetValue(TabItemSelectedImagePathProperty); }
            set { SetValue(TabItemSelectedImagePathProperty, value); }
        }


        /// <summary>
        /// Both properties default to null. The CLR wrappers above refer to these static fields,
        /// which are set during type initialisation before any instance exists, so declaring the
        /// wrappers first has no effect at run time.
        /// </summary>
        public static readonly DependencyProperty TabItemImagePathProperty =
            DependencyProperty.Register("TabItemImagePath", typeof(ImageSource), typeof(ProgramCustomTabItem),
                new PropertyMetadata(null));

        public static readonly DependencyProperty TabItemSelectedImagePathProperty =
            DependencyProperty.Register("TabItemSelectedImagePath", typeof(ImageSource), typeof(ProgramCustomTabItem),
                new PropertyMetadata(null));


    }
}
