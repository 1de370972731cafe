/*
 * Handles the editing side of the program editor: it places widgets into containers on the
 * selected scene's page, splits widgets out into new containers, deletes them, copies preview drag
 * and resize events back into layouts, and saves the result. Most edits follow the same path:
 * change the selected scene's Page.WidgetContainers, update the matching previews through
 * PreviewManager, then call SaveData. SaveData writes the selected scene back into playListModel,
 * persists it through PlayListService and then fires the scene-changed callbacks. The methods
 * share containerSelected, _selectedSceneListItem and playListModel, and BindingCommand must run
 * before the delete and split commands are non-null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using BLL.Program;
using brireria.Core.Device;
using brireria.Core.Device.Model;
using Brireria.UI.Common.ViewModel;
using GongSolutions.Wpf.DragDrop;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base;
using Brireria.Base.Log;
using Brireria.Base.TrackingPoint;
using Brireria.Base.TrackingPoint.Helper;
using Brireria.Base.TrackingPoint.Models.Enums;
using Brireria.Base.TrackingPoint.Models.Properties;
using Brireria.Base.Utils;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Core.Program;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Program.Helper;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.View;
using Brireria.UI.Program.View.RightProperty;
using Brireria.UI.Program.ViewModel.RightProperty;
using Brireria.UI.Program.ViewModel.RightProperty.Text;
using Device = brireria.Core.Device.Model.Device;
using DeviceManager = brireria.Core.Device.DeviceManager;

namespace Brireria.UI.Program.ViewModel
{
    public partial class PlayListEditViewModel : UiDeviceSelectedViewModel
    {
        /// <summary>
        /// 横竖屏的关键数据绑定
        /// </summary>
        public ObservableCollection<WidgetMediaStore> FileItems
        {
            get => _fileItems;
            set
            {
                // The same collection instance is handed to both drag and drop handlers, so
                // replacing FileItems also replaces what they read and modify.
                _fileItems = value;
                MediumDropHandler.AllFileItems = _fileItems;
                MediumDragHandler.AllFileItems = _fileItems;
                RaisePropertyChanged(nameof(FileItems));
            }
        }

        public int SelectedTabIndex
        {
            get
            {
                return _selectedTabIndex;
            }
            set
            {
                // Notifies only on a real change, so assigning the current index again raises no
                // PropertyChanged.
                if (_selectedTabIndex != value)
                {
                    _selectedTabIndex = value;
                    RaisePropertyChanged(nameof(SelectedTabIndex));
                }
            }
        }

        public int SelectedPropertySettingIndex
        {
            get
            {
                return _selectedPropertySettingIndex;
            }
            set
            {
                if (_selectedPropertySettingIndex != value)
                {
                    _selectedPropertySettingIndex = value;
                    RaisePropertyChanged(nameof(SelectedPropertySettingIndex));
                }
            }
        }

        public ICommand TabSelectionChangedCommand
        {
            get
            {
                // The command is created on first access and the same instance is returned
                // afterwards.
                if (tabSelectionChangedCommand == null)
                {
                    tabSelectionChangedCommand = new DelegateCommand<object>(MediumTabControlChanged);
                }
                return tabSelectionChangedCommand;
            }
        }

        /// <summary>
        /// 节目发布命令
        /// </summary>
        public ICommand PublishCommand
        {
            get { return publishCommand ?? (publishCommand = new DelegateCommand<object>(OnPublishCommand)); }
        }
        public ICommand BatchPublishCommand
        {
            // The command parameter is discarded; batch publish takes no argument.
            get { return batchPublishCommand ?? (batchPublishCommand = new DelegateCommand<object>(_ => OnBatchPublishCommand())); }
        }
        /// <summary>
        /// Copies the three members into locals first, so the null check and the later calls all
        /// see the same values. The thumbnail path is named after the scene uuid inside the
        /// playlist's folder, e.g. "&lt;sceneUuid&gt;.jpg". The action is invoked synchronously,
        /// followed by a fixed 500 ms wait before logging.
        /// </summary>
        public async Task OnScreenShot()
        {
            var selectedScene = SelectedSceneListItem;
            var screenShotref = ScenePageScreenShotAction;
            var plModel = PlayListModel;
            if (selectedScene != null && screenShotref != null && plModel != null)
            {
                var path = Config.CommonFolderHelper.GetThumbnailPath($"{selectedScene.Uuid}.jpg", plModel.Uuid);
                screenShotref(path);
                await Task.Delay(500);
                NLogHelper.LogInfo(LogModuleType.Device, "ScenePageScreenShotAction task await:" + path);
            }
        }
        /// <summary>
        /// 发布命令
        /// </summary>
        /// <param name="obj"></param>
        private void OnPublishCommand(object obj)
        {
            // A device that is online but not logged in triggers the login flow instead of a
            // publish.
            if (_deviceModel.Status == brireria.Core.Device.Model.Device.DeviceStatus.OnlineNotLogged)
            {
                LoginAction?.Invoke();
            }
            else
            {
                // Without a loaded program the publish ends after logging; nothing is shown to the
                // user.
                if (PlayListModel == null)
                {
                    NLogHelper.LogInfo(LogModuleType.Program, "PlayListModel is null");
                    return;
                }
                // Passes the command on to the PlayListData overload, which runs on a pool thread.
                OnPublishCommand(PlayListModel);
            }
        }
        /// <summary>
        /// This overload does all its work on a pool thread. The publish runs as a task-center
        /// task, whose progress and result come back through the TaskCenter messages.
        /// </summary>
        private async void OnPublishCommand(PlayListData playListData)
        {
            await Task.Run(() => {
            if (DeviceModel == null)
            {
                return;
            }

                // Called without await, so StartPublish runs as soon as the screenshot action has
                // been invoked, not after OnScreenShot's 500 ms delay.
                OnScreenShot();

                // Each publish gets a fresh uuid, so repeated publishes of the same program are
                // separate tasks.
                Core.Program.Publish.Publish.StartPublish(DeviceModel, playListData, Guid.NewGuid().ToString());
            });
        }

        /// <summary>
        /// Handler for the batch publish window closing; invokes PopupPublishAction only when one
        /// is set.
        /// </summary>
        private void batchPublishWindow_Close(object sender, EventArgs e)
        {
            if (this.PopupPublishAction != null)
            {
                this.PopupPublishAction();
            }
        }

        /// <summary>
        /// Relative paths always return true. A fully qualified path returns true only when its
        /// root string exactly matches the name of a fixed drive. For example, "D:\media\a.mp4" has
        /// root "D:\", which matches if D is a fixed disk. A path on a removable drive returns
        /// false, and so does a UNC path, whose root "\\server\share" is not a drive name.
        /// </summary>
        static public bool IsPathOnCurrentDevice(string path)
        {
            if (!System.IO.Path.IsPathFullyQualified(path))
            {
                return true;
            }

            string pathRoot = System.IO.Path.GetPathRoot(path);
            DriveInfo[] allDrives = DriveInfo.GetDrives();
            HashSet<string> fixedDriveNames = new HashSet<string>();
            foreach (DriveInfo drive in allDrives)
            {
                if (drive.DriveType == DriveType.Fixed)
                {
                    fixedDriveNames.Add(drive.Name);
                }
            }
            return fixedDriveNames.Contains(pathRoot);
        }
        /// <summary>
        /// 删除小部件命令
        /// </summary>
        public ICommand DeleteWidgetCommand { get; set; }

        /// 拆分小部件命令
        public ICommand DivideWidgetCommand { get; set; }

        /// <summary>
        /// Creates the command instances; until this runs, DeleteWidgetCommand and
        /// DivideWidgetCommand stay null. AddMediaToEditArea is always executable.
        /// </summary>
        private void BindingCommand()
        {
            AddMediaToEditArea = new DelegateCommand<object>(
                OnAddMediaToEditArea, arg => true);
            BorderDrawCommand = new DelegateCommand<object>(OnBorderDraw);
            DeleteWidgetCommand = new DelegateCommand<object>(DeleteWidget);//删除小部件命令绑定
            DivideWidgetCommand = new DelegateCommand<object>(DivideWidget);//拆分小部件命令绑定
        }

        /// <summary>
        /// 拆分小部件命令实现
        /// </summary>
        private void DivideWidget(object obj)
        {
            //如果选中的容器为空或容器里的部件个数小于等于1，则拆分无意义，直接跳过
            if (containerSelected == null || containerSelected.Contents.Widgets.Count <= 1)
                return;

            //如果当前选中的页面中容器个数已经等于20，则跳过
            if (SelectedSceneListItem?.Page.WidgetContainers.Count >= 20)
            {
                // The count 20 is passed into the localized message format as well as used for the
                // check above.
                ResultBox.Instance.ShowResult(string.Format(ResourceDictionaryManager.GetResource("Program_MaxWindowCount"), 20), ResultType.Warning, 3);
                return;
            }
            //生成新创建的容器的布局参数
            Layout layout = new Layout()
            {
                x = "0",
                y = "0",
                width = (playListModel.Width / 2d).ToString(),
                height = (playListModel.Height / 2d).ToString(),
                screenHeight = playListModel.Height,
                screenWidth = playListModel.Width
            };
            // The default new layout sits at 0,0 with half the screen size, e.g. 960 by 540 for a
            // 1920 by 1080 program. If the selected container also sits at 0,0, the new one is
            // offset to 12,12 so it is not stacked exactly on the source.
            if (ContainerSelected.Layout.xNum == 0 && ContainerSelected.Layout.yNum == 0)
                layout = new Layout()
                {
                    x = "12",
                    y = "12",
                    width = (playListModel.Width / 2d).ToString(),
                    height = (playListModel.Height / 2d).ToString(),
                    screenHeight = playListModel.Height,
                    screenWidth = playListModel.Width
                };
            //创建新容器
            var widgetContainer = new WidgetContainerData()
            {
                Uuid = Guid.NewGuid(),
                ZOrder = _selectedSceneListItem.Page.WidgetContainers.Max(r => r.ZOrder) + 1,//为容器的ZOrder设置为最大ZOrder值加1
                Layout = layout
            };

            //获取选中的小部件
            var dragItem = obj as ListViewItem;
            // The argument must be a ListViewItem whose DataContext is a WidgetData. Otherwise the
            // method returns and the container built above is never added.
            if (dragItem == null)
                return;

            //在新建的容器中添加被选中的小部件
            var widgetData = dragItem.DataContext as WidgetData;
            if (widgetData == null)
                return;
            // The widget object itself moves into the new container; no copy is made.
            widgetContainer.Contents.Widgets.Add(widgetData);
            // A widget carries its container's Layout, as OnAddWidgetToArea gives it, so the moved
            // widget takes the new container's in place of the old one's.
            widgetData.Layout = widgetContainer.Layout;
            //节目单中不能存在ZOrder=0的部件，将被选中的小部件的ZOrder设置为1
            widgetData.ZOrder = 1;
            //在选中的画面中添加新创建的容器
            _selectedSceneListItem.Page.WidgetContainers.Add(widgetContainer);
            //移除被拆分的容器中的被拆分的小部件
            this.DeleteWidget(obj);
            // DeleteWidget above ran while ContainerSelected still pointed at the source
            // container, so it removed the widget from there and saved. Only after that is the new
            // container's preview built, and the selection switches after the preview exists.
            this.AddWidgetContainerPreview(widgetContainer);
            //选中新创建的容器
            ContainerSelected = widgetContainer;
            // Runs after the selection switch so it works on the new container.
            UpdateContainerSelectedScreenSize();
        }

        /// <summary>
        /// Builds and registers the preview for a container. The preview is keyed by the container
        /// uuid, and the layout callback is hooked before the preview is created. Each widget gets
        /// a new preview if PreviewManager holds none for its uuid; an existing one is
        /// re-initialized instead. A selected preview is only selected, while an unselected one
        /// starts previewing. Both are then enabled and given the container's ZOrder.
        /// </summary>
        private ContainerPreview AddWidgetContainerPreview(WidgetContainerData wcData, bool isSelect = false, bool isCreate = true)
        {
            wcData.Layout.CallBack = RaiseDragHelperAndSelectImage;
            var wcPre = new ContainerPreview(wcData, isCreate);
            PreviewManager.Instance.AddContainerPreview(wcData.Uuid.ToString(), wcPre);
            for (var i = 0; i < wcData.Contents.Widgets.Count; i++)
            {
                var widget = wcData.Contents.Widgets[i];
                var widgetPreview = PreviewManager.Instance.GetWidgetPreview(widget.Uuid.ToString());
                if (widgetPreview == null)
                {
                    // A missing widget preview is created under this container's preview id.
                    AddWidgetPreview(wcPre.GetId(), widget, false, true);
                }
                else
                {
                    widgetPreview.InitWidget();
                }
            }

            if (isSelect)
            {
                wcPre.SetWidgetSelect(true);
            }
            else
            {
                wcPre.StartPreview();
            }
            wcPre.SetWidgetContainerEnable(true);
            wcPre.SetWidgetZ(wcData.ZOrder);
            return wcPre;
        }

        /// <summary>
        /// Only text property view models are wired; for any other property view model this does
        /// nothing. Their edit action opens the inline editor through the overload below.
        /// </summary>
        public void SetTextAction(WidgetPropertyBaseViewModel widget)
        {
            if (widget is TextPropertyBaseViewModel text)
            {
                text.EditTextAction = SetTextAction;
            }
        }
       
        public void SetTextAction(TextPropertyBaseViewModel text)
        {
            // IsShowTextEdit is set even when no TextEdit control exists yet.
            IsShowTextEdit = true;
            if (TextEdit == null)
            {
                return;
            }

            // Exits the editor's current widget before loading this text's content, single-line
            // flag, alignment values and callbacks. The current canvas scale is applied last.
            TextEdit.ExitWidget();
            TextEdit.InitTextEditControl(text, text.TextInfo, text.SelectWidget?.singleLine ?? false, IsJT,
                Brushes.Black, text.OnConfirm());
            TextEdit.VerticalAliment = text.VerticalAliment;
            TextEdit.VerticalAlimentAction = text.VerAction;
            TextEdit.HorizontalAliment = text.HorizontalAliment;
            TextEdit.HorizontalAlimentAction = text.HorAction;
            TextEdit.ApplyScale(CanvasScale);
            
        }
        public void SetExitTextAction()
        {
            IsShowTextEdit = false;
        }
        /// <summary>
        /// 删除小部件
        /// </summary>
        /// <param name="obj"></param>
        public void DeleteWidget(object obj)
        {
            // Like DivideWidget, this acts only on a ListViewItem carrying a WidgetData.
            var dragItem = obj as ListViewItem;
            if (dragItem == null)
                return;

            var widgetData = dragItem.DataContext as WidgetData;
            if (widgetData == null)
                return;

            // Removes the widget from ContainerSelected only, whichever container actually holds
            // it.
            DeleteWidgetById(widgetData.Uuid.ToString(), ContainerSelected);
            if (ContainerSelected != null && ContainerSelected.Contents.Widgets.Count > 0)
            {
                // Selects the first remaining widget. If the container is now empty,
                // SelectedWidgetItem keeps its previous value.
                SelectedWidgetItem = ContainerSelected.Contents.Widgets[0];
            }
            ProgramRealTimeCheck();
        }

        /// <summary>
        /// Disposes the preview before looking the widget up, so the preview is released even if
        /// the data list has no such uuid. SaveData runs in both cases once the inputs are
        /// non-empty. If the deleted widget is the selected one, the text editor is hidden first,
        /// and the widget's table media is deleted before the widget is removed from the list.
        /// </summary>
        private void DeleteWidgetById(string uuid, WidgetContainerData widgetContainer)
        {
            if (string.IsNullOrEmpty(uuid) || widgetContainer == null)
            {
                return;
            }
            PreviewManager.Instance.DisposeWidgetPreview(uuid, widgetContainer.Uuid.ToString());

            var widgetData = widgetContainer.Contents.Widgets.FirstOrDefault(r => r.Uuid.ToString() == uuid);
            if (widgetData != null)
            {
                if (widgetData.Uuid == SelectedWidgetItem?.Uuid)
                {
                    IsShowTextEdit = false;
                }

                DeleteTableMedia(widgetData);

                widgetContainer.Contents?.Widgets?.Remove(widgetData);
            }
            SaveData();
        }

        /// <summary>
        /// Looks the scene and container up across the whole playlist rather than only the selected
        /// scene. If any uuid is empty or any lookup fails, it returns without doing anything.
        /// </summary>
        private void DeleteAllPlaylistWidgetById(string sceneUuid, string widgetContainerUuid, string widgetUuid)
        {
            if (string.IsNullOrEmpty(sceneUuid) || string.IsNullOrEmpty(widgetContainerUuid) || string.IsNullOrEmpty(widgetUuid))
            {
                return;
            }

            var sceneData = PlayListModel?.SceneItems.FirstOrDefault(x => x.Uuid.ToString() == sceneUuid);

            if (sceneData?.Page == null)
            {
                return;
            }

            var targetContainer = sceneData.Page.WidgetContainers.FirstOrDefault(x => x.Uuid.ToString() == widgetContainerUuid);

            if (targetContainer == null)
            {
                return;
            }

            DeleteWidgetById(widgetUuid, targetContainer);
        }

        /// <summary>
        /// 容器坐标和宽高发生改变
        /// </summary>
        /// <param name="rect"></param>
        public void OnWidgetRectChanged(PreviewWidgetRect rect)
        {

            // Rect events are handled in two modes. While isDrag is true, the layout is updated
            // live. The first event with isDrag false after a drag does the final update, syncs
            // the height property and saves. If no drag is in progress, an event with isDrag false
            // does nothing.
            if (IsDruging && !rect.isDrag)
            {
                NLogHelper.LogDebug(LogModuleType.ProgramComm,
                    $"OnWidgetRectChanged:[id]{rect.id} [x]{rect.x} [y]{rect.y} [height]{rect.height} [width]{rect.width}");

                
                IsDruging = true;
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    OnWidgetRectChangeImpl(rect);

                    //更新容器长/宽
                    if (_conHeight != rect.heightNum)
                    {
                        // Compared on heightNum but passed as (int)rect.height, so a fractional
                        // height is truncated for the property update.
                        OnContainerLayoutHeightPropertyChanged((int)rect.height);

                        _conHeight = rect.heightNum;
                    }

                    IsDruging = false;

                    // Data is saved only once, at the end of the drag, not on every intermediate
                    // update.
                    SaveData();
                });
            }
            else if (rect.isDrag)
            {
                // Throttles live updates. While one dispatcher update is still pending, IsUpdating
                // is true and further drag events are dropped, so at most one update is queued at
                // a time.
                IsDruging = rect.isDrag;
                if (IsUpdating)
                {
                    return;
                }
                IsUpdating = true;
                //更新容器长/宽
                Application.Current.Dispatcher.InvokeAsync(() => { OnWidgetRectChangeImpl(rect); IsUpdating = false; });
            }
        }

        /// <summary>
        /// Tries the preview as a ContainerPreview first and returns after updating it; otherwise
        /// it is treated as a WidgetPreviewBase. An id that matches neither is ignored.
        /// </summary>
        private void OnWidgetRectChangeImpl(PreviewWidgetRect rect)
        {
            var ctlId = rect.id;
            var widget = PreviewManager.Instance.GetWidgetPreviewById(ctlId);
            var container = widget as ContainerPreview;
            if (container != null)
            {
                UpdateWidgetLayout(rect, container.ContainerLayout);
                return;
            }

            var widgetItem = widget as WidgetPreviewBase;
            if (widgetItem != null)
            {
                UpdateWidgetLayout(rect, widgetItem.ContainerLayout);
            }
        }
        /// <summary>
        /// Screen size is always refreshed. Each coordinate is rewritten only when its integer part
        /// differs, e.g. a stored x of "100" and an incoming xNum of 100.6 both truncate to 100, so
        /// x is left unchanged.
        /// </summary>
        private void UpdateWidgetLayout(PreviewWidgetRect rect, Layout widgetLayout)
        {
            widgetLayout.screenHeight = playListModel.Height;
            widgetLayout.screenWidth = playListModel.Width;
            if ((int)widgetLayout.xNum != (int)rect.xNum)
            {
                widgetLayout.x = rect.x.ToString();
            }

            if ((int)widgetLayout.yNum != (int)rect.yNum)
            {
                widgetLayout.y = rect.y.ToString();
            }

            if ((int)widgetLayout.widthNum != (int)rect.widthNum)
            {
                widgetLayout.width = rect.width.ToString();
            }

            if ((int)widgetLayout.heightNum != (int)rect.heightNum)
            {
                widgetLayout.height = rect.height.ToString();
            }
        }
        #region 保存节目命令

        /// <summary>
        /// A new command object is created on every read of this property.
        /// </summary>
        public ICommand SaveProgramCommand
        {
            get { return new DelegateCommand<object>(OnSaveProgram); }
        }

        /// <summary>
        /// 保存节目
        /// </summary>
        /// <param name="obj"></param>
        private void OnSaveProgram(object obj)
        {
            // SaveData logs a persistence failure but does not report it here, so the success box
            // below is shown either way. Tracking is recorded only when a program is loaded.
            SaveData();

            if (playListModel != null)
            {
                var terminalType = OperationTypeConverter.ToTerminalTypeString(TerminalType.HostComputer);
                TrackingPointManager.Instance.TryTrackProgramManagement(ProgramManagementOperationType.SaveProgramData,
                    () => TrackingPointBuilder.BuildGenerateProgramProperties(terminalType, DeviceModel?.Sn ?? "", this.playListModel.Name, true));
            }

            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_SaveSuccess"), ResultType.Success);
        }
        #endregion


        /// <summary>
        /// 把右边编辑窗口的数据保存到数据库中
        /// </summary>
        public void SaveData(bool checkCurrentPage = true)
        {
            if (playListModel == null)
                return;

            // IsShowNoWid is false when the page has containers, or when it is a custom layout
            // with zero containers. It is true otherwise, including when no scene is selected,
            // because both null-propagated comparisons then yield false.
            IsShowNoWid = !((IsUserCustomerLayout && SelectedSceneListItem?.Page?.WidgetContainers?.Count == 0) ||
              (SelectedSceneListItem?.Page?.WidgetContainers?.Count > 0));

            if (_selectedSceneListItem is null)
            {
                return;
            }

            if (checkCurrentPage)
            {
                // The scene is matched by page name; with duplicate names, the first match in
                // SceneItems is the one replaced.
                var selectPage = playListModel.SceneItems.FirstOrDefault(r => r.Page.Name.Equals(_selectedSceneListItem.Page.Name));
                if (selectPage is null)
                {
                    return;
                }

                // Widgets in the selected container are renumbered 1..n in list order. The
                // container is then written back at the index found in the playlist's copy of the
                // page, but into the selected scene's list.
                if (containerSelected != null)
                {
                    var index = selectPage.Page.WidgetContainers.IndexOf(containerSelected);
                    if (index != -1)
                    {
                        for (var i = 0; i < selectPage.Page.WidgetContainers[index].Contents?.Widgets.Count; i++)
                        {
                            var widget = selectPage.Page.WidgetContainers[index].Contents.Widgets[i];
                            if (widget != null)
                            { widget.ZOrder = i + 1; }
                        }

                        //保存当前选中画面中的小部件
                        _selectedSceneListItem.Page.WidgetContainers.RemoveAt(index);
                        _selectedSceneListItem.Page.WidgetContainers.Insert(index, containerSelected);
                    }
                }

                // Puts the selected scene object back at its position in the playlist, so the
                // saved playlist holds the edited instance.
                var selectIndex = playListModel.SceneItems.IndexOf(selectPage);
                if (selectIndex >= 0 && selectIndex < playListModel.SceneItems.Count)
                {
                    playListModel.SceneItems.RemoveAt(selectIndex);
                    playListModel.SceneItems.Insert(selectIndex, _selectedSceneListItem);
                }
            }


            if (SelectedSceneListItem != null)
            {
                if (SelectedSceneListItem.Rules != null)
                {
                    // Rules is compared case-insensitively through ToUpper, so "times" and "Times"
                    // also trigger the duration recalculation.
                    if (SelectedSceneListItem.Rules.ToUpper().Equals("TIMES"))
                    {
                        //刷新节目列表中的节目时长
                        Brireria.Core.Program.Utils.SetTotalDurationByPlayListData(SelectedSceneListItem,
                            ProgramType.IsJtProgram());
                    }
                }
            }

            // A failed update is only logged; the save continues with the relation and protocol
            // steps and the callbacks.
            if (!UpdatePlayList())//保存节目
            {
                NLogHelper.LogInfo(LogModuleType.ProgramComm, "实时更新节目数据失败");
            }

            // The device-program relation is rewritten only when all three related flags are set
            // and a device is present. The related list is cleared and this program is moved to
            // the top before the relation table is updated.
            if (isSelectRelated && isLoadRelated && isErrorRelated && DeviceModel != null)
          {
            NLogHelper.LogInfo($"isSelectRelated={isSelectRelated},isLoadRelated={isLoadRelated} ");

                if (this.ClearRelatedProgramsAction != null)
                    this.ClearRelatedProgramsAction();

                if (this.TopSelectedRelatedProgramAction != null)
                    TopSelectedRelatedProgramAction(playListModel.Uuid);

                NLogHelper.LogDebug("保存节目更新关联关系Sn" + DeviceModel.Sn + ", Uuid=" + playListModel.Uuid);

                //保存节目保存与盒子的关联表
                DeviceManager.Instance.UpdateDeviceRelatedPrograms(
                    DeviceModel.Sn, playListModel.Uuid, 0);
            }
            UpdateJtProgramProtocol();

            // Both scene-changed callbacks fire on every save that gets this far, whether or not
            // persistence succeeded.
            _sceneDataChanged?.Invoke();
            _sceneDataQtChanged?.Invoke();
        }

        /// <summary>
        /// 实时更新节目数据
        /// </summary>
        /// <returns></returns>
        private bool UpdatePlayList()
        {
            // Before writing, copies the stored Name and, for JT programs, JTProgramId into the
            // in-memory model. Those two fields therefore keep their stored values over any
            // in-memory change. Returns false without a model; otherwise returns the service's
            // result.
            if (playListModel == null)
                return false;
            var playlist = PlayListService.Instance.GetPlayListDataByUuid(playListModel.Uuid);
            if (playlist != null)
            {
                playListModel.Name = playlist.Name;
            }

            if (playListModel is JtPlayListData jtPlayListModel)
            {
                if (playlist is JtPlayListData jtPlayList)
                {
                    jtPlayListModel.JTProgramId = jtPlayList.JTProgramId;
                }
            }
            return PlayListService.Instance.UpdatePlayList(playListModel);
        }

        public Action<WidgetData> OnSelectWidgetChanged { get; set; }

        /// <summary>
        /// A null widget or a widget without a type clears the property panel and stops here.
        /// </summary>
        private void SelectWidgetChanged(WidgetData widget)
        {
            if (widget == null || widget.Type == null)
            {
                CurrentControl = null;
                return;
            }

            IsShowTextEdit = false;
            var widgetPreview = PreviewManager.Instance.GetWidgetPreview(widget.Uuid.ToString());

            // The property control is fetched or created with callbacks for the real-time check,
            // the JT flag and opening the text editor.
            CurrentControl = RightPropertyControlManager.Instance.GetOrCreatePropertyControl(widget, ProgramRealTimeCheck, ProgramType.IsJtProgram(), SetTextAction);

            if (CurrentControl != null)
            {
                // The property view model gets the device, the current container and widget, and a
                // callback that saves through SaveData.
                if (CurrentControl.DataContext is WidgetPropertyBaseViewModel baseViewModel)
                {
                    baseViewModel.OnSetDeviceModel(DeviceModel);
                    baseViewModel.SelectWidgetContainer = containerSelected;
                    baseViewModel.SelectWidget = widget;
                    baseViewModel.ResisterSaveCallBack(() => { SaveData(); });
                }
            }

            // Without a preview for the widget, the method returns before OnSelectWidgetChanged
            // fires, so subscribers are not notified.
            if (widgetPreview == null) { return; }
            widgetPreview.SetWidgetSelect(true);

            OnSelectWidgetChanged?.Invoke(widget);
        }

        /// <summary>
        /// 视图已经加载完成，把视图上的小部件转换成widget结构体添加到对应屏幕的planeData层中
        /// </summary>
        public void OnAddWidgetToArea(AddWidgetResult result)
        {
            if (result == null || _selectedSceneListItem is null)
            {
                return;
            }

            var isNewContainer = false;
            var parentUuid = result.ParentUuid;
            // The container is matched by comparing the result's ParentUuid string with each
            // container uuid.
            var currentContainer =
                _selectedSceneListItem.Page.WidgetContainers.FirstOrDefault(c => parentUuid == c.Uuid.ToString());

            var container = PreviewManager.Instance.GetContainerPreview(parentUuid);
            // An unknown parent uuid creates a new container at the result's layout. Its ZOrder is
            // the page's highest plus one, e.g. existing 1 and 3 give 4, or 0 on an empty page.
            // ParentUuid must parse as a Guid here.
            if (currentContainer == null)
            {
                var maxZorder = 0;
                if (_selectedSceneListItem.Page.WidgetContainers.Count != 0)
                {
                    maxZorder = _selectedSceneListItem.Page.WidgetContainers.Max(x => x.ZOrder) + 1;
                }
                currentContainer = new WidgetContainerData()
                {
                    Uuid = new Guid(parentUuid),
                    ZOrder = maxZorder,
                    Layout = new Layout()
                    {
                        x = result.Layout.X.ToString(),
                        y = result.Layout.Y.ToString(),
                        width = result.Layout.Width.ToString(),
                        height = result.Layout.Height.ToString(),
                        screenHeight = playListModel.Height,
                        screenWidth = playListModel.Width,
                    }
                };
                // The preview is created with isCreate false and before the container is added to
                // the page.
                container = AddWidgetContainerPreview(currentContainer, false, false);
                _selectedSceneListItem.Page.WidgetContainers.Add(currentContainer);
                isNewContainer = true;
            }

            WidgetData widgetData = null;
            foreach (var item in result.WidgetList)
            {
                // Widgets unknown to WidgetDataManager are skipped. The skip still leaves
                // widgetData null, which matters for the selection below.
                widgetData = WidgetDataManager.Instance.GetWidgetData(item.Uuid);
                if (widgetData == null)
                {
                    continue;
                }
                widgetData.Layout = currentContainer.Layout;
                WidgetDataManager.Instance.UpdateMetaData(widgetData, currentContainer.Layout);
                //判断选中新增的部件中，如果存在容器中存在excel固定行数部件 /非固定行数部件 则删除当前部件
                if (CheckContainerHasExcelFixedRowsWidget(currentContainer))
                {
                    DeleteWidgetById(widgetData.Uuid.ToString(), currentContainer);
                    ResultBox.Instance.ShowResult("固定行数/非固定行数excel不能在同一个容器添加", ResultType.Warning);
                    widgetData = null;
                }
                else
                {
                    this.AddWidgetPreview(container.GetId(), widgetData, false);
                    currentContainer.Contents.Widgets.Add(widgetData);
                    if (!isNewContainer)
                    {
                        // Font size is adjusted to the container only when the widget joins an
                        // existing container.
                        UpdateSingleLineWidgetFontSize(widgetData, currentContainer);
                    }
                }
            }

            // Renumbers every widget in the container 1..n in list order, matching the scheme
            // SaveData uses.
            for (var i = 0; i < currentContainer.Contents.Widgets.Count; i++)
            {
                UpdateWidgetZOrder(currentContainer.Contents.Widgets[i], i + 1);
            }

            // Only the last result item decides the selection. For items [A, B] where B is
            // unknown, widgetData ends up null, so A is added but not selected. In that case the
            // existing selection is restored on its preview instead.
            if (widgetData != null)
            {
                ContainerSelected = currentContainer;
                SelectedWidgetItem = widgetData;
            }
            else if (SelectedWidgetItem != null)
            {
                container?.StartPreview();
                PreviewManager.Instance.GetWidgetPreview(SelectedWidgetItem?.Uuid.ToString())?.SetWidgetSelect(true);
            }

            // Re-applies each container's stored ZOrder to its preview, which also covers a newly
            // created container.
            for (var i = 0; i < _selectedSceneListItem.Page.WidgetContainers.Count; i++)
            {
                var item = _selectedSceneListItem.Page.WidgetContainers[i];
                UpdateWidgetContainerZOrder(item, item.ZOrder);
            }

            SetJtProgramWidgetDuration();

            SaveData();

            ProgramRealTimeCheck();
            RaisePropertyChanged(nameof(ClearIsEnabled));
        }
    }
}
