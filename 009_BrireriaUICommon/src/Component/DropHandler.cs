/*
 * Lets a WPF item list reorder or transfer items of type T by drag and drop through the
 * GongSolutions library. DragOver decides, from the dragged data and the item under the pointer,
 * whether a drop is allowed and which adorners show. Drop repeats the type checks and gets the
 * insert index from GetInsertIndex. It then takes moved items out of a different source list and
 * inserts, clones or reorders them in the target list, using Move inside one observable
 * collection. A completed drop selects the dropped items and raises DataChanged.
 */
using GongSolutions.Wpf.DragDrop;
using GongSolutions.Wpf.DragDrop.Utilities;
using Brireria.Base.Log;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Brireria.UI.Common.Component
{
    public class DropHandler<T> : IDropTarget where T : class
    {
        /// <summary>
        /// 数据变化事件
        /// </summary>
        public event EventHandler? DataChanged;

        /// <summary>
        /// 拖拽经过事件处理
        /// </summary>
        /// <param name="dropInfo"></param>
        public void DragOver(IDropInfo dropInfo)
        {
            // 获取拖拽的数据
            T? sourceItem;
            if (dropInfo.Data is T item)
            {
                sourceItem = item;
            }
            else
            {
                dropInfo.Effects = DragDropEffects.None;
                return;
            }

            // 获取目标位置的数据
            T? targetItem = dropInfo.TargetItem as T;

            // TargetItem is null when the pointer is over no item, so a T can only be dropped onto
            // another T.
            if (sourceItem == null || targetItem == null)
            {
                dropInfo.Effects = DragDropEffects.None;
                return;
            }

            // The check below only rejects the exact flag combinations centre-plus-after and
            // centre-plus-before, so a drop on the middle of an item is refused while a plain
            // before or after position passes.
            if (DefaultDropHandler.CanAcceptData(dropInfo))
            {
                // 当拖拽项不为空且目标位置为内部时不允许插入
                if (dropInfo.InsertPosition == (RelativeInsertPosition.AfterTargetItem | RelativeInsertPosition.TargetItemCenter)
                    || dropInfo.InsertPosition == (RelativeInsertPosition.BeforeTargetItem | RelativeInsertPosition.TargetItemCenter))
                {
                    dropInfo.Effects = DragDropEffects.None;
                    return;
                }

                dropInfo.Effects = DragDropEffects.Move;
                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
                dropInfo.DropTargetHintState = DropHintState.Active;
                dropInfo.DropTargetHintAdorner = DropTargetAdorners.Hint;
            }
            else
            {
                dropInfo.Effects = DragDropEffects.None;
                dropInfo.DropTargetHintAdorner = DropTargetAdorners.Hint;
                dropInfo.DropTargetHintState = DropHintState.Error;
            }
        }

        /// <summary>
        /// Reorders an ObservableCollection by calling its public Move(int,int) through reflection,
        /// because the list is only known as IList; any other list type throws ArgumentException,
        /// and equal indices skip the call.
        /// </summary>
        private static void Move(IList list, int sourceIndex, int destinationIndex)
        {
            if (!TypeUtilities.IsObservableCollection(list))
            {
                throw new ArgumentException("ObservableCollection<T> was expected", "list");
            }

            if (sourceIndex != destinationIndex)
            {
                MethodInfo method = list.GetType().GetMethod("Move", BindingFlags.Instance | BindingFlags.Public);
                method?.Invoke(list, new object[] { sourceIndex, destinationIndex });
            }
        }

        private static int GetInsertIndex(IDropInfo dropInfo)
        {
            // The unfiltered index is used so the position refers to the underlying collection
            // rather than a filtered view.
            int insertIndex = dropInfo.UnfilteredInsertIndex;

            // 当拖放到目标数据集合中，根据占位符位置调整插入的索引
            if (dropInfo.VisualTarget is ItemsControl visualTarget)
            {
                IEditableCollectionView collectionView = visualTarget.Items;

                if (collectionView != null)
                {
                    NewItemPlaceholderPosition placeholderPosition = collectionView.NewItemPlaceholderPosition;

                    // Keeps the drop off the new-item placeholder: with the placeholder at the
                    // beginning, index 0 becomes 1; with it at the end, an index equal to
                    // Items.Count, say 5 of 5, becomes 4.
                    if (placeholderPosition == NewItemPlaceholderPosition.AtBeginning && insertIndex == 0)
                    {
                        ++insertIndex;
                    }
                    else if (placeholderPosition == NewItemPlaceholderPosition.AtEnd && insertIndex == visualTarget.Items.Count)
                    {
                        --insertIndex;
                    }
                }
            }

            return insertIndex;
        }

        public virtual void Drop(IDropInfo dropInfo)
        {
            if (dropInfo == null || dropInfo?.DragInfo == null)
            {
                return;
            }

            // 获取拖拽的数据
            T? sourceItem = dropInfo.Data as T;
            // 获取目标位置的数据
            T? targetItem = dropInfo.TargetItem as T;

            if (sourceItem == null || targetItem == null)
            {
                return;
            }
            try
            {
                var insertIndex = GetInsertIndex(dropInfo);
                var destinationList = TypeUtilities.TryGetList(dropInfo.TargetCollection);

                // The extracted items are materialised once because they are enumerated twice,
                // first for removal from the source and then for insertion.
                var dataObject = DefaultDropHandler.ExtractData(dropInfo.Data).OfType<object>().ToList();
                var isSameCollection = false;

                // For a move, items leave a different source list first; inside one observable
                // collection they stay in place and are reordered with Move further down. A copy
                // leaves the source untouched.
                if (!DefaultDropHandler.ShouldCopyData(dropInfo))
                {
                    var sourceList = TypeUtilities.TryGetList(dropInfo.DragInfo.SourceCollection);
                    if (sourceList != null)
                    {
                        isSameCollection = TypeUtilities.IsSameObservableCollection(sourceList, destinationList);

                        if (isSameCollection == false)
                        {
                            foreach (var o in dataObject)
                            {
                                var sourceIndex = sourceList.IndexOf(o);
                                if (sourceIndex != -1)
                                {
                                    // If removing from same observable collection and source index < insert index then we need to decrement the insert index so that items get inserted in the right place.
                                    sourceList.RemoveAt(sourceIndex);
                                    // Example: if the same list object holds the item at index 1
                                    // and the insert index is 4, removing it shifts later items
                                    // down, so the insert index becomes 3.
                                    if (destinationList != null && ReferenceEquals(sourceList, destinationList) && sourceIndex < insertIndex)
                                    {
                                        insertIndex--;
                                    }
                                }
                            }
                        }
                    }
                }

                if (destinationList != null)
                {
                    var newItems = new List<object>();

                    // When the effects carry Copy or Link, each item is cloned if it implements
                    // ICloneableDragItem, or else ICloneable; other items are inserted as the same
                    // instance.
                    var dragFromItemsControl = dropInfo.Effects.HasFlag(DragDropEffects.Copy) || dropInfo.Effects.HasFlag(DragDropEffects.Link);

                    foreach (var o in dataObject)
                    {
                        var obj2Insert = o;
                        if (dragFromItemsControl)
                        {
                            if (o is ICloneableDragItem cloneable)
                                obj2Insert = cloneable.CloneItem(dropInfo);
                            else if (o is ICloneable cloneable2)
                                obj2Insert = cloneable2.Clone();
                        }

                        newItems.Add(obj2Insert);

                        if (dragFromItemsControl || !isSameCollection)
                        {
                            destinationList.Insert(insertIndex++, obj2Insert);
                        }
                        else
                        {
                            // Reordering in the same collection: an item at index 1 dropped at
                            // insert index 4 is moved to 3, because Move takes the final position
                            // after the item leaves its old slot; the index then advances for the
                            // next item.
                            var sourceIndex = destinationList.IndexOf(o);
                            if (sourceIndex != -1)
                            {
                                if (insertIndex > sourceIndex)
                                {
                                    insertIndex--;   // Decrement index so that item is inserted into right place
                                }
                                Move(destinationList, sourceIndex, insertIndex++);
                            }
                        }

                        if (obj2Insert is IDragItemSource dropSource)
                            dropSource.ItemDropped(dropInfo);
                    }
                    DefaultDropHandler.SelectDroppedItems(dropInfo, newItems.ToList(), true);
                    OnDataChanged();
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged with its message only and swallowed, so DataChanged is not
                // raised and a partly completed drop stays as it is.
                NLogHelper.LogError("DropHandler<T>.Drop异常" + ex.Message);
            }


        }

        protected virtual void OnDataChanged()
        {
            DataChanged?.Invoke(this, EventArgs.Empty);
        }

        public void StartDrag(IDragInfo dragInfo) { }

    }
}
