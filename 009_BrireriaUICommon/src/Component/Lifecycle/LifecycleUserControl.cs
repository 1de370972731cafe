/*
 * Gives a UserControl the same lifecycle forwarding as the page and window variants: Loaded calls
 * OnLoaded and Unloaded calls OnUnLoad on a LifecycleViewModelBase DataContext.
 */
using Brireria.Base.Uitls.Models;
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Common.Component.Lifecycle
{
    public class LifecycleUserControl : UserControl
    {

        public LifecycleUserControl()
        {
            // The handlers are virtual, so subclasses change what happens by overriding them; the
            // subscriptions themselves stay in place.
            Loaded += OnUserControl_Loaded;
            Unloaded += OnUserControl_UnLoaded;
        }
        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is LifecycleViewModelBase obj)
            {
                obj.OnLoaded();
            }
        }
        /// <summary>
        /// 卸载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnUserControl_UnLoaded(object sender, RoutedEventArgs e)
        {
            // A null or differently typed DataContext makes the pattern match fail, so unloading
            // such a control does nothing.
            if (DataContext is LifecycleViewModelBase obj)
            {
                obj.OnUnLoad();
            }
        }
    }
}
