/*
 * Keeps the page list of one playlist in step with stored data. It builds numbered PageInfo rows
 * from the scene items of a PlayListData, tracks the selected page, and runs add, copy, delete and
 * drag-reorder actions. It holds no playlist of its own: each action fetches the current one
 * through GetPlayListModelAction, writes changes through the PlayListService singleton, then
 * rebuilds or renumbers CurrentPages. After a change it recomputes CanAddPage against the 100-page
 * limit, raises PageCount and CanAddPage, and asks WPF to requery commands. Results go back to the
 * host through the OnPage*Action callbacks and UpdateDeviceRelatedProgramsAction. Until the host
 * sets GetPlayListModelAction, add, copy and delete show an error and return.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using BLL.Program;
using Config;
using Microsoft.Practices.Composite.Presentation.Commands;
using brireria.Core.Device.Model.Device;
using Brireria.Base.Log;
using Brireria.Base.Utils;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Core.Program.Model.Data;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Device.ViewModel;
using Brireria.UI.Program.Models;
using ViewModelBase = Brireria.Base.Uitls.Models.ViewModelBase;

namespace Brireria.UI.Program.ViewModel.BottomTab
{
    /// <summary>
    /// WID容器设置控制面板视图模型
    /// </summary>
    public class WidContainerSettingControlViewModel : ViewModelBase
    {
        #region 构造函数

        /// <summary>
        /// The DataChanged subscription is made only on the handler created here, so drag reorders
        /// of this handler's list are written back into the playlist model; a handler assigned
        /// later to PageDropHandler is not subscribed by this class.
        /// </summary>
        public WidContainerSettingControlViewModel()
        {
            // 初始化页面拖拽处理器
            PageDropHandler = new DropHandler<PageInfo>();
            PageDropHandler.DataChanged += PageDropHandler_DataChanged;
        }

        #endregion

        #region 属性

        /// <summary>
        /// 获取播放列表视图模型的回调函数
        /// </summary>
        public Func<PlayListData> GetPlayListModelAction { get; set; }

        /// <summary>
        /// 页面选择变更通知回调
        /// </summary>
        public Action<PageInfo> OnPageChangedAction { get; set; }

        /// <summary>
        /// 页面添加成功后的回调（用于触发界面更新）
        /// </summary>
        public Action<Guid, int> OnPageAddedAction { get; set; }

        /// <summary>
        /// 页面删除成功后的回调（用于触发界面更新）
        /// </summary>
        public Action<Guid> OnPageDeletedAction { get; set; }

        /// <summary>
        /// 页面复制成功后的回调（用于触发界面更新）
        /// </summary>
        public Action<Guid> OnPageCopiedAction { get; set; }

        /// <summary>
        /// 更新设备关联程序的回调函数
        /// </summary>
        public Action<string, string> UpdateDeviceRelatedProgramsAction { get; set; }

        /// <summary>
        /// 获取设备模型的回调函数
        /// </summary>
        public Func<DeviceModel> GetDeviceModelAction { get; set; }

        /// <summary>
        /// 页面列表拖拽处理器
        /// </summary>
        public DropHandler<PageInfo> PageDropHandler { get; set; }

        /// <summary>
        /// Setting this replaces the whole collection, and UpdatePages always assigns a new one.
        /// PageCount is not raised by this setter, so every code path that changes the list raises
        /// PageCount itself.
        /// </summary>
        public ObservableCollection<PageInfo> CurrentPages
        {
            get { return _currentPages; }
            set { SetProperty(ref _currentPages, value); }
        }

        public PageInfo SelectedPage
        {
            get { return _selectedPage; }
            set
            {
                // The block below runs only when SetProperty returns true, so assigning the page
                // that is already selected changes no flags and notifies nobody.
                if (SetProperty(ref _selectedPage, value))
                {
                    // 如果不是内部设置，需要更新所有页面的 IsSelected 状态
                    if (!_isInternalSetting && CurrentPages != null)
                    {
                        // When the selection comes from the view rather than SetSelectedPage, this
                        // keeps each page's IsSelected in step: only the matching page stays true,
                        // and a null value clears every flag.
                        foreach (var p in CurrentPages)
                            p.IsSelected = (p == value);
                    }

                    // 触发页面选择变更事件（除非是内部设置）
                    if (!_isInternalSetting)
                    {
                        // The host is told about selections made here. SetSelectedPage suppresses
                        // this call so that a selection pushed by the host is not echoed back to
                        // it.
                        OnPageChangedAction?.Invoke(value);
                    }
                }
            }
        }

        /// <summary>
        /// 页面数量
        /// </summary>
        public int PageCount => CurrentPages?.Count ?? 0;

        /// <summary>
        /// 是否可以添加页面（页面数量 &lt; 100）
        /// </summary>
        public bool CanAddPage
        {
            get { return _canAddPage; }
            // Set to false for an empty or missing playlist and to Count < 100 otherwise. The copy
            // dialog checks it before opening.
            set { SetProperty(ref _canAddPage, value); }
        }

        /// <summary>
        /// 添加页面命令
        /// </summary>
        public ICommand AddPageCommand =>
            _addPageCommand ?? (_addPageCommand = new DelegateCommand<object>(_ => AddPage(), _ => true));

        /// <summary>
        /// 复制页面命令
        /// </summary>
        public ICommand CopyPageCommand =>
            _copyPageCommand ?? (_copyPageCommand = new DelegateCommand<Guid>(CopyPage, _ => true));

        /// <summary>
        /// 删除页面命令
        /// </summary>
        public ICommand DeletePageCommand =>
            _deletePageCommand ??
            (_deletePageCommand = new DelegateCommand<Guid>(DeletePage,
                _ => CurrentPages != null && CurrentPages.Count > 1));

        #endregion

        #region 公共方法

        /// <summary>
        /// 根据播放列表模型更新页面列表
        /// </summary>
        public void UpdatePages(PlayListData playListModel)
        {
            // A null model, null SceneItems or an empty list leaves an empty page list with
            // CanAddPage false. The SelectedPage = null assignment goes through the setter, so the
            // host gets OnPageChangedAction(null) if a page was selected before.
            if (playListModel?.SceneItems == null || playListModel.SceneItems.Count == 0)
            {
                CurrentPages = new ObservableCollection<PageInfo>();
                CanAddPage = false;
                SelectedPage = null;
                RaisePropertyChanged(nameof(PageCount));
                RaisePropertyChanged(nameof(CanAddPage));
                CommandManager.InvalidateRequerySuggested();
                return;
            }

            // Scene items that are null or have no Page are dropped before numbering. For example,
            // three items whose middle one has no Page give two rows with serial numbers 1 and 2.
            var validItems = playListModel.SceneItems
                .Where(item => item != null && item.Page != null)
                .ToList();

            var pages = new ObservableCollection<PageInfo>();
            var serialNumber = 1;

            foreach (var sceneItem in validItems)
            {
                // 从 SceneData 中获取缩略图文件名（优先使用 SceneData 中保存的，如果没有则使用 Page UUID 推导）
                if (string.IsNullOrWhiteSpace(sceneItem.Thumbnail))
                {
                    // This writes into the caller's scene item: a blank thumbnail becomes the
                    // scene Uuid string. The path below is built from that name and the playlist
                    // Uuid.
                    sceneItem.Thumbnail = sceneItem.Uuid.ToString();
                }

                // 构建缩略图完整路径
                var thumbnailPath = CommonFolderHelper.GetThumbnailPath(sceneItem.Thumbnail, playListModel.Uuid);

                pages.Add(new PageInfo(
                    sceneItem.Page.Name,
                    serialNumber,
                    sceneItem.Uuid,
                    thumbnailPath));
                serialNumber++;
            }

            // _selectedPage is not changed here and still points at the object from the previous
            // collection. Callers such as AddPage and the copy confirmation pick the new selection
            // after the rebuild.
            CurrentPages = pages;
            CanAddPage = CurrentPages.Count < 100;
            RaisePropertyChanged(nameof(PageCount));
            RaisePropertyChanged(nameof(CanAddPage));
            // Asks WPF's CommandManager to raise RequerySuggested, so command states that depend
            // on the page count, such as DeletePageCommand needing more than one page, are checked
            // again.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// 根据页面UUID设置选中项（避免触发循环通知）
        /// </summary>
        public void SetSelectedPage(Guid pageUuid)
        {
            // While the flag is set, the SelectedPage setter skips its IsSelected loop and
            // OnPageChangedAction. The finally block clears the flag even if setting the flags
            // throws.
            _isInternalSetting = true;
            try
            {
                if (CurrentPages != null)
                {
                    foreach (var page in CurrentPages)
                        page.IsSelected = (page.Uuid == pageUuid);
                }

                // An unknown pageUuid leaves SelectedPage null, and the loop above has already
                // cleared every IsSelected flag.
                SelectedPage = CurrentPages?.FirstOrDefault(p => p.Uuid == pageUuid);
            }
            finally
            {
                _isInternalSetting = false;
            }
        }

        /// <summary>
        /// 更新指定UUID的页面名称
        /// </summary>
        public void UpdatePageName(Guid pageUuid, string newName)
        {
            // Only the matching PageInfo is renamed. SelectedPage is then raised so bindings on
            // the selected item read it again, whether or not the renamed page is the selected
            // one.
            var page = CurrentPages?.FirstOrDefault(p => p.Uuid == pageUuid);
            if (page != null)
            {
                page.Name = newName;
                RaisePropertyChanged(nameof(SelectedPage));
            }
        }

        /// <summary>
        /// 添加页面
        /// </summary>
        public void AddPage()
        {
            // Double-checked guard. This first check returns early, without waiting on the lock,
            // while an add is running. Because lock lets the owning thread enter again, the flag
            // inside the lock is what stops a nested add on the same thread.
            if (_isAddingPage)
            {
                //正在添加
                return;
            }

            lock (_pageLock)
            {
                if (_isAddingPage)
                {
                    //正在添加
                    return;
                }

                // The host's model supplies the playlist Uuid and is used for naming. The limit
                // check below uses a fresh copy read from PlayListService, not CurrentPages.
                var playListModel = GetPlayListModelAction?.Invoke();
                if (playListModel == null)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameFailed"),
                        ResultType.Error, 3);
                    return;
                }

                var newPlaylistModel = NormalSingleton<PlayListService>.Instance
                    .GetPlayListDataByUuid(playListModel.Uuid);

                // If the stored playlist is missing or already has 100 or more scene items, the
                // method returns without any message.
                if (newPlaylistModel == null || newPlaylistModel.SceneItems.Count >= 100)
                {
                    return;
                }

                _isAddingPage = true;

                try
                {
                    // AddNewPage fills pageUuid and order through out parameters.
                    Guid pageUuid = Guid.Empty;
                    // The name is built before the insert from the stored page names, for example
                    // prefix plus 4 when "Page1" and "Page3" exist.
                    string pageName = CreatePageName(playListModel);
                    int order = 0;
                    // AddNewPage reports success through its return value. On false, the else
                    // branch below shows the error result and no list change is made.
                    if (NormalSingleton<PlayListService>.Instance.AddNewPage(
                            pageName,
                            playListModel.Uuid,
                            out pageUuid,
                            out order))
                    {
                        // A successful insert is read back from the service. When the read-back
                        // works, the list is rebuilt from it, and the new page is selected only if
                        // its Uuid is found in the rebuilt list.
                        var updatedPlaylistModel = NormalSingleton<PlayListService>.Instance
                            .GetPlayListDataByUuid(playListModel.Uuid);

                        if (updatedPlaylistModel != null)
                        {
                            // 触发UI更新通知，让播放列表控制面板刷新载入
                            OnPlayListModelUpdatedAction?.Invoke(updatedPlaylistModel);

                            //模型的添加已经完成，只需要单纯刷新页面展示
                            UpdatePages(updatedPlaylistModel);

                            // Assigning SelectedPage runs the setter, so OnPageChangedAction fires
                            // before OnPageAddedAction receives the new Uuid and order.
                            var newPage = CurrentPages?.FirstOrDefault(p => p.Uuid == pageUuid);
                            if (newPage != null)
                            {
                                SelectedPage = newPage;
                                OnPageAddedAction?.Invoke(pageUuid, order);
                            }
                        }
                        else
                        {
                            // Used when the read-back returns null: the row is appended to the
                            // current list. Its serial number order + 1 is then overwritten by the
                            // renumber loop, so the new row ends up with its position, which is
                            // Count. Its thumbnail is named "{pageUuid}.jpg".
                            if (CurrentPages != null)
                            {
                                var pageInfo = new PageInfo(pageName, order + 1, pageUuid,
                                    CommonFolderHelper
                                        .GetThumbnailPath($"{pageUuid}.jpg", playListModel.Uuid));
                                CurrentPages.Add(pageInfo);

                                // 刷新页面序号
                                for (int i = 0; i < CurrentPages.Count; i++)
                                {
                                    CurrentPages[i].SerialNumber = i + 1;
                                }

                                CanAddPage = CurrentPages.Count < 100;
                                RaisePropertyChanged(nameof(PageCount));
                                RaisePropertyChanged(nameof(CanAddPage));
                                CommandManager.InvalidateRequerySuggested();

                                SelectedPage = pageInfo;
                                OnPageAddedAction?.Invoke(pageUuid, order);
                            }
                        }

                        // 页面添加成功后无论是否查找到都触发页面绑定更新
                        if (UpdateDeviceRelatedProgramsAction != null && GetDeviceModelAction != null)
                        {
                            // Device relations are refreshed after every successful AddNewPage,
                            // even when no new row was found or selected. This needs both
                            // callbacks and a non-null device; its Sn is passed with the playlist
                            // Uuid.
                            var device = GetDeviceModelAction.Invoke();
                            if (device != null)
                            {
                                NLogHelper.LogDebug("添加页面更新关联关系");
                                UpdateDeviceRelatedProgramsAction.Invoke(device.Sn, playListModel.Uuid);
                            }
                        }
                    }
                    else
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameFailed"),
                            ResultType.Error, 3);
                    }
                }
                finally
                {
                    // Clears the busy flag even when a service call throws; the exception still
                    // leaves AddPage.
                    _isAddingPage = false;
                }
            }
        }

        /// <summary>
        /// 复制页面
        /// </summary>
        public void CopyPage(Guid pageUuid)
        {
            // The lock stays held for the whole copy prompt, because ShowRenameOrCopyWin blocks in
            // ShowDialog until the dialog closes.
            lock (_pageLock)
            {
                var playListModel = GetPlayListModelAction?.Invoke();
                if (playListModel == null)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameFailed"),
                        ResultType.Error, 3);
                    return;
                }

                // isRename false and isPage true select the copy branch of the dialog. The Uuid is
                // passed as a string and parsed back in CreateCopyPageName and
                // ShowRenameOrCopyWinConfirm.
                ShowRenameOrCopyWin(false, true, pageUuid.ToString());
            }
        }

        /// <summary>
        /// 删除页面
        /// </summary>
        public void DeletePage(Guid pageUuid)
        {
            // Checks run in this order: the host model exists, the page is in CurrentPages, and
            // more than one page remains. Each failure shows its own error result and returns.
            lock (_pageLock)
            {
                var playListModel = GetPlayListModelAction?.Invoke();
                if (playListModel == null)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_DeleteFailed"),
                        ResultType.Error, 3);
                    return;
                }

                var pageToDelete = CurrentPages?.FirstOrDefault(x => x.Uuid == pageUuid);
                if (pageToDelete == null)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_DeleteFailed"),
                        ResultType.Error, 3);
                    return;
                }

                if (CurrentPages != null && CurrentPages.Count <= 1)
                {
                    ResultBox.Instance.ShowResult(
                        ResourceDictionaryManager.GetResource("PublishCheck_Tips_PageOnlyOne_CannotDelete"),
                        ResultType.Error, 3);
                    return;
                }

                // When this service check returns true, the page is deleted at once. Otherwise a
                // warning dialog asks for confirmation first.
                var result = NormalSingleton<PlayListService>.Instance
                    .CheckProgramPageIsNull(pageUuid, playListModel.Uuid);
                if (result)
                {
                    DeletePageInternal(pageUuid);
                }
                else
                {
                    //删除提示
                    var isConfirmDeleteWindow = new DialogWindow(true);
                    // If the dialog's DataContext is not a DialogBoxViewModel, no dialog is shown
                    // and nothing is deleted.
                    if (isConfirmDeleteWindow.DataContext is DialogBoxViewModel dialogBoxViewModel)
                    {
                        dialogBoxViewModel.SetDialogType(DialogType.Warning, "");
                        // The page name is wrapped in double quotes before it fills the format. A
                        // missing resource gives an empty format string, so the content is empty.
                        dialogBoxViewModel.Content =
                            string.Format(ResourceDictionaryManager.GetResource("Page_DeleteTip1") ?? "",
                                "\"" + pageToDelete.Name + "\"");
                        dialogBoxViewModel.ContentTip =
                            ResourceDictionaryManager.GetResource("Program_DeleteTip2");
                        dialogBoxViewModel.TipsVisibility = Visibility.Visible;
                        // The deletion runs only from the confirm callback, so cancelling the
                        // dialog leaves the page in place.
                        dialogBoxViewModel.ConfirmCallback = () =>
                        {
                            DeletePageInternal(pageUuid);
                        };

                        isConfirmDeleteWindow.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// 删除页面（内部方法，处理实际的数据库和UI更新）
        /// </summary>
        private void DeletePageInternal(Guid pageUuid)
        {
            // The model is fetched again because this can run later, from the dialog callback. A
            // null model ends the method with no message.
            var playListModel = GetPlayListModelAction?.Invoke();
            if (playListModel == null)
            {
                return;
            }

            // The page is removed from storage first. Only on success does the list change; on
            // failure an error is shown and CurrentPages is left as it was.
            if (NormalSingleton<PlayListService>.Instance.DeletePage(pageUuid, playListModel.Uuid))
            {
                var pageToRemove = CurrentPages?.FirstOrDefault(p => p.Uuid == pageUuid);
                if (pageToRemove != null)
                {
                    CurrentPages?.Remove(pageToRemove);
                    // 刷新页面序号
                    for (int i = 0; i < CurrentPages?.Count; i++)
                    {
                        // Renumbers by position. For example, deleting serial 2 from 1, 2, 3
                        // leaves the former 3 as 2.
                        CurrentPages[i].SerialNumber = i + 1; // 简单顺序序号
                    }

                    CanAddPage = (CurrentPages?.Count ?? 0) < 100;
                    RaisePropertyChanged(nameof(PageCount));
                    RaisePropertyChanged(nameof(CanAddPage));
                    CommandManager.InvalidateRequerySuggested();
                }

                // If the deleted page was selected, the first remaining page is selected through
                // the setter, so OnPageChangedAction fires before OnPageDeletedAction.
                if (SelectedPage?.Uuid == pageUuid)
                {
                    SelectedPage = CurrentPages?.FirstOrDefault();
                }

                OnPageDeletedAction?.Invoke(pageUuid);

                // As with add and copy, device relations are refreshed only when both callbacks
                // are set and a device is returned.
                if (UpdateDeviceRelatedProgramsAction != null && GetDeviceModelAction != null)
                {
                    var device = GetDeviceModelAction.Invoke();
                    if (device != null)
                    {
                        NLogHelper.LogDebug("删除页面更新关联关系");
                        UpdateDeviceRelatedProgramsAction.Invoke(device.Sn, playListModel.Uuid);
                    }
                }

                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_DeleteSuccess"),
                    ResultType.Success, 3);
            }
            else
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_DeleteFailed"),
                    ResultType.Error, 3);
            }
        }

        /// <summary>
        /// 选择页面
        /// </summary>
        public void SelectPage(PageInfo? pageInfo)
        {
            // A null from the view is ignored, so it never clears the current selection.
            if (pageInfo == null)
                return;

            SelectedPage = pageInfo;
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 创建页面名称
        /// </summary>
        private string CreatePageName(PlayListData playListModel)
        {
            // The new name is the Program_Page resource plus one more than the largest trailing
            // number among stored page names. For example, "Page2", "Intro" and "Clip7" give
            // prefix plus 8. Trailing digits count whatever text comes before them.
            var str = ResourceDictionaryManager.GetResource("Program_Page");
            var pageNumList = new List<int>();
            var newPlaylistModel = NormalSingleton<PlayListService>.Instance.GetPlayListDataByUuid(playListModel.Uuid);
            if (newPlaylistModel?.SceneItems != null)
            {
                foreach (var scene in newPlaylistModel.SceneItems)
                {
                    if (scene != null)
                    {
                        if (scene.Page?.Name != null && GetStrLastInt(scene.Page.Name, out int pageNum))
                        {
                            pageNumList.Add(pageNum);
                        }
                    }
                }
            }

            if (pageNumList.Count > 0)
            {
                str += (pageNumList.Max() + 1);
            }
            else
            {
                // With no numbered names, or no stored playlist, the name is the prefix followed
                // by 1.
                str += 1;
            }

            return str;
        }

        /// <summary>
        /// 获取字符串结尾是否是数字，是就返回需要的输出
        /// </summary>
        private static bool GetStrLastInt(string str, out int defaultValue)
        {
            // Reads the digits at the end of the string, so "Page07" gives 7. A digit run too
            // large for int makes int.Parse throw; that, like a regex timeout after one second, is
            // logged and the method returns false with the value 0.
            defaultValue = 0;
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }

            try
            {
                var match = Regex.Match(str, @"\d+$", RegexOptions.None, TimeSpan.FromSeconds(1));
                if (match.Success)
                {
                    defaultValue = int.Parse(match.Value);
                    return true;
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("GetStrLastInt Exception", ex);
            }

            return false;
        }

        /// <summary>
        /// 重命名或者复制窗体显示
        /// </summary>
        private void ShowRenameOrCopyWin(bool isRename, bool isPage, string uuid)
        {
            // For page actions the host model is checked again, and a missing model stops the
            // dialog before it is created.
            if (isPage)
            {
                var playListModel = GetPlayListModelAction?.Invoke();
                if (playListModel == null)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameFailed"),
                        ResultType.Error, 3);
                    return;
                }
            }

            // The prompt is owned by the main window and sized to its ActualWidth and
            // ActualHeight, so Application.Current.MainWindow must be set.
            var generalPromptBox = new GeneralPromptBox
            {
                Owner = Application.Current.MainWindow,
                ResizeMode = ResizeMode.CanResize,
                Width = Application.Current.MainWindow.ActualWidth,
                Height = Application.Current.MainWindow.ActualHeight
            };
            if (generalPromptBox.DataContext is GeneralPromptBoxViewModel generalPromptBoxViewModel)
            {
                var customVerificationResult = new CustomVerificationResult
                {
                    ReminderInformation = ResourceDictionaryManager.GetResource("Program_NameExists")
                };
                // Only the page copy case sets a title, a default name and name checking. Other
                // flag combinations show the prompt with the view model's defaults, and the
                // confirm callback is still attached.
                if (!isRename && isPage)
                {
                    // At the page limit the method shows an error and returns before ShowDialog,
                    // so no prompt appears.
                    if (!CanAddPage)
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("OverMaxPageCount"),
                            ResultType.Error, 3);
                        return;
                    }

                    generalPromptBoxViewModel.Title = ResourceDictionaryManager.GetResource("Common_Copy_Text");
                    generalPromptBoxViewModel.TextBoxText = CreateCopyPageName(uuid);
                    // Checking passes only when no current page has exactly this name (ordinal,
                    // case-sensitive). It fails when CurrentPages is null. The same result object
                    // is reused and updated on every call.
                    generalPromptBoxViewModel.TextBoxCustomVerification = res =>
                    {
                        customVerificationResult.IsVerificationPassed = CurrentPages != null &&
                                                                        !CurrentPages.Any(x => x.Name == res);
                        return customVerificationResult;
                    };
                }

                // TextBoxText is read when Confirm is clicked, so the name typed in the prompt is
                // used, not the suggested default.
                generalPromptBoxViewModel.CallBack = res =>
                {
                    if (res == GeneralPromptBoxResultType.Confirm)
                    {
                        ShowRenameOrCopyWinConfirm(uuid, generalPromptBoxViewModel.TextBoxText, isRename, isPage);
                    }
                };
            }

            generalPromptBox.ShowDialog();
        }

        /// <summary>
        /// 创建复制页面时的名称
        /// </summary>
        private string CreateCopyPageName(string uuid)
        {
            // Builds "<source>_<Program_DuplicateText>" plus the next free number. For example,
            // with "Page1_D1" and "Page1_D3" present, copying "Page1" gives "Page1_D4". A bare
            // "Page1_D", "Page1_Dx" or "Page1_D0" adds nothing, because the suffix must parse as a
            // number greater than zero.
            var playListModel = GetPlayListModelAction?.Invoke();
            if (playListModel == null)
            {
                return CreatePageName(playListModel);
            }

            // If the Uuid does not parse or no row has it, the name falls back to CreatePageName,
            // the same name used for a new page.
            if (Guid.TryParse(uuid, out Guid pageUuid))
            {
                var pageViewModel = CurrentPages?.FirstOrDefault(p => p.Uuid == pageUuid);
                if (pageViewModel != null)
                {
                    var str = pageViewModel.Name;
                    if (CurrentPages != null)
                    {
                        str += "_" + ResourceDictionaryManager.GetResource("Program_DuplicateText");
                        var pageNumList = new List<int>();
                        foreach (var page in CurrentPages)
                        {
                            if (page?.Name != null && int.TryParse(GetSuffixAfterPrefix(page.Name, str), out int num) &&
                                num > 0)
                            {
                                pageNumList.Add(num);
                            }
                        }

                        if (pageNumList.Count > 0)
                        {
                            str += (pageNumList.Max() + 1);
                        }
                        else
                        {
                            str += 1;
                        }
                    }

                    return str;
                }
            }

            return CreatePageName(playListModel);
        }

        /// <summary>
        /// 获取输入字符串中指定前缀之后的部分
        /// </summary>
        /// <param name="input">输入字符串</param>
        /// <param name="prefix">前缀字符串</param>
        /// <returns>返回前缀之后的部分，如果没有匹配则返回空字符串</returns>
        private static string GetSuffixAfterPrefix(string input, string prefix)
        {
            // 构造正则表达式模式
            string pattern = "^" + Regex.Escape(prefix) + "(.*)";

            // The prefix is passed through Regex.Escape, so characters in page names match
            // literally. Because "." does not match a newline, the suffix stops at the first line
            // break. No match, or a timeout after one second, gives an empty string.
            try
            {
                // 进行匹配
                var match = Regex.Match(input, pattern, RegexOptions.None, TimeSpan.FromSeconds(1));

                // 如果匹配成功，返回后缀部分
                if (match.Success && match.Groups.Count > 1)
                {
                    return match.Groups[1].Value; // 返回前缀后的部分
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("GetSuffixAfterPrefix Exception", ex);
            }

            // 如果没有匹配，返回空字符串
            return string.Empty;
        }

        /// <summary>
        /// 重命名或者复制窗体确认
        /// </summary>
        private void ShowRenameOrCopyWinConfirm(string uuid, string newName, bool isRename, bool isPage)
        {
            //页面复制
            if (!string.IsNullOrEmpty(uuid) & isPage && Guid.TryParse(uuid, out Guid pageUuid))
            {
                // Only a page copy with a parsable Uuid reaches the service. Any other call, a
                // missing model or a CopyPage failure ends at the failure message at the bottom.
                Guid newPageId = Guid.Empty;
                var playListModel = GetPlayListModelAction?.Invoke();
                if (playListModel != null &&
                    NormalSingleton<PlayListService>.Instance.CopyPage(pageUuid, newName, playListModel.Uuid,
                        out newPageId))
                {
                    // After a successful copy the list is rebuilt from stored data. The copy is
                    // selected and reported only if its new Uuid is found in the rebuilt list.
                    var updatedPlaylistModel = NormalSingleton<PlayListService>.Instance
                        .GetPlayListDataByUuid(playListModel.Uuid);
                    if (updatedPlaylistModel != null)
                    {
                        UpdatePages(updatedPlaylistModel);

                        var newPage = CurrentPages?.FirstOrDefault(p => p.Uuid == newPageId);
                        if (newPage != null)
                        {
                            SelectedPage = newPage;
                            OnPageCopiedAction?.Invoke(newPageId);
                        }

                        // 更新关联关系
                        if (UpdateDeviceRelatedProgramsAction != null && GetDeviceModelAction != null)
                        {
                            var device = GetDeviceModelAction.Invoke();
                            if (device != null)
                            {
                                NLogHelper.LogDebug("复制页面更新关联关系");
                                UpdateDeviceRelatedProgramsAction.Invoke(device.Sn, playListModel.Uuid);
                            }
                        }

                        // Success returns here. A null read-back skips this block and reaches the
                        // failure message below.
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameSuccess"),
                            ResultType.Success, 3);
                        return;
                    }
                }
            }


            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameFailed"),
                ResultType.Error, 3);
        }

        /// <summary>
        /// 页面列表拖拽完成后的处理
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        private void PageDropHandler_DataChanged(object sender, EventArgs e)
        {
            // Does nothing until both the list and the host callback exist. The current order of
            // CurrentPages is taken as the new page order.
            if (CurrentPages == null || GetPlayListModelAction == null)
                return;

            var playListModel = GetPlayListModelAction.Invoke();
            if (playListModel == null)
                return;

            // 更新页面顺序和序号
            for (int i = 0; i < CurrentPages.Count; i++)
            {
                CurrentPages[i].SerialNumber = i + 1;
            }

            // The snapshot keeps lookups stable while SceneItems is changed in place. Moving each
            // listed scene to index i puts the listed scenes first, in list order. Scenes without
            // a Page, which have no row, end up after them with their OrderNumber unchanged.
            var playListDataByUuid = playListModel.SceneItems.ToList();
            for (int i = 0; i < CurrentPages.Count; i++)
            {
                var pageInfo = CurrentPages[i];
                // 重新排序 playlistModel.Scenes 使其与 CurrentPages 一致
                var sceneIndex = playListDataByUuid.FirstOrDefault(s => s.Uuid == pageInfo.Uuid);
                if (sceneIndex != null)
                {
                    // OrderNumber is zero-based, while SerialNumber above is one-based. The scene
                    // shown as serial 3 gets OrderNumber 2.
                    sceneIndex.OrderNumber = i;
                    playListModel.SceneItems.Remove(sceneIndex);
                    playListModel.SceneItems.Insert(i, sceneIndex);
                }
            }

            // 触发页面顺序变更通知，保存排序到数据库
            OnPageOrderChangedAction?.Invoke();
        }

        #endregion

        #region 字段

        private ObservableCollection<PageInfo> _currentPages;
        private PageInfo _selectedPage;
        private bool _isInternalSetting; // 标记是否为内部设置，避免循环通知
        private bool _canAddPage;
        private ICommand _addPageCommand;
        private ICommand _copyPageCommand;
        private ICommand _deletePageCommand;

        // 页面操作锁，防止并发问题
        private readonly object _pageLock = new object();
        /// <summary>
        /// Set to true only inside the lock in AddPage and cleared in its finally block. It is also
        /// read once before the lock for the early return.
        /// </summary>
        private bool _isAddingPage;

        #endregion

        /// <summary>
        /// 页面顺序变更回调（用于通知宿主保存排序）
        /// </summary>
        public Action OnPageOrderChangedAction { get; set; }

        /// <summary>
        /// 播放列表数据模型更新后的回调（用于通知宿主刷新界面）
        /// </summary>
        public Action<PlayListData> OnPlayListModelUpdatedAction { get; set; }
    }
}
