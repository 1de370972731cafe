/*
 * Forwards a window's Loaded and Unloaded events to OnLoaded and OnUnLoad on its DataContext. This
 * happens only when the DataContext is a LifecycleViewModelBase, checked at the moment each event
 * fires.
 */
using Brireria.Base.Uitls.Models;
using System.Windows;

namespace Brireria.UI.Common.Component.Lifecycle
{
    public class LifecycleWindow : Window
    {

        public LifecycleWindow() {

            Loaded += OnWindow_Loaded;
            Unloaded += OnWindow_UnLoaded;
        }

        protected virtual void OnWindow_Loaded(object sender, RoutedEventArgs e) {

            if (DataContext is LifecycleViewModelBase obj)
            {
                obj.OnLoaded();
            }
        }
        protected virtual void OnWindow_UnLoaded(object sender, RoutedEventArgs e) {
            if (DataContext is LifecycleViewModelBase obj)
            {
                obj.OnUnLoad();
            }
        }
    }
}
