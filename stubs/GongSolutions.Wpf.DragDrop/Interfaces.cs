// Stand-in for GongSolutions.Wpf.DragDrop: only the members this program calls.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("urn:gong-wpf-dragdrop", "GongSolutions.Wpf.DragDrop")]

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>Where the pointer is relative to the target item.</summary>
    [Flags]
    public enum RelativeInsertPosition
    {
        None = 0,
        BeforeTargetItem = 1,
        AfterTargetItem = 2,
        TargetItemCenter = 4,
    }

    /// <summary>State shown by the hint adorner of a drop target.</summary>
    public enum DropHintState
    {
        None,
        Available,
        Active,
        Error,
    }

    /// <summary>What is being dragged; filled by the drag handler in StartDrag.</summary>
    public interface IDragInfo
    {
        object Data { get; set; }

        /// <summary>Payload handed to WPF's drag and drop; Data is used when this is null.</summary>
        object DataObject { get; set; }

        /// <summary>Effects the source allows; None cancels the drag.</summary>
        DragDropEffects Effects { get; set; }

        object SourceItem { get; }

        IEnumerable SourceCollection { get; }
    }

    /// <summary>Where a drag is over; the drop handler sets Effects and the adorners in DragOver.</summary>
    public interface IDropInfo
    {
        object Data { get; }

        /// <summary>Null when the drag did not start from a drag source of this library.</summary>
        IDragInfo DragInfo { get; }

        /// <summary>Pointer position relative to <see cref="VisualTarget"/>.</summary>
        Point DropPosition { get; }

        DragDropEffects Effects { get; set; }

        /// <summary>Type of the adorner drawn on the target while Effects is not None.</summary>
        Type DropTargetAdorner { get; set; }

        Type DropTargetHintAdorner { get; set; }

        DropHintState DropTargetHintState { get; set; }

        /// <summary>Index in the target's item view where the dropped items go.</summary>
        int InsertIndex { get; }

        /// <summary>The same index in the underlying collection, ignoring sorting and filtering.</summary>
        int UnfilteredInsertIndex { get; }

        RelativeInsertPosition InsertPosition { get; }

        IEnumerable TargetCollection { get; }

        CollectionViewGroup TargetGroup { get; }

        object TargetItem { get; }

        ScrollViewer TargetScrollViewer { get; }

        /// <summary>The element marked as drop target.</summary>
        UIElement VisualTarget { get; }

        /// <summary>The item container under the pointer, or null.</summary>
        UIElement VisualTargetItem { get; }

        Orientation VisualTargetOrientation { get; }
    }

    public interface IDragSource
    {
        void StartDrag(IDragInfo dragInfo);

        bool CanStartDrag(IDragInfo dragInfo);

        /// <summary>Called after a drop target took the drop.</summary>
        void Dropped(IDropInfo dropInfo);

        void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo);

        void DragCancelled();

        /// <summary>Return true when the exception is handled; false rethrows it.</summary>
        bool TryCatchOccurredException(Exception exception);
    }

    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);

        void Drop(IDropInfo dropInfo);

        void DragLeave(IDropInfo dropInfo)
        {
        }
    }

    /// <summary>An item that makes its own copy when it is dropped as a copy.</summary>
    public interface ICloneableDragItem
    {
        object CloneItem(IDropInfo dropInfo);
    }

    /// <summary>An item told that it has been dropped.</summary>
    public interface IDragItemSource
    {
        void ItemDropped(IDropInfo dropInfo);
    }
}
