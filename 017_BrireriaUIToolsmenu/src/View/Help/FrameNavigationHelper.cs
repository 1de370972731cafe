/*
 * Attached Source property that lets XAML bind a relative page path to a Frame; each change
 * navigates the Frame to that path.
 */
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Toolsmenu.View.Help
{
    public static class FrameNavigationHelper
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.RegisterAttached(
                "Source",
                typeof(string),
                typeof(FrameNavigationHelper),
                new PropertyMetadata(null, OnSourceChanged));

        public static string GetSource(DependencyObject obj)
        {
            return (string)obj.GetValue(SourceProperty);
        }

        public static void SetSource(DependencyObject obj, string value)
        {
            obj.SetValue(SourceProperty, value);
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Ignored unless the target is a Frame and the new value a non-null string, so
            // clearing to null does not navigate. A malformed path or failed navigation is caught
            // and only written to the console, so a bad value does not throw out of the property
            // change.
            if (d is Frame frame && e.NewValue is string path)
            {
                try
                {
                    frame.Navigate(new Uri(path, UriKind.Relative));
                }
                catch (Exception ex)
                {
                    Console.WriteLine("导航失败: " + ex.Message);
                }
            }
        }
    }
}
