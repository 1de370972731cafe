using System.Collections.ObjectModel;
using GongSolutions.Wpf.DragDrop;
using Brireria.Core.Program.Model.Data;

namespace Brireria.UI.Program.Helper
{
    /// <summary>
    /// Drop target of the playlist list beside the schedule: the list is only a drag source,
    /// so nothing may be dropped on it.
    /// </summary>
    public class ScheduleDropHandler : IDropTarget
    {
        /// <summary>
        /// 列表中的节目
        /// </summary>
        public ObservableCollection<PlayListData> AllFileItems { get; set; }

        public void DragOver(IDropInfo dropInfo)
        {
            dropInfo.Effects = DragDropEffects.None;
        }

        public void Drop(IDropInfo dropInfo)
        {
        }
    }
}
