/*
 * Handles drag and drop inside the device tree, where each item is a group or a device. DragOver
 * and Drop both read the dragged Data and the TargetItem as TreeItemModel, reject missing items,
 * and branch on the IsGroup flags of source and target into four paths. A drop on the target's
 * centre means "inside"; any other position means before or after it. DragOver only sets effects
 * and theme-dependent adorners, while Drop calls DeviceListService to move items. Group moves are
 * first checked against _maxGroupLevel using GetLevelCount, and a same-named sibling group raises
 * a confirm dialog whose callback performs the move.
 */
using System;
using System.Windows;
using GongSolutions.Wpf.DragDrop;
using GongSolutions.Wpf.DragDrop.Utilities;
using Brireria.Base.Log;
using Brireria.Bll.Device;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using DragDrop = GongSolutions.Wpf.DragDrop.DragDrop;

namespace Brireria.UI.Device.Models;

/// <summary>
/// 设备面板树列表拖动事件
/// </summary>
public class DeviceDropHandler : IDropTarget
{
    /// <summary>
    /// Runs repeatedly while the pointer moves. Every rejected case sets Effects to None, or
    /// returns without setting it, so the library shows no drop.
    /// </summary>
    public void DragOver(IDropInfo dropInfo)
    {
        if (dropInfo == null || dropInfo?.DragInfo == null)
        {
            NLogHelper.LogDebug("DragOver参数为空!!!");
            return;
        }

        TreeItemModel sourceItem = dropInfo.Data as TreeItemModel;
        TreeItemModel targetItem = dropInfo.TargetItem as TreeItemModel;
        if (sourceItem == null || targetItem == null)
        {
            NLogHelper.LogDebug("DragOver源或目标为空!!!");
            return;
        }

        // Compares references, so a drop onto the dragged item itself is refused.
        if (sourceItem == targetItem)
        {
            NLogHelper.LogDebug($"DragOver分组【{sourceItem.Name}】拖动到分组【{targetItem.Name}】源与目标相同");
            dropInfo.Effects = DragDropEffects.None;
            return;
        }

        // Only a direct parent or child link is tested, and it blocks every insert position. A
        // deeper descendant as target goes on to the type branches below.
        if (sourceItem.Pid == targetItem.Id)
        {
            NLogHelper.LogDebug($"DragOver分组【{sourceItem.Name}】拖动到分组【{targetItem.Name}】子拖到父禁止");
            dropInfo.Effects = DragDropEffects.None;
            return;
        }

        if (sourceItem.Id == targetItem.Pid)
        {
            NLogHelper.LogDebug($"DragOver分组【{sourceItem.Name}】拖动到分组【{targetItem.Name}】父拖到子禁止");
            dropInfo.Effects = DragDropEffects.None;
            return;
        }

        //分组拖动到分组
        if (sourceItem.IsGroup && targetItem.IsGroup)
        {
            GroupToGroupOverInfo(dropInfo, sourceItem, targetItem);
            return;
        }

        //分组拖到设备
        if (sourceItem.IsGroup && !targetItem.IsGroup)
        {
            // The casts depend on IsGroup agreeing with the concrete type; a mismatch throws, and
            // DragOver has no catch.
            GroupToDeviceOverInfo((TreeGroupItemModel)sourceItem, (TreeDeviceItemModel)targetItem, dropInfo);
            return;
        }

        //设备拖到分组
        if (!sourceItem.IsGroup && targetItem.IsGroup)
        {
            DeviceToGroupOverInfo(dropInfo, sourceItem, targetItem);
            return;
        }

        //设备拖到设备
        DeviceToDeviceOverInfo((TreeDeviceItemModel)sourceItem, (TreeDeviceItemModel)targetItem, dropInfo);
    }

    #region DragOver

    /// <summary>
    /// 设备拖动分组时设置样式
    /// </summary>
    /// <param name="dropInfo"></param>
    /// <param name="sourceItem"></param>
    /// <param name="targetItem"></param>
    private static void DeviceToGroupOverInfo(IDropInfo dropInfo, TreeItemModel sourceItem, TreeItemModel targetItem)
    {
        //内部
        if (dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.TargetItemCenter))
        {
            // The copy-or-move choice is left to the library's default rule. The adorner type
            // follows the current app theme: the "inside" adorner for a centre drop, the
            // before/after adorner otherwise.
            var copyData = DefaultDropHandler.ShouldCopyData(dropInfo);
            dropInfo.Effects = copyData ? DragDropEffects.Copy : DragDropEffects.Move;
            dropInfo.DropTargetAdorner = Config.CommonAppConfig.AppCurrentThemeType == Config.AppThemeType.Light
                ? typeof(LightInsideDropTargetAdorner)
                : typeof(DarkInsideDropTargetAdorner);
            dropInfo.DropTargetHintState = DropHintState.Available;
            dropInfo.DropTargetHintAdorner = DropTargetAdorners.Hint;
            return;
        }

        //前后
        var data = DefaultDropHandler.ShouldCopyData(dropInfo);
        dropInfo.Effects = data ? DragDropEffects.Copy : DragDropEffects.Move;
        dropInfo.DropTargetAdorner = Config.CommonAppConfig.AppCurrentThemeType == Config.AppThemeType.Light
            ? typeof(LightBeforeAfterDropTargetAdorner)
            : typeof(DarkBeforeAfterDropTargetAdorner);
        dropInfo.DropTargetHintState = DropHintState.Available;
        dropInfo.DropTargetHintAdorner = DropTargetAdorners.Hint;
    }

    /// <summary>
    /// 分组拖到分组事件
    /// </summary>
    /// <param name="dropInfo"></param>
    /// <param name="sourceItem"></param>
    /// <param name="targetItem"></param>
    private static void GroupToGroupOverInfo(IDropInfo dropInfo, TreeItemModel sourceItem, TreeItemModel targetItem)
    {
        //内部
        if (dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.TargetItemCenter))
        {
            // This path sets the same effects and adorners as DeviceToGroupOverInfo. The depth
            // limit and name clashes are only checked later, in Drop.
            var copyData = DefaultDropHandler.ShouldCopyData(dropInfo);
            dropInfo.Effects = copyData ? DragDropEffects.Copy : DragDropEffects.Move;
            dropInfo.DropTargetAdorner = Config.CommonAppConfig.AppCurrentThemeType == Config.AppThemeType.Light
                ? typeof(LightInsideDropTargetAdorner)
                : typeof(DarkInsideDropTargetAdorner);
            dropInfo.DropTargetHintState = DropHintState.Available;
            dropInfo.DropTargetHintAdorner = DropTargetAdorners.Hint;
            return;
        }

        //前后
        var data = DefaultDropHandler.ShouldCopyData(dropInfo);
        dropInfo.Effects = data ? DragDropEffects.Copy : DragDropEffects.Move;
        dropInfo.DropTargetAdorner = Config.CommonAppConfig.AppCurrentThemeType == Config.AppThemeType.Light
            ? typeof(LightBeforeAfterDropTargetAdorner)
            : typeof(DarkBeforeAfterDropTargetAdorner);
        dropInfo.DropTargetHintState = DropHintState.Available;
        dropInfo.DropTargetHintAdorner = DropTargetAdorners.Hint;
    }

    /// <summary>
    /// 设备拖到设备事件
    /// </summary>
    /// <param name="sourceItem"></param>
    /// <param name="targetItem"></param>
    /// <param name="dropInfo"></param>
    private static void DeviceToDeviceOverInfo(TreeItemModel sourceItem, TreeItemModel targetItem, IDropInfo dropInfo)
    {
        // Nothing can be placed inside a device, so a centre drop on one is refused. Only before
        // or after placement is shown.
        if (dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.TargetItemCenter))
        {
            dropInfo.Effects = DragDropEffects.None;
            return;
        }

        var copyData = DefaultDropHandler.ShouldCopyData(dropInfo);
        dropInfo.Effects = copyData ? DragDropEffects.Copy : DragDropEffects.Move;
        dropInfo.DropTargetAdorner = Config.CommonAppConfig.AppCurrentThemeType == Config.AppThemeType.Light
            ? typeof(LightBeforeAfterDropTargetAdorner)
            : typeof(DarkBeforeAfterDropTargetAdorner);
        dropInfo.DropTargetHintState = DropHintState.Available;
        dropInfo.DropTargetHintAdorner = DropTargetAdorners.Hint;
    }

    /// <summary>
    /// Same rule as DeviceToDeviceOverInfo: a group may sit beside a device but not inside it.
    /// </summary>
    private static void GroupToDeviceOverInfo(TreeItemModel sourceItem, TreeItemModel targetItem, IDropInfo dropInfo)
    {
        if (dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.TargetItemCenter))
        {
            dropInfo.Effects = DragDropEffects.None;
            return;
        }

        var copyData = DefaultDropHandler.ShouldCopyData(dropInfo);
        dropInfo.Effects = copyData ? DragDropEffects.Copy : DragDropEffects.Move;
        dropInfo.DropTargetAdorner = Config.CommonAppConfig.AppCurrentThemeType == Config.AppThemeType.Light
            ? typeof(LightBeforeAfterDropTargetAdorner)
            : typeof(DarkBeforeAfterDropTargetAdorner);
        dropInfo.DropTargetHintState = DropHintState.Available;
        dropInfo.DropTargetHintAdorner = DropTargetAdorners.Hint;
    }

    #endregion

    #region Drop

    /// <summary>
    /// 分组拖放结束
    /// </summary>
    /// <param name="dropInfo">drop info</param>
    public virtual void Drop(IDropInfo dropInfo)
    {
        // The same-item and parent/child checks from DragOver are not repeated here. Drop relies
        // only on the type branches and on the checks inside each branch.
        if (dropInfo == null || dropInfo?.DragInfo == null)
        {
            NLogHelper.LogDebug("Drop 对象为空!!!");
            return;
        }

        TreeItemModel sourceItem = dropInfo.Data as TreeItemModel;
        TreeItemModel targetItem = dropInfo.TargetItem as TreeItemModel;
        if (sourceItem == null || targetItem == null)
        {
            NLogHelper.LogDebug("Drop 源或目标为空!!!");
            return;
        }

        // Exceptions from the casts, the service calls or the dialogs are logged and swallowed, so
        // a failed drop never reaches the library.
        try
        {
            //分组拖动到分组
            if (sourceItem.IsGroup && targetItem.IsGroup)
            {
                DropGroupToGroup((TreeGroupItemModel)sourceItem, (TreeGroupItemModel)targetItem,
                    dropInfo);
            }
            //分组拖动到设备
            else if (sourceItem.IsGroup && !targetItem.IsGroup)
            {
                DropGroupToDevice((TreeGroupItemModel)sourceItem, (TreeDeviceItemModel)targetItem, dropInfo);
            }
            //设备拖动到分组
            else if (!sourceItem.IsGroup && targetItem.IsGroup)
            {
                DropDeviceToGroup((TreeDeviceItemModel)sourceItem, (TreeGroupItemModel)targetItem,
                    dropInfo);
            }
            //设备拖动到设备
            else
            {
                DropDeviceToDevice((TreeDeviceItemModel)sourceItem, (TreeDeviceItemModel)targetItem,
                    dropInfo);
            }
        }
        catch (Exception e)
        {
            NLogHelper.LogError("Drop 异常!!!", e);
        }
    }

    /// <summary>
    /// 设备拖到设备
    /// </summary>
    /// <param name="sourceItem"></param>
    /// <param name="targetItem"></param>
    /// <param name="dropInfo"></param>
    private static void DropDeviceToDevice(TreeItemModel sourceItem, TreeItemModel targetItem, IDropInfo dropInfo)
    {
        //内部
        if (dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.TargetItemCenter))
        {
            //当前逻辑不处理
            NLogHelper.LogDebug($"Drop 设备【{sourceItem.Name}】拖动到设备【{targetItem.Name}】内不支持");
            // A device cannot contain items, so this case is only logged.
            return;
        }

        //插入到设备前或设备后
        MoveToBeforeOrAfter(sourceItem, targetItem, dropInfo);
    }

    /// <summary>
    /// 分组拖到 设备
    /// </summary>
    /// <param name="sourceItem"></param>
    /// <param name="targetItem"></param>
    /// <param name="dropInfo"></param>
    private static void DropGroupToDevice(TreeItemModel sourceItem, TreeItemModel targetItem, IDropInfo dropInfo)
    {
        //内部
        if (dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.TargetItemCenter))
        {
            NLogHelper.LogDebug($"Drop 分组【{sourceItem.Name}】拖动到设备【{targetItem.Name}】内,不支持");
            return;
        }

        //其他
        var level = GetLevelCount(sourceItem);

        // This check only logs; the depth test below still runs with the out-of-range level.
        if (targetItem.Level < 1)
        {
            NLogHelper.LogWarn("Drop 目标分组的层级不正确(小于1)");
        }

        // Placing the group before or after the target makes it a sibling at the target's Level.
        // The deepest level it reaches is therefore target.Level - 1 + its own depth. For example,
        // a target at Level 2 and a source of depth 2 give 2 - 1 + 2 = 3, which is over 2 and
        // refused. A target at Level 1 gives 2, which is allowed.
        if (targetItem.Level - 1 + level > _maxGroupLevel)
        {
            ShowGroupOverLevelDialog();
            return;
        }

        HandleGroupToBeforeOrAfter(sourceItem, targetItem, dropInfo);
    }

    /// <summary>
    /// 设备拖到 分组
    /// </summary>
    /// <param name="sourceItem"></param>
    /// <param name="targetItem"></param>
    /// <param name="dropInfo"></param>
    private static void DropDeviceToGroup(TreeDeviceItemModel sourceItem, TreeGroupItemModel targetItem,
        IDropInfo dropInfo)
    {
        //内部
        if (dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.TargetItemCenter))
        {
            // A device adds no depth, so it moves into the group with no level or name check.
            DeviceListService.Instance.MoveSourceToGroup(sourceItem, targetItem);
            return;
        }

        //插入到设备前或设备后
        MoveToBeforeOrAfter(sourceItem, targetItem, dropInfo);
        return;
    }

    /// <summary>
    /// 分组拖到分组
    /// </summary>
    /// <param name="sourceItem"></param>
    /// <param name="targetItem"></param>
    /// <param name="dropInfo"></param>
    private static void DropGroupToGroup(TreeGroupItemModel sourceItem, TreeGroupItemModel targetItem,
        IDropInfo dropInfo)
    {
        // Reference equality again. Drag-over already blocks this case, but Drop can still be
        // reached directly.
        if (sourceItem == targetItem)
        {
            NLogHelper.LogWarn("Drop 分组自己拖拽到自己内部，不支持");
            return;
        }

        //内部
        if (dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.TargetItemCenter))
        {
            // A centre drop nests the source inside the target. DropGroupToGroupInner applies its
            // own depth formula.
            DropGroupToGroupInner(sourceItem, targetItem);
            return;
        }

        var level = GetLevelCount(sourceItem);

        if (targetItem.Level < 1)
        {
            NLogHelper.LogWarn("Drop 目标分组的层级不正确(小于1)");
        }

        // Same sibling-depth formula as DropGroupToDevice: target.Level - 1 +
        // GetLevelCount(source).
        if (targetItem.Level - 1 + level > _maxGroupLevel)
        {
            ShowGroupOverLevelDialog();
            return;
        }

        HandleGroupToBeforeOrAfter(sourceItem, targetItem, dropInfo);
    }

    /// <summary>
    /// 分组处理
    /// </summary>
    /// <param name="sourceItem"></param>
    /// <param name="targetItem"></param>
    /// <param name="dropInfo"></param>
    public static void HandleGroupToBeforeOrAfter(TreeItemModel sourceItem, TreeItemModel targetItem,
        IDropInfo dropInfo)
    {
        //找出父节点
        TreeGroupItemModel sourceGroup =
            DeviceListService.Instance.FindPidById(targetItem.Pid);
        if (sourceGroup != null)
        {
            // A clash counts only for a different group with the same name among the new parent's
            // direct children. Confirming the dialog still runs the ordinary before/after move,
            // while cancelling does nothing.
            if (HasSameNameGroup(sourceItem, sourceGroup))
            {
                DialogWindow dialogWindow = new DialogWindow(true);
                var viewModel = dialogWindow.DataContext as Device.ViewModel.DialogBoxViewModel;
                // If the dialog's DataContext is not a DialogBoxViewModel, no dialog is shown and
                // nothing moves.
                if (viewModel != null)
                {
                    viewModel.SetDialogType(DialogType.UserDefined,
                        string.Format(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Device_GroupMergeTipTitle") ?? "",
                            Array.Empty<object>()));
                    viewModel.TipsVisibility = Visibility.Visible;
                    viewModel.CancelCallback = () => { };
                    viewModel.ConfirmCallback = () => { MoveToBeforeOrAfter(sourceItem, targetItem, dropInfo); };
                    dialogWindow.ShowDialog();
                }
            }
            else
            {
                MoveToBeforeOrAfter(sourceItem, targetItem, dropInfo);
            }
        }
        else
        {
            // Without a parent group the drop does nothing beyond this warning.
            NLogHelper.LogWarn("Drop 分组拖拽,分组" + targetItem.Name + "的父节点不存在");
        }
    }

    /// <summary>
    /// 移动到前面或后面
    /// </summary>
    /// <param name="sourceItem"></param>
    /// <param name="targetItem"></param>
    /// <param name="dropInfo"></param>
    private static void MoveToBeforeOrAfter(TreeItemModel sourceItem, TreeItemModel targetItem, IDropInfo dropInfo)
    {
        //放在 设备 或 分组 的前面
        if (dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.BeforeTargetItem))
        {
            // Flags are tested in order, Before first, then After. A position that carries neither
            // flag moves nothing.
            DeviceListService.Instance.MoveSourceToGroupBefore(sourceItem, targetItem);
        }
        //放在 设备 或 分组 的后面
        else if (dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.AfterTargetItem))
        {
            DeviceListService.Instance.MoveSourceToGroupAfter(sourceItem, targetItem);
        }
    }

    /// <summary>
    /// 分组拖到分组
    /// </summary>
    /// <param name="sourceItem"></param>
    /// <param name="targetItem"></param>
    private static void DropGroupToGroupInner(TreeGroupItemModel sourceItem, TreeGroupItemModel targetItem)
    {
        //判断拖拽后的层级不能超过最大值
        var level = GetLevelCount(sourceItem);
        // Nesting puts the source one level below the target, so the deepest level reached is
        // target.Level + depth. A Level 1 target with a source of depth 1 gives 2, which is
        // allowed; a source of depth 2 gives 3, which is refused.
        if (targetItem.Level + level > _maxGroupLevel)
        {
            ShowGroupOverLevelDialog();
            return;
        }

        CheckSameNameAndMerge(sourceItem, targetItem);
    }

    /// <summary>
    /// 判断目标分组内是否存在同名分组
    /// 已经存在，弹窗提示，确认后合并
    /// 不存在，则移动分组到目标分组内
    /// </summary>
    /// <param name="sourceItem"></param>
    /// <param name="targetItem"></param>
    private static void CheckSameNameAndMerge(TreeGroupItemModel sourceItem, TreeGroupItemModel targetItem)
    {
        // If a different child group already has the same name, the user must confirm before the
        // move. Otherwise the move happens at once.
        if (HasSameNameGroup(sourceItem, targetItem))
        {
            ShowGroupMergeDialog(sourceItem, targetItem);
            return;
        }

        //目标分组不存在同名分组
        DeviceListService.Instance.MoveSourceToGroup(sourceItem, targetItem);
    }

    /// <summary>
    /// 获取有多少层(包含自己)
    /// </summary>
    /// <param name="sourceItem"></param>
    /// <returns></returns>
    private static int GetLevelCount(TreeItemModel sourceItem)
    {
        // Counts nested group levels, the group itself included, by recursing into child groups
        // only. Devices add nothing. For example, a group holding a device and a subgroup that
        // holds another subgroup gives 1 + (1 + 1) = 3.
        var level = 1; //自己层1


        if (sourceItem.Children != null && sourceItem.Children.Count > 0)
        {
            //取得分组内部的子项层级最大值
            var childMaxLevel = 0;
            foreach (TreeItemModel item in sourceItem.Children)
            {
                if (item is TreeGroupItemModel tgItem)
                {
                    //判断子分组层级
                    childMaxLevel = Math.Max(childMaxLevel, GetLevelCount(tgItem));
                }
            }

            level += childMaxLevel;
        }

        // The recursion logs once for every group it visits, not only for the top one.
        NLogHelper.LogDebug($"Drop 分组【{sourceItem.Name}】的层级为{level}");
        return level;
    }

    /// <summary>
    /// 分组层级超过
    /// </summary>
    private static void ShowGroupOverLevelDialog()
    {
        DialogWindow dialogWindow = new DialogWindow(true);
        var viewModel = dialogWindow.DataContext as Device.ViewModel.DialogBoxViewModel;
        if (viewModel != null)
        {
            viewModel.SetDialogType(DialogType.UserDefined,
                string.Format(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Device_GroupOverLevel") ?? "", Array.Empty<object>()));
            // Both callbacks are empty, so this dialog only tells the user that the drop was
            // refused.
            viewModel.CancelCallback = () => { };
            viewModel.ConfirmCallback = () => { };
            dialogWindow.ShowDialog();
        }
    }

    #endregion

    #region helper

    /// <summary>
    /// 判断目标分组是否存在相同名称的拖拽源分组 不相等合并
    /// </summary>
    /// <param name="sourceItem"></param>
    /// <param name="targetItem"></param>
    /// <returns></returns>
    private static bool HasSameNameGroup(TreeItemModel sourceItem, TreeGroupItemModel targetItem)
    {
        // Only direct children that are groups are compared, by exact, case-sensitive name. The Id
        // check keeps the source from matching itself when it is already inside the target.
        if (targetItem.Children != null && targetItem.Children.Count > 0)
        {
            foreach (TreeItemModel item in targetItem.Children)
            {
                if (item is TreeGroupItemModel tgItem)
                {
                    //目标分组存在相同拖拽分组
                    if (tgItem.Name == sourceItem.Name && tgItem.Id != sourceItem.Id)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// 分组拖到分组提示
    /// </summary>
    /// <param name="sourceItem"></param>
    /// <param name="targetItem"></param>
    private static void ShowGroupMergeDialog(TreeItemModel sourceItem, TreeGroupItemModel targetItem)
    {
        DialogWindow dialogWindow = new DialogWindow(true);
        var viewModel = dialogWindow.DataContext as Device.ViewModel.DialogBoxViewModel;
        if (viewModel != null)
        {
            viewModel.SetDialogType(DialogType.UserDefined,
                string.Format(Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Device_GroupMergeTipTitle") ?? "",
                    Array.Empty<object>()));
            viewModel.TipsVisibility = Visibility.Visible;
            viewModel.CancelCallback = () => { };
            viewModel.ConfirmCallback = () =>
            {
                // Confirming calls the same MoveSourceToGroup used when no clash exists. Any
                // merging of the two groups is left to DeviceListService.
                DeviceListService.Instance.MoveSourceToGroup(sourceItem, targetItem);
            };
            dialogWindow.ShowDialog();
        }
    }

    #endregion


    /// <summary>
    /// Only items whose drag data is a TreeItemModel can start a drag; everything else in the list
    /// stays fixed.
    /// </summary>
    public bool CanStartDrag(IDragInfo dragInfo)
    {
        if (dragInfo.Data is TreeItemModel)
        {
            return true;
        }

        return false;
    }

    //分组最大层级
    private static readonly int _maxGroupLevel = 2;
}
