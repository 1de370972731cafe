/*
 * Acts as the drag source for GongSolutions WPF DragDrop on playlist items. CanStartDrag allows
 * only PlayListData items whose IsProgramCheckPass is true. StartDrag then serializes the item to
 * a string and offers it as a copy. The remaining callbacks only log.
 */
using System.Windows;
using GongSolutions.Wpf.DragDrop;
using NPOI.Util;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;

namespace Brireria.UI.Program.Helper
{
    public class ScheduleDragHandler : IDragSource
    {
        /// <summary>
        /// 拖拽的文件列表
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<PlayListData> AllFileItems { get; set; }

        public ScheduleDragHandler()
        {
        }

        public void StartDrag(GongSolutions.Wpf.DragDrop.IDragInfo dragInfo)
        {
            try
            {
                // If AllFileItems is unset or empty, StartDrag returns and the drag info stays
                // untouched.
                if (AllFileItems == null || AllFileItems.Count == 0)
                {
                    return;
                }
                // 获取拖拽的文件
                var draggedItem = dragInfo.SourceItem as PlayListData;
                if (draggedItem == null)
                {
                    return;
                }

                // 序列化
                var serializedData = iJsonConvert.SerializeObject(draggedItem);

                // The same serialized string is set as both Data and DataObject, so a drop target
                // reading either gets the text rather than the object.
                dragInfo.Data = serializedData;
                dragInfo.DataObject = serializedData;
                dragInfo.Effects = DragDropEffects.Copy;
            }
            catch (Exception ex)
            {
                NLogHelper.LogError(LogModuleType.Function, "MediumDropSource.StartDrag", ex);
            }
        }

        public bool CanStartDrag(GongSolutions.Wpf.DragDrop.IDragInfo dragInfo)
        {
            var draggedItem = dragInfo.SourceItem as PlayListData;
            if (draggedItem != null && draggedItem.IsProgramCheckPass)
            {
                return true;
            }
            return false;
        }

        public void Dropped(GongSolutions.Wpf.DragDrop.IDropInfo dropInfo)
        {
            NLogHelper.LogDebug("MediumDropSource.Dropped");
        }

        public void DragDropOperationFinished(DragDropEffects operationResult, GongSolutions.Wpf.DragDrop.IDragInfo dragInfo)
        {
            NLogHelper.LogDebug("MediumDropSource.DragDropOperationFinished");
        }

        public void DragCancelled()
        {
            NLogHelper.LogDebug("MediumDropSource.DragCancelled");
        }

        /// <summary>
        /// Returns false for every exception, so none is reported as handled.
        /// </summary>
        public bool TryCatchOccurredException(Exception exception)
        {
            return false;
        }
    }
}
