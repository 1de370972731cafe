/*
 * Acts as the drag source for media library items. When a drag starts, the dragged item is
 * checked, and the checked items (or only the dragged item, for types other than picture, video
 * and audio) become a list with the dragged item first. Each item is turned into widget data,
 * wrapped in a WidgetList sized to half the program size, and attached to the drag as a JSON
 * string with the Copy effect. ProgramWidth, ProgramHeight and AllFileItems have to be set before
 * a drag starts. The remaining callbacks only log.
 */
using Config;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models.Enum;
using Brireria.Core.Program.Model.Data;
using Brireria.UI.Program.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GongSolutions.Wpf.DragDrop;
using System.Collections.ObjectModel;
using Brireria.UI.Program.Helper;
using GongSolutions.Wpf.DragDrop.Utilities;
namespace Brireria.UI.Program.Helper
{
    public class MediumDragHandler : IDragSource
    {
        /// <summary>
        /// Program canvas size; the dragged widget list is given half of each dimension, so these
        /// must be set before a drag.
        /// </summary>
        public  int ProgramWidth; 
        public  int ProgramHeight;

        /// <summary>
        /// Source of the selection: every item whose IsChecked is true is included in a multi-item
        /// drag.
        /// </summary>
        public ObservableCollection<WidgetMediaStore> AllFileItems { get; set; }

        public void StartDrag(IDragInfo dragInfo)
        {
            try
            {
                // With no items loaded there is nothing to drag, and no drag data is set.
                if (AllFileItems == null || AllFileItems.Count == 0)
                {
                    return;
                }
                WidgetMediaStore sourceItem = dragInfo.SourceItem as WidgetMediaStore;
                if (sourceItem!=null)
                {
                    // Checking the dragged item makes it part of the selection even if the user
                    // never ticked it.
                    sourceItem.IsChecked = true;
                }
                System.Collections.Generic.List<WidgetMediaStore> selectedList;
                selectedList = AllFileItems.Where(n => n.IsChecked == true).ToList();
                if(selectedList.Count == 0)
                {
                    return;
                }
                // Any type other than picture, video or audio is dragged on its own, and the rest
                // of the selection is discarded.
                if (sourceItem?.FileExtendType != Base.Utils.Models.Enum.MediaStoreType.PICTURE&&sourceItem?.FileExtendType != Base.Utils.Models.Enum.MediaStoreType.VIDEO&&sourceItem?.FileExtendType != Base.Utils.Models.Enum.MediaStoreType.Audio)
                {
                    selectedList = new List<WidgetMediaStore>() { sourceItem };
                }
                WidgetList widgetList = new WidgetList(new System.Collections.Generic.List<WidgetData>());

                // Moves the dragged item to the front, matched by GuidStr. Example: checked [A, B,
                // C] dragging C gives [C, A, B].
                var model =selectedList.FirstOrDefault(n => n.GuidStr == sourceItem.GuidStr);
                selectedList.Remove(model);
                selectedList.Insert(0, sourceItem);

                foreach (WidgetMediaStore item in selectedList)
                    {
                        var data = WidgetDataManager.Instance.CreateWidgetData(
                            new DragWidgetItem<WidgetMediaStore>(WidgetTabType.Media, item));
                        // Items that produce no widget data are skipped silently; if all are
                        // skipped, the drag carries no data.
                        if (data != null)
                            widgetList.WidgetDataList.Add(data);
                    }

                if (widgetList.WidgetDataList.Count == 0)
                {
                    return;
                }

                // Integer division, so an odd width of 1921 gives 960.
                widgetList.Width = ProgramWidth / 2;
                widgetList.Height = ProgramHeight / 2;

               
                var jsonStr = Brireria.Base.Utils.Helper.iJsonConvert.SerializeObject(widgetList);
                // Data and DataObject both carry the same JSON string, which is what the drop
                // target receives.
                dragInfo.Data = jsonStr;
                dragInfo.DataObject = jsonStr;
                dragInfo.Effects = DragDropEffects.Copy;
                

            }
            catch (Exception ex)
            {
                // On any exception the error is logged, and whatever drag data was set before the
                // failure stays in place.
                NLogHelper.LogError(Base.Log.LogModuleType.ProgramView, "MediumDropSource.StartDrag", ex);
            }
        }

        public bool CanStartDrag(IDragInfo dragInfo)
        {
            // Only WidgetMediaStore items can start a drag, so StartDrag can rely on SourceItem
            // having that type.
            return dragInfo.SourceItem is WidgetMediaStore;
        }

        public void Dropped(IDropInfo dropInfo)
        {
            NLogHelper.LogDebug(message: "MediumDropSource.Dropped");
        }

        public void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo)
        {
            NLogHelper.LogDebug(message: "MediumDropSource.DragDropOperationFinished");
        }

        public void DragCancelled()
        {
            NLogHelper.LogDebug(message: "MediumDropSource.DragCancelled");
        }

        public bool TryCatchOccurredException(Exception exception)
        {
            return false;
        }
    }
}
