/*
 * Backs the property panel of a table widget: it mirrors the widget's DataBaseInfos display style
 * (static, page switch or scroll) in bindable properties, writes each change back into that
 * metadata, then refreshes the preview and saves. OnSetWidgetData loads the widget's metadata into
 * the properties with ModelPropertyChanged detached, and reattaches it only once loading is done,
 * so loading does not write back. The edit command finds or makes a spreadsheet file for the
 * widget and opens an editor window. The editor's callback rebuilds the widget's metadata from the
 * returned file, keeps the old display style, and reloads the panel.
 */
using System.IO;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.Uitls;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.DataBase;
using Brireria.Core.Program.Models.JsonModel.RichText;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Program.Helper;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.qt.widgets;
using Brireria.UI.Program.View;
using Brireria.UI.Program.ViewModel.RightProperty.Common;
using Environment = System.Environment;
using Path = System.IO.Path;

namespace Brireria.UI.Program.ViewModel.RightProperty.DataBase;


public class DataBasePropertyControlViewModel : WidgetPropertyBaseViewModel
{
    /// <summary>
    /// Set only when the preview found for the selected widget is a DataBaseWidgetPreview; while it
    /// is null, SetPreview does nothing.
    /// </summary>
    private qt.widgets.DataBaseWidgetPreview _previewWidget;
    private DataBaseInfos _dataBaseMediaInfo;
    /// <summary>
    /// The three mode flags are set by OnDisplayChanged and InitAnimation so that only one of them
    /// is true at a time.
    /// </summary>
    private bool _isPageStatic = true;
    private bool _isPageSwitch = true;
    private bool _isScroll = false;
    private int _remainDuration = 1000;
    private string _AnimationName;
    private MemberValue _selectedAnimationType;
    private ObservableCollection<MemberValue> _animationTypeList;
    private long _inAnimationDuration;
    private int _speedStep = 3;

    /// <summary>
    /// ModelPropertyChanged is attached only in OnSetWidgetData here, so setting properties in the
    /// constructor writes nothing to metadata.
    /// </summary>
    public DataBasePropertyControlViewModel()
    {
        SelectedAnimationType = new MemberValue();
        // InitAnimation matches the Mvalue of these entries against the stored InAnimation.Type to
        // pick the selected animation.
        AnimationTypeList = new ObservableCollection<MemberValue>(new MemberValue().GetAnimationTypeList());
        IsPageStatic = true;
    }


    public DataBaseInfos DataBaseMediaInfoData
    {
        get => _dataBaseMediaInfo;
        set => SetProperty(ref _dataBaseMediaInfo, value);
    }

    /// <summary>
    /// 静置
    /// </summary>
    public bool IsPageStatic
    {
        get => _isPageStatic;
        set
        {
            SetProperty(ref _isPageStatic, value);
        }
    }

    /// <summary>
    /// 翻页
    /// </summary>
    public bool IsPageSwitch
    {
        get => _isPageSwitch;
        set
        {
            SetProperty(ref _isPageSwitch, value);
        }
    }

    /// <summary>
    /// 滚动
    /// </summary>
    public bool IsScroll
    {
        get => _isScroll;
        set
        {
            SetProperty(ref _isScroll, value);
        }
    }

    public int RemainDuration
    {
        get => _remainDuration;
        set
        {
            SetProperty(ref _remainDuration, value);
        }
    }

    public string AnimationName
    {
        get => _AnimationName;
        set
        {
            SetProperty(ref _AnimationName, value);
        }
    }

    public MemberValue SelectedAnimationType
    {
        get => _selectedAnimationType;
        set
        {
            SetProperty(ref _selectedAnimationType, value);
        }
    }

    public ObservableCollection<MemberValue> AnimationTypeList
    {
        get => _animationTypeList;
        set
        {
            SetProperty(ref _animationTypeList, value);
        }
    }

    public long InAnimationDuration
    {
        get => _inAnimationDuration;
        set
        {
            SetProperty(ref _inAnimationDuration, value);
        }
    }

    public int SpeedStep
    {
        get => _speedStep;
        set => SetProperty(ref _speedStep, value);
    }


    public override void OnWidgetDoubleClick()
    {
        // The argument is not used by OnEditBtnCommand, so null is enough.
        OnEditBtnCommand(null);
    }


    protected override void OnSetWidgetData(WidgetData widgetData)
    {
        if (widgetData == null)
            return;
        // Removing before adding keeps one subscription when the panel is loaded again for the
        // same widget.
        widgetData.PropertyChanged -= SelectWidgetPropertyChanged;
        widgetData.PropertyChanged += SelectWidgetPropertyChanged;
        WidgetOrderName = string.Format(ResourceDictionaryManager.GetResource("Program_DataBase"),
            widgetData.ZOrder);

        // Detached while the Init methods below set properties, so loading triggers no write-back,
        // preview refresh or save; it is reattached at the end.
        PropertyChanged -= ModelPropertyChanged;
        var previewWidget = PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString());
        if (previewWidget is DataBaseWidgetPreview dataBaseWidgetPreview)
        {
            _previewWidget = dataBaseWidgetPreview;
        }

        // Order matters: InitAnimation reads the metadata that InitTabMediaInfo sets, and
        // SetPreview then pushes the completed data.
        InitTabMediaInfo();
        InitAnimation();
        SetPreview();
        PropertyChanged += ModelPropertyChanged;
    }

    /// <summary>
    /// Any property change on the widget's data saves it; a Duration change also passes the new
    /// duration (0 when there is no widget) to the preview.
    /// </summary>
    private void SelectWidgetPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        var preview = PreviewManager.Instance.GetWidgetPreview(SelectWidget?.Uuid.ToString());
        if (e.PropertyName == nameof(SelectWidget.Duration))
        {
            preview?.SetWidgetDuration(SelectWidget?.Duration ?? 0);
            SetPreview();
        }
        SaveWidgetData();
    }

    protected virtual void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // For the three mode flags, only the flag that turns true writes the type. For example,
        // "Page_Scroll" sets IsScroll true, which writes SCROLL, refreshes and saves; IsPageSwitch
        // and IsPageStatic then turn false and return early, skipping refresh and save.
        switch (e.PropertyName)
        {
            case nameof(IsPageStatic):
                if (!IsPageStatic)
                {
                    return;
                }
                DataBaseMediaInfoData.Content.DisplayStyle.Type = SwitchingType.STATIC;
                break;
            case nameof(IsPageSwitch):
                if (!IsPageSwitch)
                {
                    return;
                }
                DataBaseMediaInfoData.Content.DisplayStyle.Type = SwitchingType.PAGE_SWITCH;
                // Entering page-switch mode with no animation selected picks the first list entry
                // and stores it with a duration of 1000; the type falls back to 0 when the list is
                // empty.
                if (SelectedAnimationType == null)
                {
                    SelectedAnimationType = AnimationTypeList.FirstOrDefault();
                    DataBaseMediaInfoData.Content.DisplayStyle.PageSwitchAttributes.InAnimation.Type = SelectedAnimationType?.Mvalue ?? 0;
                    DataBaseMediaInfoData.Content.DisplayStyle.PageSwitchAttributes.InAnimation.Duration = 1000;
                }
                break;
            case nameof(RemainDuration):
                DataBaseMediaInfoData.Content.DisplayStyle.PageSwitchAttributes.RemainDuration = RemainDuration;
                break;
            case nameof(InAnimationDuration):
                DataBaseMediaInfoData.Content.DisplayStyle.PageSwitchAttributes.InAnimation.Duration = InAnimationDuration;
                break;
            case nameof(SelectedAnimationType):
                DataBaseMediaInfoData.Content.DisplayStyle.PageSwitchAttributes.InAnimation.Type = SelectedAnimationType?.Mvalue ?? 0;
                break;
            case nameof(IsScroll):
                if (!IsScroll)
                {
                    return;
                }
                DataBaseMediaInfoData.Content.DisplayStyle.Type = SwitchingType.SCROLL;
                // Parsing MARQUEE_LEFT's own name gives MARQUEE_LEFT, so scroll mode always uses a
                // left marquee with speed not counted per pixel.
                DataBaseMediaInfoData.Content.DisplayStyle.ScrollAttributes.Effect.MoveType = (MoveType)Enum.Parse(typeof(MoveType), MoveType.MARQUEE_LEFT.ToString());
                DataBaseMediaInfoData.Content.DisplayStyle.ScrollAttributes.Effect.SpeedByPixelEnable = false;
                break;
            case nameof(SpeedStep):
                DataBaseMediaInfoData.Content.DisplayStyle.ScrollAttributes.Effect.Speed = SpeedStep;
                break;
        }

        // Names that have no case, such as AnimationName, also reach these two calls.
        SetPreview();
        SaveWidgetData();
    }

    #region Command

    /// <summary>
    /// Each read of these properties creates a new DelegateCommand.
    /// </summary>
    public ICommand EidtBtnCommand => new DelegateCommand<string>(OnEditBtnCommand);
    public ICommand DisplayTypeChange => new DelegateCommand<string>(OnDisplayChanged);
    public ICommand AnimationSearchCommand => new DelegateCommand<object>(OnAnimationSearchCommand);

    /// <summary>
    /// Finds or makes the spreadsheet to edit, then opens the editor. Its callback deletes the old
    /// source file when the editor returns another path and the old file is the program's own (in
    /// its config folder, never a source from outside), and reloads the widget from the returned
    /// file.
    /// </summary>
    public void OnEditBtnCommand(object obj)
    {
        if (SelectWidget == null) return;

        //新版本在编辑时保存一个副本
        string path;
        if (SelectWidget?.OriginalDataSource != null)
        {
            var fileName = $"{SelectWidget.widgetId}_{Path.GetFileName(SelectWidget.OriginalDataSource)}";
            path = Path.Combine(Config.CommonFolderHelper.TableMediaFolder, fileName);
            if (!File.Exists(path) && File.Exists(SelectWidget.OriginalDataSource))
            {
                FileHelper.Copy(SelectWidget.OriginalDataSource, path, true);
            }
        }
        else
        {
            // With no source at all, the file is named after the widget's Uuid and becomes its
            // source.
            path = Path.Combine(Config.CommonFolderHelper.TableMediaFolder, SelectWidget.Uuid+".xlsx");
            SelectWidget.OriginalDataSource = path;
        }

        // When neither file exists, the template spreadsheet from the startup folder is copied and
        // filled from the widget's table info.
        if (!File.Exists(path)&&!File.Exists(SelectWidget.OriginalDataSource))
        {
            FileHelper.Copy(Config.CommonFolderHelper.GetStartupPath("TemplateDB.xlsx"), path, true);
            WidgetDataOperationHelper.InitTableFileFromTableInfo(SelectWidget, path);
            SelectWidget.OriginalDataSource = path;
        }

        // Stops with an error box when the path is empty, its extension is not in
        // TableEditWindow.Excel (compared ignoring case), or the file is missing.
        if (string.IsNullOrEmpty(path) || !TableEditWindow.Excel.ContainsIgnoreCase(Path.GetExtension(path)) || !File.Exists(path))
        {
            ResultType result = ResultType.Error;
            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_MediaNoSupport"), result);
            return;
        }

        // The editor is not modal, so its callback works on the widget it was opened for, which
        // may no longer be the selected one when the editor returns.
        var widget = SelectWidget;
        if (IsJt)
        {
            // IsJt chooses the editor window. Both windows get the layout size converted to int,
            // the file, and the current query, or a new DBInfo when there is no metadata.
            JtDataBaseEditWindow.GetInstance(
                Convert.ToInt32(SelectWidget.Layout.width),
                Convert.ToInt32(SelectWidget.Layout.height),
                path,
                DataBaseMediaInfoData?.Content.QueryDB ?? new DBInfo(),
                (filePath,dbInfo) =>
                {
                    //原文件数据移除
                    if (filePath != widget.OriginalDataSource && File.Exists(widget.OriginalDataSource)
                        && widget.OriginalDataSource.StartsWith(Config.CommonFolderHelper.ConfigFolder, StringComparison.OrdinalIgnoreCase))
                    {
                        FileHelper.TryDeleteFile(widget.OriginalDataSource);
                    }

                    UpdateWidgetDataByFile(widget, filePath, dbInfo);
                }).Show();
            // Returning here keeps the second editor from opening as well.
            return;
        }

        DataBaseEditWindow.GetInstance(
                Convert.ToInt32(SelectWidget.Layout.width),
                Convert.ToInt32(SelectWidget.Layout.height),
                path,
                DataBaseMediaInfoData?.Content.QueryDB ?? new DBInfo(),
                (filePath,dbInfo) =>
                {
                    //原文件数据移除
                    if (filePath != widget.OriginalDataSource && File.Exists(widget.OriginalDataSource)
                        && widget.OriginalDataSource.StartsWith(Config.CommonFolderHelper.ConfigFolder, StringComparison.OrdinalIgnoreCase))
                    {
                        FileHelper.TryDeleteFile(widget.OriginalDataSource);
                    }

                    UpdateWidgetDataByFile(widget, filePath, dbInfo);
                })
            .Show();
    }

    /// <summary>
    /// Builds new metadata from the edited file but keeps the widget's display style and sets the
    /// query from the editor, then reloads the panel and saves. Errors are logged, not shown.
    /// </summary>
    private void UpdateWidgetDataByFile(WidgetData widgetData, string filePath, DBInfo dbInfo)
    {
        try
        {
            // Read before the helper below replaces the widget's metadata.
            var displayStyle = widgetData.GetMetadata<DataBaseInfos>()?.Content.DisplayStyle;
            // A null result, or one without DataBaseInfos, means the file could not be turned into
            // metadata; the user sees an error box and nothing changes.
            var widgetDataNewInfo = WidgetDataOperationHelper.InitDataBaseWidgetDataByFilePath(widgetData, filePath);
            var mediaInfo = widgetDataNewInfo?.GetMetadata<DataBaseInfos>();
            if (mediaInfo == null)
            {
                ResultType result = ResultType.Error;
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_MediaOpenError"), result);
                return;
            }
            // Keeping the old display style means the mode, animation and scroll settings survive
            // an edit of the data.
            if (displayStyle != null)
            {
                mediaInfo.Content.DisplayStyle = displayStyle;
            }

            // The query chosen in the editor replaces the one built from the file.
            mediaInfo.Content.QueryDB = dbInfo;
            widgetData.Metadata = mediaInfo;
            // The panel is reloaded for the widget it shows, which is the edited one unless the
            // selection has moved on.
            OnSetWidgetData(SelectWidget);
            SaveWidgetData();
        }
        catch (Exception e)
        {
            NLogHelper.LogError($"import table {filePath} error", e);
        }
    }

    private void OnDisplayChanged(object obj)
    {
        // Any other value, null included, selects the static mode. The flag being turned on is set
        // before the others are cleared.
        if (Equals(obj, "Page_Scroll"))
        {
            IsScroll = true;
            IsPageSwitch = false;
            IsPageStatic = false;
        }
        else if (Equals(obj, "Page_Switch"))
        {
            IsScroll = false;
            IsPageSwitch = true;
            IsPageStatic = false;
        }
        else
        {
            IsPageSwitch = false;
            IsScroll = false;
            IsPageStatic = true;
        }
    }

    public void OnAnimationSearchCommand(object obj)
    {
        // Setting SelectedAnimationType writes its Mvalue into InAnimation.Type through
        // ModelPropertyChanged.
        if (obj is MemberValue item)
        {
            AnimationName = item.Member;
            SelectedAnimationType = item;
        }
    }

    #endregion

    /// <summary>
    /// Fills in null display-style parts so later writes to them do not fail, then clears the
    /// three mode flags and sets the one that matches the stored type, with static as the default.
    /// </summary>
    private void InitAnimation()
    {
        DataBaseMediaInfoData ??= new DataBaseInfos();
        DataBaseMediaInfoData.Content ??= new DataBaseContent();
        DataBaseMediaInfoData.Content.DisplayStyle.PageSwitchAttributes ??= new PageSwitchAttributes();
        DataBaseMediaInfoData.Content.DisplayStyle.ScrollAttributes ??= new ScrollAttributes();
        DataBaseMediaInfoData.Content.DisplayStyle.ScrollAttributes.Effect ??= new ScrollEffect();
        // All three flags are cleared first so that exactly one is set below, even when the panel
        // showed another mode before.
        IsPageSwitch = false;
        IsScroll = false;
        IsPageStatic = false;
        if (DataBaseMediaInfoData.Content.DisplayStyle.Type == SwitchingType.PAGE_SWITCH)
        {
            IsPageSwitch = true;
        }
        else
        {
            if (DataBaseMediaInfoData.Content.DisplayStyle.Type == SwitchingType.SCROLL)
            {
                IsScroll = true;
            }
            else
            {
                IsPageStatic = true;
            }
        }

        if (DataBaseMediaInfoData.Content?.DisplayStyle?.PageSwitchAttributes != null)
        {
            RemainDuration = DataBaseMediaInfoData.Content.DisplayStyle.PageSwitchAttributes.RemainDuration;
            InAnimationDuration = DataBaseMediaInfoData.Content.DisplayStyle.PageSwitchAttributes.InAnimation.Duration;
            // Null when no list entry has the stored type; ModelPropertyChanged then writes 0 as
            // the type until the user chooses one.
            SelectedAnimationType = AnimationTypeList.FirstOrDefault(x => x.Mvalue == DataBaseMediaInfoData.Content.DisplayStyle.PageSwitchAttributes.InAnimation.Type);
        }
        if (DataBaseMediaInfoData.Content?.DisplayStyle?.ScrollAttributes?.Effect != null)
        {
            SpeedStep = DataBaseMediaInfoData.Content.DisplayStyle.ScrollAttributes.Effect.Speed;
            // On load, the stored scroll effect is made a left marquee with per-pixel speed off,
            // matching what scroll mode writes.
            DataBaseMediaInfoData.Content.DisplayStyle.ScrollAttributes.Effect.MoveType = MoveType.MARQUEE_LEFT;
            DataBaseMediaInfoData.Content.DisplayStyle.ScrollAttributes.Effect.SpeedByPixelEnable = false;
        }
    }

    private void InitTabMediaInfo()
    {
        // Metadata that is already DataBaseInfos is used as the same instance, so writes through
        // DataBaseMediaInfoData change the widget's metadata directly.
        if (SelectWidget?.Metadata is DataBaseInfos mediaInfos)
        {
            DataBaseMediaInfoData = mediaInfos;
            return;
        }

        // Otherwise the converted or new metadata is stored on the widget, so later writes reach
        // the widget's own object.
        DataBaseMediaInfoData = SelectWidget?.GetMetadata<DataBaseInfos>() ?? new DataBaseInfos();
        SelectWidget.Metadata = DataBaseMediaInfoData;
    }

    private void SetPreview()
    {
        _previewWidget?.SetSource(DataBaseMediaInfoData);
    }

}
