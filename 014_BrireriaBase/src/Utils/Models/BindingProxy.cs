using System.Windows;

namespace Brireria.Base.Utils.Models
{
    /// <summary>
    /// 包装类
    /// </summary>
    public class BindingProxy : Freezable
    {
        #region Overrides of Freezable

        /// <summary>
        /// Freezable requires this to create clones of the proxy.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        #endregion

        #region Public Properties

        // Using a DependencyProperty as the backing store for Data. This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy),
                new UIPropertyMetadata(null));


        /// <summary>
        /// Lets bindings reach a DataContext from places outside the visual tree, such as resources
        /// or popups, through a Freezable resource.
        /// </summary>
        public object Data
        {
            get => GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        #endregion
    }
}
