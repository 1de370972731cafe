// Stand-in for GongSolutions.Wpf.DragDrop: only the members this program calls.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GongSolutions.Wpf.DragDrop.Utilities;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>Helpers a drop handler uses to decide on and carry out a drop into a collection.</summary>
    public class DefaultDropHandler
    {
        /// <summary>
        /// True when the drag came from a drag source of this library and every dragged item fits
        /// into the target's writable list.
        /// </summary>
        public static bool CanAcceptData(IDropInfo dropInfo)
        {
            if (dropInfo?.DragInfo == null || TypeUtilities.TryGetList(dropInfo.TargetCollection) is not IList list
                || list.IsReadOnly || list.IsFixedSize)
            {
                return false;
            }
            var itemType = list.GetType().GetInterfaces()
                .FirstOrDefault(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IList<>))
                ?.GetGenericArguments()[0] ?? typeof(object);
            return ExtractData(dropInfo.Data).Cast<object>().All(itemType.IsInstanceOfType);
        }

        /// <summary>The dragged items: the data itself when it is a collection, else the data alone.</summary>
        public static IEnumerable ExtractData(object data)
        {
            return data is IEnumerable items and not string ? items : new[] { data };
        }

        /// <summary>
        /// True when the drop copies: the source allows only copying, or allows it and Ctrl is held.
        /// </summary>
        public static bool ShouldCopyData(IDropInfo dropInfo)
        {
            var allowed = dropInfo?.DragInfo?.Effects ?? DragDropEffects.None;
            if (!allowed.HasFlag(DragDropEffects.Copy))
            {
                return false;
            }
            var ctrl = dropInfo is DropInfo info && info.KeyStates.HasFlag(DragDropKeyStates.ControlKey);
            return !allowed.HasFlag(DragDropEffects.Move) || ctrl;
        }

        /// <summary>Selects the dropped items in the target list and can give it the focus.</summary>
        public static void SelectDroppedItems(IDropInfo dropInfo, IEnumerable items, bool focusVisualTarget)
        {
            switch (dropInfo?.VisualTarget)
            {
                case ListBox { SelectionMode: not SelectionMode.Single } listBox:
                    listBox.SelectedItems.Clear();
                    foreach (var item in items)
                    {
                        listBox.SelectedItems.Add(item);
                    }
                    break;
                case Selector selector:
                    selector.SelectedItem = items.Cast<object>().FirstOrDefault();
                    break;
            }
            if (focusVisualTarget)
            {
                dropInfo?.VisualTarget.Focus();
            }
        }
    }
}
