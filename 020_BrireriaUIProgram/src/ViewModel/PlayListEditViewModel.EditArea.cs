/*
 * Manages the playlist editor's edit area. It rebuilds a scene's native previews when a scene is
 * selected. It replaces a scene's containers with ones sized from a layout template, names and
 * stacks new containers, and creates one preview object per widget according to its media type. It
 * also keeps selection and layout edits in step between the preview side and the view model. The
 * methods share SelectedSceneListItem, ContainerSelected, SelectedWidgetItem, playListModel and
 * the PreviewManager.Instance registry, where previews are keyed by the Uuid string of their
 * container or widget. Previews are disposed with DisposeAll before the containers are rebuilt, so
 * no stale preview outlives the data it showed.
 */
using GongSolutions.Wpf.DragDrop;
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Model.Device;
using brireria.Core.Device.Model.Device;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.RichText;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Device.ViewModel;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.qt.widgets;
using Brireria.UI.Program.View.BottomTab;
using Brireria.UI.Program.ViewModel.BottomTab;
using Brireria.UI.Program.ViewModel.RightProperty.DataBase;
using Brireria.UI.Program.ViewModel.RightProperty.Table;
using Brireria.UI.Program.ViewModel.RightProperty.Text;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.Program.ViewModel;

public partial class PlayListEditViewModel : UiDeviceSelectedViewModel
{
    #region Preview

    /// <summary>
    /// Runs only for Jt program types with a scene selected. It walks every widget of every
    /// container, writes the scene duration into the widget data, and pushes a matching duration to
    /// the widget's registered preview.
    /// </summary>
    private void SetJtProgramWidgetDuration()
    {
        if (this.playListModel != null && this.playListModel.ProgramType.IsJtProgram()
           && this.SelectedSceneListItem != null)
        {
            for (var ci = 0; ci < SelectedSceneListItem.Page.WidgetContainers.Count; ci++)
            {
                foreach (var wcm in SelectedSceneListItem.Page.WidgetContainers[ci].Contents.Widgets)
                {
                    // Multiplication binds before ??, so this reads as Duration ?? 10000: a null
                    // scene duration gives 10000 ms, and a duration of 5000 stays 5000.
                    wcm.Duration = this.SelectedSceneListItem.Duration ?? 10 * 1000;

                    // Previews are looked up by the widget Uuid string, the same key
                    // AddWidgetPreview registers them under. A widget with no preview gets only
                    // the data duration.
                    var widgetPreview = PreviewManager.Instance.GetWidgetPreview(wcm.Uuid.ToString());
                    if (widgetPreview != null)
                    {
                        /*设置文本控件的时长,如果音频开启，则时长暂定设置为600000毫秒*/
                        this.SetJtTextDuration(wcm, widgetPreview, this.SelectedSceneListItem.Duration ?? 10 * 1000);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 设置JT文本控件的时长
    /// </summary>
    /// <param name="widget"></param>
    /// <param name="widgetPreviewBase"></param>
    /// <param name="duration"></param>
    private void SetJtTextDuration(WidgetData widget, WidgetPreviewBase widgetPreviewBase, long duration)
    {
        //如果是文本控件且开启音频
        if (widget.Type == MediaTypeEnum.ARCH_TEXT.ToString())
        {
            // Rich text metadata decides whether audio is enabled; a null model or a missing
            // AudioAttribute falls through to the scene duration.
            var richTextModel = widget.GetMetadata<RichTextInfo>();
            if (richTextModel != null && richTextModel.Content.AudioAttribute != null && richTextModel.Content.AudioAttribute.Enable)
            {
                // With audio on, the preview gets a fixed 600000 ms whatever the scene duration
                // is, while the widget data keeps the scene duration set by the caller.
                widgetPreviewBase.SetWidgetDuration(600000); //设置文本控件的时长为600000毫秒，这里取10分钟无意义
            }
            else
            {
                widgetPreviewBase.SetWidgetDuration(duration);
            }
        }
        else
        {
            // Every non-text widget simply follows the scene duration.
            widgetPreviewBase.SetWidgetDuration(duration);
        }
    }

    /// <summary>
    /// 初始化场景数据
    /// </summary>
    /// <param name="scData"></param>
    /// <param name="addPreview"></param>
    private void InitSceneDataImpl(SceneData scData, bool addPreview = true)
    {
        // Both values use ?. so a null scene can still be logged before the null check further
        // down.
        NLogHelper.LogInfo($"切换场景InitSceneDataImpl {scData?.Uuid} - {scData?.Page.Name}");        

        {
            SelectedSceneListItem = scData;
            if (SelectedSceneListItem != null)
            {
                // Unsubscribing first keeps repeated initialisation of the same scene from
                // attaching the handler twice; removing a handler that is not attached does
                // nothing.
                SelectedSceneListItem.PropertyChanged -= SelectedSceneListItemPropertyChanged;
                SelectedSceneListItem.PropertyChanged += SelectedSceneListItemPropertyChanged;
            }
        }
        
        NLogHelper.LogInfo($"InitSceneDataImpl InitQtAction {InitQtAction}");
        // The Qt side is initialised before the container widget limit is set and before any
        // preview is added.
        InitQtAction?.Invoke();
        if (ProgramType.IsJtProgram())
        {
            // Jt programs allow one widget per container in the native preview, and other programs
            // allow 999.
            RtPreviewDll.SetContainerMaxWidget(1);
        }
        else
        {
            RtPreviewDll.SetContainerMaxWidget(999);
        }

        if (addPreview)
        {
            // The true/false calls to OnInitPreviewAction bracket the rebuild; every path below
            // ends by invoking it with false.
            OnInitPreviewAction?.Invoke(true);
            // When addPreview is false, existing previews are left alone and none are added, so
            // the scene data is switched without touching the native side.
            PreviewManager.Instance.DisposeAll();
        }

        // A null scene still runs the real-time check and closes the preview bracket, leaving
        // nothing selected.
        if (scData == null)
        {
            ProgramRealTimeCheck();   
            OnInitPreviewAction?.Invoke(false);
            return;
        }

        foreach (var item in scData.Page.WidgetContainers)
        {
            // Only IOException is caught, so one container that fails to load is logged and the
            // loop goes on with the next; other exceptions propagate out of the method.
            try
            {
                //第二次初始化初始化了两次预览，可能是同步预览的代码导致的，判断一下
                if (addPreview)
                {
                    AddWidgetContainerPreview(item, addPreview);
                }
            }
            catch (IOException e)
            {
                NLogHelper.LogError(Brireria.Base.Log.LogModuleType.Preview, "初始化节目失败!", e);
            }            
        }

        if (scData.Page.WidgetContainers.Count > 0 && scData.Page?.WidgetContainers[0]?.Uuid != null)
        {
            // The first container becomes the selection and its first widget, or null, becomes the
            // selected widget, so property panels always show something after a scene switch.
            ContainerSelected = scData.Page.WidgetContainers[0];
            UpdateContainerSelectedScreenSize();

            SelectedWidgetItem = ContainerSelected.Contents.Widgets.FirstOrDefault();
            ProgramRealTimeCheck();
            OnInitPreviewAction?.Invoke(false);
        }
        else{

            // This branch covers an empty container list: ContainerSelected and SelectedWidgetItem
            // become null. The real-time check runs after the preview bracket is closed, the
            // reverse of the branch above.
            ContainerSelected = scData.Page?.WidgetContainers?.FirstOrDefault();            
            UpdateContainerSelectedScreenSize();
            SelectedWidgetItem = ContainerSelected?.Contents?.Widgets?.FirstOrDefault();
            OnInitPreviewAction?.Invoke(false);
            ProgramRealTimeCheck();
        }
        
    }

    #endregion


    #region Edit UI

   
    /// <summary>
    /// Command bound to applying a layout template to the selected scene.
    /// </summary>
    public ICommand AddMediaToEditArea { get; set; }
    
    /// <summary>
    /// The parameter's string form is "flag,index[,name]": "true,2" picks DefautLayoutBorders[2],
    /// and "false,0,Split" picks the custom layout named Split.
    /// </summary>
    private void OnAddMediaToEditArea(object obj)
    {
        if (SelectedSceneListItem == null || obj == null || obj.ToString() == null || !obj.ToString().Contains(','))
        {
            return;
        }

        string[] arr = obj.ToString().Split(',');
        // A missing or non-integer second field ends the command without changing anything.
        if (arr.Length < 2 || !int.TryParse(arr[1], out int index))
        {
            return;
        }

        LayoutBorderModel item = GetSelectLayoutBorder(arr, index);
        // Confirmation is asked only when some container already holds widgets; containers that
        // are all empty are replaced without asking.
        if (SelectedSceneListItem.Page.WidgetContainers != null && SelectedSceneListItem.Page.WidgetContainers.Count > 0
            && SelectedSceneListItem.Page.WidgetContainers.ToList().Exists(r => r.Contents.Widgets.Count > 0))
        {
            if (!ShowReplaceLayoutDialog())
            {
                return;
            }
        }

        // Previews are disposed before the containers are cleared so no native preview is left
        // pointing at removed data. Every existing container is discarded, not only the ones that
        // overlap the template.
        PreviewManager.Instance.DisposeAll();
        SelectedSceneListItem.Page.WidgetContainers.Clear();
        if (item?.LayoutBorders != null)
        {
            // One container is created per template border. After Clear the highest ZOrder is 0,
            // so the first container gets ZOrder 1, the next 2, and so on.
            foreach (LayoutBorder lb in item.LayoutBorders)
            {
                AddWidgetConToEditArea(SelectedSceneListItem, MediaTypeEnum.WidgetContainer, null, -1,true, lb);
            }
        }

        SetFirstConSelected();
        // A template that is not found or has no borders leaves no container, and the layout is
        // then treated as user defined.
        IsUserCustomerLayout = containerSelected == null;
        SaveData(true);
        SelectedTabIndex = 0;
        ProgramRealTimeCheck();
    }

    /// <summary>
    ///  显示布局覆盖提示
    /// </summary>
    /// <returns>true表示确定</returns>
    private static bool ShowReplaceLayoutDialog()
    {
        // result starts true, so if the dialog's DataContext is not a DialogBoxViewModel, no
        // dialog is shown and the replacement goes ahead. A dialog closed without either callback
        // also counts as confirmed.
        var dialog = new DialogWindow(true);
        var result = true;
        if (dialog.DataContext is DialogBoxViewModel data)
        {
            data.SetDialogType(DialogType.Warning, ResourceDictionaryManager.GetResource("PlayList_ChangeLayoutTips"));
            data.ContentTip = "";
            data.TipsVisibility = Visibility.Visible;
            data.ConfirmCallback = () => { result = true; };
            data.CancelCallback = () => { result = false; };
            // ShowDialog is modal, so the callbacks have set result before it is returned.
            dialog.ShowDialog();
        }

        return result;
    }

    private LayoutBorderModel GetSelectLayoutBorder(string[] arr, int index)
    {
        LayoutBorderModel item = null;

        // The comparison is exact and case sensitive: only the lowercase "true" selects a default
        // template.
        if ("true".Equals(arr[0]))
        {
            item = DefautLayoutBorders[index];
        }
        else
        {
            if (arr.Count() < 2)
            {
                SelectedTabIndex = 0;
                return item;
            }

            // Custom templates are matched by the name in the third field; if no name matches,
            // item is null and the caller creates no containers.
            item = CustomLayoutBorders.FirstOrDefault(r => r.Name.Equals(arr[2]));
        }

        return item;
    }

    /// <summary>
    /// Selects the scene's first container, marks its preview as selected and recomputes the
    /// scene's total duration. An empty or missing container list clears the selection.
    /// </summary>
    private void SetFirstConSelected()
    {
        var widgetContainers = SelectedSceneListItem?.Page?.WidgetContainers;
        if (widgetContainers != null && widgetContainers.Count > 0)
        {
            var con = widgetContainers[0];
            var id = con.Uuid.ToString();
            if (id != null)
            {
                var preview = PreviewManager.Instance.GetContainerPreview(id);
                preview?.SetWidgetSelect(true);
                ContainerSelected = con;
                UpdateContainerSelectedScreenSize();

                if (SelectedSceneListItem != null)
                {
                    Brireria.Core.Program.Utils.SetTotalDurationByPlayListData(SelectedSceneListItem, ProgramType.IsJtProgram());
                }

            }
        }
        else
        {
            ContainerSelected = null;
        }
    }

    /// <summary>
    /// Builds a new container and adds it to sceneData. Its layout is either computed from a
    /// percentage border or taken as given, and its preview is created only when addPreview is
    /// true.
    /// </summary>
    private void AddWidgetConToEditArea(SceneData sceneData, MediaTypeEnum obj, Layout layout = null, int zOrder = -1,bool addPreview = true,
        LayoutBorder border = null)
    {
        if (sceneData == null)
        {
            return;
        }

        if (SelectedSceneListItem != null)
        {
            // An empty collection is replaced with a fresh one on the selected scene.
            if (SelectedSceneListItem?.Page.WidgetContainers == null ||
                SelectedSceneListItem?.Page.WidgetContainers.Count == 0)
            {
                SelectedSceneListItem.Page.WidgetContainers = new ObservableCollection<WidgetContainerData>();
            }
        }

        // The enum value goes through int and byte before the cast back, so its numeric value must
        // fit in a byte.
        var type = (MediaTypeEnum)(byte)Convert.ToInt32(obj);
        var widgetContainer = new WidgetContainerData
        {
            Uuid = Guid.NewGuid(),
            WCtype = type.ToString(),
            Name = ResourceDictionaryManager.GetResource("GeneralWindow"),
            ZOrder = (zOrder == -1) ? GetZorderList() + 1 : zOrder
        };

        if (layout == null)
        {
            // Without an explicit layout, position and size come from the border's percentages of
            // the playlist size.
            SetMediaLayout(widgetContainer.Layout, border);
        }
        else
        {
            widgetContainer.Layout = layout;
        }

        // Screen bounds are set to 0 when there is no playlist model, overriding what
        // SetMediaLayout or the caller supplied.
        widgetContainer.Layout.screenHeight = playListModel == null ? 0 : playListModel.Height;
        widgetContainer.Layout.screenWidth = playListModel == null ? 0 : playListModel.Width;
        // Edits to this layout's X, Y, W or H are reported through RaiseDragHelperAndSelectImage,
        // which moves the native preview and saves.
        widgetContainer.Layout.CallBack = RaiseDragHelperAndSelectImage;

        AddWidgetContanerData(sceneData, widgetContainer);
        if (addPreview)
        {
            this.AddWidgetContainerPreview(widgetContainer);
        }
    }

    /// <summary>
    /// Gives the container a unique numbered name and appends it to the scene. The number is one
    /// more than the highest number found in existing names that contain the base name.
    /// </summary>
    private static void AddWidgetContanerData(SceneData sceneData, WidgetContainerData widgetContainer)
    {
        if (sceneData == null)
        {
            return;
        }

        int conMax = 0;
        // The one-second timeout bounds each match; a match that runs longer throws
        // RegexMatchTimeoutException.
        var regex = new Regex(@"\d+", RegexOptions.None, TimeSpan.FromSeconds(1));
        if (regex.IsTryMatch(widgetContainer.Name))
        {
            // The digits found first are stripped from the incoming name. Replace removes every
            // occurrence of that digit text, not only the first.
            widgetContainer.Name = widgetContainer.Name.Replace(
            regex.Match(widgetContainer.Name).Value, "");
        }

        if (sceneData.Page.WidgetContainers.Count > 0)
        {
            if (sceneData.Page.WidgetContainers.Any(x => x.Name.Contains(widgetContainer.Name)))
            {
                // Each name that contains the base name counts its first run of digits, and all
                // other names count 0. With base "Window" and existing "Window1" and "Window3",
                // conMax is 3 and the new name is "Window4"; names with the base but no digits
                // lead to "Window1".
                conMax = sceneData.Page.WidgetContainers.Max(x =>
               {
                   if (!x.Name.Contains(widgetContainer.Name))
                   {
                       return 0;
                   }

                   var s = regex.Match(x.Name).Value;
                   return s == "" ? 0 : Convert.ToInt32(s);
               });

                widgetContainer.Name += (conMax + 1);


            }
            else
            {
                widgetContainer.Name += "1";//没有其他控件添加1
            }
        }
        else
        {
            widgetContainer.Name += "1";//没有控件添加1
        }

        // The container is appended, so collection order is insertion order while stacking is
        // carried by ZOrder.
        sceneData.Page.WidgetContainers.Add(widgetContainer);
    }

    /// <summary>
    /// Returns the highest ZOrder among the selected scene's containers; null entries count as 0,
    /// and no scene or no containers gives 0.
    /// </summary>
    private int GetZorderList()
    {
        List<int> list = [];
        if (SelectedSceneListItem?.Page != null)
        {
            var listLocal = SelectedSceneListItem.Page.WidgetContainers.Select(x => x?.ZOrder ?? 0).ToList();
            list.TryAddAll(listLocal);
        }

        if (list.Count == 0)
        {
            return 0;
        }

        return list.Max();
    }

    /// <summary>
    /// Converts percentage borders to pixel strings, truncating toward zero. On 1920x1080, PercentX
    /// 25 and PercentWidth 50 give x "480" and width "960", so XMax is 1920 - 960 = 960. WMax and
    /// HMax allow up to the full screen. With no playlist model the layout is left unchanged.
    /// </summary>
    private void SetMediaLayout(Layout layout, LayoutBorder border)
    {
        if (playListModel == null)
        {
            return;
        }

        layout.screenHeight = playListModel.Height;
        layout.screenWidth = playListModel.Width;
        layout.x = ((int)(border.PercentX * playListModel.Width / 100)).ToString();
        layout.y = ((int)(border.PercentY * playListModel.Height / 100)).ToString();
        layout.width = ((int)(border.PercentWidth * playListModel.Width / 100)).ToString();
        layout.height = ((int)(border.PercentHeight * playListModel.Height / 100)).ToString();
        layout.XMax = Convert.ToInt32(layout.screenWidth - Convert.ToInt32(layout.width));
        layout.YMax = Convert.ToInt32(layout.screenHeight - Convert.ToInt32(layout.height));

        layout.WMax = Convert.ToInt32(layout.screenWidth - 0);
        layout.HMax = Convert.ToInt32(layout.screenHeight - 0);
    }


    /// <summary>
    /// Called after each change of ContainerSelected here, so the selected container's drag and
    /// size limits follow the current playlist resolution.
    /// </summary>
    private void UpdateContainerSelectedScreenSize()
    {
        if (ContainerSelected?.Layout != null && this.playListModel != null)
        {
            this.ContainerSelected.Layout.screenHeight = this.playListModel.Height;
            this.ContainerSelected.Layout.screenWidth = this.playListModel.Width;
        }
    }


    #endregion

  
    #region addPreview

    /// <summary>
    /// Creates the preview class that matches the widget's media type, registers it under the
    /// widget Uuid string and can mark it selected. isCreate is passed through to the preview
    /// unchanged.
    /// </summary>
    private void AddWidgetPreview(nint containerId, WidgetData widget, bool isSelect = false, bool isCreate = true)
    {
        WidgetPreviewBase widgetPreview = null;
        // The parse result is discarded; on failure type holds default(MediaTypeEnum), and the
        // switch only acts if that value matches one of its cases.
        _ = Enum.TryParse(widget.Type, out MediaTypeEnum type);
        switch (type)
        {
            case MediaTypeEnum.PICTURE:
                widgetPreview = new PictureWidgetPreview(containerId, widget,isCreate);
                break;
            case MediaTypeEnum.VIDEO:
                widgetPreview = new VideoThumbWidgetPreview(containerId, widget,isCreate);
                break;
            case MediaTypeEnum.GIF:
                widgetPreview = new GifWidgetPreview(containerId, widget,isCreate);
                break;
            case MediaTypeEnum.RT_MEDIA:
                widgetPreview = new RealTimeWidgetPreview(containerId, widget,isCreate);
                break;
            case MediaTypeEnum.SIMPLE_WEATHER:
                widgetPreview = new SimpleWeatherWidgetPreview(containerId, widget,isCreate);
                break;
            case MediaTypeEnum.ARCH_TEXT:
                // Text widgets get the Jt text preview when IsJtProgram is set, which
                // OnTreeItemSelectChanged derives from the selected device.
                if (IsJtProgram)
                {
                    widgetPreview = new JtTextWidgetPreview(containerId, widget,isCreate);
                }
                else
                {
                    widgetPreview = new TextWidgetPreview(containerId, widget,isCreate);
                }
                break;
            case MediaTypeEnum.OfficeControl:
                widgetPreview = new DocumentWidgetPreview(containerId, widget,isCreate);
                break;
            case MediaTypeEnum.COLORFUL_TEXT:
                widgetPreview = new ColorTextWidgetPreview(containerId, widget,isCreate);
                break;
            case MediaTypeEnum.HTML:
                widgetPreview = new HtmlWidgetPreview(containerId, widget,isCreate);
                break;
            case MediaTypeEnum.HDMI:
                widgetPreview = new HdmiWidgetPreview(containerId, widget,isCreate);
                break;
            case MediaTypeEnum.STREAM_MEDIA:
                widgetPreview = new StreamMediaWidgetPreview(containerId, widget, isCreate);
                break;
            case MediaTypeEnum.SIMPLE_RSS:
                widgetPreview = new RssWidgetPreview(containerId, widget, isCreate);
                break;
            case MediaTypeEnum.COUNT_DOWNER:
                widgetPreview = new CountdownWidgetPreview(containerId, widget, isCreate);
                break;
            case MediaTypeEnum.TABLE:
                widgetPreview = new TableWidgetPreview(containerId, widget, isCreate);
                break;
            case MediaTypeEnum.DATABASE:
                widgetPreview = new DataBaseWidgetPreview(containerId, widget, isCreate);
                break;
            case MediaTypeEnum.ANALOG_CLOCK:
                widgetPreview = new AnalogClockWidgetPreview(containerId, widget, isCreate);
                break;
            case MediaTypeEnum.DIGITAL_CLOCK:
                widgetPreview = new DigitalClockWidgetPreview(containerId, widget, isCreate);
                break;
            case MediaTypeEnum.COUNT_TIMER:
                widgetPreview = new TimerMediaWidgetPreview(containerId, widget,isCreate);
                break;
        }

        // Media types with no case get no preview and are not registered, so later lookups by
        // their Uuid return nothing.
        if (widgetPreview != null)
        {
            PreviewManager.Instance.AddWidgetPreview(widget.Uuid.ToString(), widgetPreview);
            if (isSelect)
            {
                widgetPreview.SetWidgetSelect(true);
            }
        }
    }
    /// <summary>
    /// Tab 9 shows only the layout header, tab 0 only the media header, and every other tab hides
    /// both.
    /// </summary>
    private void MediumTabControlChanged(object parameter)
    {
        /*媒体库切换TAB显示隐藏上传操作按钮*/
        if (this.SelectedTabIndex == 9)
        {
            this.MediumHeaderVisibility = false;
            this.LayoutHeaderVisibility = true;
        }
        else if (this.SelectedTabIndex == 0)
        {
            this.MediumHeaderVisibility = true;
            this.LayoutHeaderVisibility = false;
        }
        else
        {
            this.MediumHeaderVisibility = false;
            this.LayoutHeaderVisibility = false;
        }

        /*媒体库切换刷新数据*/
        if (parameter is TabControl tc)
        {
            // Only tabs whose content is a TabWidgetListControl backed by an
            // AbsTabWidgetListControlViewModel are refreshed when the tab changes.
            if (tc.SelectedContent is TabWidgetListControl c && c.DataContext is AbsTabWidgetListControlViewModel vm)
            {
                vm.OnRefreshList();
            }
        }
    }

    #endregion

    #region Drag

    /// <summary>
    /// Entry point for selection from the preview side. The container id may be a Uuid string or
    /// the native window id string, and the widget id falls back to the container's first widget.
    /// </summary>
    public void OnSelectWidget(string selectWidgetContainerId, string selectWidgetId)
    {
        // With nothing selected and no id given there is nothing to change.
        if (ContainerSelected == null
            && string.IsNullOrEmpty(selectWidgetContainerId))
        {
            return;
        }

        // isSelectRelated is false for the whole selection change and set back to true only at the
        // end.
        isSelectRelated = false;
        if (ContainerSelected != null)
        {
            // Moving to another container restarts the previous container's preview and clears the
            // selection. Selecting the same container again keeps it as it is.
            if (ContainerSelected.Uuid.ToString() != selectWidgetContainerId)
            {
                var con = PreviewManager.Instance.GetContainerPreview(ContainerSelected.Uuid.ToString());
                con?.StartPreview();
                ContainerSelected = null;
            }
        }

        if (SelectedSceneListItem != null)
        {

            var playListModelContainer = SelectedSceneListItem.Page.WidgetContainers;
            // A container matches either by Uuid or by the ANSI string read from its native WinId
            // pointer.
            var container = playListModelContainer.FirstOrDefault(x => x.Uuid.ToString() == selectWidgetContainerId
                || selectWidgetContainerId == Marshal.PtrToStringAnsi(x.WinId));

            if (container != null)
            {
                ContainerSelected = container;
                UpdateContainerSelectedScreenSize();

                SelectedWidgetItem = ContainerSelected.Contents.Widgets
                    .FirstOrDefault(x => x.Uuid.ToString() == selectWidgetId) ??
                    ContainerSelected.Contents.Widgets.FirstOrDefault();

                GetJtProtocolModels();
            }
        }

        // The cached height follows the selection and is 0 when no container matched.
        _conHeight = ContainerSelected?.Layout.heightNum ?? 0;

        ProgramRealTimeCheck();

        isSelectRelated = true;
    }


    public void OnCurrentWidgetChanged(string id)
    {
        if (!string.IsNullOrEmpty(id))
        {
            _ = ContainerSelected;
        }
    }

    /// <summary>
    /// Double-click either goes to the database, table or text property editor, or stretches the
    /// selected container to fill the screen, for example to 0,0,1920,1080 on a 1920x1080 playlist.
    /// </summary>
    public void OnWidgetDoubleClick(string selectedWidgetId)
    {
        if (playListModel == null)
        {
            return;
        }

        if (CurrentControl != null)
        {
            if (CurrentControl.DataContext is WidgetPropertyBaseViewModel vm
                && (vm is DataBasePropertyControlViewModel
                    || vm is TablePropertyControlViewModel ||
                    vm is TextPropertyBaseViewModel))
            {
                vm.OnWidgetDoubleClick();
            }
            else
            {
                // 平常情况下为整个屏幕大小
                SetSelectWidgetContainerLayout(
                    0, 0, (int)this.playListModel.Width,
                    (int)this.playListModel.Height);
                OnContainerLayoutHeightPropertyChanged((int)this.playListModel.Height);
            }
        }
        else
        {
            // 平常情况下为整个屏幕大小
            SetSelectWidgetContainerLayout(
                0, 0, (int)this.playListModel.Width,
                (int)this.playListModel.Height);
            OnContainerLayoutHeightPropertyChanged((int)this.playListModel.Height);
        }
    }

    /// <summary>
    /// Layout callback with the changed axis name. It pushes the layout's current numeric value for
    /// that axis to the selected container's preview and then saves.
    /// </summary>
    private void RaiseDragHelperAndSelectImage(string Type, int Value)
    {
        MediaWidgetBase mediaWidget = null;

        if (ContainerSelected?.Layout == null)
        {
            return;
        }

        mediaWidget = PreviewManager.Instance.GetContainerPreview(ContainerSelected.Uuid.ToString());

        var selectedLayout = ContainerSelected.Layout;
        // During a drag the preview is already moving, so nothing is pushed and nothing is saved.
        if (IsDruging)
        {
            return;
        }

        // The axis name is matched case-insensitively. An unknown name changes no preview but
        // still reaches SaveData.
        switch (Type.ToUpper())
        {
            case "X":
                mediaWidget?.SetWidgetX((float)selectedLayout.xNum);
                break;
            case "Y":
                mediaWidget?.SetWidgetY((float)selectedLayout.yNum);
                break;
            case "W":
                mediaWidget?.SetWidgetWidth((float)selectedLayout.widthNum);
                break;
            case "H":
                mediaWidget?.SetWidgetHeight((float)selectedLayout.heightNum);
                break;
        }
        SaveData(true);
    }

    #endregion


    #region _deviceModel

    /// <summary>
    /// Applies a newly selected device: non-device tree items are ignored, and capability flags and
    /// the property editor follow the device.
    /// </summary>
    protected override void OnTreeItemSelectChanged(TreeItemModel model)
    {
        var deviceModel = model as TreeDeviceItemModel;
        if (deviceModel == null)
        {
            return;
        }

        // The wide-program check runs only when the serial number changes, and it receives the new
        // device before _deviceModel is replaced.
        if (_deviceModel?.Sn != deviceModel.DeviceModel.Sn)        {
            
            // 记录设备切换（仅在关键属性变化时记录）
            NLogHelper.LogDebug(Brireria.Base.Log.LogModuleType.Device, 
                $"分辨率闪烁: 设备切换开始，从设备 {(_deviceModel != null ? $"{_deviceModel.Sn}({_deviceModel.Width}x{_deviceModel.Height})" : "null")} 切换到 {deviceModel.DeviceModel.Sn}({deviceModel.DeviceModel.Width}x{deviceModel.DeviceModel.Height})");

            CheckIsSuperWideProgram(deviceModel.DeviceModel);
        }

        _deviceModel = deviceModel.DeviceModel;

        // IsJT and IsJtProgram are always set together from the device's protocol-debugging
        // support; IsJtProgram later decides which text preview AddWidgetPreview builds.
        if (_deviceModel.GetIsSupportProtocolDebugging())
        {
            IsJT = true;
            IsJtProgram = true;
        }
        else
        {
            IsJT = false;
            IsJtProgram = false;
        }

        if (_deviceModel.IsHDMIInSupport())
        {
            IsHDMIInSupport = true;
        }
        else
        {
            IsHDMIInSupport = false;
        }

        if (CurrentControl != null)
        {
            if (CurrentControl.DataContext is WidgetPropertyBaseViewModel vm)
            {
                // The open property editor is told about the device so its options can follow the
                // new capabilities.
                vm.OnSetDeviceModel(_deviceModel);
            }
        }

        ProgramRealTimeCheck();
        // Selecting a device returns the media library to tab 0, and ClearIsEnabled is re-raised
        // because it may depend on the device state.
        SelectedTabIndex = 0;
        RaisePropertyChanged(nameof(ClearIsEnabled));
    }

    #endregion

}
