/*
 * Handles the playlist editor's commands: deleting the playlist, restarting a device import,
 * opening the task center, and arranging the selected widget container on the canvas. OnToolbar
 * parses the command parameter into a ProgramEditToolbarType and routes it to the z-order or
 * layout helpers. The layout helpers write new values as strings into ContainerSelected.Layout and
 * push them to the qt preview. They then call SaveData(true) and replay the result through
 * OnDragInfoChanged. The z-order helpers gather the ZOrder values of SelectedSceneListItem's
 * containers, swap values with other containers, update preview Z, reorder the
 * ObservableCollection and save. All of them share ContainerSelected, SelectedSceneListItem and
 * playListModel, and do nothing when the state they need is null.
 */
using Base.MessageCenter;
using BLL.Program;
using Config;
using Microsoft.Practices.Composite.Presentation.Commands;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Brireria.Base.Log;
using Brireria.Base.Uitls;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Core.Program.Model.Data;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Device.ViewModel;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.View;
using Brireria.UI.Program.ViewModel.RightProperty.ColorText;
using Brireria.UI.Program.ViewModel.RightProperty.Text;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Windows.Controls.Primitives;
using GongSolutions.Wpf.DragDrop;
using Brireria.UI.Program.ViewModel.RightProperty.Weather;
using Brireria.Core.ProgramImport.Model;
using Brireria.UI.TaskCenter.ViewModel;
using Brireria.Core.Program;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using Brireria.Core.ProgramImport;

namespace Brireria.UI.Program.ViewModel
{
    /// <summary>
    /// 节目编辑 ViewModel
    /// </summary>
    public partial class PlayListEditViewModel : UiDeviceSelectedViewModel
    {
        #region ICommand
        /// <summary>
        /// AgainImportCommand
        /// </summary>
        /// <param name="obj"></param>
        public void OnAgainImportCommand(object obj)
        {
            // Without an import task the method only logs. Otherwise the same task object is
            // removed from the singleton task manager, reset, and added back, in that order, so
            // the import from the device is queued again with reset state.
            if (ImportTask == null)
            {
                NLogHelper.LogInfo("OnAgainImportCommand ImportTask is null");
                return;
            }

            // 移除从设备导入节目的任务的缓存
            NormalSingleton<ProgramImportFromDeviceTaskManager>.Instance.RemoveTask(ImportTask);
            // 重置任务状态
            ImportTask.Reset();
            // 重新导入节目的任务
            NormalSingleton<ProgramImportFromDeviceTaskManager>.Instance.AddTask(ImportTask);
        }

        /// <summary>
        /// 删除命令
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                // The command is built on the first get and cached in _deleteCommand, so every
                // binding shares one instance. Its CanExecute predicate always returns true.
                return _deleteCommand ?? (_deleteCommand = new DelegateCommand<Object>(
                                                            OnDeleteCommand,
                                                            arg => true)
                                                            );
            }
        }
        /// <summary>
        /// OnDeleteCommand
        /// </summary>
        /// <param name="obj"></param>
        public void OnDeleteCommand(object obj)
        {
            // A null PlayListModel or a null playListModel gives an empty string here instead of
            // throwing. The uuid is read through the property and the name through the field.
            string uuid = PlayListModel?.Uuid ?? "";
            string playListName = this.playListModel?.Name ?? "";
            // Cleanup only runs after DeletePlayList reports success. The temp subfolder named
            // after the playlist is deleted, then a "PlayListRefresh" message carrying the uuid is
            // published at DataBind priority for subscribers.
            if (NormalSingleton<PlayListService>.Instance.DeletePlayList(uuid))
            {
                // 删除temp文件里的节目目录
                FileHelper.DeleteDirectory(Path.Combine(CommonFolderHelper.TempFolder, playListName));
                NLogHelper.LogDebug("节目测试：OnDeleteCommand");
                MessageCenter.Instance.Publish(this, new MessageEventArgs("PlayListRefresh", uuid, true), DispatcherPriority.DataBind);
            }
        }
        #endregion

        #region ICommand

        /// <summary>
        /// 任务栏上「发布中」的命令
        /// </summary>
        public ICommand PublishingTaskCenterClickCommand
        {
            get
            {
                // Uses the same lazy, cached pattern as DeleteCommand. Clicking it publishes
                // "TaskCenterShowMessage" with the TASK_RUNNING tab index and no other state
                // change.
                return _publishingTaskCenterClickCommand ?? (_publishingTaskCenterClickCommand = new DelegateCommand<Object>(
                                                            OnPublishingTaskCenterClickCommand,
                                                            arg => true)
                                                            );
            }
        }
        /// <summary>
        /// 任务栏上「发布中」的命令 点击事件
        /// </summary>
        /// <param name="obj"></param>
        public void OnPublishingTaskCenterClickCommand(object? obj)
        {
            // 发布消息
            MessageCenter.Instance.Publish(this, new MessageEventArgs("TaskCenterShowMessage", TableItemIndex.TASK_RUNNING, null), DispatcherPriority.DataBind);
        }

        /// <summary>
        /// 任务栏上的「发布失败」的命令
        /// </summary>
        public ICommand PublishErrorTaskCenterClickCommand
        {
            get
            {
                // Uses the same lazy, cached pattern as DeleteCommand, and its CanExecute is
                // always true.
                return _publisherrorTaskCenterClickCommand ?? (_publisherrorTaskCenterClickCommand = new DelegateCommand<Object>(
                                                            OnPublishErrorTaskCenterClickCommand,
                                                            arg => true)
                                                            );
            }
        }

        /// <summary>
        /// 任务栏上「发布失败」的命令 点击事件
        /// </summary>
        /// <param name="obj"></param>
        public void OnPublishErrorTaskCenterClickCommand(object? obj)
        {

            // The error marker is hidden and the scene toolbar shown before the task center is
            // asked to open its TASK_FAILED tab.
            IsShowTaskError = false; // 点击后消失，显示发布中进度条
            IsShowSenceToolBar = true;// 点击后显示任务栏
            // 发布消息
            MessageCenter.Instance.Publish(this, new MessageEventArgs("TaskCenterShowMessage", TableItemIndex.TASK_FAILED, null), DispatcherPriority.DataBind);

        }
        #endregion

        #region ICommand

        /// <summary>
        /// StackPanel工具栏的点击
        /// </summary>
        public ICommand ToolbarCommand
        {
            get
            {
                // Uses the same lazy, cached pattern as DeleteCommand. The parameter passed from
                // XAML is handed to OnToolbar unchanged.
                return _toolbarCommand ?? (_toolbarCommand = new DelegateCommand<Object>(
                                                            OnToolbar,
                                                            arg => true)
                );
            }
        }

        /// <summary>
        /// 处理工具栏点击命令
        /// </summary>
        /// <param name="obj">工具栏类型枚举值的字符串表示</param>
        private void OnToolbar(object? obj)
        {
            // Both the parameter and the playlist model are required. The Full, VFull and HFull
            // cases read playListModel's Width and Height directly.
            if (obj == null || playListModel == null)
            {
                NLogHelper.LogError("ProgramEdit OnToolbar obj or playListModel is null");
                return;
            }

            // 将object转换为枚举类型
            if (!Enum.TryParse<ProgramEditToolbarType>(obj.ToString(), out ProgramEditToolbarType toolbarType))
            {
                // TryParse matches member names case-sensitively, and it also accepts numeric
                // strings. For example, "999" parses even if no member has that value, and it then
                // falls to the default branch.
                NLogHelper.LogError($"ProgramEdit OnToolbar invalid enum value: {obj}");
                return;
            }

            // Any exception from a handler is logged and swallowed, so a toolbar click never
            // throws back into the binding. This includes FormatException from
            // SetSelectWidgetContainerLayout's Convert.ToSingle and InvalidOperationException from
            // Max or Min on an empty list.
            try
            {
                switch (toolbarType) // 直接匹配枚举类型，性能更好
                {
                    case ProgramEditToolbarType.Clear:
                        ClearWidgetContainers();
                        break;
                    case ProgramEditToolbarType.Delete:
                        OnDeleteWidgetContainer();
                        break;

                    case ProgramEditToolbarType.UpZorder:
                        UpSelectWidgetContainer();
                        break;
                    case ProgramEditToolbarType.DownZorder:
                        DownSelectWidgetContainer();
                        break;
                    case ProgramEditToolbarType.TopZorder:
                        TopSelectWidgetContainer();
                        break;
                    case ProgramEditToolbarType.BottomZorder:
                        BottomSelectWidgetContainer();
                        break;
                    // A value of -1 means "leave unchanged" in SetSelectWidgetContainerLayout.
                    // Full sets all four values to cover the canvas, e.g. 0,0,1920,1080. Because
                    // the height changes, the open text property panel is told.
                    case ProgramEditToolbarType.Full:
                        SetSelectWidgetContainerLayout(0, 0, (int)playListModel.Width, (int)playListModel.Height);
                        OnContainerLayoutHeightPropertyChanged((int)playListModel.Height);
                        break;
                    // Keeps x and width and sets y to 0 and height to the canvas height, so the
                    // height notification is needed here too.
                    case ProgramEditToolbarType.VFull:
                        SetSelectWidgetContainerLayout(-1, 0, -1, (int)playListModel.Height);
                        OnContainerLayoutHeightPropertyChanged((int)playListModel.Height);
                        break;
                    // Only x and width change, so no height notification is sent.
                    case ProgramEditToolbarType.HFull:
                        SetSelectWidgetContainerLayout(0, -1, (int)playListModel.Width, -1);
                        break;
                    // Only y changes, to 0.
                    case ProgramEditToolbarType.VTop:
                        SetSelectWidgetContainerLayout(-1, 0, -1, -1);
                        break;
                    case ProgramEditToolbarType.VCenter:
                        // The centring and bottom/right cases need the container's own size, so
                        // they parse it first in their own handlers.
                        HandleVerticalCenter();
                        break;
                    case ProgramEditToolbarType.VBottom:
                        HandleVerticalBottom();
                        break;
                    // Only x changes, to 0.
                    case ProgramEditToolbarType.HLeft:
                        SetSelectWidgetContainerLayout(0, -1, -1, -1);
                        break;
                    case ProgramEditToolbarType.HCenter:
                        HandleHorizontalCenter();
                        break;
                    case ProgramEditToolbarType.HRight:
                        HandleHorizontalRight();
                        break;

                    case ProgramEditToolbarType.Less:// 宽高-1
                        break;
                    case ProgramEditToolbarType.More:// 宽高+1
                        break;
                    case ProgramEditToolbarType.OriginalSize:
                        break;
                    case ProgramEditToolbarType.AutoFit:
                        break;
                    // Only an enum value not covered above reaches this branch, such as a numeric
                    // string accepted by TryParse.
                    default:
                        NLogHelper.LogError($"ProgramEdit OnToolbar unknown toolbar type: {toolbarType}");
                        break;
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError($"ProgramEdit OnToolbar exception: {ex.Message}", ex);
            }
        }




        #endregion

        #region Container Action

        /// <summary>
        /// The new height goes to whichever property panel is shown in CurrentControl. A text
        /// property view model is checked first, and if it matches the color text case is skipped.
        /// Any other DataContext, or a null CurrentControl, ignores the call.
        /// </summary>
        private void OnContainerLayoutHeightPropertyChanged(int height)
        {
            var view = CurrentControl?.DataContext as TextPropertyBaseViewModel;
            if (view != null)
            {
                view.OnContainerLayoutHeightPropertyChanged(height);
                return;
            }

            var ctView = CurrentControl?.DataContext as ColorTextPropertyControlViewModel;
            if (ctView != null)
            {
                ctView.OnContainerLayoutHeightPropertyChanged(height);
            }
        }


        /// <summary>
        /// 垂直居中
        /// </summary>
        private void HandleVerticalCenter()
        {

            // Layout.height is stored as a string and must parse as an int. A value such as "12.5"
            // fails, so the method logs and leaves the container in place.
            if (ContainerSelected == null || playListModel == null || !int.TryParse(ContainerSelected.Layout.height, out var containerHeight))
            {
                NLogHelper.LogError("ProgramEdit HandleVerticalCenter ContainerSelected or playListModel is null or Layout.height is invalid");
                return;
            }
            //计算垂直居中时
            var vCenter = (int)(playListModel.Height / 2d - containerHeight / 2);

            // The canvas half uses double division but containerHeight / 2 is integer division.
            // For a 1080 canvas and a 101 high container: 540 - 50 = 490. Only y is changed.
            SetSelectWidgetContainerLayout(-1, vCenter, -1, -1);

        }

        /// <summary>
        /// 垂直居底
        /// </summary>
        private void HandleVerticalBottom()
        {
            // The same guard as HandleVerticalCenter: a selection, a model and an integer height
            // are all required.
            if (ContainerSelected == null || playListModel == null || !int.TryParse(ContainerSelected.Layout.height, out var containerHeight))
            {
                NLogHelper.LogError("ProgramEdit HandleVerticalBottom ContainerSelected or playListModel is null or Layout.height is invalid");
                return;
            }
            //计算垂直居底时
            var vBottom = (int)(playListModel.Height - containerHeight);
            // The container's bottom edge is aligned with the canvas bottom. For a 1080 canvas and
            // a 200 high container, y = 880.
            SetSelectWidgetContainerLayout(-1, vBottom, -1, -1);

        }
        /// <summary>
        /// 水平居中
        /// </summary>
        private void HandleHorizontalCenter()
        {
            // Width is parsed from the string Layout.width, so a non-integer value aborts with a
            // log entry.
            if (ContainerSelected == null || playListModel == null || !int.TryParse(ContainerSelected.Layout.width, out var containerWidth))
            {
                NLogHelper.LogError("ProgramEdit HandleHorizontalCenter ContainerSelected or playListModel is null or Layout.width is invalid");
                return;
            }
            //计算水平居中时
            var hCenter = (int)(playListModel.Width / 2d - containerWidth / 2);
            // Uses the same mixed division as the vertical case. For a 1920 canvas and a 301 wide
            // container: 960 - 150 = 810. Only x is changed.
            SetSelectWidgetContainerLayout(hCenter, -1, -1, -1);

        }

        /// <summary>
        /// 水平居右
        /// </summary>
        private void HandleHorizontalRight()
        {
            // The same guard as HandleHorizontalCenter.
            if (ContainerSelected == null || playListModel == null || !int.TryParse(ContainerSelected.Layout.width, out var containerWidth))
            {
                NLogHelper.LogError("ProgramEdit HandleHorizontalRight ContainerSelected or playListModel is null or Layout.width is invalid");
                return;
            }
            //计算水平居右
            var hRight = (int)(playListModel.Width - containerWidth);
            // The container's right edge is aligned with the canvas edge. For a 1920 canvas and a
            // 400 wide container, x = 1520.
            SetSelectWidgetContainerLayout(hRight, -1, -1, -1);

        }

        /// <summary>
        /// 清空画布
        /// </summary>
        private void ClearWidgetContainers()
        {
            // There is no scene to clear, so no dialog is shown.
            if (SelectedSceneListItem == null)
            {
                return;
            }
            // Clearing happens only inside ConfirmCallback. Closing the dialog any other way
            // leaves the containers untouched.
            DialogWindow win = new DialogWindow(true);
            if (win.DataContext is DialogBoxViewModel viewmodel)
            {
                viewmodel.SetDialogType(DialogType.Confirm, "");
                viewmodel.Content = ResourceDictionaryManager.GetResource("PlayList_Edit_ClearTip", null);
                viewmodel.ConfirmCallback = () =>
                {
                    // Previews are disposed while the containers are still in the collection,
                    // because their Uuids are read from it.
                    foreach (var container in SelectedSceneListItem.Page.WidgetContainers)
                    {//释放容器预览
                        qt.PreviewManager.Instance.DisposeWidgetContainerPreview(container.Uuid.ToString());
                    }

                    // After clearing, the selection fields are reset so nothing points at removed
                    // containers. The change is then saved, the real-time check is run, and the
                    // text editor is hidden.
                    SelectedSceneListItem.Page.WidgetContainers.Clear();
                    SelectedWidgetItem = null;
                    ContainerSelected = null;

                    this.SaveData(true);
                    ProgramRealTimeCheck();
                    IsShowTextEdit = false;
                };
                // ShowDialog is modal in WPF, so any confirmed clear has finished before the
                // property change below is raised.
                win.ShowDialog();
            }
            // Raised whether or not the user confirmed, and also when the dialog's DataContext was
            // not a DialogBoxViewModel.
            RaisePropertyChanged("ClearIsEnabled");

        }


        /// <summary>
        /// Moves the selected container up one layer by swapping with the next higher ZOrder value.
        /// </summary>
        internal void UpSelectWidgetContainer()
        {
            if (SelectedSceneListItem == null || ContainerSelected == null)
            {
                return;
            }

            List<int> zOrderList = new List<int>();
            GetZOrderList(zOrderList, SelectedSceneListItem);

            // Already on top means nothing to do. Otherwise the smallest higher value is chosen:
            // with ZOrders {0,2,5} and the selection at 2, it swaps with the container at 5.
            if (zOrderList.Max() == ContainerSelected.ZOrder)
            {
                return;
            }
            //上移场景序号
            var UpWmZorder = zOrderList.Where(x => x > ContainerSelected.ZOrder).Min();

            //交换位置
            var oldWC = SelectedSceneListItem.Page.WidgetContainers.FirstOrDefault(i => i.ZOrder == UpWmZorder);
            // FirstOrDefault takes the first container holding that value if several share it.
            // ExchangeZOrder gets the collection, so the list positions are swapped as well as the
            // values.
            if (oldWC != null)
            {
                ExchangeZOrder(oldWC, ContainerSelected, SelectedSceneListItem.Page.WidgetContainers);
                SaveData(true);
            }
        }



        /// <summary>
        /// The mirror of UpSelectWidgetContainer. With ZOrders {0,2,5} and the selection at 2, it
        /// swaps with the container at 0.
        /// </summary>
        internal void DownSelectWidgetContainer()
        {
            if (SelectedSceneListItem == null || ContainerSelected == null)
            {
                return;
            }

            List<int> zOrderList = new List<int>();
            GetZOrderList(zOrderList, SelectedSceneListItem);

            // A selection already at the minimum ZOrder is left unchanged.
            if (zOrderList.Min() == ContainerSelected.ZOrder)
            {
                return;
            }

            var DownWmZorder = zOrderList.Where(x => x < ContainerSelected.ZOrder).Max();
            //交换位置
            var oldWC = SelectedSceneListItem.Page.WidgetContainers.FirstOrDefault(i => i.ZOrder == DownWmZorder);
            // Both ZOrder values and the collection positions are swapped before saving.
            if (oldWC != null)
            {
                ExchangeZOrder(oldWC, ContainerSelected, SelectedSceneListItem.Page.WidgetContainers);
                SaveData(true);
            }
        }

        /// <summary>
        /// Brings the selection to the top through a chain of swaps with every higher value in
        /// ascending order.
        /// </summary>
        internal void TopSelectWidgetContainer()
        {
            if (SelectedSceneListItem == null || ContainerSelected == null)
            {
                return;
            }

            List<int> zOrderList = new List<int>();
            GetZOrderList(zOrderList, SelectedSceneListItem);
            // The chain is skipped when the selection already holds the maximum.
            if (zOrderList.Max() == ContainerSelected.ZOrder)
            {
                return;
            }

            List<int> zOrderListTemp = new List<int>();
            foreach (var tmpZorder in zOrderList.Where(x => x > ContainerSelected.ZOrder).OrderBy(x => x))
            {
                zOrderListTemp.Add(tmpZorder);
            }

            // Trace with A=0, B=1, C=2 and A selected. The list is (1,2). Swapping with B gives
            // A=1, B=0. Swapping with C, which still holds 2, gives A=2, C=1. A ends on top and
            // the others each drop one value while keeping their order.
            ExchangeZOrderList(zOrderListTemp, ContainerSelected, SelectedSceneListItem.Page.WidgetContainers);
            SaveData(true);
        }

        /// <summary>
        /// Sends the selection to the bottom by swapping through every lower value in descending
        /// order.
        /// </summary>
        internal void BottomSelectWidgetContainer()
        {
            if (SelectedSceneListItem == null || ContainerSelected == null)
            {
                return;
            }

            List<int> zOrderList = new List<int>();
            GetZOrderList(zOrderList, SelectedSceneListItem);
            if (zOrderList.Min() == ContainerSelected.ZOrder)
            {
                return;
            }

            List<int> zOrderListTemp = new List<int>();
            foreach (var tmpZorder in zOrderList.Where(x => x < ContainerSelected.ZOrder).OrderByDescending(x => x))
            {
                zOrderListTemp.Add(tmpZorder);
            }

            // Trace with A=2, B=0, C=1 and A selected. The list is (1,0). Swapping with C gives
            // A=1, C=2. Swapping with B gives A=0, B=1. A ends at the bottom and the others rise
            // by one value.
            ExchangeZOrderList(zOrderListTemp, ContainerSelected, SelectedSceneListItem.Page.WidgetContainers);
            SaveData(true);
        }
        /// <summary>
        /// 交换容器层级列表函数
        ///zorderListTemp：要比较的z值
        ///newWC：比较的容器
        /// widgetContainerDatas：其他容器
        ///例如我其余容器z序值为（0,1,2），newWC的z为0，如果为置顶操作，此时zorderListTemp为（1,2）,操作效果为要比较的容器z值与newWC的z值进行循环交换，最后得到的效果是（2,1,0）
        /// 如果为置底操作，此时zorderListTemp为（2,1），循环交换最后效果为（1,2,0）
        /// </summary>
        /// <param name="zOrderListTemp"></param>
        /// <param name="newWC"></param>
        /// <param name="widgetContainerDatas"></param>
        private static void ExchangeZOrderList(List<int> zOrderListTemp, WidgetContainerData newWC, ObservableCollection<WidgetContainerData>
            widgetContainerDatas)
        {
            // Each lookup runs after the previous swap, so it finds the container that currently
            // holds that value. Since the selection always holds the value just visited, it is
            // never matched again.
            foreach (int zOrder in zOrderListTemp)
            {
                WidgetContainerData? oldWC = widgetContainerDatas.FirstOrDefault(i => i.ZOrder == zOrder);
                if (oldWC != null)
                {
                    // The collection is not passed here, so only the values and preview Z change
                    // per step. The list is reordered once afterwards by the Sort call keyed on
                    // ZOrder.
                    ExchangeZOrder(oldWC, newWC);
                }
            }
            widgetContainerDatas.Sort(x => x.ZOrder);
        }

        /// <summary>
        /// The tuple assignment swaps the two ZOrder values without a temporary. Both previews then
        /// get their new Z, and a null preview is skipped.
        /// </summary>
        private static void ExchangeZOrder(WidgetContainerData oldWC, WidgetContainerData newWC, ObservableCollection<WidgetContainerData>?
             containers = null)
        {
            (newWC.ZOrder, oldWC.ZOrder) = (oldWC.ZOrder, newWC.ZOrder);

            qt.PreviewManager.Instance.GetContainerPreview(oldWC.Uuid.ToString())?.SetWidgetZ(oldWC.ZOrder);
            qt.PreviewManager.Instance.GetContainerPreview(newWC.Uuid.ToString())?.SetWidgetZ(newWC.ZOrder);

            // 如果提供了容器集合，也交换在集合中的位置
            if (containers != null)
            {
                // Only Up and Down pass the collection. Top and Bottom rely on the final sort in
                // ExchangeZOrderList instead.
                ExchangeContainerPosition(oldWC, newWC, containers);
            }
        }

        /// <summary>
        /// 在容器集合中交换两个容器的位置
        /// </summary>
        /// <param name="container1">容器1</param>
        /// <param name="container2">容器2</param>
        /// <param name="containers">容器集合</param>
        private static void ExchangeContainerPosition(WidgetContainerData container1, WidgetContainerData container2, ObservableCollection<WidgetContainerData> containers)
        {
            // Missing arguments are logged at debug level and the method returns without changing
            // anything.
            if (container1 == null || container2 == null || containers == null)
            {
                NLogHelper.LogDebug(LogModuleType.UI, $"交换容器位置失败: 参数为空 - container1={container1 != null}, container2={container2 != null}, containers={containers != null}");
                return;
            }

            int index1 = containers.IndexOf(container1);
            int index2 = containers.IndexOf(container2);

            // IndexOf returns -1 for a container not in the collection, and then nothing is moved.
            if (index1 == -1 || index2 == -1)
            {
                NLogHelper.LogDebug(LogModuleType.UI, $"交换容器位置失败: 容器不在集合中 - index1={index1}, index2={index2}, container1.Uuid={container1.Uuid}, container2.Uuid={container2.Uuid}");
                return;
            }

            if (index1 == index2)
            {
                NLogHelper.LogDebug(LogModuleType.UI, $"交换容器位置取消: 同一元素无需交换 - index={index1}, container.Uuid={container1.Uuid}");
                return;
            }

            // The count is recorded so that each Move is skipped if the collection size has
            // changed since the start.
            int originalCount = containers.Count;
            NLogHelper.LogDebug(LogModuleType.UI, $"开始交换容器位置: index1={index1}, index2={index2}, count={originalCount}, container1.Uuid={container1.Uuid}, container2.Uuid={container2.Uuid}");

            try
            {
                // 两步交换法：1->2, 2->1
                if (index1 > index2)
                {
                    // 检查索引是否还有效
                    if (index1 >= containers.Count || index2 >= containers.Count || containers.Count != originalCount)
                    {
                        NLogHelper.LogInfo(LogModuleType.UI, $"交换容器位置失败: 第一次 Move 前检查失败 - index1={index1}, index2={index2}, currentCount={containers.Count}, originalCount={originalCount}");
                        return;
                    }

                    // Trace with index1=4 and index2=1. Move(4,1) puts container1 at 1 and shifts
                    // the items at 1..3 to 2..4, so container2 is now at index2+1 = 2.
                    containers.Move(index1, index2);
                    NLogHelper.LogDebug(LogModuleType.UI, $"第一次 Move 完成: ({index1} -> {index2})");

                    // 再次检查
                    if (index1 >= containers.Count || containers.Count != originalCount)
                    {
                        NLogHelper.LogInfo(LogModuleType.UI, $"交换容器位置失败: 第二次 Move 前检查失败 - index1={index1}, currentCount={containers.Count}, originalCount={originalCount}");
                        return;
                    }

                    // Move(2,4) then takes container2 to 4, which completes the swap.
                    containers.Move(index2 + 1, index1);
                    NLogHelper.LogDebug(LogModuleType.UI, $"第二次 Move 完成: ({index2 + 1} -> {index1}), 交换成功");
                }
                else
                {
                    // 检查索引是否还有效
                    if (index2 >= containers.Count || index1 >= containers.Count || containers.Count != originalCount)
                    {
                        NLogHelper.LogInfo(LogModuleType.UI, $"交换容器位置失败: 第一次 Move 前检查失败 - index1={index1}, index2={index2}, currentCount={containers.Count}, originalCount={originalCount}");
                        return;
                    }

                    // Trace with index1=1 and index2=4. Move(4,1) puts container2 at 1 and pushes
                    // container1 to index1+1 = 2.
                    containers.Move(index2, index1);
                    NLogHelper.LogDebug(LogModuleType.UI, $"第一次 Move 完成: ({index2} -> {index1})");

                    // 再次检查
                    if (index2 >= containers.Count || containers.Count != originalCount)
                    {
                        NLogHelper.LogInfo(LogModuleType.UI, $"交换容器位置失败: 第二次 Move 前检查失败 - index2={index2}, currentCount={containers.Count}, originalCount={originalCount}");
                        return;
                    }

                    // Move(2,4) then puts container1 at 4, so the two items have traded places.
                    containers.Move(index1 + 1, index2);
                    NLogHelper.LogDebug(LogModuleType.UI, $"第二次 Move 完成: ({index1 + 1} -> {index2}), 交换成功");
                }
            }
            catch (ArgumentOutOfRangeException ex)
            {
                // Only ArgumentOutOfRangeException is caught and logged here. Other exception
                // types propagate to the caller.
                NLogHelper.LogError(LogModuleType.UI, $"交换容器位置时索引越界: index1={index1}, index2={index2}, count={containers.Count}", ex);
                // 不重新抛出异常，避免程序崩溃
            }
        }

        /// <summary>
        /// Values are appended to the caller's list, not replacing its contents. Null entries are
        /// skipped and duplicate ZOrder values are kept.
        /// </summary>
        private static void GetZOrderList(List<int> zOrderList, SceneData sceneData)
        {
            foreach (WidgetContainerData c in sceneData.Page.WidgetContainers)
            {
                if (c != null)
                {
                    zOrderList.Add(c.ZOrder);
                }
            }
        }

        /// <summary>
        /// 设置选择的容器的布局
        /// </summary>
        /// <param name="x">左侧大小</param>
        /// <param name="y">顶部大小</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        private void SetSelectWidgetContainerLayout(int x = -1, int y = -1, int width = -1, int height = -1)
        {
            // Each argument left at -1 keeps its current value. With no selection, nothing is
            // changed or saved.
            if (ContainerSelected == null)
            {
                return;
            }

            // If no preview exists, wcp is null. The stored layout strings are still updated and
            // saved.
            qt.ContainerPreview? wcp = qt.PreviewManager.Instance.GetContainerPreview(ContainerSelected.Uuid.ToString());
            if (x != -1)
            {
                ContainerSelected.Layout.x = x.ToString();
                wcp?.SetWidgetX(x);
            }
            if (y != -1)
            {
                ContainerSelected.Layout.y = y.ToString();
                wcp?.SetWidgetY(y);
            }
            if (width != -1)
            {
                ContainerSelected.Layout.width = width.ToString();
                wcp?.SetWidgetWidth(width);
            }
            if (height != -1)
            {
                ContainerSelected.Layout.height = height.ToString();
                wcp?.SetWidgetHeight(height);
            }
            // Saving happens before the layout is rebuilt from all four stored strings, including
            // the ones left unchanged.
            SaveData(true);
            qt.WidgetLayout layout = new qt.WidgetLayout();
            // Convert.ToSingle followed by an int cast truncates, so "12.7" becomes 12. A
            // non-numeric string throws FormatException, which reaches OnToolbar's catch on this
            // path.
            layout.X = (int)Convert.ToSingle(ContainerSelected.Layout.x);
            layout.Y = (int)Convert.ToSingle(ContainerSelected.Layout.y);
            layout.Width = (int)Convert.ToSingle(ContainerSelected.Layout.width);
            layout.Height = (int)Convert.ToSingle(ContainerSelected.Layout.height);
            // Pressed and Released are the same layout, so OnDragInfoChanged handles it as a drag
            // that ended at the new position.
            OnDragInfoChanged(new DragInfoChangedResult() { Id = ContainerSelected.Uuid.ToString(), Released = layout, Pressed = layout });
        }
        #endregion


        #region ICommand

        /// <summary>
        /// 预览命令
        /// </summary>
        public ICommand ProgramPreviewCommand
        {
            // Created lazily on first get and cached. The single-argument DelegateCommand
            // constructor is used, so no CanExecute predicate is supplied.
            get { return _programPreviewCommand ?? (_programPreviewCommand = new DelegateCommand<object>(OnProgramProgramPreviewCommand)); }
        }

        #endregion
    }
}
