/*
 * Handles container and widget deletion in the playlist editor, plus several smaller editing
 * actions: auto font sizing for single-line text, z-order updates, Word layout reload after a
 * drag, page rename, cancelling an import and a date picker. Container deletion always goes
 * through DeleteWidgetContainerById. That method first deletes Excel table files, then removes the
 * container from the page, disposes its preview, moves the selection and saves. Publish-check
 * errors are sent by type to widget, page or container deletion, and each path ends by rerunning
 * ProgramRealTimeCheck. The methods share SelectedSceneListItem, ContainerSelected, PlayListModel
 * and the PreviewManager singleton, so data and preview are updated together.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using BLL.Program;
using Base.MessageCenter;
using Config;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.Uitls;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Bll.Model.Device;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel.ColorfulText;
using Brireria.Core.Program.Models.JsonModel.Office;
using Brireria.Core.Program.Models.JsonModel.RichText;
using Brireria.Core.Program.ProgramCheck;
using Brireria.Core.Program.ProgramCheck.Models;
using Brireria.Core.ProgramImport;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Device.ViewModel;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.qt.widgets;
using Brireria.UI.Program.View.RightProperty;
using Brireria.UI.Program.ViewModel.RightProperty.Office;

namespace Brireria.UI.Program.ViewModel
{
    public partial class PlayListEditViewModel : UiDeviceSelectedViewModel
    {
        /// <summary>
        /// 更新文字媒体的自动字号
        /// </summary>
        /// <param name="lastWidget">文本 Widget（用于读取 IsAutoFontSize）</param>
        /// <param name="widgetContainerData">当前 WidgetContainer 数据</param>
        private static void UpdateSingleLineWidgetFontSize(
            WidgetData lastWidget,
            WidgetContainerData widgetContainerData)
        {
            // 是否是单行文字
            if (lastWidget.Type != MediaTypeEnum.RICH_TEXT.ToString() && lastWidget.Type != MediaTypeEnum.COLORFUL_TEXT.ToString())
            {
                // Any type other than rich text or colorful text returns here, so only these two
                // text kinds are ever auto-sized.
                return;
            }

            // Only single-line widgets take their size from the container height; multi-line text
            // keeps whatever font size it already has.
            if (!lastWidget.singleLine)
            {
                return;
            }

            // The preview is fetched once, before branching, so both branches can refresh it. If
            // it is null or of an unexpected preview type, only the data changes.
            var widgetPreview = PreviewManager.Instance.GetWidgetPreview(lastWidget?.Uuid.ToString());
            if (lastWidget?.Type == MediaTypeEnum.RICH_TEXT.ToString())
            {
                // 更新富文本字号
                var richTextInfo = lastWidget.GetMetadata<RichTextInfo>();
                // Comparing with != true means both missing metadata and a false flag leave the
                // font untouched.
                if (richTextInfo?.IsAutoFontSize != true)
                {
                    return;
                }

                // Only the font of the first text attribute is resized; any further attributes
                // keep their own sizes.
                var textAttribute = richTextInfo.Content?.TextAttributes.FirstOrDefault();
                var font = textAttribute?.TextInfo?.Font;

                if (font == null)
                {
                    return;
                }

                // The size is 72% of the container height, truncated and then clamped to 8..512.
                // Height 100 gives 72, height 5 gives 3 which becomes 8, and height 1000 gives 720
                // which becomes 512.
                font.Size = Math.Max(8, Math.Min(512, (int)(widgetContainerData.Layout.heightNum * 0.72)));

                // 强制刷新文字预览
                if (widgetPreview is TextWidgetPreview textPreview)
                {
                    // The whole content is passed back to the preview so it re-renders with the
                    // new font.
                    textPreview.setSource(richTextInfo.Content);
                }
            }
            else if (lastWidget?.Type == MediaTypeEnum.COLORFUL_TEXT.ToString())
            {
                // 更新组合特效字号
                var underlier = lastWidget.GetMetadata<ColorfulTextMediaInfo>();
                // As in the rich-text branch, null metadata and a false flag both stop here.
                if (underlier?.IsAutoFontSize != true)
                {
                    return;
                }

                // There is no font to resize, so the metadata is left unchanged.
                if (underlier.ContentInfo?.TextProperty.Font == null)
                {
                    return;
                }

                // Uses the same formula as the rich-text branch, so both kinds of text get
                // identical sizes for the same container height.
                underlier.ContentInfo.TextProperty.Font.Size = Math.Max(8, Math.Min(512, (int)(widgetContainerData.Layout.heightNum * 0.72)));

                // 强制刷新文字预览
                if (widgetPreview is ColorTextWidgetPreview colorPreview)
                {
                    // The colorful-text preview only receives the new size, not the whole content.
                    colorPreview.SetFontSize(underlier.ContentInfo.TextProperty.Font.Size);
                }
            }
        }

        //更新excel表格的widget层级
        private void UpdateWidgetContainerZOrder(WidgetContainerData pageWidgetContainer, int zOrder)
        {
            // The model's z-order is set first, so the saved data is correct even if no preview
            // exists for this container.
            pageWidgetContainer.ZOrder = zOrder;

            // 更新Z层级预览
            var pageWidgetContainerPreview = PreviewManager.Instance.GetContainerPreview(pageWidgetContainer.Uuid.ToString());
            // A missing container preview is skipped through ?.; the data change still stands.
            pageWidgetContainerPreview?.SetWidgetZ(zOrder);

        }
        /// <summary>
        /// Follows the same pattern as the container version, but looks up the widget preview by
        /// the widget's own uuid.
        /// </summary>
        private void UpdateWidgetZOrder(WidgetData widget, int zOrder)
        {
            widget.ZOrder = zOrder;

            // 更新Z层级预览
            var pageWidgetContainerPreview = PreviewManager.Instance.GetWidgetPreview(widget.Uuid.ToString());
            pageWidgetContainerPreview?.SetWidgetZ(zOrder);

        }
        private bool CheckContainerHasExcelFixedRowsWidget(WidgetContainerData widgetContainerData)
        {
            // True when any widget is an office control with Word metadata and FixedRows greater
            // than 0. Missing metadata or a missing FixedRows value counts as 0 and gives false.
            return widgetContainerData.Contents.Widgets.Any(n => n.Type == MediaTypeEnum.OfficeControl.ToString() && n.GetMetadata<OfficeData>()?.OfficeType == OfficeDataType.Word && (n.GetMetadata<OfficeData>()?.FixedRows ?? 0) > 0);
        }

        /// <summary>
        /// Deletes the selected container. It then reruns the program check, refreshes
        /// ClearIsEnabled and hides the text editor, in that order.
        /// </summary>
        public void OnDeleteWidgetContainer()
        {

            // 当没有选中任何WidgetContainer时，直接返回
            if (ContainerSelected == null)
            {
                // With nothing selected, nothing is deleted, checked or saved.
                return;
            }

            // 删除WidgetContainer
            DeleteWidgetContainerById(ContainerSelected.Uuid.ToString(), SelectedSceneListItem);

            // 节目执行实时检测
            ProgramRealTimeCheck();

            // "清除"按钮改为不可用
            RaisePropertyChanged(nameof(ClearIsEnabled));

            // 关闭文本编辑器
            IsShowTextEdit = false;
        }

        /// <summary>
        /// 删除指定uuid的WidgetContainer
        /// </summary>
        /// <param name="uuid">WidgetContainer的uuid</param>
        /// <param name="sceneData"></param>
        private void DeleteWidgetContainerById(string uuid, SceneData sceneData)
        {
            // An empty uuid or a null scene leaves the page unchanged and skips the save.
            if (string.IsNullOrEmpty(uuid) || sceneData == null)
            {
                return;
            }

            // 1. 查找目标WidgetContainer
            var widgetContainerData = sceneData.Page.WidgetContainers.FirstOrDefault(x => x.Uuid.ToString() == uuid);
            // An unknown uuid returns before any file deletion or save, so repeated calls with the
            // same uuid are harmless.
            if (widgetContainerData == null)
            {
                return;
            }

            // 先删除表格图片，然后才清空数据
            DeleteWidgetData(widgetContainerData);


            // 2. 删除WidgetContainer
            sceneData.Page.WidgetContainers.Remove(widgetContainerData);

            // 3. 清理窗口预览，销毁不需要的物料
            PreviewManager.Instance.DisposeWidgetContainerPreview(uuid);

            // 4. 如果删除的容器正好被选中，更新容器选中
            if (sceneData.Uuid == SelectedSceneListItem?.Uuid)
            {
                // Selection only moves when the scene is the selected one. Because the container
                // was already removed, the last remaining container is picked, or null when the
                // page is now empty.
                ContainerSelected = sceneData.Page.WidgetContainers.LastOrDefault();
                if (ContainerSelected != null)
                {
                    if (ContainerSelected.Contents.Widgets.Count > 0)
                    {
                        // The first widget of the new container becomes the selected widget. An
                        // empty container leaves SelectedWidgetItem at its previous value.
                        SelectedWidgetItem = ContainerSelected.Contents.Widgets[0];
                    }
                    // Marks the newly selected container's preview as selected so the view matches
                    // ContainerSelected.
                    PreviewManager.Instance.GetContainerPreview(ContainerSelected.Uuid.ToString()).SetWidgetSelect(true);
                }
            }

            // 5. 保存数据
            SaveData(true);
        }

        /// <summary>
        /// Visits every widget so each Excel table file is deleted while the container is still
        /// reachable, before it is removed from the page.
        /// </summary>
        private void DeleteWidgetData(WidgetContainerData container)
        {
            if (container == null)
            {
                return;
            }

            foreach (var widget in container.Contents.Widgets)
            {
                DeleteTableMedia(widget);
            }
        }

        /// <summary>
        /// 删除excel表格图片
        /// </summary>
        /// <param name="widgetData"></param>
        private static void DeleteTableMedia(WidgetData widgetData)
        {
            try
            {
                // Only office controls whose metadata says Excel qualify; Word documents and all
                // other media keep their files.
                if (widgetData.Type == MediaTypeEnum.OfficeControl.ToString() && widgetData.GetMetadata<OfficeData>()?.OfficeType == OfficeDataType.Excel)
                {
                    if (widgetData?.OriginalDataSource != null)
                    {
                        // Deletes the file at the path stored in OriginalDataSource.
                        File.Delete(widgetData.OriginalDataSource);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception from the file deletion is logged at info level and swallowed, so
                // the container is still removed and saved.
                NLogHelper.LogInfo(LogModuleType.UPDATE, "DeleteTableMedia " + widgetData.OriginalDataSource + " error:" + ex.Message, "DeleteTableMedia");
            }
        }

        /// <summary>
        /// 根据页面uuid删除指定的widgetContainer
        /// </summary>
        /// <param name="sceneUuid"></param>
        /// <param name="widgetContainerUuid"></param>
        private void DeleteAllWidgetContainerById(string sceneUuid, string widgetContainerUuid)
        {
            // Both uuids are required; either one empty means no lookup and no change.
            if (string.IsNullOrEmpty(sceneUuid) || string.IsNullOrEmpty(widgetContainerUuid))
            {
                return;
            }

            // 1. 找到目标页面
            var sceneData = PlayListModel?.SceneItems.FirstOrDefault(x => x.Uuid.ToString() == sceneUuid);

            // An unknown scene, or a scene without a page, ends here without deleting anything.
            if (sceneData?.Page == null)
            {
                return;
            }

            // 删除对应的container
            DeleteWidgetContainerById(widgetContainerUuid, sceneData);
        }

        #region Date Picker

        /// <summary>
        /// Each read of the property builds a new DelegateCommand.
        /// </summary>
        public ICommand GoToTodayCommand
        {
            get { return new DelegateCommand<object>(GoToToday); }
        }

        public DateTime DatePickerTime
        {
            get { return _datePickerTime; }
            set
            {
                // Change notification is raised on every assignment, even when the value is the
                // same.
                _datePickerTime = value;
                RaisePropertyChanged(nameof(DatePickerTime));
            }
        }

        private void GoToToday(object obj)
        {
            // DateTime.Today is midnight of the current local date, so the picker moves to today
            // with no time part.
            DatePickerTime = DateTime.Today;
        }


        #endregion

        /// <summary>
        /// 程序实时检测
        /// </summary>
        /// <param name="e"></param>
        private void OnProgramRealTimeCheckAction(object sender, MessageEventArgs e)
        {
            // Handler for message-center events; it ignores the sender and arguments and just
            // reruns the check.
            ProgramRealTimeCheck();
        }

        /// <summary>
        /// 程序更新发布校检
        /// </summary>
        private void ProgramRealTimeCheck()
        {
            // 小部件使能检测
            CheckWidgetEnable();

            // The device program check only runs when the selected tree item is a device.
            // Otherwise only the widget-enable callback runs.
            if (SelectedTreeItemModel is TreeDeviceItemModel dev)
            {
                 // Passes the backing field playListModel together with the selected device's
                 // model to the check singleton.
                 ProgramCheckManager.GetInstance().ProgramCheck(playListModel, dev.DeviceModel);
            }
        }

        /// <summary>
        /// 检查编辑窗口里播放窗口上的小部件是否满足App端要求
        /// </summary>
        private void CheckWidgetEnable()
        {
            // This is null when no scene is selected, and the callback then receives null.
            var PageWidgetContainers = _selectedSceneListItem?.Page.WidgetContainers;
            // Nothing happens when no callback is attached.
            OnWidgetChangedCallback?.Invoke(PageWidgetContainers);
        }

        /// <summary>
        /// 发布检测问题删除
        /// </summary>
        public void OnProgramCheckDeleteAction(ErrorContent errorContent)
        {
            // All deletions below are limited to the scene named in the error's page data.
            var sceneUuid = errorContent.PageErrorData.SceneUuid;

            // Widget-level errors delete widgets, UnSupportPage deletes the page, and
            // fraction-screen and split errors delete containers. OSD, Print and Resolution errors
            // have no delete action.
            switch (errorContent.PublishErrorType)
            {
                //普通widget
                //文字
                //爆炸屏小方块：爆炸屏是由背景组件 + 爆炸屏组件做成；
                case PublishErrorType.UnSupportArea:
                case PublishErrorType.UnSupportBoxNum:
                case PublishErrorType.UnSupportDoubleScreen:
                case PublishErrorType.UnSupportWidget:
                case PublishErrorType.UnSupportPureText:
                    // The five widget-level error types share one handler that deletes each listed
                    // widget.
                    PublishCheck_DeleteWidget(sceneUuid, errorContent);
                    break;

                //普通page
                case PublishErrorType.UnSupportPage:
                    // The page handler itself refuses to delete the last remaining page.
                    PublishCheck_DeletePage(sceneUuid, errorContent);
                    break;

                //一片区
                //有不支持的widget
                case PublishErrorType.UnSupportFractationScreen:
                    // Fraction-screen errors remove whole containers rather than single widgets.
                    PublishCheck_DeleteWidgetContainer(sceneUuid, errorContent);
                    break;

                //插片 widgetContainer
                case PublishErrorType.UnSupportScreenSplit:
                    PublishCheck_DeleteWidgetContainer(sceneUuid, errorContent);
                    break;

                //OSD页面卸片
                case PublishErrorType.UnSupportOSD:
                    // OSD errors have no delete action.
                    break;

                //Print页面卸片
                case PublishErrorType.UnSupportPrint:
                    break;

                //视频超出分辨率 TS03没有删除按钮
                case PublishErrorType.UnSupportResolution:
                    break;
            }
        }

        /// <summary>
        /// 删除发布时不支持的Widget
        /// </summary>
        private void PublishCheck_DeleteWidget(Guid sceneUuid, ErrorContent errorContent)
        {
            // Each error entry names a container and a widget, and each is deleted within this
            // scene.
            foreach (var res in errorContent.ErrorDataLists)
            {
                var mContainerUuid = res.WidgetContainerUuid;
                var mWidgetUuid = res.WidgetUuid;
                DeleteAllPlaylistWidgetById(sceneUuid.ToString(), mContainerUuid.ToString(), mWidgetUuid.ToString());
            }

            // The check runs once, after all listed widgets are gone, rather than once per entry.
            ProgramRealTimeCheck();
        }

        /// <summary>
        /// 删除发布时不支持的page
        /// </summary>
        private void PublishCheck_DeletePage(Guid sceneUuid, ErrorContent errorContent)
        {
            // This guard makes the method do nothing for any other error type, even if called
            // directly.
            if (errorContent.PublishErrorType != PublishErrorType.UnSupportPage)
            {
                return;
            }

            // 场景
            var shouldUpdateUi = SelectedSceneListItem?.Uuid == sceneUuid;
            if (PlayListModel != null)
            {
                // When the page being deleted is the selected one and it is the only page, an
                // error is shown for 3 and nothing is deleted. Deleting a page that is not
                // selected has no such count check.
                if (shouldUpdateUi && SelectedSceneListItem != null)
                {
                    if (PlayListModel.SceneItems.Count <= 1)
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("PublishCheck_Tips_PageOnlyOne_CannotDelete"), ResultType.Error, 3);
                        return;
                    }

                    DeletePageByUuid(sceneUuid);
                    // The selected-page path saves with false, while the other path saves with
                    // true.
                    SaveData(false);
                }
                else
                {
                    DeletePageByUuid(sceneUuid);
                    SaveData(true);
                }

                // 更新场景
                if (WidContainerSettingControlViewModel != null)
                {
                    // The settings panel's current page is recorded before UpdatePages rebuilds
                    // its list, so that selection can be restored afterwards.
                    var previouslySelectedPageUuid = WidContainerSettingControlViewModel.SelectedPage?.Uuid;

                    WidContainerSettingControlViewModel.UpdatePages(PlayListModel);
                    if (previouslySelectedPageUuid == sceneUuid)
                    {
                        // If the deleted page was the one selected in the panel, its first
                        // remaining page is selected instead, or null if there are none.
                        WidContainerSettingControlViewModel.SelectedPage = WidContainerSettingControlViewModel.CurrentPages?.FirstOrDefault();
                    }
                    else if (previouslySelectedPageUuid.HasValue)
                    {
                        // Otherwise the same page is selected again by its uuid.
                        WidContainerSettingControlViewModel.SetSelectedPage(previouslySelectedPageUuid.Value);
                    }
                }

                ProgramRealTimeCheck();
            }
        }

        /// <summary>
        /// 根据uuid删除场景
        /// </summary>
        private void DeletePageByUuid(Guid sceneUuid)
        {
            // Only the first scene with this uuid is removed. No match leaves the list unchanged.
            var scenes = PlayListModel?.SceneItems.FirstOrDefault(x => x.Uuid == sceneUuid);
            if (scenes != null)
            {
                PlayListModel?.SceneItems.Remove(scenes);
            }
        }

        /// <summary>
        /// 删除插片
        /// </summary>
        private void PublishCheck_DeleteWidgetContainer(Guid sceneUuid, ErrorContent errorContent)
        {
            // This guard limits the method to the two container-level error types.
            if (errorContent.PublishErrorType != PublishErrorType.UnSupportFractationScreen && errorContent.PublishErrorType != PublishErrorType.UnSupportScreenSplit)
            {
                return;
            }

            // Container uuids are collected first. A repeated uuid is harmless because its second
            // lookup finds no container and returns before saving.
            var mList = errorContent.ErrorDataLists.Select(x => x.WidgetContainerUuid).ToList();
            foreach (var mContainerUuid in mList)
            {
                DeleteAllWidgetContainerById(sceneUuid.ToString(), mContainerUuid.ToString());
            }
            // The check runs once, after all the containers are removed.
            ProgramRealTimeCheck();
        }

        /// <summary>
        /// 文件或文件夹拖拽调整
        /// </summary>
        public void OnDragInfoChanged(DragInfoChangedResult result)
        {
            // With no result or no selected scene, the drag is ignored.
            if (result == null || SelectedSceneListItem == null)
            {
                return;
            }

            // 获取当前padContent对象
            var currentContainer = SelectedSceneListItem.Page.WidgetContainers.FirstOrDefault(container => container.Uuid.ToString() == result.Id);
            // If no container has the dragged id, the result is null and the next method returns.
            UpdateOfficeLayoutReload(currentContainer, result);
        }

        private void UpdateOfficeLayoutReload(WidgetContainerData currentContainer, DragInfoChangedResult result)
        {
            // 当获取不到当前padContent对象时，直接返回
            if (currentContainer == null || result.Released == null)
            {
                // Without released bounds there is no new size to compare against.
                return;
            }

            foreach (var mWidget in currentContainer.Contents.Widgets)
            {
                // Only Word office widgets are processed; Excel and every other widget type are
                // skipped.
                if (mWidget.Type != MediaTypeEnum.OfficeControl.ToString() || mWidget.GetMetadata<OfficeData>()?.OfficeType != OfficeDataType.Word)
                {
                    continue;
                }

                // Screen size comes from the playlist and is 0 when no playlist is loaded.
                mWidget.Layout.screenWidth = PlayListModel?.Width ?? 0;
                mWidget.Layout.screenHeight = PlayListModel?.Height ?? 0;

                // When the released width and height match the stored ones, nothing is regenerated
                // and Layout is not updated. A move without a resize therefore leaves the position
                // unchanged here.
                if (mWidget.OldLayout.width == result.Released.Width.ToString()
                    && mWidget.OldLayout.height == result.Released.Height.ToString())
                {
                    mWidget.OldLayout.width = result.Released.Width.ToString();
                    mWidget.OldLayout.height = result.Released.Height.ToString();
                    continue;
                }

                //控件大小变化时，需要重新生成图片
                mWidget.OldLayout.width = result.Released.Width.ToString();
                mWidget.OldLayout.height = result.Released.Height.ToString();
                // The new position and size are stored as strings. The old size was stored just
                // above, so the next drag can detect a real resize.
                mWidget.Layout.Setxyzwh(result.Released.X.ToString(), result.Released.Y.ToString(), result.Released.Width.ToString(), result.Released.Height.ToString());

                var excelData = mWidget.GetMetadata<OfficeData>();
                // Only Word widgets reach this point, so the check passes whenever the metadata is
                // present.
                if (excelData != null && excelData.OfficeType != OfficeDataType.Excel)
                {
                    // Passes ProgramRealTimeCheck as the callback to the property control, which
                    // is returned or created for this widget.
                    var mPropertyView = RightPropertyControlManager.Instance.GetOrCreatePropertyControl(mWidget, ProgramRealTimeCheck);
                    if (mPropertyView != null && mPropertyView.DataContext is WordPropertyControlViewModel excelPropertyContromViewModel)
                    {
                        // Regenerates the office pictures for the new size and then moves on to
                        // the next widget.
                        excelPropertyContromViewModel.ReloadOfficePictureList();
                        continue;
                    }

                    if (mPropertyView != null &&
                                     mPropertyView.DataContext is ExcelPropertyControlViewModel excelPropertyControlViewModel)
                    {
                        // Regenerates the pictures when the property view's data context is the
                        // Excel property view model instead.
                        excelPropertyControlViewModel.ReloadOfficePictureList();
                    }
                }
            }
        }

        /// <summary>
        /// Each read of the property builds a new command. It runs when the page-name box loses
        /// focus.
        /// </summary>
        public ICommand LostFocusCommand
        {
            get
            {
                return new DelegateCommand<object>(param =>
                {
                    NLogHelper.LogInfo("焦点丢失开始页面重命名");

                    if (SelectedSceneListItem == null)
                    {
                        NLogHelper.LogInfo("页面重命名-SelectedSceneListItem == null");
                        return;
                    }

                    if (param is TextBox textBox)
                    {
                        string oldName = SelectedSceneListItem.Page.Name;
                        // The raw text is compared with the old name, and trimming only happens
                        // afterwards. A box whose Tag is not PageData is ignored.
                        if (textBox == null || oldName == textBox.Text || !(textBox.Tag is PageData))
                        {
                            NLogHelper.LogDebug($"页面重命名- name={oldName}- {textBox == null}");
                            return;
                        }

                        string newName = textBox.Text.Trim();
                        NLogHelper.LogInfo("页面重命名- newName=" + newName);
                        if (string.IsNullOrEmpty(newName))
                        {
                            // A name that is empty after trimming is rejected, and UpdateTarget
                            // resets the box from its binding, discarding what was typed.
                            NLogHelper.LogInfo("页面重命名- Common_RenameEmpty");
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_RenameEmpty"), ResultType.Error, 3);
                            textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
                            return;
                        }
                        else if (!RegexHelper.IsTryMatch(newName, @"^[\p{L}\p{N}\p{M} ~!@#\$^&\-_+=.]{1,64}$", RegexOptions.None))
                        {
                            // The name must be 1 to 64 letters, digits, marks, spaces or the
                            // characters ~!@#$^&-_+=. For example "Page 1" passes, "a/b" fails on
                            // the slash, and a 65-character name fails on length.
                            NLogHelper.LogInfo("页面重命名- Common_RenameFailed");
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_RenameFailed"), ResultType.Error, 3);
                            textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
                            return;
                        }

                        // Uniqueness is checked within this playlist by the service; a duplicate
                        // name is rejected and the box is reset.
                        if (NormalSingleton<PlayListService>.Instance.CheckPageNameIsExists(PlayListModel?.Uuid.ToString(), newName))
                        {
                            NLogHelper.LogInfo("页面重命名- Program_NameExists");
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_NameExists"), ResultType.Error, 3);
                            textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
                            return;
                        }

                        if (SelectedSceneListItem != null)
                        {
                            NLogHelper.LogDebug("页面重命名- SelectedSceneListItem != null");
                            // The page model is renamed and saved before the settings panel is
                            // told about the new name.
                            SelectedSceneListItem.Page.Name = newName;
                            SaveData(true);

                            // 更新名称
                            if (WidContainerSettingControlViewModel != null && SelectedSceneListItem != null)
                            {
                                // Keeps the page name in the settings panel in step with the
                                // renamed page.
                                WidContainerSettingControlViewModel.UpdatePageName(SelectedSceneListItem.Uuid, newName);
                            }

                            NLogHelper.LogDebug("页面重命名- Device_RenameSuccess");
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameSuccess"), ResultType.Success, 3);
                        }
                        else
                        {
                            NLogHelper.LogDebug("页面重命名- Device_RenameFailed");
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RenameFailed"), ResultType.Error, 3);
                        }
                    }
                }, arg => true);
            }
        }

        /// <summary>
        /// 取消导入
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                // The command is created on first access and cached in _CancelCommand.
                return _CancelCommand ?? (_CancelCommand = new DelegateCommand<object>(OnCancelCommand, arg => true));
            }
        }

        /// <summary>
        /// 取消导入命令
        /// </summary>
        public void OnCancelCommand(object obj)
        {
            // The uuid and name are captured before the dialog opens, so the confirm callback uses
            // them. Each is an empty string when there is no playlist.
            var uuid = PlayListModel?.Uuid ?? "";
            var playListName = PlayListModel?.Name ?? "";

            var dialogWindow = new DialogWindow(true);
            if (dialogWindow.DataContext is DialogBoxViewModel dialogBoxViewModel)
            {
                dialogBoxViewModel.SetDialogType(DialogType.Confirm);
                // The playlist name is shown in quotes; a missing resource string becomes an empty
                // format string.
                dialogBoxViewModel.Content = string.Format(ResourceDictionaryManager.GetResource("Program_CancelTip1") ?? "", "\"" + playListName + "\"");
                dialogBoxViewModel.ContentTip = ResourceDictionaryManager.GetResource("Program_CancelTip2");
                dialogBoxViewModel.TipsVisibility = Visibility.Visible;
                // This callback only runs if the user confirms. Cancelling the dialog changes
                // nothing.
                dialogBoxViewModel.ConfirmCallback = () =>
                {
                    // 从设备导入的情况
                    if (ImportTask != null)
                    {
                        // A running import from a device is cancelled before the playlist is
                        // deleted.
                        NormalSingleton<ProgramImportFromDeviceTaskManager>.Instance.CancelTask(ImportTask);
                    }

                    // 删除播放列表
                    if (NormalSingleton<PlayListService>.Instance.DeletePlayList(uuid))
                    {
                        // 从临时文件夹中删除Program
                        FileHelper.DeleteDirectory(Path.Combine(CommonFolderHelper.TempFolder, playListName));
                        // The temp folder named after the playlist is removed only when the
                        // service reports a successful delete.
                        NLogHelper.LogDebug("节目测试：OnCancelCommand");
                        //  刷新节目列表
                        MessageCenter.Instance.Publish(this, new MessageEventArgs("PlayListRefresh", uuid, true), DispatcherPriority.DataBind);
                        // Both messages are published at DataBind priority so the program list
                        // refreshes and local media is cleaned up.
                        MessageCenter.Instance.Publish(this, new MessageEventArgs("DeleteLocalMedia", null, null), DispatcherPriority.DataBind);
                    }
                };
                // Opens the dialog modally, so the method returns only after the user closes it.
                dialogWindow.ShowDialog();
            }
        }

        public ICommand AgainImportCommand
        {
            get
            {
                // The command is created once and cached in _againImportCommand, the same way as
                // CancelCommand.
                return _againImportCommand ?? (_againImportCommand = new DelegateCommand<object>(OnAgainImportCommand, arg => true));
            }
        }
    }
}
