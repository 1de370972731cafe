// Stand-in for GongSolutions.Wpf.DragDrop: only the members this program calls.
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>The drag source used where no DragHandler is set: the dragged item is the data, moved.</summary>
    public class DefaultDragHandler : IDragSource
    {
        public virtual void StartDrag(IDragInfo dragInfo)
        {
            dragInfo.Data = dragInfo.SourceItem;
            dragInfo.Effects = DragDropEffects.Move;
        }

        public virtual bool CanStartDrag(IDragInfo dragInfo) => dragInfo.SourceItem != null;

        public virtual void Dropped(IDropInfo dropInfo)
        {
        }

        public virtual void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo)
        {
        }

        public virtual void DragCancelled()
        {
        }

        public virtual bool TryCatchOccurredException(Exception exception) => false;
    }
}
