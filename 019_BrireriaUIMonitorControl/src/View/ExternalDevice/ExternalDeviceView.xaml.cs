/*
 * Redirects mouse-wheel scrolling from the cards to an ancestor ScrollViewer named "scroll" and
 * checks the group ID when its box loses focus. The view model is cached on load, and the scroll
 * target is looked up when the root element loads. Until that target is found, wheel events get
 * default handling. Wheel events over a ScrollViewer named "PopupScroll" are left alone so that
 * list scrolls itself.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Brireria.Base.FrameRouter.Attributes;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.MonitorControl.ViewModel.ExternalDevice;

namespace Brireria.UI.MonitorControl.View.ExternalDevice
{
    [InjectViewModel(typeof(ExternalDeviceVM))]
    public partial class ExternalDeviceView : LifecycleUserControl
    {
        ExternalDeviceVM ViewModel;
        public ExternalDeviceView()
        {
            InitializeComponent();
        }

        protected override void OnUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            base.OnUserControl_Loaded(sender, e);
            // Cached after the base load logic so the handlers below can use the view model
            // without casting each time.
            ViewModel = DataContext as ExternalDeviceVM;
        }

        /// <summary>
        /// 重定向DataGrid的ScrollViewer
        /// </summary>
        private ScrollViewer _scrollViewer;

        private void root_Loaded(object sender, RoutedEventArgs e)
        {
            // If no ancestor ScrollViewer is named "scroll", the field stays null and wheel
            // redirection stays off.
            _scrollViewer = FindParentByName<ScrollViewer>(this, "scroll");
        }

        private static T? FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);

                if ((object?)child is T t)
                {
                    return t;
                }

                // 递归搜索子元素
                var alteredChild = FindVisualChild<T>(child);
                if ((object?)alteredChild != null)
                {
                    return alteredChild;
                }
            }

            return null;
        }

        private FrameworkElement? FindElementByTag(DependencyObject parent, string tag)
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is FrameworkElement fe && fe.Tag?.ToString() == tag)
                    return fe;

                var result = FindElementByTag(child, tag);
                if (result != null) return result;
            }
            return null;
        }

        /// <summary>
        /// 重定向DataGrid的ScrollViewer
        /// </summary>
        private void MultiFunctionalCards_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var hoveredElement = Mouse.DirectlyOver as DependencyObject;
            // When the pointer is inside the PopupScroll viewer, the event is left unhandled so
            // that list scrolls instead of the page.
            if (IsComboBoxDropDownOpen(hoveredElement))
            {
                return;
            }

            if (_scrollViewer is ScrollViewer scrollViewer)
            {
                // Delta is an int, so the division truncates. One forward notch of 120 lowers the
                // offset by 40, and a backward notch of -120 raises it by 40.
                double newOffset = scrollViewer.VerticalOffset - e.Delta / 3;
                scrollViewer.ScrollToVerticalOffset(newOffset);
                // Handling the preview event keeps inner scroll viewers from also acting on the
                // bubbling MouseWheel event.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Starts at child's parent, never testing child itself, and returns the first ancestor of
        /// type T whose Name equals name. A null or empty name accepts the first T found. Returns
        /// null at the tree's root.
        /// </summary>
        public static T? FindParentByName<T>(DependencyObject child, string name) where T : DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(child);
            while (parent != null)
            {
                if (parent is T targetType)
                {
                    if (!string.IsNullOrEmpty(name))
                    {
                        var targetParent = parent as FrameworkElement;
                        if (targetParent?.Name != name)
                        {
                            parent = VisualTreeHelper.GetParent(parent);
                            continue;
                        }
                    }
                    return targetType;
                }
                else
                {
                    parent = VisualTreeHelper.GetParent(parent);
                }
            }
            return null;
        }

        private void Hyperlink_RequestTextBox(object sender, RequestNavigateEventArgs e)
        {
            // The navigation URI is ignored; the link only runs the LoadTextBox command with no
            // parameter.
            ViewModel.LoadTextBox.Execute(null);
        }

        private static T? GetVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            T? childItem = null;
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                childItem = child as T;

                if (childItem == null)
                {
                    childItem = GetVisualChild<T>(child);
                }

                if (childItem != null)
                {
                    break;
                }
            }

            return childItem;
        }

        private void HintInputTextBoxWithDel_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                // A valid ID is 1 to 64 ASCII letters or digits, so "Group01" passes, while "" or
                // "group_1" sets the error flag. The one-second timeout bounds the matching time.
                ViewModel.IsGroupIdError = !Regex.IsMatch(textBox.Text, @"^[a-zA-Z0-9]{1,64}$", RegexOptions.None, TimeSpan.FromSeconds(1));
            }
        }
        /// <summary>
        /// Checks element itself and then each visual ancestor, returning true at the first
        /// ScrollViewer named "PopupScroll"; a null element gives false.
        /// </summary>
        private bool IsComboBoxDropDownOpen(DependencyObject element)
        {
            while (element != null)
            {
                if (element is ScrollViewer scrollViewer &&
                    scrollViewer.Name == "PopupScroll")
                {
                    return true;
                }
                element = VisualTreeHelper.GetParent(element);
            }
            return false;
        }
    }
}
