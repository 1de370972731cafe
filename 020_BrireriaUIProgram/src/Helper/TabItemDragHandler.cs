/*
 * Acts as a drag source for the GongSolutions WPF drag-and-drop library, turning a dragged
 * widget-tab item into a JSON description of one or more widgets. CanStartDrag lets a drag begin
 * only from an AbsDragWidgetItem. StartDrag marks the item checked and branches on its generic
 * type: DragItemData items become a single widget, and WidgetMediaStore items become widgets built
 * from the checked items of the source collection. Both branches wrap the widgets in a WidgetList
 * sized from ProgramWidth and ProgramHeight, serialize it, and offer the string as a Copy drag.
 * Set ProgramWidth, ProgramHeight and ProgramType before a drag starts, because both branches size
 * widgets from them.
 */
using GongSolutions.Wpf.DragDrop.Utilities;
using GongSolutions.Wpf.DragDrop;
using Brireria.Base.Log;
using Brireria.Base.Network;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Device.Model;
using Brireria.Core.Device.Models;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel.WeatherMedia;
using Brireria.UI.Program.Models;
using System.Windows;
using System.Windows.Controls;


using System;
using System.Collections.Generic;
using System.Linq;

using Brireria.Core.Program.Models;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.AnalogClockMedia;
namespace Brireria.UI.Program.Helper
{
    public class TabItemDragHandler : IDragSource
    {
        /// <summary>
        /// Dimensions of the program being edited: the item branch passes them to WidgetDataManager
        /// for sizing, and the media branch halves them for the list size.
        /// </summary>
        public int ProgramWidth;
        public int ProgramHeight;
        public ProgramType ProgramType { get; set; }

        /// <summary>
        /// 开始拖拽
        /// </summary>
        /// <param name="dragInfo"></param>
        public void StartDrag(IDragInfo dragInfo)
        {
            try
            {
                AbsDragWidgetItem item = dragInfo.SourceItem as AbsDragWidgetItem;
                if (item == null) return;

                if (dragInfo.SourceCollection == null)
                {
                    return;
                }
                // Checked before dispatch so that OnDragFileOver, which keeps only checked items,
                // always includes the item under the pointer even if the user never ticked it.
                item.IsChecked = true;
                switch (item)
                {
                    case DragWidgetItem<WidgetMediaStore> mediaItem:
                        OnDragFileOver(dragInfo, mediaItem);
                        break;
                    case DragWidgetItem<DragItemData> dragItem:
                        OnDragItemOver(dragInfo, dragItem);
                        break;
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so a failed drag leaves Data unset.
                NLogHelper.LogError(LogModuleType.UI, "MediumDropSource.StartDrag", ex);
            }
        }
        /// <summary>
        /// Builds a one-widget list for a tool item; any early return leaves dragInfo.Data unset.
        /// </summary>
        private void OnDragItemOver(IDragInfo dragInfo, DragWidgetItem<DragItemData> dragItem)
        {
            WidgetList program = new WidgetList(new List<WidgetData>());

            if (dragItem == null || dragItem.ItemData?.IsEnable != true)
            {
                return;
            }

            var widgetSize = WidgetDataManager.Instance.GetWidgetWidthAndHeight(dragItem.ItemData.MediaType, ProgramWidth, ProgramHeight);
            program.Width = widgetSize.Item1;
            program.Height = widgetSize.Item2;
            // Receives the smaller program side and the height just computed for the list.
            var widgetData = WidgetDataManager.Instance.CreateWidgetData(dragItem, Math.Min(ProgramWidth, ProgramHeight), ProgramType, program.Height);
            if (widgetData == null)
            {
                return;
            }

            // For a program where IsJtProgram holds, an analog clock is added from the object
            // CopyObject returns, with the HourHand, MinuteHand, SecondHand and Background
            // drawables each rewritten as AnalogClock.BackgroundImgPath, a backslash, then the old
            // value. If the copy or its metadata is null, the original widgetData is added
            // unchanged.
            if (ProgramType.IsJtProgram() && dragItem.ItemData.MediaType == MediaTypeEnum.ANALOG_CLOCK)
            {
                var data = iJsonConvert.CopyObject<WidgetData>(widgetData);
                var metaData = data?.GetMetadata<AnalogClock>();
                if (data != null && metaData != null)
                {
                    metaData.HourHand.Drawable = AnalogClock.BackgroundImgPath + @"\" + metaData.HourHand.Drawable;
                    metaData.MinuteHand.Drawable = AnalogClock.BackgroundImgPath + @"\" + metaData.MinuteHand.Drawable;
                    metaData.SecondHand.Drawable = AnalogClock.BackgroundImgPath + @"\" + metaData.SecondHand.Drawable;
                    metaData.Background.Drawable = AnalogClock.BackgroundImgPath + @"\" + metaData.Background.Drawable;
                    program.WidgetDataList.Add(data);
                }
                else
                {
                    program.WidgetDataList.Add(widgetData);
                }
            }
            else
            {
                program.WidgetDataList.Add(widgetData);
            }


            if (program.WidgetDataList.Count == 0)
            {
                return;
            }

            string str = iJsonConvert.SerializeObject(program);
            dragInfo.Data = str;
            dragInfo.DataObject = str;
            dragInfo.Effects = DragDropEffects.Copy;
        }

        /// <summary>
        /// Builds one widget for each usable checked media item in the list the drag started from.
        /// </summary>
        private void OnDragFileOver(IDragInfo dragInfo, DragWidgetItem<WidgetMediaStore> mediaItem)
        {
            if (dragInfo.SourceCollection == null)
            {
                return;
            }

            List<DragWidgetItem<WidgetMediaStore>> sourceItems = new List<DragWidgetItem<WidgetMediaStore>>();
            foreach (var item in dragInfo.SourceCollection)
            {
                if (item is not DragWidgetItem<WidgetMediaStore> source)
                {
                    continue;
                }

                sourceItems.Add(source);
            }

            if (sourceItems.Count == 0)
            {
                return;
            }

            var sourceList = sourceItems.Where(n => n.IsChecked).ToList();
             
            if (sourceList.Count == 0)
            {
                return;
            }

            WidgetList program = new WidgetList(new List<WidgetData>());
            // On the Media tab every checked item is used; on other tab types only the first
            // checked item is used. For example, with three items checked, a Media drag yields up
            // to three widgets and any other tab yields at most one.
            var ResourceModel = mediaItem.Type == WidgetTabType.Media ? sourceList : new List<DragWidgetItem<WidgetMediaStore>> { sourceList.FirstOrDefault() }.Where(x => x is not null).ToList();

            foreach (var media in ResourceModel)
            {
                if (media == null || media.ItemData == null) continue;
                var w = WidgetDataManager.Instance.CreateWidgetData(media);
                if (w != null)
                {
                    program.WidgetDataList.Add(w);
                }
            }
            if (program.WidgetDataList.Count == 0)
            {
                return;
            }

            // Integer division truncates the halved size, so a 1920x1081 program gives 960x540.
            program.Width = ProgramWidth / 2;
            program.Height = ProgramHeight / 2;
            string str = iJsonConvert.SerializeObject(program);
            dragInfo.Data = str;
            dragInfo.DataObject = str;
            dragInfo.Effects = DragDropEffects.Copy;
        }

        public bool CanStartDrag(IDragInfo dragInfo)
        {
            // Only media-tab items are checked further. Their ItemData must be non-null, and
            // neither IsLoadcompleted nor IsExist may be false. Every other AbsDragWidgetItem may
            // start a drag.
            if (dragInfo.SourceItem is AbsDragWidgetItem)
            {
                var item = dragInfo.SourceItem as DragWidgetItem<WidgetMediaStore>;
                if (item != null && item.Type == WidgetTabType.Media)
                {
                    if (item.ItemData == null || item.ItemData?.IsLoadcompleted == false)
                    {
                        return false;
                    }
                    if (item.ItemData == null || item.ItemData?.IsExist == false)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
        public void Dropped(IDropInfo dropInfo)
        {
            NLogHelper.LogDebug("MediumDropSource.Dropped", "Dropped");
        }

        public void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo)
        {
            NLogHelper.LogDebug("MediumDropSource.DragDropOperationFinished", "DragDropOperationFinished");
            // Resets the effect to None once the operation ends, whatever the result.
            dragInfo.Effects = DragDropEffects.None;
        }

        public void DragCancelled()
        {
            NLogHelper.LogDebug("MediumDropSource.DragCancelled", "DragCancelled");
        }

        /// <summary>
        /// Returns false for every exception, so none is reported as handled here.
        /// </summary>
        public bool TryCatchOccurredException(Exception exception)
        {
            return false;
        }
    }
}
