/*
 * Holds an arbitrary object in the Data dependency property; as a Freezable it can sit in
 * resources, letting bindings reach a value through it.
 */
using System.Windows;

namespace Brireria.UI.MonitorControl.Models
{
    public class BindingProxy : Freezable
    {
        protected override Freezable CreateInstanceCore()
        {
            // Freezable requires this factory so that clones and frozen copies are of the same
            // type.
            return new BindingProxy();
        }

        #region 依赖属性

        /// <summary>
        /// 包装需要绑定的对象
        /// </summary>
        public object Data
        {
            get => GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));

        #endregion
    }
}
