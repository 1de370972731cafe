/*
 * Backs the right-hand property panel for text widgets: it copies a selected widget's rich-text
 * metadata into bindable properties and writes panel edits back into that metadata, the live
 * preview and storage. OnSetWidgetData detaches its handlers, reads the widget's RichTextInfo and
 * lets UpdateTextInfoAttr fill every property before reattaching the handlers, so loading does not
 * look like user edits. After that, OnPropertyChanged is the single dispatcher for property
 * changes: it writes the value into all runs or paragraphs, pushes it to the TextWidgetPreview and
 * saves. The audio properties work differently: they write directly in their setters, guarded by
 * _isUpdate. The rest adds .ttf fonts through a file dialog, sizes single-line text from the
 * container height, and accepts edited rich text through the callback returned by OnConfirm.
 */
using Config;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Win32;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.RichText;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.qt.widgets;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Brireria.UI.Program.ViewModel.RightProperty.Text;

/// <summary>
/// Abstract base for text widget property panels; derived panels can override
/// MetaData_PropertyChanged and OnPropertyChanged to handle more properties.
/// </summary>
public abstract class TextPropertyBaseViewModel : WidgetPropertyBaseViewModel
{
    //设置全局变量，字体最大只能512
    private const int MaxFontSize = 512;
    /// <summary>
    /// Default scroll speed level; GetScrollSpeedLevel uses the same value 3 as a literal.
    /// </summary>
    private const int DefaultScrollSpeedLevel = 3;
    /// <summary>
    /// Pixel speed used when there is no scroll effect or the effect is level-based; 160 is inside
    /// the 1..500 clamp applied in GetScrollSpeedPixel.
    /// </summary>
    private const int DefaultScrollSpeedPixel = 160;
    /// <summary>
    /// Auto font size is container height times this factor, truncated to int; a 100 px high
    /// container gives 72.
    /// </summary>
    private const double AutoFontSizeScale = 0.72;
    /// <summary>
    /// Lower bound of the font/height ratio that IsAutoFontSizeImpl accepts as auto-sized; together
    /// with the upper bound it allows some tolerance around AutoFontSizeScale.
    /// </summary>
    private const double AutoFontSizeScaleMin = 0.6699999999999999;
    /// <summary>
    /// Upper bound of that ratio; with a 100 px container, a font size of 77 still counts as
    /// auto-sized and 78 does not.
    /// </summary>
    private const double AutoFontSizeScaleMax = 0.77;


    /// <summary>
    /// When false, the audio setters update only their own field and skip writing metadata and
    /// saving; UpdateTextInfoAttr clears it while it loads the audio values.
    /// </summary>
    private bool _isUpdate = true;//是否更新
    private bool _isAudioEnable;
    private bool _isCompleteBroadcastChecked;
    private int _audioAttributePlayCount;
    private MemberValue _selectedSpeaker;
    private int _audioAttributeVolume;
    private int _audioAttributeSpeechRate;
    private int _audioAttributeIntonation;
    /// <summary>
    /// Folder the font dialog opens in. It starts at the desktop and changes to the folder of the
    /// last chosen file.
    /// </summary>
    private string _lastSelectedPath;
    private bool _isSingleLineText;
    private MemberValue _selectedInAnimationType;
    private bool _isMaxAnimationEnabled;
    private ObservableCollection<MemberValue> _scrollTypeList;
    private MemberValue _selectedScrollType;
    private TerminalFontInfo _selectedFont;
    private ObservableCollection<MemberValue> _speakerList = [];
    private ObservableCollection<MemberValue> _InAnimationTypeList = [];
    private ScrollEffect _scrollEffect;
    private int _scrollSpeedPixel;
    private int _scrollSpeedLevel;
    /// <summary>
    /// Default upper limit for the entry animation duration, bound through MaxInAnimDuration.
    /// </summary>
    private double _maxInAnimDuration = 10000;
    /// <summary>
    /// These brush defaults are replaced on load by the Get*Color helpers, which have their own
    /// fallbacks of transparent and red.
    /// </summary>
    private SolidColorBrush _fontBackgroundColor = new(Colors.Transparent);
    private SolidColorBrush _fontColor = new(Colors.Red);
    private SolidColorBrush _backgroundColor = new(Colors.Transparent);
    private bool _isAutoFontSize;
    private bool _isTextAntialiasing;
    private string _playerType = string.Empty;
    private int _fontSize;
    private string _horizontalAliment = string.Empty;
    private string _verticalAliment = string.Empty;
    private int _letterSpacing;
    private int _offsetByTop;
    private double _lineSpacing;
    private Visibility _lineSpacingVisibility;
    private int _pageRemainDuration;
    private long _inAnimationDuration;
    private ICommand _editTextCommand;
    private ICommand _displayTypeCheckCommand;
    private ICommand _horizontalAlimentCommand;
    private ICommand _verticalAlimentCommand;
    /// <summary>
    /// True only while UpdateTextInfoAttr copies metadata into properties. While it is set,
    /// OnPropertyChanged and ScrollEffect_PropertyChanged refresh the preview but do not write the
    /// values back into the metadata.
    /// </summary>
    private bool _isResetPropertity = false;

    /// <summary>
    /// The lambda handler is not stored in a field, so this subscription stays attached for the
    /// life of the app configuration event.
    /// </summary>
    protected TextPropertyBaseViewModel()
    {
        //国际化
        CommonAppConfig.AppLanguageChanged += (s, e) => LangChanged(s, e);
        // The font dialog starts on the desktop until the user picks a file.
        _lastSelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        SelectFontCommand = new DelegateCommand<object>(OnSelectFontCommand, arg => true);
        _speakerList = SpeakerList = new ObservableCollection<MemberValue>(MemberValue.GetSpeakerList());
        _selectedSpeaker = SpeakerList[0];
    }

    /// <summary>
    /// Refreshes the localized display text of the speaker, entry-animation and scroll-type lists
    /// in place. It raises change notifications for each list and its selection so combo boxes
    /// redraw in the new language. Any exception is logged and not rethrown.
    /// </summary>
    private void LangChanged(object sender, LanguageType e)
    {
        try
        {
            NLogHelper.LogDebug($"TextPropertyBaseViewModel LangChanged {e}");
            // The spread builds a new array that holds the same MemberValue objects, so
            // UpdateMember's changes reach the items that the bound collection shows.
            MemberValue.UpdateMember([.. SpeakerList]);
            RaisePropertyChanged(nameof(SpeakerList));
            RaisePropertyChanged(nameof(SelectedSpeaker));

            MemberValue.UpdateMember([.. InAnimationTypeList]);
            RaisePropertyChanged(nameof(InAnimationTypeList));
            RaisePropertyChanged(nameof(SelectedAnimationType));

            MemberValue.UpdateMember([.. ScrollTypeList]);
            RaisePropertyChanged(nameof(ScrollTypeList));
            RaisePropertyChanged(nameof(SelectedScrollType));
        }
        catch (Exception exception)
        {
            NLogHelper.LogError("多语言异常", exception);
        }
    }
    /// <summary>
    /// 节目单内的富文本数据
    /// 这里设置成public,因为会在xaml中的OnPropertyChanged中会使用，通过绑定来获取不到对应结构下的数据，
    /// 可以通过直接传递label自己来。
    /// </summary>
    public RichTextInfo TextInfo { get; set; }

    #region 音频相关

    /// <summary>
    /// 是否播报语音
    /// </summary>
    public bool IsAudioEnable
    {
        get => _isAudioEnable;
        // SetProperty always runs, so the UI keeps the value. Metadata is written and saved only
        // when a TextInfo is loaded and _isUpdate is true; this assumes Content and AudioAttribute
        // are non-null. The other audio setters below follow the same pattern.
        set
        {
            SetProperty(ref _isAudioEnable, value);
            if (TextInfo != null && _isUpdate)
            {
                TextInfo.Content.AudioAttribute.Enable = value;
                SaveWidgetData();
            }
        }
    }

    /// <summary>
    /// 是否完整播报
    /// </summary>
    public bool IsCompleteBroadcastChecked
    {
        get => _isCompleteBroadcastChecked;
        set
        {
            SetProperty(ref _isCompleteBroadcastChecked, value);
            if (TextInfo != null && _isUpdate)
            {
                TextInfo.Content.AudioAttribute.IsTextSync = value;
                SaveWidgetData();
            }
        }
    }

    /// <summary>
    /// 播放多少次
    /// </summary>
    public int AudioAttributePlayCount
    {
        get => _audioAttributePlayCount;
        set
        {
            SetProperty(ref _audioAttributePlayCount, value);
            if (TextInfo != null && _isUpdate)
            {
                TextInfo.Content.AudioAttribute.PlayCount = value;
                SaveWidgetData();
            }
        }
    }

    /// <summary>
    /// 发音人集合
    /// </summary>
    public ObservableCollection<MemberValue> SpeakerList
    {
        get => _speakerList;
        set => SetProperty(ref _speakerList, value);
    }

    /// <summary>
    /// 发音人绑定属性。不为空说明不是工作日报类型
    /// </summary>
    public MemberValue SelectedSpeaker
    {
        get => _selectedSpeaker;
        set
        {
            SetProperty(ref _selectedSpeaker, value);
            if (TextInfo != null && _isUpdate)
            {
                TextInfo.Content.AudioAttribute.Speaker = value.Mvalue;
                SaveWidgetData();
            }
        }
    }

    /// <summary>
    /// 音量
    /// </summary>
    public int AudioAttributeVolume
    {
        get => _audioAttributeVolume;
        set
        {
            SetProperty(ref _audioAttributeVolume, value);
            if (TextInfo != null && _isUpdate)
            {
                TextInfo.Content.AudioAttribute.Volume = value;
                SaveWidgetData();
            }
        }
    }

    /// <summary>
    /// 音速
    /// </summary>
    public int AudioAttributeSpeechRate
    {
        get => _audioAttributeSpeechRate;
        set
        {
            SetProperty(ref _audioAttributeSpeechRate, value);
            if (TextInfo != null && _isUpdate)
            {
                TextInfo.Content.AudioAttribute.Speed = value;
                SaveWidgetData();
            }
        }
    }

    /// <summary>
    /// 语调
    /// </summary>
    public int AudioAttributeIntonation
    {
        get => _audioAttributeIntonation;
        set
        {
            SetProperty(ref _audioAttributeIntonation, value);
            if (TextInfo != null && _isUpdate)
            {
                TextInfo.Content.AudioAttribute.Intonation = value;
                SaveWidgetData();
            }
        }
    }

    #endregion


    /// <summary>
    /// 选择字体
    /// </summary>
    public ICommand SelectFontCommand { get; set; }

    /// <summary>
    /// Handles the select-font command. It lets the user pick a .ttf file, registers the font, and
    /// adds it to the shared font list and the preview engine unless a font with the same family
    /// name is already listed. Nothing is added when the dialog is cancelled.
    /// </summary>
    public void OnSelectFontCommand(object obj)
    {
        OpenFileDialog openFileDialog = new()
        {
            Filter = @"(*.ttf)|*.ttf"
        };

        if (!string.IsNullOrWhiteSpace(_lastSelectedPath))
        {
            openFileDialog.InitialDirectory = _lastSelectedPath;
        }

        var result = openFileDialog.ShowDialog();
        if (result == true)
        {
            var filePath = openFileDialog.FileName;
            // The folder is remembered even when no widget is selected and the method returns just
            // after.
            _lastSelectedPath = Path.GetDirectoryName(filePath);

            if (SelectWidget == null)
            {
                return;
            }

            // A null result means the font could not be registered; the user gets a localized
            // error and nothing is added.
            var fontFamily = CustomFontManager.AddFontToSystem(filePath);
            if (fontFamily == null)
            {
                ResultBox.Instance.ShowResult(
                    ResourceDictionaryManager.GetResource("FontAddFail"),
                    ResultType.Error);
                return;
            }

            var fontInfo = new TerminalFontInfo
            {
                FontFamilyName = fontFamily.Name,
                FontDisplayName = fontFamily.Name,
                FontPath = filePath,
                FontFamily = new FontFamily(new Uri(filePath ?? ""), $"./#{fontFamily.Name}"),
                IsCanDelete = true
            };
            // Duplicates are detected by an exact, case-sensitive family-name match. A second file
            // with an existing family name is skipped for both the list and the preview
            // registration.
            if (!TerminalFontInfoList.Exists(r => r.FontFamilyName.Equals(fontInfo.FontFamilyName)))
            {
                TerminalFontInfoList.Add(fontInfo);
                qt.RtPreviewDll.AddSystemFont(fontInfo.FontPath, fontInfo.FontFamilyName);
            }
        }
    }

    /// <summary>
    /// 是否单行文本
    /// </summary>
    public bool IsSingleLineText
    {
        get => _isSingleLineText;
        set => SetProperty(ref _isSingleLineText, value);
    }

    /// <summary>
    /// 入场动画集合
    /// </summary>
    public ObservableCollection<MemberValue> InAnimationTypeList
    {
        get => _InAnimationTypeList;
        set => SetProperty(ref _InAnimationTypeList, value);
    }

    /// <summary>
    /// 绑定入场动画类型
    /// </summary>
    public MemberValue SelectedAnimationType
    {
        get => _selectedInAnimationType;
        set
        {
            SetProperty(ref _selectedInAnimationType, value);
            // The property pattern is null-safe: only the entry with ResourceKey "AnimationType1"
            // disables the max-animation control, and any other value, including null, enables it.
            if (value is { ResourceKey: "AnimationType1" })
            {
                IsMaxAnimationEnabled = false;
            }
            else
            {
                IsMaxAnimationEnabled = true;
            }
        }
    }

    /// <summary>
    /// 入场动画----判断下拉框是否被禁用
    /// </summary>
    public bool IsMaxAnimationEnabled
    {
        get => _isMaxAnimationEnabled;
        set
        {
            SetProperty(ref _isMaxAnimationEnabled, value);
        }
    }


    /// <summary>
    /// 入场动画----最大入场动画
    /// </summary>
    public double MaxInAnimDuration
    {
        get => _maxInAnimDuration;
        set => SetProperty(ref _maxInAnimDuration, value);
    }


    /// <summary>
    /// 滚动字幕----所有滚动动画集合
    /// </summary>
    public ObservableCollection<MemberValue> ScrollTypeList
    {
        get => _scrollTypeList;
        set => SetProperty(ref _scrollTypeList, value);
    }

    /// <summary>
    /// 滚动字幕----选中的滚动动画
    /// </summary>
    public MemberValue SelectedScrollType
    {
        get => _selectedScrollType;
        set => SetProperty(ref _selectedScrollType, value);
    }

    /// <summary>
    /// 所有字体
    /// </summary>
    private List<TerminalFontInfo> TerminalFontInfoList => CustomFontManager.Instance.AllFontList;

    /// <summary>
    /// 选中的字体
    /// </summary>
    public TerminalFontInfo SelectedFont
    {
        get => _selectedFont;
        set => SetProperty(ref _selectedFont, value);
    }

    /// <summary>
    /// 滚动效果属性，包含文字滚动速度，方向的描述
    /// </summary>
    public ScrollEffect ScrollEffect
    {
        get => _scrollEffect;
        set => SetProperty(ref _scrollEffect, value, false);
    }

    /// <summary>
    /// 滚动速度Pixel，当速度类型为Level时无效，满足{ 1≤x≤500 }
    /// </summary>
    public int ScrollSpeedPixel
    {
        get => _scrollSpeedPixel;
        set => SetProperty(ref _scrollSpeedPixel, value);
    }

    /// <summary>
    /// 滚动速度级别，当速度类型为Pixel时无效，满足{ 1≤x≤10 }
    /// </summary>
    public int ScrollSpeedLevel
    {
        get => _scrollSpeedLevel;
        set => SetProperty(ref _scrollSpeedLevel, value);
    }

    /// <summary>
    /// 字体背景色
    /// </summary>
    public SolidColorBrush FontBackgroundColor
    {
        get => _fontBackgroundColor;
        set => SetProperty(ref _fontBackgroundColor, value);
    }

    /// <summary>
    /// 字体颜色
    /// </summary>
    public SolidColorBrush FontColor
    {
        get => _fontColor;
        set => SetProperty(ref _fontColor, value);
    }

    /// <summary>
    /// 文本框背景色
    /// </summary>
    public SolidColorBrush BackgroundColor
    {
        get => _backgroundColor;
        set => SetProperty(ref _backgroundColor, value);
    }

    /// <summary>
    /// 切换方式
    /// </summary>
    public string PlayerType
    {
        get => _playerType;
        set => SetProperty(ref _playerType, value, false);
    }

    //自动字号
    public bool IsAutoFontSize
    {
        get => _isAutoFontSize;
        set => SetProperty(ref _isAutoFontSize, value);
    }

    /// <summary>
    /// 文字抗锯齿
    /// </summary>
    public bool IsTextAntialiasing
    {
        get => _isTextAntialiasing;
        set => SetProperty(ref _isTextAntialiasing, value);
    }

    /// <summary>
    /// 字体大小
    /// </summary>
    public int FontSize
    {
        get => _fontSize;
        set => SetProperty(ref _fontSize, value);
    }

    /// <summary>
    /// 水平对齐方式
    /// </summary>
    public string HorizontalAliment
    {
        // Raises a change on every set, even when the value is the same. Re-applying an alignment
        // therefore still runs OnPropertyChanged, which rewrites every paragraph and saves.
        get => _horizontalAliment;
        set
        {
            _horizontalAliment = value;
            RaisePropertyChanged(nameof(HorizontalAliment));
        }
    }

    /// <summary>
    /// 垂直对齐方式
    /// </summary>
    public string VerticalAliment
    {
        // Same unconditional notification as HorizontalAliment.
        get => _verticalAliment;
        set
        {
            _verticalAliment = value;
            RaisePropertyChanged(nameof(VerticalAliment));
        }
    }

    /// <summary>
    /// 字距，文本框字符的间距
    /// </summary>
    public int LetterSpacing
    {
        get => _letterSpacing;
        set => SetProperty(ref _letterSpacing, value);
    }

    /// <summary>
    /// 顶部偏移量
    /// </summary>
    public int OffsetByTop
    {
        get => _offsetByTop;
        set => SetProperty(ref _offsetByTop, value);
    }

    /// <summary>
    /// 行距不为设置必传0
    /// </summary>
    public double LineSpacing
    {
        get => _lineSpacing;
        set => SetProperty(ref _lineSpacing, value);
    }

    /// <summary>
    /// 行距是否可见
    /// </summary>
    public Visibility LineSpacingVisibility
    {
        get => _lineSpacingVisibility;
        set => SetProperty(ref _lineSpacingVisibility, value);
    }

    /// <summary>
    /// 页面停留时间
    /// </summary>
    public int PageRemainDuration
    {
        get => _pageRemainDuration;
        set => SetProperty(ref _pageRemainDuration, value);
    }

    /// <summary>
    /// 入场动画时间ms
    /// </summary>
    public long InAnimationDuration
    {
        get => _inAnimationDuration;
        set => SetProperty(ref _inAnimationDuration, value);
    }

    /// <summary>
    /// Created lazily and cached, so bindings always get the same command instance.
    /// </summary>
    public ICommand EditTextCommand =>
        _editTextCommand ??= new DelegateCommand<object>(OnEditTextAction);

    /// <summary>
    /// 编辑文字点击事件
    /// </summary>
    public Action<TextPropertyBaseViewModel> EditTextAction { get; set; }

    /// <summary>
    /// Does nothing when no metadata is loaded. Otherwise the editor that opens is whatever the
    /// owner has assigned to EditTextAction, which receives this view model.
    /// </summary>
    private void OnEditTextAction(object obj)
    {
        if (TextInfo == null)
        {
            return;
        }

        EditTextAction?.Invoke(this);
    }


    #region 垂直居中

    public void VerAction(string res)
    {
        VerticalAliment = res;
    }

    #endregion

    #region 水平居中

    public void HorAction(string res)
    {
        HorizontalAliment = res;
    }

    #endregion

    /// <summary>
    /// 文字内容编辑界面>确认按钮->设置富文本数据
    /// </summary>
    /// <returns></returns>
    public Action<RichTextInfo> OnConfirm() => richTextInfo =>
    {
        TextInfo = richTextInfo;
        //text样式修改
        if (SelectWidget != null)
        {
            // Detaching the handler stops the property assignments in UpdateTextInfoAttr from
            // being treated as edits while the panel reloads from the new text.
            PropertyChanged -= OnPropertyChanged;
            SelectWidget.Metadata = richTextInfo;
            UpdateTextInfoAttr(SelectWidget);
            // The editor's result takes the panel's background color, which UpdateTextInfoAttr has
            // just read from the widget. This keeps paragraph backgrounds and the widget
            // background the same.
            if (TextInfo?.Content?.Paragraphs != null)
            {
                foreach (var item in TextInfo.Content.Paragraphs)
                {
                    item.BackgroundColor =
                        ColorHelper.ColorToHex(BackgroundColor.Color);
                }
            }
            PropertyChanged += OnPropertyChanged;
            GetTextPreviewWidget()?.setSource(richTextInfo.Content);
        }

        SaveWidgetData();
    };


    #region 切换方式

    public ICommand DisplayTypeCheckCommand => _displayTypeCheckCommand ??=
        new DelegateCommand<object>(DisplayTypeCheckAction);

    private void DisplayTypeCheckAction(object obj)
    {
        // Enum.TryParse also accepts numeric strings and comma-separated names; unparseable input
        // leaves PlayerType unchanged.
        if (obj is string res && Enum.TryParse(res, out SwitchingType switchingType))
        {
            PlayerType = switchingType.ToString();
        }
    }
    #endregion

    #region 水平居中

    public ICommand HorizontalAlimentCommand =>
        _horizontalAlimentCommand ??= new DelegateCommand<object>(OnHorizontalAlimentAction);

    private void OnHorizontalAlimentAction(object obj)
    {
        if (obj is string res)
        {
            HorizontalAliment = res;
        }
    }

    #endregion

    #region 垂直居中

    public ICommand VerticalAlimentCommand =>
        _verticalAlimentCommand ??= new DelegateCommand<object>(OnVerticalAlimentAction);

    private void OnVerticalAlimentAction(object obj)
    {
        if (obj is string res)
        {
            VerticalAliment = res;
        }
    }

    #endregion


    /// <summary>
    /// 双击编辑文字
    /// </summary>
    public override void OnWidgetDoubleClick()
    {
        // A double-click opens the editor only when a widget is selected, and OnEditTextAction
        // also needs loaded metadata.
        base.OnWidgetDoubleClick();
        if (SelectWidget != null)
        {
            OnEditTextAction(null);
        }
    }

    /// <summary>
    /// 设置控件
    /// </summary>
    /// <param name="widgetData"></param>
    protected override void OnSetWidgetData(WidgetData widgetData)
    {
        // Null widget data is ignored, and the panel keeps its previous state.
        if (widgetData == null)
        {
            return;
        }

        // Both handlers are removed before loading, so the assignments in UpdateTextInfoAttr
        // neither write back nor save. They are added again at the end, and the remove-then-add
        // order also stops duplicate subscriptions when the same widget is set again.
        PropertyChanged -= OnPropertyChanged;
        widgetData.PropertyChanged -= WidgetDataOnPropertyChanged;
        TextInfo = widgetData.GetMetadata<RichTextInfo>();

        if (TextInfo != null)
        {
            // Removing before adding keeps exactly one subscription on this metadata object if it
            // is loaded repeatedly.
            TextInfo.PropertyChanged -= MetaData_PropertyChanged;
            UpdateTextInfoAttr(widgetData);
            TextInfo.PropertyChanged += MetaData_PropertyChanged;
        }

        PropertyChanged += OnPropertyChanged;
        widgetData.PropertyChanged += WidgetDataOnPropertyChanged;
    }

    /// <summary>
    /// 控件属性改变事件
    /// </summary>
    [SuppressMessage("ReSharper", "StringLiteralTypo")]
    private void WidgetDataOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only duration changes matter here: the audio-dependent duration rule is re-applied and
        // the widget is saved.
        if (e.PropertyName == nameof(WidgetData.Duration))
        {
            SetJtWidgetDuration();
            SaveWidgetData();
        }
    }

    /// <summary>
    /// 获得当前类型的控件
    /// </summary>
    /// <returns></returns>
    protected override IEnumerable<WidgetData> GetCurrentTypeWidgets()
    {
        // Keeps only widgets of the same type and the same single-line flag as the selected one,
        // so single-line and multi-line text are counted separately. With no container it returns
        // an empty sequence.
        return SelectWidgetContainer?.Contents.Widgets.Where(x =>
            x.Type == SelectWidget?.Type && x.singleLine == SelectWidget?.singleLine) ?? Array.Empty<WidgetData>();
    }

    #region 内部实现

    /// <summary>
    /// Copies every field of TextInfo into the panel properties, creating missing nested objects
    /// along the way so later code can dereference them. The order matters: Content, DisplayStyle
    /// and PageSwitchAttributes are created before they are read, and ScrollEffect is assigned
    /// before the speed getters that read it.
    /// </summary>
    private void UpdateTextInfoAttr(WidgetData widgetData)
    {
        if (TextInfo == null)
        {
            return;
        }

        _isResetPropertity = true;
        IsSingleLineText = widgetData.singleLine;
        string format = IsSingleLineText ? ResourceDictionaryManager.GetResource("Program_SingleLineText")
                : ResourceDictionaryManager.GetResource("Program__MultilineText");
        // The localized format string receives the widget's index among widgets of the same kind,
        // giving names such as a numbered single-line text.
        WidgetOrderName = string.Format(format, GetWidgetIndex());
        IsAutoFontSize = TextInfo.IsAutoFontSize;
        IsTextAntialiasing = TextInfo.TextAntialiasing;
        SelectedAnimationType = GetInAnimationType(TextInfo);
        // Fills in missing content, display style and page-switch settings; the new DisplayStyle
        // is built for the current single-line flag.
        TextInfo.Content ??= new RichTextContent();
        TextInfo.Content.DisplayStyle ??= new DisplayStyle(IsSingleLineText);
        TextInfo.Content.DisplayStyle.PageSwitchAttributes ??= new PageSwitchAttributes();
        PlayerType = GetPlayerType(TextInfo);
        OffsetByTop = TextInfo.Content.DisplayStyle.TextOffset?.YOffset ?? 0;
        PageRemainDuration = TextInfo.Content.DisplayStyle.PageSwitchAttributes.RemainDuration;
        TextInfo.Content.DisplayStyle.PageSwitchAttributes.InAnimation ??= new Animation();
        InAnimationDuration = TextInfo.Content.DisplayStyle.PageSwitchAttributes.InAnimation.Duration;
        MemberValue memberValue =
            InAnimationTypeList.FirstOrDefault(x => x.Mvalue == TextInfo.Content.DisplayStyle?.PageSwitchAttributes?.InAnimation?.Type);
        // A stored animation type that matches no list entry is replaced in the metadata by the
        // first entry's value, or by 0 when the list is empty.
        if (memberValue == null)
        {
            memberValue = InAnimationTypeList.FirstOrDefault();
            TextInfo.Content.DisplayStyle.PageSwitchAttributes.InAnimation.Type = memberValue?.Mvalue ?? 0;
        }
        SelectedAnimationType = memberValue;
        SelectedScrollType = GetScrollAnimType(TextInfo);
        SelectedFont = GetSelectFontInfo(TextInfo);

        // Moves the change subscription from the previous effect to the current one, so only the
        // loaded widget's scroll effect drives its preview.
        if (ScrollEffect != null)
        {
            ScrollEffect.PropertyChanged -= ScrollEffect_PropertyChanged;
            ScrollEffect = null;
        }

        ScrollEffect = TextInfo.Content.DisplayStyle?.ScrollAttributes?.Effect;

        if (ScrollEffect != null)
        {
            ScrollEffect.PropertyChanged += ScrollEffect_PropertyChanged;
        }

        // Both speeds are derived from the effect's single Speed value; the mode that is not
        // active gets its default (160 px or level 3).
        ScrollSpeedPixel = GetScrollSpeedPixel();
        ScrollSpeedLevel = GetScrollSpeedLevel();
        FontColor = GetFontColor(TextInfo);
        FontBackgroundColor = GetFontBackgroundColor(TextInfo);
        BackgroundColor = GetBackgroundColor(widgetData);

        FontSize = GetFontSize(TextInfo);
        HorizontalAliment = GetHorizontalAliment(TextInfo);
        VerticalAliment = GetVerticalAliment(TextInfo);

        LetterSpacing = GetLetterSpacing(TextInfo);
        LineSpacing = GetLineSpacing(TextInfo);
        // Line spacing is hidden for single-line text.
        LineSpacingVisibility = widgetData.singleLine ? Visibility.Collapsed : Visibility.Visible;
        // The reset flag is cleared before the audio block, which uses _isUpdate instead to avoid
        // writing back the values it is reading.
        _isResetPropertity = false;

        //语音播报属性
        if (IsJt && TextInfo.Content.AudioAttribute != null)
        {
            // With _isUpdate false, the audio setters below only refresh the UI and do not rewrite
            // or save the metadata being loaded.
            _isUpdate = false;
            IsAudioEnable = TextInfo.Content.AudioAttribute.Enable;
            IsCompleteBroadcastChecked = TextInfo.Content.AudioAttribute.IsTextSync;
            AudioAttributePlayCount = TextInfo.Content.AudioAttribute.PlayCount;
            AudioAttributeVolume = TextInfo.Content.AudioAttribute.Volume;
            AudioAttributeSpeechRate = TextInfo.Content.AudioAttribute.Speed; // 0默认 -500~500
            AudioAttributeIntonation = TextInfo.Content.AudioAttribute.Intonation;
            //匹配发音人
            var speaker =
                SpeakerList.FirstOrDefault(item => item.Mvalue == TextInfo.Content.AudioAttribute.Speaker) ??
                SpeakerList[0];
            SelectedSpeaker = speaker;
            _isUpdate = true;
        }
    }

    /// <summary>
    /// A change to IsHeadTail goes straight to the preview. A change to SpeedByPixelEnable copies
    /// the matching speed into the effect unless the panel is loading: switching to pixels with
    /// ScrollSpeedPixel at 160 sets Speed to 160, and switching back with level 3 sets it to 3.
    /// Every event, whatever the property name, ends in a save.
    /// </summary>
    private void ScrollEffect_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if ("IsHeadTail" == e.PropertyName)
        {
            GetTextPreviewWidget()?.setScrollIsEndToEnd(ScrollEffect?.IsHeadTail ?? false);
        }
        else if ("SpeedByPixelEnable" == e.PropertyName)
        {
            var textPreviewWidget = GetTextPreviewWidget();

            if (ScrollEffect != null && !_isResetPropertity)
            {
                ScrollEffect.Speed = ScrollEffect.SpeedByPixelEnable ? ScrollSpeedPixel : ScrollSpeedLevel;
            }

            textPreviewWidget?.setScrollSpeed(ScrollEffect?.SpeedByPixelEnable ?? false,
                ScrollEffect?.Speed ?? 0);
        }

        SaveWidgetData();
    }


    /// <summary>
    /// Returns the list entry whose value equals the stored entry-animation type. When there is no
    /// stored animation or no match, it returns the first entry, or null if the list is empty.
    /// </summary>
    private MemberValue GetInAnimationType(RichTextInfo textInfo)
    {
        MemberValue res = null;
        if (textInfo?.Content?.DisplayStyle?.PageSwitchAttributes?.InAnimation != null)
        {
            res = InAnimationTypeList.FirstOrDefault(x =>
                x.Mvalue == textInfo.Content.DisplayStyle.PageSwitchAttributes.InAnimation.Type);
        }
        return res ?? InAnimationTypeList.FirstOrDefault();
    }

    /// <summary>
    /// Matches on the integer value of the stored MoveType, with the same first-entry fallback.
    /// </summary>
    private MemberValue GetScrollAnimType(RichTextInfo textInfo)
    {
        MemberValue res = null;
        if (textInfo?.Content?.DisplayStyle?.ScrollAttributes?.Effect != null)
        {
            res = ScrollTypeList.FirstOrDefault(x =>
                x.Mvalue == (int)textInfo.Content.DisplayStyle.ScrollAttributes.Effect.MoveType);
        }

        return res ?? ScrollTypeList.FirstOrDefault();
    }

    /// <summary>
    /// A font is selected only when all text runs share one family; the first family of each run is
    /// compared. Mixed families, or a family missing from the shared list, give null. A run without
    /// a family counts as its own null value, so it also makes the list mixed.
    /// </summary>
    private TerminalFontInfo GetSelectFontInfo(RichTextInfo textInfo)
    {
        TerminalFontInfo res = null;
        if (textInfo?.Content?.TextAttributes != null)
        {
            var fontFamilyList = textInfo.Content.TextAttributes
                .Select(x => x.TextInfo?.Font?.Family?.FirstOrDefault()).Distinct().ToList();
            if (fontFamilyList.Count == 1)
            {
                res = TerminalFontInfoList.FirstOrDefault(x =>
                    x.FontFamilyName == fontFamilyList.FirstOrDefault());
            }
            else
            {
                // 有多个字体
                _ = fontFamilyList.Count;
            }
        }

        return res;
    }

    /// <summary>
    /// Null colors are ignored. A single distinct color is shown; several colors, or none, give
    /// red.
    /// </summary>
    private SolidColorBrush GetFontColor(RichTextInfo textInfo)
    {
        SolidColorBrush res = null;
        if (textInfo?.Content?.TextAttributes != null)
        {
            var colorList = textInfo.Content.TextAttributes
                .Select(x => x.TextInfo?.TextColor).Where(x => x != null)
                .Distinct().ToList();
            if (colorList.Count == 1)
            {
                res = new SolidColorBrush(ColorHelper.HexToColor(colorList.FirstOrDefault()));
            }
            else
            {
                _ = colorList.Count;
            }
        }
        return res ?? new SolidColorBrush(Colors.Red);
    }

    /// <summary>
    /// Distinct keeps first-seen order, so the first non-null background among the runs is shown,
    /// for example the first run's color when all runs have one. No background at all gives
    /// transparent.
    /// </summary>
    private SolidColorBrush GetFontBackgroundColor(RichTextInfo textInfo)
    {
        SolidColorBrush res = null;
        if (textInfo?.Content?.TextAttributes != null)
        {
            var colorList = textInfo.Content.TextAttributes
                .Select(x => x.TextInfo?.BackgroundColor).Where(x => x != null)
                .Distinct().ToList();

            _ = colorList.Count;
            if (colorList.Count > 0)
            {
                //设置富文本背景色，显示富文本中的第一个有效的背景色，应与字体控件上边的颜色保持一致
                res = new SolidColorBrush(ColorHelper.HexToColor(colorList.First()));
            }
        }

        return res ?? new SolidColorBrush(Colors.Transparent);
    }

    /// <summary>
    /// Converts the widget's own background hex, which is stored apart from the rich-text runs;
    /// there is no widget-level fallback beyond transparent for null data.
    /// </summary>
    private SolidColorBrush GetBackgroundColor(WidgetData widgetData)
    {
        SolidColorBrush res = null;

        //本身有背景色
        if (widgetData != null)
        {
            res = new SolidColorBrush(ColorHelper.HexToColor(widgetData.BackgroundColor));
        }

        return res ?? new SolidColorBrush(Colors.Transparent);
    }

    /// <summary>
    /// Missing content or display style counts as STATIC.
    /// </summary>
    private string GetPlayerType(RichTextInfo textInfo)
    {
        SwitchingType switchingType = textInfo?.Content?.DisplayStyle?.Type ?? SwitchingType.STATIC;
        return switchingType.ToString();
    }

    //判定当前文本框是否是自动字号大小
    //条件：单行，并且字号与容器高度的比例在自动字号比例附近
    private bool IsAutoFontSizeImpl(RichTextInfo textInfo)
    {
        // Only single-line widgets in a container with a layout can be auto-sized. With heightNum
        // 100, font size 70 gives 0.70 and counts as auto, while 80 gives 0.80 and does not.
        if (SelectWidget?.singleLine != true || SelectWidgetContainer?.Layout == null)
        {
            return false;
        }

        double scale = GetFontSize(textInfo) / (double)SelectWidgetContainer.Layout.heightNum;
        return scale is >= AutoFontSizeScaleMin and <= AutoFontSizeScaleMax;
    }

    /// <summary>
    /// When the metadata says auto size, the current FontSize property is returned, so the stored
    /// run sizes do not override the computed size. Otherwise the first distinct run size is used,
    /// in run order. With no sizes it falls back to 20.
    /// </summary>
    private int GetFontSize(RichTextInfo textInfo)
    {
        if (textInfo?.Content?.TextAttributes != null)
        {
            var fontSizeList = textInfo.Content.TextAttributes
                .Select(x => (int?)x.TextInfo?.Font.Size).Where(x => x.HasValue)
                .Distinct().ToList();
            _ = fontSizeList.Count;
            if (textInfo.IsAutoFontSize)
            {
                return FontSize;
            }

            if (fontSizeList.Count > 0)
            {
                return fontSizeList.First() ?? 20;
            }
        }

        return 20;
    }

    private string GetHorizontalAliment(RichTextInfo textInfo)
    {
        // Default alignment: CENTER for single-line widgets and LEFT otherwise. Only the first
        // paragraph is read. An empty value there is replaced by the default, so this getter also
        // changes the metadata.
        string res = SelectWidget?.singleLine == true ? "CENTER" : "LEFT";
        if (textInfo?.Content?.Paragraphs == null)
        {
            return res;
        }

        var paragraph = textInfo.Content.Paragraphs.FirstOrDefault();
        if (paragraph == null)
        {
            return res;
        }

        if (string.IsNullOrEmpty(paragraph.HorizontalAlignment))
        {
            paragraph.HorizontalAlignment = res;
        }

        return paragraph.HorizontalAlignment;
    }

    private string GetVerticalAliment(RichTextInfo textInfo)
    {
        // Vertical alignment defaults to CENTER whatever the line mode. As above, only the first
        // paragraph is read and an empty value is filled in.
        if (textInfo?.Content?.Paragraphs == null)
        {
            return "CENTER";
        }

        var paragraph = textInfo.Content.Paragraphs.FirstOrDefault();
        if (paragraph == null)
        {
            return "CENTER";
        }

        if (string.IsNullOrEmpty(paragraph.VerticalAlignment))
        {
            paragraph.VerticalAlignment = "CENTER";
        }

        return paragraph.VerticalAlignment;
    }

    private int GetLetterSpacing(RichTextInfo textInfo)
    {
        // Reads Content without a null check; UpdateTextInfoAttr creates Content before calling
        // this. A text with no paragraphs gives 0.
        return textInfo.Content.Paragraphs.FirstOrDefault()?.LetterSpacing ?? 0;
    }

    private float GetLineSpacing(RichTextInfo textInfo)
    {
        // Same precondition as GetLetterSpacing. The float result is widened to the double
        // LineSpacing property.
        return textInfo.Content.Paragraphs.FirstOrDefault()?.LineSpacing ?? 0;
    }

    /// <summary>
    /// In pixel mode the stored speed is clamped to 1..500: 800 becomes 500 and 0 becomes 1. In
    /// level mode the pixel default of 160 is returned.
    /// </summary>
    private int GetScrollSpeedPixel()
    {
        if (ScrollEffect == null)
        {
            return DefaultScrollSpeedPixel;
        }

        int pixel = ScrollEffect.SpeedByPixelEnable ? ScrollEffect.Speed : DefaultScrollSpeedPixel;
        return Math.Min(Math.Max(1, pixel), 500); //1≤x≤500
    }

    /// <summary>
    /// In level mode the stored speed is clamped to 1..10, so 15 becomes 10. In pixel mode level 3
    /// is returned.
    /// </summary>
    private int GetScrollSpeedLevel()
    {
        if (ScrollEffect == null)
        {
            return 3;
        }

        var level = ScrollEffect.SpeedByPixelEnable ? 3 : ScrollEffect.Speed;
        return Math.Min(Math.Max(1, level), 10); //1≤x≤10
    }

    /// <summary>
    /// 容器高度改变时调用，设置文字大小
    /// </summary>
    /// <param name="height">高度</param>
    public void OnContainerLayoutHeightPropertyChanged(int height)
    {
        // Called from outside when the container height changes; the size only changes if auto
        // font size is on.
        UpdateFontSize(height);
    }

    protected virtual void MetaData_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // The preview is looked up before the check, since the save below runs for every metadata
        // change, whether or not it is "RichText".
        TextWidgetPreview richTextPreviewWidget = GetTextPreviewWidget();
     
        if (e.PropertyName == "RichText" && SelectWidget != null)
        {
            //这里的数据TextInfo已经被更新了，都是同一个对象，如上面OnPropertyChanged方法中是直接修改的对象，这里直接获取最新的就行了
            if (SelectWidget.Metadata is RichTextInfo textInfo)
            {
                richTextPreviewWidget?.setSource(textInfo.Content);
            }
        }

        SaveWidgetData();
    }

    /// <summary>
    /// 私有属性发生变化时调用
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Handles edits to panel properties. For most properties, the value is written into every
        // run or paragraph unless _isResetPropertity is set, and then the preview is refreshed.
        // Every case except a selection change falls through to the save at the end, and so do
        // property names with no case.
        if (SelectWidget == null)
        {
            return;
        }

        var textPreviewWidget = GetTextPreviewWidget();
        switch (e.PropertyName)
        {
            // Choosing a non-null font only triggers the save; a null font matches no case and
            // also just saves.
            case nameof(SelectedFont) when SelectedFont != null:
                break;
            case nameof(IsAutoFontSize):
                if (!_isResetPropertity)
                {
                    // UpdateFontSize sets FontSize, which re-enters this method in the FontSize
                    // case and writes the new size into every run.
                    UpdateFontSize();
                }

                if (TextInfo != null)
                {
                    // The auto flag is stored only for single-line text; multi-line text always
                    // stores false.
                    TextInfo.IsAutoFontSize = IsAutoFontSize && IsSingleLineText;
                }

                break;
            case nameof(FontSize):
                if (TextInfo?.Content.TextAttributes != null)
                {
                    if (!_isResetPropertity)
                    {
                        foreach (var item in TextInfo.Content.TextAttributes)
                        {
                            // Every run gets the same size, so mixed sizes from the editor
                            // collapse to one value.
                            item.TextInfo.Font.Size = FontSize;
                        }
                    }

                    textPreviewWidget?.setSource(TextInfo.Content);
                }

                break;
            case nameof(BackgroundColor):
               //文本控件的背景色不能和富文本设置到一起，相应的作用也不相通
                if (SelectWidget == null)
                {
                    break;
                }
                if (!_isResetPropertity)
                {
                    // Writes to both the widget and every paragraph, matching what OnConfirm does
                    // with edited text.
                    SelectWidget.BackgroundColor =
                        ColorHelper.ColorToHex(BackgroundColor.Color);
                    if (TextInfo?.Content?.Paragraphs != null)
                    {
                        foreach (var item in TextInfo.Content.Paragraphs)
                        {
                            item.BackgroundColor =
                                ColorHelper.ColorToHex(BackgroundColor.Color);
                        }
                    }
                }

                // The preview always takes the widget's stored background, including while the
                // panel is loading.
                textPreviewWidget?.setBackgroundColor(SelectWidget.BackgroundColor);

                break;
            case nameof(FontColor):
                if (TextInfo?.Content.TextAttributes != null)
                {
                    if (!_isResetPropertity)
                    {
                        foreach (var textAttribute in TextInfo.Content.TextAttributes)
                        {
                            textAttribute.TextInfo.TextColor = ColorHelper.ColorToHex(FontColor.Color);
                        }
                    }

                    textPreviewWidget?.setSource(TextInfo.Content);
                }

                break;
            case nameof(FontBackgroundColor):
                if (TextInfo?.Content.TextAttributes != null)
                {
                    if (!_isResetPropertity)
                    {
                        foreach (var textAttribute in TextInfo.Content.TextAttributes)
                        {
                            textAttribute.TextInfo.BackgroundColor =
                                ColorHelper.ColorToHex(FontBackgroundColor.Color);
                        }
                    }

                    textPreviewWidget?.setSource(TextInfo.Content);
                }

                break;
            case nameof(HorizontalAliment):
                if (TextInfo?.Content.Paragraphs != null)
                {
                    if (!_isResetPropertity)
                    {
                        foreach (var paragraph in TextInfo.Content.Paragraphs)
                        {
                            paragraph.HorizontalAlignment = HorizontalAliment;
                        }
                    }

                    textPreviewWidget?.setSource(TextInfo.Content);
                }

                break;
            case nameof(VerticalAliment):
                if (TextInfo?.Content.Paragraphs != null)
                {
                    if (!_isResetPropertity)
                    {
                        foreach (var paragraph in TextInfo.Content.Paragraphs)
                        {
                            paragraph.VerticalAlignment = VerticalAliment;
                        }
                    }

                    textPreviewWidget?.setSource(TextInfo.Content);
                }

                break;
            case nameof(LineSpacing):
                if (TextInfo?.Content.Paragraphs != null)
                {
                    if (!_isResetPropertity)
                    {
                        foreach (var paragraph in TextInfo.Content.Paragraphs)
                        {
                            paragraph.LineSpacing = (float)LineSpacing;
                        }
                    }

                    textPreviewWidget?.setSource(TextInfo.Content);
                }

                break;
            case nameof(LetterSpacing):
                if (TextInfo?.Content.Paragraphs != null)
                {
                    if (!_isResetPropertity)
                    {
                        foreach (var paragraph in TextInfo.Content.Paragraphs)
                        {
                            paragraph.LetterSpacing = LetterSpacing;
                        }
                    }

                    textPreviewWidget?.setSource(TextInfo.Content);
                }

                break;
            case nameof(OffsetByTop):
                if (TextInfo?.Content?.DisplayStyle?.TextOffset != null)
                {
                    if (!_isResetPropertity)
                    {
                        TextInfo.Content.DisplayStyle.TextOffset.YOffset = OffsetByTop;
                    }

                    textPreviewWidget?.setVerticalOffset(OffsetByTop);
                }

                break;
            case nameof(PlayerType):
                if (TextInfo?.Content?.DisplayStyle != null &&
                    Enum.TryParse(PlayerType, out SwitchingType switchingType))
                {
                    if (!_isResetPropertity)
                    {
                        TextInfo.Content.DisplayStyle.Type = switchingType;
                    }

                    textPreviewWidget?.setDisplayType(switchingType);
                    // Switching to page-switch mode sends all page-switch settings; 1000 ms is the
                    // preview fallback for the remain duration.
                    if (switchingType == SwitchingType.PAGE_SWITCH)
                    {
                        // A missing remain duration falls back to 1000 ms in the preview only, and
                        // missing animation values fall back to 0.
                        textPreviewWidget?.setPageSwitchTime(TextInfo?.Content?.DisplayStyle?.PageSwitchAttributes
                                ?.RemainDuration ??
                            1000);
                        textPreviewWidget?.setPageSwitchAnimationType(TextInfo?.Content?.DisplayStyle
                            ?.PageSwitchAttributes?.InAnimation.Type ?? 0);
                        textPreviewWidget?.setPageSwitchAnimationTime(TextInfo?.Content?.DisplayStyle
                            ?.PageSwitchAttributes?.InAnimation.Duration ?? 0);
                    }
                    else if (switchingType == SwitchingType.SCROLL)
                    {
                        // With no scroll effect, the preview gets level speed 3, direction
                        // MARQUEE_LEFT and no end-to-end scrolling.
                        textPreviewWidget?.setScrollSpeed(ScrollEffect?.SpeedByPixelEnable ?? false,
                            ScrollEffect?.Speed ?? 3);
                        textPreviewWidget?.setScrollDirection(ScrollEffect?.MoveType ?? MoveType.MARQUEE_LEFT);
                        textPreviewWidget?.setScrollIsEndToEnd(ScrollEffect?.IsHeadTail ?? false);
                    }
                }

                break;
            case nameof(ScrollSpeedPixel):
                if (TextInfo?.Content?.DisplayStyle.ScrollAttributes.Effect != null)
                {
                    if (!_isResetPropertity)
                    {
                        TextInfo.Content.DisplayStyle.ScrollAttributes.Effect.Speed = ScrollSpeedPixel;
                        TextInfo.Content.DisplayStyle.ScrollAttributes.Effect.SpeedByPixelEnable = true;
                    }

                    textPreviewWidget?.setScrollSpeed(true, ScrollSpeedPixel);
                }

                break;
            case nameof(ScrollSpeedLevel):
                if (TextInfo?.Content?.DisplayStyle.ScrollAttributes.Effect != null)
                {
                    if (!_isResetPropertity)
                    {
                        TextInfo.Content.DisplayStyle.ScrollAttributes.Effect.Speed = ScrollSpeedLevel;
                        TextInfo.Content.DisplayStyle.ScrollAttributes.Effect.SpeedByPixelEnable = false;
                    }

                    textPreviewWidget?.setScrollSpeed(false, ScrollSpeedLevel);
                }

                break;
            case nameof(SelectedScrollType):
                if (TextInfo?.Content?.DisplayStyle.ScrollAttributes != null && SelectedScrollType != null)
                {
                    if (!_isResetPropertity)
                    {
                        // The list entry's integer value is cast directly to MoveType.
                        TextInfo.Content.DisplayStyle.ScrollAttributes.Effect.MoveType =
                            (MoveType)SelectedScrollType.Mvalue;
                    }

                    textPreviewWidget?.setScrollDirection((MoveType)SelectedScrollType.Mvalue);
                }

                break;
            case nameof(SelectedAnimationType):
                if (TextInfo?.Content?.DisplayStyle.PageSwitchAttributes != null && SelectedAnimationType != null)
                {
                    if (!_isResetPropertity)
                    {
                        TextInfo.Content.DisplayStyle.PageSwitchAttributes.InAnimation.Type =
                            SelectedAnimationType.Mvalue;
                    }

                    textPreviewWidget?.setPageSwitchAnimationType(SelectedAnimationType.Mvalue);
                    // Type 0 means no animation, so the duration is reset to 0. For other types, a
                    // duration under 10 ms becomes 1000; for example type 2 with duration 5 gives
                    // 1000. Setting InAnimationDuration re-enters this method, which stores the
                    // new duration and sends the type again.
                    var type = SelectedAnimationType.Mvalue;
                    if (type == 0)
                    {
                        InAnimationDuration = 0;
                    }
                    else if (InAnimationDuration < 10) //10ms数为做判断，防止随便输入一个小数
                    {
                        InAnimationDuration = 1000;
                    }

                    // The preview never gets less than 10 ms, even when the stored duration is 0.
                    textPreviewWidget?.setPageSwitchAnimationTime(Math.Max(InAnimationDuration, 10));
                }

                break;
            case nameof(InAnimationDuration):
                if (TextInfo?.Content?.DisplayStyle.PageSwitchAttributes != null)
                {
                    if (!_isResetPropertity)
                    {
                        TextInfo.Content.DisplayStyle.PageSwitchAttributes.InAnimation.Duration =
                            InAnimationDuration;
                    }

                    textPreviewWidget?.setPageSwitchAnimationTime(InAnimationDuration);
                    if (SelectedAnimationType != null)
                    {
                        textPreviewWidget?.setPageSwitchAnimationType(SelectedAnimationType.Mvalue);
                    }
                }

                break;
            case nameof(PageRemainDuration):
                if (TextInfo?.Content?.DisplayStyle.PageSwitchAttributes != null)
                {
                    if (!_isResetPropertity)
                    {
                        TextInfo.Content.DisplayStyle.PageSwitchAttributes.RemainDuration = PageRemainDuration;
                    }

                    textPreviewWidget?.setPageSwitchTime(PageRemainDuration);
                }

                break;
            case nameof(IsTextAntialiasing):
                if (TextInfo != null)
                {
                    if (!_isResetPropertity)
                    {
                        TextInfo.TextAntialiasing = IsTextAntialiasing;
                    }

                    textPreviewWidget?.setTextJagged(IsTextAntialiasing);
                }

                break;
            // Selection changes return before the save, so switching widgets does not write
            // anything.
            case nameof(SelectWidget) or nameof(SelectWidgetContainer):
                return; //不支持修改控件时保存
            case nameof(IsAudioEnable):
                // Turning audio on or off changes how long the widget plays in the preview.
                SetJtWidgetDuration();
                break;
        }

        SaveWidgetData();
    }

    /// <summary>
    /// Applies only to IsJt panels with a selected widget. With audio on, the preview duration is
    /// 10 × 60 × 1000 = 600000 ms, so the speech can finish before the next widget starts. With
    /// audio off, the widget's own duration is used, or 10000 ms.
    /// </summary>
    private void SetJtWidgetDuration()
    {
        if (!IsJt || SelectWidget == null)
        {
            return;
        }

        var wg = PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString());
        if (IsAudioEnable)
        {
            wg?.SetWidgetDuration(10 * 60 * 1000); //语音没播报完播报结束播放下一个
        }
        else
        {
            wg?.SetWidgetDuration(SelectWidget?.Duration ?? 10000);
        }
    }
    
    /// <summary>
    /// Returns null when no widget is selected or its preview is not a text preview; every caller
    /// uses null-conditional calls on the result.
    /// </summary>
    private TextWidgetPreview GetTextPreviewWidget()
    {
        if (SelectWidget == null)
        {
            return null;
        }

        var wg = PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString());
        TextWidgetPreview preview = null;
        if (wg is TextWidgetPreview textPreviewWidget)
        {
            preview = textPreviewWidget;
        }

        return preview;
    }

    /// <summary>
    /// 更新控件字号
    /// </summary>
    /// <param name="height">高度</param>
    public void UpdateFontSize(int height = -1)
    {
        // Loads the metadata from the selected widget if none has been set yet.
        TextInfo ??= SelectWidget?.GetMetadata<RichTextInfo>();

        if (!IsAutoFontSize)
        {
            NLogHelper.LogInfo("UpdateFontSize IsAutoFontSize false");
            return;
        }

        // A negative height (the default -1) means the height is read from the container layout,
        // which must then be non-null.
        if (height < 0)
        {
            if (SelectWidgetContainer == null || TextInfo == null)
            {
                NLogHelper.LogInfo(
                    $"UpdateFontSize  SelectWidgetContainer is {SelectWidgetContainer}, TextInfo is {TextInfo}");
                return;
            }

            height = (int)SelectWidgetContainer.Layout.heightNum;
        }

        // Truncates height × 0.72 and caps it at 512: 40 gives 28, and 800 gives 576, which is
        // capped to 512. The FontSize change then runs through OnPropertyChanged when the handler
        // is attached.
        FontSize = Math.Min((int)(height * AutoFontSizeScale), MaxFontSize);
    }

    #endregion
}
