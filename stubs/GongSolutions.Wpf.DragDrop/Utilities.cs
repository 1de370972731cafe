// Stand-in for GongSolutions.Wpf.DragDrop.Utilities: only the members this program calls.
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop.Utilities
{
    public static class TypeUtilities
    {
        /// <summary>True when the collection is an ObservableCollection&lt;T&gt; or derives from one.</summary>
        public static bool IsObservableCollection(object collection)
        {
            for (var type = collection?.GetType(); type != null; type = type.BaseType)
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ObservableCollection<>))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The list behind a collection or a collection view, or null when there is none.</summary>
        public static IList TryGetList(IEnumerable enumerable)
        {
            return enumerable is ICollectionView view ? view.SourceCollection as IList : enumerable as IList;
        }

        public static bool IsSameObservableCollection(IList collection1, IList collection2)
        {
            return IsObservableCollection(collection1) && ReferenceEquals(collection1, collection2);
        }
    }

    public static class VisualTreeExtensions
    {
        /// <summary>The first visual descendant of type T, searched depth first.</summary>
        public static T GetVisualDescendent<T>(this DependencyObject d) where T : DependencyObject
        {
            return d.FindVisualDescendant<T>(_ => true);
        }

        internal static T FindVisualDescendant<T>(this DependencyObject d, Func<T, bool> match) where T : DependencyObject
        {
            for (var i = 0; d is Visual && i < VisualTreeHelper.GetChildrenCount(d); i++)
            {
                var child = VisualTreeHelper.GetChild(d, i);
                if (child is T found && match(found))
                {
                    return found;
                }
                if (child.FindVisualDescendant(match) is { } inner)
                {
                    return inner;
                }
            }
            return null;
        }

        /// <summary>
        /// Bounds of the element and its visible descendants, in the element's coordinates.
        /// </summary>
        public static Rect GetVisibleDescendantBounds(this UIElement element)
        {
            var bounds = element.IsVisible ? new Rect(element.RenderSize) : Rect.Empty;
            AddVisibleBounds(element, element, ref bounds);
            return bounds;
        }

        private static void AddVisibleBounds(UIElement root, DependencyObject d, ref Rect bounds)
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(d); i++)
            {
                if (VisualTreeHelper.GetChild(d, i) is UIElement { IsVisible: true } child)
                {
                    bounds.Union(child.TransformToAncestor(root).TransformBounds(new Rect(child.RenderSize)));
                    AddVisibleBounds(root, child, ref bounds);
                }
            }
        }
    }
}
