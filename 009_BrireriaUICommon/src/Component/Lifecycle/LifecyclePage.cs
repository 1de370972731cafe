/*
 * Forwards a routed page's Loaded and Unloaded events to OnLoaded and OnUnLoad on its view model,
 * but only when the DataContext at that moment is a LifecycleViewModelBase. Any other DataContext,
 * including null, is ignored.
 */
using Brireria.Base.FrameRouter.Views;
using Brireria.Base.Uitls.Models;
using System.Windows;

namespace Brireria.UI.Common.Component.Lifecycle
{

    public class LifecyclePage : RouterPage
    {
        public LifecyclePage()
        {
            Loaded += OnPage_Loaded;
            Unloaded += OnPage_UnLoaded;
        }
        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnPage_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContext is read when the event fires, not at construction, so a view model
            // assigned after the page is built still receives the call.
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
        protected virtual void OnPage_UnLoaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is LifecycleViewModelBase obj)
            {
                obj.OnUnLoad();
            }
        }
    }
}
