/*
 * Connects the page editor's callbacks to program reloading, exposes bound visibility and layout
 * properties, and keeps preset and user-saved layout templates, the user ones stored as JSON at
 * CommonFolderHelper.LayoutBorderPath. It also reacts to publish-check messages by marking the
 * affected widgets and files in the selected container. Loading runs LoadParams, then
 * _loadParamsDebouncer, then LoadParamsAsync, then LoadParamsImpl. LoadParamsAsync uses
 * _loadParamsLock to run one load at a time and may first capture a thumbnail of the outgoing
 * scene. LoadParamsImpl sets PlayListModel, selects the scene at the given index and refreshes the
 * page list. Shared state includes PlayListModel, SelectedSceneListItem, _lastInvokeTime and the
 * stored scene-change callbacks.
 */
using Brireria.Base.Log;
using Base.MessageCenter;
using Brireria.Base.Uitls;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using brireria.Core.Device.Model.Device;
using Brireria.Core.Program.Model;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.ProgramCheck.Models;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.View;
using Brireria.UI.Program.ViewModel.BottomTab;
using static Brireria.Core.Program.Utils;
using BLL.Program;
using Config;
using brireria.Core.Device.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.Program.ViewModel
{
    /// <summary>
    /// 节目布局对应的前端viewModel，里面的界面交互逻辑比较复杂，想要看节目流程的可以从LoadParamsImpl函数开始看
    /// </summary>
    public partial class PlayListEditViewModel : UiDeviceSelectedViewModel
    {
        /// <summary>
        /// Gives the container settings view model its delegates: two read the current program and
        /// device, and the rest report page switch, add, delete, copy, reorder and model
        /// replacement back to this view model. Most of them end in LoadParams or SaveData.
        /// </summary>
        private void SetupWidContainerSettingControlViewModel(WidContainerSettingControlViewModel vm)
        {
            vm.GetPlayListModelAction = () => this.PlayListModel;
            vm.GetDeviceModelAction = () => this.DeviceModel;
            // A null page gives a null Uuid, which IndexOfScene maps to 0, so the first scene is
            // loaded.
            vm.OnPageChangedAction = (page) => this.LoadParams(PlayListModel, IndexOfScene(PlayListModel, page?.Uuid));
            vm.OnPageAddedAction = (sourceUuid,sourceIndex) => this.AddSceneData(sourceUuid, sourceIndex);
            vm.OnPageDeletedAction = (uuid) => this.DeleteSceneData(uuid);
            vm.OnPageCopiedAction = (sourceUuid) => this.CopySceneData(sourceUuid);
            vm.UpdateDeviceRelatedProgramsAction = (sn, type) => this.UpdateCurrentDeviceRelatedPrograms(sn, type);
            // A reorder only saves (SaveData(false)); it does not reload the program or change the
            // selection.
            vm.OnPageOrderChangedAction = () => SaveData(false);
            vm.OnPlayListModelUpdatedAction = (model) =>
            {
                // The model is swapped directly without LoadParams, so the selected scene and
                // container stay as they were; only the protocol state is recomputed from the new
                // model.
                this.PlayListModel = model;
                UpdateJtProgramProtocol();
            };
        }

        /// <summary>
        /// 页面在节目中的序号，找不到时为0
        /// </summary>
        private static int IndexOfScene(PlayListData playList, Guid? pageUuid)
        {
            // FindIndex returns -1 when nothing matches, and Math.Max turns that into 0; a null
            // playlist also yields 0 through ??. Example: scenes [A, B, C] with C's uuid give 2,
            // an unknown uuid gives -1 and so 0.
            return Math.Max(0, playList?.SceneItems.ToList().FindIndex(s => s.Uuid == pageUuid) ?? 0);
        }

        /// <summary>
        /// 页面添加后，载入新页面
        /// </summary>
        private void AddSceneData(Guid pageUuid, int index)
        {
            // Uses the in-memory PlayListModel and the index supplied by the caller, without
            // re-reading the program from PlayListService.
            LoadParams(PlayListModel, index);
        }

        /// <summary>
        /// 页面删除后，从数据库重新载入节目，显示当前选中的页面
        /// </summary>
        private void DeleteSceneData(Guid pageUuid)
        {
            // The program is re-read because the deletion changed the stored data. If the selected
            // page is no longer in it, IndexOfScene falls back to 0. If the read returns null,
            // LoadParams clears the view.
            var model = PlayListService.Instance.GetPlayListDataByUuid(PlayListModel?.Uuid);
            LoadParams(model, IndexOfScene(model, WidContainerSettingControlViewModel?.SelectedPage?.Uuid));
        }

        /// <summary>
        /// 页面复制后，从数据库重新载入节目，显示复制出的页面
        /// </summary>
        private void CopySceneData(Guid pageUuid)
        {
            // The program is re-read so that it contains the new copy, and the copy's own uuid
            // chooses which scene gets shown.
            var model = PlayListService.Instance.GetPlayListDataByUuid(PlayListModel?.Uuid);
            LoadParams(model, IndexOfScene(model, pageUuid));
        }

        /// <summary>
        /// 页面变化后，更新设备与节目的关联关系
        /// </summary>
        private void UpdateCurrentDeviceRelatedPrograms(string sn, string uuid)
        {
            // Order matters: the related-program list is cleared first, then this program is moved
            // to the top, and only then is the device link updated in DeviceManager.
            ClearRelatedProgramsAction?.Invoke();
            TopSelectedRelatedProgramAction?.Invoke(uuid);
            brireria.Core.Device.DeviceManager.Instance.UpdateDeviceRelatedPrograms(sn, uuid);
        }
        /// <summary>
        /// 模板选中的区域
        /// </summary>
        public WidgetData SelectedWidgetItem
        {
            get
            {
                return _selectedWidget;
            }
            set
            {
                // Both the inequality check and SetProperty's result must pass, so
                // SelectWidgetChanged runs only on a real change and not when the same widget is
                // assigned again.
                if (_selectedWidget != value)
                {
                    if (SetProperty(ref _selectedWidget, value))
                    {
                        SelectWidgetChanged(_selectedWidget);
                    }
                }
            }
        }
        /// <summary>
        /// 用户布局是否可用，只有当前场景存在区域的时候才可用
        /// </summary>
        public bool IsUserCustomerLayout
        {
            get => _isUserCustomerLayout;
            set
            {
                _isUserCustomerLayout = value;
                // The container count of the selected scene decides the outcome together with the
                // flag. Flag true with 0 containers gives false; flag true with any other count,
                // null included, gives true. Flag false with null or 0 gives false; flag false
                // with more than 0 gives true. IsShowNoWid is set before IsUserCustomerLayout
                // raises its own change notification.
                IsShowNoWid = (value,SelectedSceneListItem?.Page?.WidgetContainers?.Count)switch
                {
                    (true, 0) => false,//场景有区域，可以显示为0
                    (true, _) => true,
                    (false, null or 0) => false,
                    (false, > 0) => true//场景无区域，根据传入进来的ishow来
                };
                // This is raised on every set, even when the value is unchanged.
                RaisePropertyChanged(nameof(IsUserCustomerLayout));
            }
        }

        /// <summary>
        /// “暂无区域”文本是否显示
        /// </summary>
        public bool IsShowNoWid
        {
            get => _isShowNoWid;
            set
            {
                _isShowNoWid = value;
                RaisePropertyChanged(nameof(IsShowNoWid));
            }
        }
        /// <summary>
        /// This and the visibility properties below store the value and raise PropertyChanged every
        /// time, with no equality check.
        /// </summary>
        public UserControl CurrentControl
        {
            get => _currentControl;
            set
            {
                _currentControl = value;
                RaisePropertyChanged(nameof(CurrentControl));
            }
        }
        public bool MediumVisibility
        {
            get => _mediumVisibility;
            set
            {
                _mediumVisibility = value;
                RaisePropertyChanged(nameof(MediumVisibility));
            }
        }
        public bool MediumImportVisibility
        {
            get => _mediumImportVisibility;
            set
            {
                _mediumImportVisibility = value;
                RaisePropertyChanged(nameof(MediumImportVisibility));
            }
        }
        public bool NoFindMediumVisibility
        {
            get => _noFindMediumVisibility;
            set
            {
                _noFindMediumVisibility = value;
                RaisePropertyChanged(nameof(NoFindMediumVisibility));
            }
        }
        public bool CanvasPanelVisibility
        {
            get => _canvasPanelVisibility;
            set
            {
                _canvasPanelVisibility = value;
                RaisePropertyChanged(nameof(CanvasPanelVisibility));
            }
        }

        public bool LayoutHeaderVisibility
        {
            get => _layoutHeaderVisibility;
            set
            {
                _layoutHeaderVisibility = value;
                RaisePropertyChanged(nameof(LayoutHeaderVisibility));
            }
        }
        /// <summary>
        /// LoadParamsImpl sets this together with LayoutHeaderVisibility according to
        /// SelectedTabIndex, so at most one of the two headers is true after a load.
        /// </summary>
        public bool MediumHeaderVisibility
        {
            get => _mediumHeaderVisibility;
            set
            {
                _mediumHeaderVisibility = value;
                RaisePropertyChanged(nameof(MediumHeaderVisibility));
            }
        }

        #region 自定义布局
        /// <summary>
        /// 自定义布局区域
        /// </summary>
        public ObservableCollection<LayoutBorderModel> CustomLayoutBorders
        {
            // InitCustomLayoutBorder replaces this collection on each call; AddToLayoutBorders and
            // DeleteFromLayoutBorders change it in place.
            get { return customLayoutBorders; }
            set { customLayoutBorders = value; RaisePropertyChanged(nameof(CustomLayoutBorders)); }
        }
        /// <summary>
        /// 布局模板被添加时回调
        /// </summary>
        public Action<LayoutBorderModel, bool> AddLayoutBorderAction { get; set; }
        /// <summary>
        /// 布局模板画完后的回调
        /// </summary>
        public Action AfterLayoutBorderAction { get; set; }
        /// <summary>
        /// 初始化qt的回调
        /// </summary>
        public Action InitQtAction { get; set; }

        /// <summary>
        /// 初始化默认布局区域
        /// </summary>
        private void InitDefalutLayoutBorder()
        {
            // Clearing first keeps repeated calls from adding duplicates. The values are
            // percentages of the screen, 0 to 100.
            DefautLayoutBorders.Clear();
            // This first preset has no regions at all.
            DefautLayoutBorders.Add(new LayoutBorderModel { LayoutBorders = new List<LayoutBorder>() });
            // Two equal columns, each 50% wide and full height.
            DefautLayoutBorders.Add(new LayoutBorderModel { LayoutBorders = new List<LayoutBorder>() { new LayoutBorder() { PercentX = 0, PercentY = 0, PercentHeight = 100, PercentWidth = 50 }, new LayoutBorder() { PercentX = 50, PercentY = 0, PercentHeight = 100, PercentWidth = 50 } } });
            // Two equal rows, each full width and 50% high.
            DefautLayoutBorders.Add(new LayoutBorderModel { LayoutBorders = new List<LayoutBorder>() { new LayoutBorder() { PercentX = 0, PercentY = 0, PercentHeight = 50, PercentWidth = 100 }, new LayoutBorder() { PercentX = 0, PercentY = 50, PercentHeight = 50, PercentWidth = 100 } } });
            // Thirds are rounded to 33.33, and the last column starts at 66.67 so that 66.67 +
            // 33.33 reaches exactly 100.
            DefautLayoutBorders.Add(new LayoutBorderModel { LayoutBorders = new List<LayoutBorder>() { new LayoutBorder() { PercentX = 0, PercentY = 0, PercentHeight = 100, PercentWidth = 33.33 }, new LayoutBorder() { PercentX = 33.33, PercentY = 0, PercentHeight = 100, PercentWidth = 33.33 }, new LayoutBorder() { PercentX = 66.67, PercentY = 0, PercentHeight = 100, PercentWidth = 33.33 } } });
            // Three rows laid out like the three columns above, with the offsets on the Y axis.
            DefautLayoutBorders.Add(new LayoutBorderModel { LayoutBorders = new List<LayoutBorder>() { new LayoutBorder() { PercentX = 0, PercentY = 0, PercentHeight = 33.33, PercentWidth = 100 }, new LayoutBorder() { PercentX = 0, PercentY = 33.33, PercentHeight = 33.33, PercentWidth = 100 }, new LayoutBorder() { PercentX = 0, PercentY = 66.67, PercentHeight = 33.33, PercentWidth = 100 } } });
            // Columns split 25/50/25: the middle one starts at 25 and the right one at 75.
            DefautLayoutBorders.Add(new LayoutBorderModel { LayoutBorders = new List<LayoutBorder>() { new LayoutBorder() { PercentX = 0, PercentY = 0, PercentHeight = 100, PercentWidth = 25 }, new LayoutBorder() { PercentX = 25, PercentY = 0, PercentHeight = 100, PercentWidth = 50 }, new LayoutBorder() { PercentX = 75, PercentY = 0, PercentHeight = 100, PercentWidth = 25 } } });
            // A 2x2 grid of four 50% by 50% quadrants.
            DefautLayoutBorders.Add(new LayoutBorderModel { LayoutBorders = new List<LayoutBorder>() { new LayoutBorder() { PercentX = 0, PercentY = 0, PercentHeight = 50, PercentWidth = 50 }, new LayoutBorder() { PercentX = 50, PercentY = 0, PercentHeight = 50, PercentWidth = 50 }, new LayoutBorder() { PercentX = 0, PercentY = 50, PercentHeight = 50, PercentWidth = 50 }, new LayoutBorder() { PercentX = 50, PercentY = 50, PercentHeight = 50, PercentWidth = 50 } } });
        }

        /// <summary>
        /// 获取自定义的布局
        /// </summary>
        public void InitCustomLayoutBorder()
        {
            // Any earlier entries are dropped here. If the file is missing, the collection stays
            // empty and AddLayoutBorderAction is never called.
            CustomLayoutBorders = new ObservableCollection<LayoutBorderModel>();
            var path = CommonFolderHelper.LayoutBorderPath;
            if (File.Exists(path) == false)
            {
                return;
            };

            //数据量太大时卡UI现象
            TaskAsyncHelper.Run<List<LayoutBorderModel>>(() =>
            {
                // The first delegate reads and parses the file in the background task given to
                // TaskAsyncHelper.Run. A blank file returns null, so the second delegate adds
                // nothing.
                var json = File.ReadAllText(path);

                if (string.IsNullOrWhiteSpace(json))
                {
                    return default;
                }
                return iJsonConvert.DeserializeObject<List<LayoutBorderModel>>(json);
            },
            (list) =>
            {
                // The second delegate receives the parsed list. It adds the templates to the
                // collection and reports each one with true, the same flag AddToLayoutBorders uses
                // for an addition.
                if (list != null)
                {
                    CustomLayoutBorders.TryAddAll(list);
                    foreach (var item in list)
                    {
                        AddLayoutBorderAction?.Invoke(item, true);
                    }
                }
            });
        }

        /// <summary>
        /// Saves the given scene's container layout as a named custom template. It returns without
        /// changes when no program is loaded, when the scene has no container list, or when that
        /// list is empty.
        /// </summary>
        public void AddToLayoutBorders(SceneData data)
        {
            if (PlayListModel == null)
            { return; }
            if (data?.Page?.WidgetContainers == null)
            {
                return;
            }
            if (data.Page.WidgetContainers.Count == 0)
            {
                return;
            }

            // This shows a modal name prompt. Cancelling or clearing the name returns whitespace
            // or empty, and then nothing is added or written.
            var name = SetLayoutName();
            if(string.IsNullOrWhiteSpace(name))
            {
                return;
            }

            

            // The program's resolution is the reference for turning pixel layouts into
            // percentages.
            double screenWidth = PlayListModel.Width;
            double screenHeight = PlayListModel.Height;
            var borders = data.Page.WidgetContainers.Select(item =>
            {
                // Only the width string is checked for "%". When it has one, all four numbers are
                // copied unchanged as percentages.
                if (item.Layout.width.Contains("%"))
                {
                    return new LayoutBorder() { PercentWidth = item.Layout.widthNum, PercentHeight = item.Layout.heightNum, PercentX = item.Layout.xNum, PercentY = item.Layout.yNum };
                }
                else
                {
                    // Pixels are turned into percentages of the program size. Example: on
                    // 1920x1080, width 960 at x 480 gives PercentWidth 50 and PercentX 25, and
                    // height 540 at y 0 gives PercentHeight 50 and PercentY 0.
                    return new LayoutBorder() { PercentWidth = item.Layout.widthNum / screenWidth * 100, PercentHeight = item.Layout.heightNum / screenHeight * 100, PercentX = item.Layout.xNum / screenWidth * 100, PercentY = item.Layout.yNum / screenHeight * 100 };
                }
            }).ToList();

            LayoutBorderModel layoutBorderModel = new LayoutBorderModel { Name = name, LayoutBorders = borders};
            CustomLayoutBorders.Add(layoutBorderModel);
            // True tells the listener that this template was added.
            AddLayoutBorderAction?.Invoke(layoutBorderModel, true);

            // The whole collection, loaded templates included, overwrites the file as indented
            // JSON through Newtonsoft, so the file always mirrors CustomLayoutBorders.
            File.WriteAllText(CommonFolderHelper.LayoutBorderPath, iJsonConvert.SerializeObject(CustomLayoutBorders, Newtonsoft.Json.Formatting.Indented));
        }


        /// <summary>
        /// Returns the name typed into a modal prompt, or an empty string if the user did not
        /// confirm.
        /// </summary>
        private static string SetLayoutName()
        {
            // The suggested name is the localized template label followed by a 14-digit local
            // timestamp in yyyyMMddHHmmss format.
            string resName = ResourceDictionaryManager.GetResource("PlayList_Module", "模板") + DateTime.Now.ToString("yyyyMMddHHmmss");
            string name = string.Empty;

            GeneralPromptBox generalPromptBox = new GeneralPromptBox();
            // The prompt is owned by the main window and sized to the main window's current actual
            // size.
            generalPromptBox.Owner = System.Windows.Application.Current.MainWindow;
            generalPromptBox.ResizeMode = System.Windows.ResizeMode.CanResize;
            generalPromptBox.Width = System.Windows.Application.Current.MainWindow.ActualWidth;
            generalPromptBox.Height = System.Windows.Application.Current.MainWindow.ActualHeight;
            // If the DataContext is not a GeneralPromptBoxViewModel, no callback is attached, and
            // the method returns an empty name once the dialog closes.
            if (generalPromptBox.DataContext is GeneralPromptBoxViewModel vm)
            {
                vm.Title = ResourceDictionaryManager.GetResource("Text_Savet_Layout", "保存布局");
                vm.SecondTitle = ResourceDictionaryManager.GetResource("PlayList_LayoutName", "布局名称");
                vm.SecondHeadVisibility = true;
                vm.TextBoxText = resName;

                // The callback writes the captured local name. Confirm copies the edited text, and
                // any other result empties it.
                vm.CallBack = res => {
                    switch (res)
                    {
                        case GeneralPromptBoxResultType.Confirm:
                            name = vm.TextBoxText;
                            break;
                        default:
                            name = string.Empty;
                            break;
                    }
                }; ;
            }

            // The method returns name after ShowDialog returns, so it holds whatever the callback
            // set before then.
            generalPromptBox.ShowDialog();

            return name;
        }

        /// <summary>
        /// Removes the first custom template whose Name equals the given name exactly, with a
        /// case-sensitive ordinal match. It then notifies the listener and rewrites the file.
        /// </summary>
        public void DeleteFromLayoutBorders(string name)
        {
            if (CustomLayoutBorders.Count == 0)
                return;

            if (string.IsNullOrWhiteSpace(name))
                return;

            bool hasFind = false;
            LayoutBorderModel deletedLayout = default;
            // The loop stops after the first match, so if two templates share a name, only the
            // earlier one is removed.
            for (int i = 0; i < CustomLayoutBorders.Count; i++)
            {
                if (CustomLayoutBorders[i].Name.Equals(name))
                {
                    deletedLayout = CustomLayoutBorders[i];
                    CustomLayoutBorders.RemoveAt(i);
                    hasFind = true;
                    break;
                }
            }

            // When nothing matched, there is no notification and the file is not rewritten.
            if (!hasFind)
                return;

            // False tells the listener that this template was removed.
            AddLayoutBorderAction?.Invoke(deletedLayout, false);
            File.WriteAllText(CommonFolderHelper.LayoutBorderPath, iJsonConvert.SerializeObject(CustomLayoutBorders, Newtonsoft.Json.Formatting.Indented));
        }

        /// <summary>
        /// 画区域命令
        /// </summary>
        public ICommand BorderDrawCommand { get; set; }
        /// <summary>
        /// 画区域的操作，主要是将区域数据添加到QT中
        /// </summary>
        public void OnBorderDraw(object obj)
        {
            // Saves the selected scene's layout as a template. AfterLayoutBorderAction runs even
            // when AddToLayoutBorders returned early without saving.
            AddToLayoutBorders(SelectedSceneListItem);
            AfterLayoutBorderAction?.Invoke();
        }
        #endregion

        public void SubscribeEvent()
        {
            // Publish-check results arrive through MessageCenter under the "PublishCheckMessage"
            // key.
            MessageCenter.Instance.Subscribe("PublishCheckMessage", OnCheckedWidgetContainerAction);
        }

        private void OnCheckedWidgetContainerAction(object sender, MessageEventArgs message)
        {
            // Messages whose Data is not an ObservableCollection<PageErrorData> are ignored.
            if (message.Data is not ObservableCollection<PageErrorData> errorInfos)
            {
                return;
            }

            foreach (var item in errorInfos)
            {
                // Only errors of type WidgetContainerContent are passed on; other publish errors
                // do not affect this view.
                var containerInfos = item.Errors.Where(x => x.PublishErrorType == PublishErrorType.WidgetContainerContent);
                foreach (var containerInfo in containerInfos)
                {
                    UpdateContainerErrorData(containerInfo);
                }
            }
        }

        /// <summary>
        /// 更新素材所在区域错误信息
        /// </summary>
        /// <param name="errorInfo"></param>
        private void UpdateContainerErrorData(ErrorContent errorInfo)
        {
            // isErrorRelated is false while the update runs and is set back to true at the end.
            isErrorRelated = false;
            // Only errors for the currently selected container are handled; errors in other
            // containers are skipped here.
            var errors = errorInfo.ErrorDataLists.Where(y => y.WidgetContainerUuid == this.ContainerSelected?.Uuid);
            foreach (var widgetErrorInfo in errors)
            {
                var curWidget = ContainerSelected?.Contents.Widgets.Where(t => t.Uuid == widgetErrorInfo.WidgetUuid).FirstOrDefault();
                if (curWidget != null)
                {
                    // The widget's ShowPic is switched to the DeleteMedia image so it is shown as
                    // missing media.
                    curWidget.ShowPic = "/UI.Resource;component/Image/Light/Program/DeleteMedia.png";
                    //检查上传界面删除素材
                    var curFile = FileItems.FirstOrDefault(n => n.FilePath == widgetErrorInfo.FilePath);
                    // A file entry is marked only when its path no longer exists on disk. Its
                    // existence, processed, loaded and duration-visibility flags are then all
                    // cleared.
                    if (curFile != null && !File.Exists(curFile.FilePath))
                    {
                        curFile.IsExist = false;
                        curFile.IsProcessed = false;
                        curFile.IsLoadcompleted = false;
                        curFile.IsVisDurationTime = false;
                    }
                }

            }
            isErrorRelated = true;
        }

        /// <summary>
        /// 下面参数restoreSelectScence是界面初始化之后刷新右侧界面需要调用的参数，理论上datacontext更新之后不需要调用它，
        /// 节目重新加载才需要，restore就是取节目的最后一个区域进行选中；sceneDataChanged是场景的数据修改后会通知到画区域的队形中，
        /// </summary>
        /// <param name="data">主要是加载中间布局这个界面</param>
        /// <param name="restoreSelectScence"></param>
        public void LoadParams(PlayListData data, int index, System.Action action = null, Action sceneDataQtChanged = null)
        {
            // isLoadRelated stays false until the debounced load has finished and sets it back to
            // true.
            isLoadRelated = false;
            IsShowTextEdit = false;
            // The request is rejected when data is null or the index is past the last scene. An
            // empty program accepts any index. Example: with 3 scenes, index 3 is rejected; with 0
            // scenes, index 0 is accepted.
            if (data == null ||
                (data.SceneItems.Count != 0 && index >= data.SceneItems.Count))
            {
                NLogHelper.LogInfo("LoadParams data is null or index is out of range");
                //固定函数执行次数组件
                _loadParamsDebouncer.Clear();
                // Pending debounced loads are cleared and only PlayListModel is nulled. Selection
                // and previews are left for LoadParamsImpl's null path to reset.
                PlayListModel = null;
            }
            else
            {
                // 频繁切换的任务节目函数执行次数组件
                NLogHelper.LogDebug("节目测试：Debounce 开始");
                // The arguments are packed into a tuple for the debouncer. After LoadParamsAsync
                // completes, the lambda calls resultCallback and then marks the load as related.
                _loadParamsDebouncer.Debounce(
                    async (param, resultCallback) => 
                    { 
                        await LoadParamsAsync(param.data, param.index, param.action, param.sceneDataQtChanged);
                        resultCallback.Invoke();
                        isLoadRelated = true;
                        NLogHelper.LogDebug("节目测试：LoadParamsAsync 完成");
                    }, 
                     (data, index, action, sceneDataQtChanged),
                    false);
                NLogHelper.LogDebug("节目测试：Debounce 完成");
            }
        }

        /// <summary>
        /// Waits on _loadParamsLock so only one load runs at a time. When a scene, a screenshot
        /// action and a program are all present, it may capture the outgoing scene's thumbnail
        /// before loading the new data.
        /// </summary>
        public async Task LoadParamsAsync(PlayListData data, int index, Action sceneDataChanged = null, Action sceneDataQtChanged = null)
        {
            try
            {
                await _loadParamsLock.WaitAsync();
                // 没有找到对应截屏方式进行优化，先暂停用下面方法优化
                var now = DateTime.UtcNow;
                if (SelectedSceneListItem != null && ScenePageScreenShotAction != null && PlayListModel != null)
                {
                    // The thumbnail path belongs to the scene that is still selected, so the
                    // capture shows the outgoing scene before LoadParamsImpl replaces it.
                    var path = CommonFolderHelper.GetThumbnailPath($"{SelectedSceneListItem.Uuid}.jpg", PlayListModel.Uuid);
                    // This is a 5-second throttle on the shared UTC _lastInvokeTime. Example: with
                    // the last capture 3 s ago and the thumbnail on disk, the capture is skipped.
                    // At 6 s, or when the file is missing, a new capture is taken.
                    if ((now - _lastInvokeTime).TotalSeconds < 5 && FileHelper.IsExistFile(path))
                    {
                        LoadParamsImpl(data, index, sceneDataChanged, sceneDataQtChanged);
                        return;
                    }
                    else
                    {
                        // 限流逻辑
                        _lastInvokeTime = now;
                        // 调用方法
                        NLogHelper.LogInfo(LogModuleType.Sdk, "ScenePageScreenShotAction start:" + path);
                        ScenePageScreenShotAction.Invoke(path);
                        // Waits 500 ms after starting the capture before checking the service and
                        // loading.
                        await Task.Delay(500);
                        // If the program was deleted from PlayListService during the wait, the
                        // load is dropped. A null data skips this check and goes on to clear the
                        // view.
                        if (data != null && PlayListService.Instance.GetPlayListDataByUuid(data.Uuid) == null)
                        {
                            return;
                        }
                        LoadParamsImpl(data, index, sceneDataChanged, sceneDataQtChanged);
                        NLogHelper.LogInfo(LogModuleType.Sdk, "ScenePageScreenShotAction task await:" + path);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // After an exception is logged, execution leaves the finally block and still
                // reaches the load below.
                NLogHelper.LogError("LoadParamsAsync Exception ", ex);
            }
            finally
            {
                _loadParamsLock.Release();
            }
            // This path runs when one of the three preconditions is missing or an exception was
            // caught. Here LoadParamsImpl runs after the lock is released; on the return paths
            // above it runs while the lock is held.
            LoadParamsImpl(data, index, sceneDataChanged, sceneDataQtChanged);
        }

        public void LoadPlayListName(string uuid, string name)
        {
            // Only the loaded program is renamed; a uuid for any other program is ignored.
            if (PlayListModel != null && PlayListModel.Uuid == uuid)
            {
                PlayListModel.Name = name;
            }
        }

        public void LoadParamsImpl(PlayListData data, int index, Action sceneDataChanged = null, Action sceneDataQtChanged = null)
        {
            // A null program resets the program, scene, container, tabs, previews, the layout flag
            // and the page list, so no deleted data stays on screen.
            if (data == null)
            {
                //防止删除后显示新的数据到播发界面
                PlayListModel = null;
                SelectedSceneListItem = null;
                ContainerSelected = null;
                SelectedTabIndex = default;
                SelectedPropertySettingIndex = default;
                PreviewManager.Instance.DisposeAll();
                IsUserCustomerLayout = false;
                WidContainerSettingControlViewModel?.UpdatePages(null);
                return;
            }


            // Tab index 9 shows the layout header, 0 shows the medium header, and any other index
            // hides both.
            if (this.SelectedTabIndex == 9)
            {
                MediumHeaderVisibility = false;
                LayoutHeaderVisibility = true;
            }
            else if (this.SelectedTabIndex == 0)
            {
                MediumHeaderVisibility = true;
                LayoutHeaderVisibility = false;
            }
            else
            {
                MediumHeaderVisibility = false;
                LayoutHeaderVisibility = false;
            }

            // The index is stored before the model is replaced.
            _selectSceneIndex = index;
            NLogHelper.LogDebug(LogModuleType.Device, "分辨率闪烁: LoadParamsImpl 加载节目，playListData=" + (data != null ? $"{data.Uuid}({data.Width}x{data.Height})" : "null") +
                "，DeviceModel=" + (DeviceModel != null ? $"{DeviceModel.Sn}({DeviceModel.Width}x{DeviceModel.Height})" : "null"));
            PlayListModel = data;//解绑
            // ProgramType is copied from the new program; later calls use it, including the
            // IsJtProgram check.
            ProgramType = PlayListModel.ProgramType;

            //数据加载在Qt中，节目被修改的时候需要进行数据更新
            if (sceneDataChanged != null)
            {
                // A callback is stored only when one is passed, so a reload with null keeps the
                // previously stored callback.
                _sceneDataChanged = sceneDataChanged;
            }
            if (sceneDataQtChanged != null)
            {
                _sceneDataQtChanged = sceneDataQtChanged;
            }

            SceneData selectedSc = null;
            // An index past the scene list leaves selectedSc null, and InitSceneData then receives
            // null.
            if (playListModel != null && index < playListModel.SceneItems.Count)
            {
                selectedSc = playListModel.SceneItems[index];
            }
            InitSceneData(selectedSc);

            // The page list is rebuilt from the stored program when one exists, otherwise from the
            // data passed in.
            var model = PlayListService.Instance.GetPlayListDataByUuid(PlayListModel?.Uuid);
            WidContainerSettingControlViewModel?.UpdatePages(model ?? PlayListModel);

            if (selectedSc != null)
            {
                WidContainerSettingControlViewModel?.SetSelectedPage(selectedSc.Uuid);
            }

            if (SelectedSceneListItem != null)
            {
                SetTotalDurationByPlayListData(SelectedSceneListItem,ProgramType.IsJtProgram());
                // The thumbnail name is normalized to "{Uuid}.jpg", the same name LoadParamsAsync
                // uses for captures, and the path is recomputed only when the name changes.
                if (SelectedSceneListItem.Thumbnail != $"{SelectedSceneListItem.Uuid}.jpg")
                {
                    SelectedSceneListItem.Thumbnail = $"{SelectedSceneListItem.Uuid}.jpg";
                    SelectedSceneListItem.Thumbpath = CommonFolderHelper.GetThumbnailPath(SelectedSceneListItem.Thumbnail, PlayListModel.Uuid);
                }
            }

            UpdateJtProgramProtocol();
            UpdateTaskRunningVisibility();
            // Resetting the layout flag also recomputes IsShowNoWid for the new scene.
            IsUserCustomerLayout = false;
            RaisePropertyChanged(nameof(ClearIsEnabled));
        }

        public Action<bool> OnInitPreviewAction { get; set; }

        /// <summary>
        /// addPreview defaults to true and is passed through unchanged.
        /// </summary>
        private void InitSceneData(SceneData scData, bool addPreview = true)
        {
            InitSceneDataImpl(scData, addPreview);
        }

        #region 处理界面联动数据

        /// <summary>
        /// A Duration change first updates the widget durations and then saves. RepeatCount and
        /// Rules changes only save, and other properties are ignored. Exceptions are logged, not
        /// rethrown.
        /// </summary>
        private void SelectedSceneListItemPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs? e)
        {
            try
            {
                switch (e.PropertyName)
                {
                    case nameof(SceneData.Duration):
                        SetJtProgramWidgetDuration();
                        SaveData(true);
                        break;
                    case nameof(SceneData.RepeatCount):
                        SaveData(true);
                        break;
                    case nameof(SceneData.Rules):
                        SaveData(true);
                        break;
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("SelectedSceneListItemPropertyChanged", ex);
            }
        }
        #endregion
    }
}
