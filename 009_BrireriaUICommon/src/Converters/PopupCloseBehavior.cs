/*
 * Closes a popup when the user left-clicks elsewhere in the application's main window. The
 * behavior attaches to a Popup, but the popup it closes is the one set through its own Popup
 * property. When the attached element loads, it subscribes to the main window's mouse-down event,
 * and detaching removes both handlers.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Brireria.UI.Common.Converters
{
    public class PopupCloseBehavior : Behavior<Popup>
    {
        public static readonly DependencyProperty PopupProperty =
            DependencyProperty.Register("Popup", typeof(Popup), typeof(PopupCloseBehavior), new PropertyMetadata(null));

        public Popup Popup
        {
            get { return (Popup)GetValue(PopupProperty); }
            set { SetValue(PopupProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        /// <summary>
        /// The main-window handler is hooked here rather than in OnAttached, so it is only in place
        /// once the attached popup has loaded.
        /// </summary>
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow.MouseLeftButtonDown += MainWindow_MouseLeftButtonDown;
        }

        private void MainWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A click over the popup itself leaves it open, and with no Popup set nothing happens.
            if (Popup != null && Popup.IsOpen && !Popup.IsMouseOver)
            {
                Popup.IsOpen = false;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            Application.Current.MainWindow.MouseLeftButtonDown -= MainWindow_MouseLeftButtonDown;
        }
    }
}
