/*
 * Backs the property panel for a real-time environmental-monitoring widget: it loads the selected
 * widget's metadata into a RealTimeMediaInfo, mirrors its settings into bindable fields, and
 * writes edits back to both the live preview and the widget. OnSetWidgetData is the entry point
 * for each selection. It detaches all handlers, raises a loading flag, fills MediaInfo, the
 * display items, font, animation and colour, and then reattaches the handlers so that only later
 * edits flow onward. Edits arrive by three routes: this view model's own PropertyChanged, the
 * PropertyChanged events of MediaInfo and its nested font and style objects, and the selected
 * widget's PropertyChanged. Each route pushes the new value to the RealTimeWidgetPreview that
 * PreviewManager returns for the widget's Uuid, then persists through SaveData or SaveWidgetData.
 * SaveData is skipped while the loading flag is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Practices.Composite.Presentation.Commands;
using Newtonsoft.Json;
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.WeatherMedia.RealTimeMedia;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Program.Helper;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.qt.widgets;
using Brireria.UI.Program.ViewModel.RightProperty.Common;
using Brireria.UI.Program.View;
using Microsoft.Win32;
using Color = System.Windows.Media.Color;
using Brushes = System.Windows.Media.Brushes;
using FontFamily = System.Windows.Media.FontFamily;

namespace Brireria.UI.Program.ViewModel.RightProperty.EnvironmentalMonitoring
{
    public class RealTimePropertyControlViewModel : WidgetPropertyBaseViewModel
    {
        /// <summary>
        /// Preview cached by SetPreview and used by the MediaInfo handlers below. Unlike the local
        /// lookups in ModelPropertyChanged and SetDisplayItems, it is not looked up again on each
        /// event. JsonIgnore keeps it out of Newtonsoft serialization.
        /// </summary>
        [JsonIgnore] public RealTimeWidgetPreview previewWidget { get; set; }

        private RealTimeMediaInfo _realTimeMediaInfo;

        /// <summary>
        /// Working object for the selected widget's real-time settings; SaveData writes this same
        /// object into SelectWidget.Metadata. Assigning it raises PropertyChanged, which
        /// ModelPropertyChanged, while attached, treats as an unlisted name and therefore saves
        /// whenever MediaInfo is non-null.
        /// </summary>
        public RealTimeMediaInfo MediaInfo
        {
            get
            {
                return _realTimeMediaInfo;
            }
            set
            {
                SetProperty<RealTimeMediaInfo>(ref _realTimeMediaInfo, value);
            }
        }

        // 创建字体大小
        private int _fontSize;

        /// <summary>
        /// One size shared by the label, value and unit text. UpdateTextInfo seeds it from the
        /// label font, and ModelPropertyChanged copies it into all three fonts and the preview only
        /// when IsJt is true.
        /// </summary>
        public int FontSize
        {
            get
            {
                return _fontSize;
            }

            set
            {
                SetProperty<int>(ref _fontSize, value);
            }
        }

        [JsonIgnore] public ItemsControl DisListControl { get; set; }

        // 创建动画类型列表
        private ObservableCollection<MemberValue> _animationTypeList;

        /// <summary>
        /// Built once in the constructor from MemberValue.GetAnimationTypeList. OnSetWidgetData
        /// picks SelectedAnimationType from it by matching Mvalue against the stored in-animation
        /// type.
        /// </summary>
        public ObservableCollection<MemberValue> AnimationTypeList
        {
            get
            {
                return _animationTypeList;
            }

            set
            {
                SetProperty<ObservableCollection<MemberValue>>(ref _animationTypeList, value);
            }
        }

        private MemberValue selectedAnimationType;

        public MemberValue SelectedAnimationType
        {
            get
            {
                return selectedAnimationType;
            }

            set
            {
                SetProperty<MemberValue>(ref selectedAnimationType, value);
                // The entry whose ResourceKey is AnimationType1 turns the max-animation option
                // off; any other entry, and also null, turns it on.
                if (value != null && value.ResourceKey == "AnimationType1")
                {
                    IsMaxAnimationEnabled = false;
                }
                else
                {
                    IsMaxAnimationEnabled = true;
                }
            }
        }

        private bool _isMaxAnimationEnabled;

        public bool IsMaxAnimationEnabled
        {
            get
            {
                return _isMaxAnimationEnabled;
            }

            set
            {
                SetProperty<bool>(ref _isMaxAnimationEnabled, value);
            }
        }

        private SolidColorBrush _selectedBrush;

        /// <summary>
        /// Raised by name on every assignment, with no equality check, so reassigning the same
        /// brush still reaches ModelPropertyChanged. That handler copies the brush colour into all
        /// four text infos and the preview.
        /// </summary>
        public SolidColorBrush SelectedBrush
        {
            get
            {
                return _selectedBrush;
            }

            set
            {
                _selectedBrush = value;
                RaisePropertyChanged("SelectedBrush");
            }
        }

        // 创建环境监测数据显示列表
        private ObservableCollection<EnvironmentDataItem> _displayItems;

        /// <summary>
        /// Panel-side list of display items. While ModelPropertyChanged is attached, assigning a
        /// list rebuilds MediaInfo's regular contents and DisItems from it and refreshes the
        /// preview. OnSetWidgetData fills it while detached, so loading does not write back.
        /// </summary>
        public ObservableCollection<EnvironmentDataItem> DisplayItems
        {
            get
            {
                return _displayItems;
            }

            set
            {
                SetProperty<ObservableCollection<EnvironmentDataItem>>(ref _displayItems, value);
            }
        }

        private TerminalFontInfo _selectedFont;

        /// <summary>
        /// Chosen entry of TerminalFontInfoList; only its FontFamilyName is stored, into
        /// MediaInfo.SelectedFontName. When the stored name matches no entry, OnSetWidgetData
        /// leaves this null.
        /// </summary>
        public TerminalFontInfo SelectedFont
        {
            get
            {
                return _selectedFont;
            }

            set
            {
                SetProperty(ref _selectedFont, value);
            }
        }

        private ObservableCollection<TerminalFontInfo> _terminalFontInfoList;

        /// <summary>
        /// Starts from CustomFontManager's default fonts. OnSelectFontCommand appends fonts loaded
        /// from .ttf files, at most one entry per family name.
        /// </summary>
        public ObservableCollection<TerminalFontInfo> TerminalFontInfoList
        {
            get
            {
                return _terminalFontInfoList;
            }

            set
            {
                SetProperty<ObservableCollection<TerminalFontInfo>>(ref _terminalFontInfoList, value);
            }
        }

        /// <summary>
        /// True while OnSetWidgetData runs, so TextFontPropertyChangedAction and SaveData ignore
        /// changes caused by loading rather than by the user.
        /// </summary>
        private bool IsLoadingTextPropertyInfo { get; set; } = false;

        /// <summary>
        /// Change callback of the shared text-attributes editor. It takes the first family name of
        /// the label font, applies it to the preview, records it as MediaInfo.SelectedFontName and
        /// saves. It does nothing while loading, when there is no widget or MediaInfo, or when the
        /// widget's preview is not a RealTimeWidgetPreview.
        /// </summary>
        private void TextFontPropertyChangedAction()
        {
            if (IsLoadingTextPropertyInfo)
            {
                return;
            }

            if (SelectWidget == null || MediaInfo == null)
            {
                return;
            }

            if (PreviewManager.Instance.GetWidgetPreview(this.SelectWidget.Uuid.ToString()) is not
                RealTimeWidgetPreview previewView)
            {
                return;
            }

            previewView.SetFontFamily(MediaInfo.TextInfo.Font.Family[0]);
            MediaInfo.SelectedFontName = MediaInfo.TextInfo.Font.Family[0];
            SaveData(null);
        }

        private TextAttributesBaseViewModel _textFontDataContext;

        /// <summary>
        /// Text-attributes editor that UpdateTextInfo binds to MediaInfo.TextInfo. The constructor
        /// creates it with TextFontPropertyChangedAction as its change callback.
        /// </summary>
        public TextAttributesBaseViewModel TextFontDataContext
        {
            get
            {
                return _textFontDataContext;
            }

            set
            {
                SetProperty<TextAttributesBaseViewModel>(ref _textFontDataContext, value);
            }
        }

        /// <summary>
        /// Hands MediaInfo.TextInfo to the shared editor and hides the editor's colour, style and
        /// size sections. This view model edits colour through SelectedBrush, style through
        /// MediaInfo's bold and italic flags, and size through FontSize. FontSize is then seeded
        /// from the label font size. Because OnSetWidgetData calls this while ModelPropertyChanged
        /// is detached, the seeding is not copied back.
        /// </summary>
        private void UpdateTextInfo()
        {
            if (MediaInfo == null)
            {
                return;
            }

            TextFontDataContext.TextPropertyInfo = MediaInfo.TextInfo;
            TextFontDataContext.IsShowFontColor = false;
            TextFontDataContext.IsShowFontStyle = false;
            TextFontDataContext.IsShowFontSize = false;
            FontSize = MediaInfo.TextInfo.Font.Size;
        }

        /// <summary>
        /// Each instance gets its own GUID strings, so separately built panels get distinct group
        /// names.
        /// </summary>
        public string GroupName1 { get; set; } = Guid.NewGuid().ToString();

        public string GroupName2 { get; set; } = Guid.NewGuid().ToString();

        public string GroupName3 { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// Folder the font dialog opens in. It starts at the user's desktop and then follows the
        /// folder of the last file chosen.
        /// </summary>
        private string _lastSelectedPath;

        /// <summary>
        /// Wires the editor callback and loads the animation and font lists. ModelPropertyChanged
        /// is attached before MediaInfo is assigned, so that assignment already passes through
        /// ModelPropertyChanged. MediaInfo and previewWidget are filled here only if SelectWidget
        /// is already set; otherwise OnSetWidgetData fills them.
        /// </summary>
        public RealTimePropertyControlViewModel()
        {
            _textFontDataContext = new TextAttributesBaseViewModel
            {
                PropertyChangedAction = TextFontPropertyChangedAction
            };

            AnimationTypeList = new ObservableCollection<MemberValue>(new MemberValue().GetAnimationTypeList());

            PropertyChanged += ModelPropertyChanged;

            MediaInfo = SelectWidget?.Metadata as RealTimeMediaInfo;

            SetPreview();

            _lastSelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            TerminalFontInfoList = new ObservableCollection<TerminalFontInfo>(CustomFontManager.Instance.DefaultFontInfoList);
            // The command's can-execute check always returns true.
            SelectFontCommand = new DelegateCommand<object>(OnSelectFontCommand, (arg) => { return true; });
        }

        public ICommand SelectFontCommand { get; set; }

        /// <summary>
        /// Lets the user pick a .ttf file and installs it through
        /// CustomFontManager.AddFontToSystem. If that returns a family, the font is added to
        /// TerminalFontInfoList and registered with RtPreviewDll. A failed install shows a warning
        /// and stops. A family name already in the list is neither added nor registered again.
        /// Cancelling the dialog changes nothing, including the remembered folder.
        /// </summary>
        public void OnSelectFontCommand(object obj)
        {
            OpenFileDialog selectFileDialog = new OpenFileDialog();

            selectFileDialog.Filter = "(*.ttf)|*.ttf";
            selectFileDialog.InitialDirectory = _lastSelectedPath;
            if (selectFileDialog.ShowDialog() == true)
            {
                string selectFilePath = selectFileDialog.FileName;
                // The folder is remembered as soon as a file is chosen, even if the install then
                // fails.
                _lastSelectedPath = System.IO.Path.GetDirectoryName(selectFilePath);
                System.Drawing.FontFamily fontFamily = CustomFontManager.AddFontToSystem(selectFilePath);
                if (fontFamily == null)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("FontAddFail"),
                        ResultType.Warning, 3);
                    return;
                }

                TerminalFontInfo fontInfo = new TerminalFontInfo()
                {
                    FontPath = selectFilePath, FontFamilyName = fontFamily.Name
                };

                // Duplicates are found by an exact, case-sensitive family-name match, not by path,
                // so a second file of an existing family is ignored.
                if (!TerminalFontInfoList.ToList().Exists((r) =>
                {
                    return r.FontFamilyName.Equals(fontInfo.FontFamilyName);
                }))
                {
                    TerminalFontInfoList.Add(fontInfo);
                    
                    RtPreviewDll.AddSystemFont(fontInfo.FontPath, fontInfo.FontFamilyName);
                }
            }
        }

        /// <summary>
        /// Caches the selected widget's preview in previewWidget. When no widget is selected, or
        /// the preview is of another type, the previous reference is kept.
        /// </summary>
        private void SetPreview()
        {
            if (SelectWidget != null)
            {
                if (PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString()) is
                    RealTimeWidgetPreview previewView)
                {
                    this.previewWidget = previewView;
                }
            }
        }

        /// <summary>
        /// Loads a newly selected widget. Every handler is detached and the loading flag is set
        /// first, so the assignments below neither save nor push to the preview through the
        /// handlers. Everything is reattached at the end. Detaching before attaching also keeps a
        /// handler from being attached twice when the same objects are loaded again.
        /// </summary>
        protected override void OnSetWidgetData(WidgetData widgetData)
        {
            if (widgetData == null)
            {
                return;
            }

            widgetData.PropertyChanged -= SelectWidgetPropertyChanged;
            PropertyChanged -= ModelPropertyChanged;
            IsLoadingTextPropertyInfo = true;

            // The panel title is the localized Program_realtime format string filled with the
            // widget's ZOrder.
            WidgetOrderName = string.Format(ResourceDictionaryManager.GetResource("Program_realtime"),
                widgetData.ZOrder);

            if (SelectWidget == null || SelectWidget.Metadata == null)
            {
                return;
            }

            // Metadata is either already a RealTimeMediaInfo or is deserialized from its
            // ToString() JSON into a new object. SaveData later stores that object back into
            // Metadata in place of the JSON form.
            MediaInfo = null;
            if (SelectWidget.Metadata as RealTimeMediaInfo is { } realTimeMediaInfo)
            {
                MediaInfo = realTimeMediaInfo;
            }
            else
            {
                MediaInfo = iJsonConvert.DeserializeObject<RealTimeMediaInfo>(SelectWidget.Metadata.ToString()!);
            }

            if (MediaInfo == null)
            {
                return;
            }

            // Removing a handler that was never attached does nothing, so these removals also work
            // for a freshly deserialized object.
            MediaInfo.PropertyChanged -= RealTimeMediaInfo_PropertyChanged;
            MediaInfo.TextInfo.Font.PropertyChanged -= MediaInfoTextInfoFont_PropertyChanged;
            MediaInfo.ValueTextInfo.Font.PropertyChanged -= MediaInfoValueTextInfo_PropertyChanged;
            MediaInfo.UnitTextInfo.Font.PropertyChanged -= MediaInfoUnitTextInfo_PropertyChanged;
            MediaInfo.DisplayStyle.ScrollAttributes.Effect.PropertyChanged -= Effect_PropertyChanged;
            MediaInfo.DisplayStyle.PageSwitchAttributes.InAnimation.PropertyChanged -=
                PageSwitchInAnimation_PropertyChanged;
            MediaInfo.DisplayStyle.PageSwitchAttributes.PropertyChanged -= PageSwitchAttributes_PropertyChanged;

            // DisplayItems is emptied and then rebuilt from an iJsonConvert.CopyObject of
            // DisItems. Dispatcher.Invoke runs the lambda synchronously on the UI thread, so
            // DisplayItems is set before the code below continues. The lambda reads the local
            // mediaInfo.
            if (MediaInfo.DisItems != null)
            {
                DisplayItems = null;
                ClearItems();
                RealTimeMediaInfo mediaInfo = MediaInfo;

                Application.Current.Dispatcher.Invoke(() =>
                {
                    DisplayItems =
                        new ObservableCollection<EnvironmentDataItem>(
                            iJsonConvert.CopyObject<List<EnvironmentDataItem>>(mediaInfo.DisItems));
                });
            }

            UpdateTextInfo();

            // Both lookups give null when the stored value has no match, and assigning
            // SelectedAnimationType also sets IsMaxAnimationEnabled. ConvertHexToSolidColorBrush
            // throws when TextColor is empty or is not 6 or 8 hex digits after an optional #.
            SelectedFont = TerminalFontInfoList?.FirstOrDefault(r => { return r.FontFamilyName.Equals(MediaInfo.SelectedFontName); });
            SelectedAnimationType = AnimationTypeList?.FirstOrDefault(r => { return r.Mvalue == MediaInfo.DisplayStyle.PageSwitchAttributes.InAnimation.Type; });
            SelectedBrush = ConvertHexToSolidColorBrush(MediaInfo.TextInfo!.TextColor);

            // Set the MediaInfo flag that matches the stored display type.
            // RealTimeMediaInfo_PropertyChanged is still detached, so this does not reach
            // SetDisplayStylePreview. Other types set no flag.
            switch (MediaInfo.DisplayStyle.Type)
            {
                case SwitchingType.PAGE_SWITCH:
                    MediaInfo.IsPageSwitch = true;
                    break;
                case SwitchingType.SCROLL:
                    MediaInfo.IsScroll = true;
                    break;
                case SwitchingType.STATIC:
                    MediaInfo.IsStatic = true;
                    break;
            }

            SetPreview();

            // Reattach the handlers. The PropertyChangedAction callbacks make any change on the
            // four fonts recompute visibility through FontPropertyChanged. The fixed-text font
            // gets only that callback, with no PropertyChanged handler.
            widgetData.PropertyChanged += SelectWidgetPropertyChanged;
            PropertyChanged += ModelPropertyChanged;
            MediaInfo.PropertyChanged += RealTimeMediaInfo_PropertyChanged;
            MediaInfo.TextInfo.Font.PropertyChanged += MediaInfoTextInfoFont_PropertyChanged;
            MediaInfo.ValueTextInfo.Font.PropertyChanged += MediaInfoValueTextInfo_PropertyChanged;
            MediaInfo.UnitTextInfo.Font.PropertyChanged += MediaInfoUnitTextInfo_PropertyChanged;
            MediaInfo.DisplayStyle.ScrollAttributes.Effect.PropertyChanged += Effect_PropertyChanged;
            MediaInfo.DisplayStyle.PageSwitchAttributes.InAnimation.PropertyChanged +=
                PageSwitchInAnimation_PropertyChanged;
            MediaInfo.DisplayStyle.PageSwitchAttributes.PropertyChanged += PageSwitchAttributes_PropertyChanged;
            MediaInfo.TextInfo.Font.PropertyChangedAction = FontPropertyChanged;
            MediaInfo.ValueTextInfo.Font.PropertyChangedAction = FontPropertyChanged;
            MediaInfo.UnitTextInfo.Font.PropertyChangedAction = FontPropertyChanged;
            MediaInfo.FixedTextInfo.TextInfo.Font.PropertyChangedAction = FontPropertyChanged;
            // The flag is cleared last, so SaveData works again only once loading is complete.
            IsLoadingTextPropertyInfo = false;
        }

        /// <summary>
        /// Every change on the selected widget is saved. A Duration change is first sent to the
        /// preview, truncated to int.
        /// </summary>
        private void SelectWidgetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (SelectWidget == null || MediaInfo == null)
            {
                return;
            }

            if (e.PropertyName == "Duration")
            {
                previewWidget?.SetWidgetDuration((int)SelectWidget.Duration);
            }

            SaveWidgetData();
        }

        /// <summary>
        /// Handles this view model's own PropertyChanged. It looks up the current preview by Uuid
        /// on each call instead of using the cached field, then maps the changed property into
        /// MediaInfo and the preview. Most names end in SaveWidgetData, including names not listed.
        /// SelectWidget and SelectWidgetContainer return without saving, and so does DisplayItems
        /// when set to null. Nothing happens while MediaInfo is null.
        /// </summary>
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (MediaInfo == null)
            {
                return;
            }

            RealTimeWidgetPreview previewWidget = null;
            if (SelectWidget != null)
            {
                if (PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString()) is
                    RealTimeWidgetPreview previewView)
                {
                    previewWidget = previewView;
                }
            }

            switch (e.PropertyName)
            {
                case "SelectedAnimationType":
                {
                    if (SelectWidget != null && MediaInfo != null)
                    {
                        // A null selection stores animation type 0.
                        MediaInfo.DisplayStyle.PageSwitchAttributes.InAnimation.Type =
                            SelectedAnimationType == null ? 0 : SelectedAnimationType.Mvalue;
                        previewWidget?.SetPageSwitchAnimation(MediaInfo.DisplayStyle.PageSwitchAttributes.InAnimation
                            .Type);
                    }

                    break;
                }
                case "SelectedBrush":
                {
                    SetWidgetFontColor();
                    // The brush's ToString is its colour in #AARRGGBB form; for example, opaque
                    // red gives #FFFF0000, which ConvertHexToSolidColorBrush reads back.
                    previewWidget?.SetTextColor(SelectedBrush.ToString());
                    break;
                }
                case "DisplayItems":
                {
                    // initRegularContents runs even for null. For a list, MediaInfo's regular set
                    // and DisItems are rebuilt from it, and SetDisplayItems refreshes the preview.
                    // SetDisplayList assigns null and then the new list, so this case runs twice
                    // and saves once.
                    MediaInfo?.initRegularContents(DisplayItems);
                    if (DisplayItems == null)
                    {
                        return;
                    }

                    MediaInfo.SetRegular(DisplayItems.ToList());
                    MediaInfo.DisItems = DisplayItems?.ToList();
                    SetDisplayItems();
                    break;
                }
                case "SelectedFont":
                {
                    // A null selection leaves the stored font name unchanged.
                    if (SelectedFont != null)
                    {
                        MediaInfo.SelectedFontName =  SelectedFont.FontFamilyName;
                    }

                    break;
                }
                case "FontSize":
                {
                    // Only when IsJt is one size applied to the label, unit and value fonts and to
                    // the preview. Otherwise the change is saved but not copied into MediaInfo.
                    if (IsJt)
                    {
                        MediaInfo.TextInfo.Font.Size = FontSize;
                        MediaInfo.UnitTextInfo.Font.Size = FontSize;
                        MediaInfo.ValueTextInfo.Font.Size = FontSize;
                        previewWidget?.SetValuePixelSize(FontSize);
                        previewWidget?.SetUnitPixelSize(FontSize);
                        previewWidget?.SetLabelPixelSize(FontSize);
                    }

                    break;
                }
                case "SelectWidgetContainer":
                case "SelectWidget":
                    return;
            }

            SaveWidgetData();
        }

        /// <summary>
        /// Handles changes raised by MediaInfo itself. A few names first update derived MediaInfo
        /// fields. Every change, listed or not, is then passed to
        /// UC_MediaRealTimeAttributeViewModel_PropertyChanged for the preview and saved through
        /// SaveData, which is skipped while loading.
        /// </summary>
        private void RealTimeMediaInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "FontFamily":
                    if (MediaInfo != null)
                    {
                        // Empties the label font's family collection, then replaces it with a
                        // single-entry collection holding MediaInfo.FontFamily's name.
                        MediaInfo.TextInfo.Font.Family.Clear();
                        MediaInfo.TextInfo.Font.Family = new ObservableCollection<string>()
                            { MediaInfo.FontFamily.Source };
                    }
                    else
                    {
                        NLogHelper.LogDebug($"MediaInfo is null");
                    }

                    break;
                case "FixedText":
                    if (MediaInfo != null)
                    {
                        // Copies the fixed text into FixedTextInfo and shows it only when
                        // non-empty; an empty string collapses it.
                        MediaInfo.FixedTextInfo.FixedText = MediaInfo.FixedText;
                        MediaInfo.FixedTextVisibility = MediaInfo.FixedText.Length > 0
                            ? Visibility.Visible
                            : Visibility.Collapsed;
                    }
                    else
                    {
                        NLogHelper.LogDebug($"MediaInfo is null");
                    }

                    break;
                case "PositionVisibility":
                case "AltitudeVisibility":
                case "HumidityVisibility":
                case "PM25Visibility":
                case "TempVisibility":
                case "PM10Visibility":
                case "NoiseVisibility":
                case "WDVisibility":
                case "WSVisibility":
                case "AirTempVisibility":
                case "AirPressureVisibility":
                case "CO2Visibility":
                case "FixedTextVisibility":
                    // Any visibility toggle first recomputes MediaInfo's regular set and then runs
                    // CalcRTVisible.
                    MediaInfo.SetRegular();
                    MediaInfo.CalcRTVisible();
                    break;
                // These names need no extra step here; they still reach the preview handler and
                // are saved below.
                case "TemperatureLable":
                case "AirPressureLable":
                case "CO2Lable":
                case "TemperatureCompensation":
                    break;
            }

            UC_MediaRealTimeAttributeViewModel_PropertyChanged(sender, e);
            SaveData(null);
        }

        #region 实时属性设置项编辑响应

        /// <summary>
        /// Pushes a MediaInfo change to the cached previewWidget, first writing dependent MediaInfo
        /// fields where needed. When previewWidget is null, only the MediaInfo updates happen. The
        /// three display flags act only when they turn true, so clearing a flag does nothing here.
        /// </summary>
        private void UC_MediaRealTimeAttributeViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (MediaInfo == null)
            {
                return;
            }

            switch (e.PropertyName)
            {
                case "IsStatic":
                {
                    if (MediaInfo.IsStatic)
                    {
                        SetDisplayStylePreview("STATIC", previewWidget);
                    }

                    break;
                }
                case "IsScroll":
                {
                    if (MediaInfo.IsScroll)
                    {
                        SetDisplayStylePreview("SCROLL", previewWidget);
                    }

                    break;
                }
                case "IsPageSwitch":
                {
                    if (MediaInfo.IsPageSwitch)
                    {
                        SetDisplayStylePreview("PAGE_SWITCH", previewWidget);
                    }

                    break;
                }
                case "IsBoldChecked":
                {
                    // SetStyle combines both flags; for example, bold on and italic off gives
                    // BOLD, and that style is written to all four fonts. The label font's Style
                    // change then reaches MediaInfoTextInfoFont_PropertyChanged, which sets the
                    // flags to the values they already hold.
                    CustomFontStyle customFontStyle = SetStyle();
                    MediaInfo.TextInfo.Font.Style = customFontStyle;
                    MediaInfo.ValueTextInfo.Font.Style = customFontStyle;
                    MediaInfo.UnitTextInfo.Font.Style = customFontStyle;
                    MediaInfo.FixedTextInfo.TextInfo.Font.Style = customFontStyle;
                    previewWidget?.SetBold(MediaInfo.IsBoldChecked);
                    break;
                }
                case "IsItalicChecked":
                {
                    CustomFontStyle customFontStyle = SetStyle();
                    MediaInfo.TextInfo.Font.Style = customFontStyle;
                    MediaInfo.ValueTextInfo.Font.Style = customFontStyle;
                    MediaInfo.UnitTextInfo.Font.Style = customFontStyle;
                    MediaInfo.FixedTextInfo.TextInfo.Font.Style = customFontStyle;
                    previewWidget?.SetItalic(MediaInfo.IsItalicChecked);
                    break;
                }
                case "UpdatePeriod":
                {
                    // UpdatePeriod is truncated to int for the preview.
                    previewWidget?.SetUpdateDuration((int)MediaInfo.UpdatePeriod);
                    break;
                }
                case "SelectedFontName":
                {
                    // SetFontFamily runs first because it assigns MediaInfo.FontFamily, which the
                    // preview call reads. The value and unit fonts follow the same name; the
                    // fixed-text font is not changed here.
                    SetFontFamily();
                    SetValueFontFamily();
                    SetUnitFontFamily();
                    previewWidget?.SetFontFamily(MediaInfo.FontFamily.Source);
                    break;
                }
                case "SelectedWidgetFontName":
                {
                    previewWidget?.SetFontFamily(MediaInfo.FontFamily.Source);
                    break;
                }
                case "SelectedValueFontName":
                {
                    SetValueFontFamily();
                    break;
                }
                case "SelectedUnitFontName":
                {
                    SetUnitFontFamily();
                    break;
                }
                case "SelectedFixedTextFontName":
                {
                    SetFixedTextFontFamily();
                    break;
                }
                case "SelectedTextColor":
                {
                    SetWidgetFontColor2();
                    previewWidget?.SetTextColor(MediaInfo.TextInfo.TextColor);
                    break;
                }
                case "IsWidgetBoldChecked":
                {
                    // Compares string forms, so only a weight whose text equals FontWeights.Bold
                    // counts as bold.
                    bool isBold = MediaInfo.FontWeight.ToString() == FontWeights.Bold.ToString();
                    previewWidget?.SetBold(isBold);
                    break;
                }
                case "IsWidgetItalicChecked":
                {
                    // Only FontStyles.Oblique counts here; FontStyles.Italic has a different
                    // string form and gives false.
                    bool isItalic = MediaInfo.FontStyle.ToString() == FontStyles.Oblique.ToString();
                    previewWidget?.SetItalic(isItalic);
                    break;
                }
                case "IsWidgetUnderlineChecked":
                {
                    // The underline flag is copied to the value, unit and fixed-text fonts; the
                    // label font is left as it is.
                    MediaInfo.ValueTextInfo.Font.IsUnderline = MediaInfo.IsTextUnderLine;
                    MediaInfo.UnitTextInfo.Font.IsUnderline = MediaInfo.IsTextUnderLine;
                    MediaInfo.FixedTextInfo.TextInfo.Font.IsUnderline = MediaInfo.IsTextUnderLine;
                    previewWidget?.SetUnderLine(MediaInfo.IsTextUnderLine);
                    break;
                }
                case "SelectedDisplay":
                {
                    SetDisplayStylePreview(MediaInfo.SelectedDisplay.Svalue, previewWidget);
                    break;
                }
                case "SpeedLevel":
                {
                    // SpeedLevel and SpeedPx share the single Effect.Speed field. Whichever
                    // changed last is stored, then sent along with the current SpeedByPixelEnable
                    // mode.
                    MediaInfo.DisplayStyle.ScrollAttributes.Effect.Speed = MediaInfo.SpeedLevel;
                    previewWidget?.SetScrollSpeed(MediaInfo.DisplayStyle.ScrollAttributes.Effect.SpeedByPixelEnable,
                        MediaInfo.DisplayStyle.ScrollAttributes.Effect.Speed);
                    break;
                }
                case "SpeedPx":
                {
                    MediaInfo.DisplayStyle.ScrollAttributes.Effect.Speed = MediaInfo.SpeedPx;
                    previewWidget?.SetScrollSpeed(MediaInfo.DisplayStyle.ScrollAttributes.Effect.SpeedByPixelEnable,
                        MediaInfo.DisplayStyle.ScrollAttributes.Effect.Speed);
                    break;
                }
                case "SelectedStyle":
                {
                    // ConvertStyle runs before the preview call. SelectedStyle.Svalue must parse
                    // as an int, or Int32.Parse throws.
                    MediaInfo.ConvertStyle();
                    int forKey = Int32.Parse(MediaInfo.SelectedStyle.Svalue);
                    previewWidget?.SetAlignStyles(forKey);
                    break;
                }
                case "SelectedTempProbeUnit":
                {
                    // Sends the new unit, then resends the rebuilt regular contents. The unit and
                    // style cases below only resend getRegularContents.
                    previewWidget?.SetTemperatureUnit(MediaInfo.SelectedTempProbeUnit.Mvalue);
                    previewWidget?.SetRegularContents(MediaInfo.getRegularContents());
                    break;
                }
                case "SelectTempStyle":
                {
                    previewWidget?.SetRegularContents(MediaInfo.getRegularContents());
                    break;
                }
                case "SelectedWindSpeedUnit":
                {
                    previewWidget?.SetRegularContents(MediaInfo.getRegularContents());
                    break;
                }
                case "SelectedTemptureUnit":
                {
                    previewWidget?.SetRegularContents(MediaInfo.getRegularContents());
                    break;
                }
                case "SelectedPressureUnit":
                {
                    previewWidget?.SetRegularContents(MediaInfo.getRegularContents());
                    break;
                }
                case "RemainDuration":
                {
                    previewWidget?.SetPageSwitchTime(MediaInfo.DisplayStyle.PageSwitchAttributes.RemainDuration);
                    break;
                }
            }
        }

        /// <summary>
        ///  Sets the display style preview.
        /// </summary>
        /// <param name="sValue">传递的是哪种显示类型：PAGE_SWITCH SCROLL STATIC</param>
        private void SetDisplayStylePreview(string sValue, RealTimeWidgetPreview previewWidget)
        {
            if (MediaInfo == null)
            {
                return;
            }


            {
                // Stores the display type and pushes the settings that type uses. Page switch
                // sends the time, the animation type and the animation duration truncated to int.
                // Scroll sends pixel mode as 1 or 0, plus the speed. Static sends only the type.
                // Any other string changes nothing. The preview comes in as a parameter, so it may
                // be null.
                switch (sValue)
                {
                    case "PAGE_SWITCH":
                        MediaInfo.DisplayStyle.Type = SwitchingType.PAGE_SWITCH;
                        previewWidget?.SetDisplayStyle((int)SwitchingType.PAGE_SWITCH);
                        previewWidget?.SetPageSwitchTime(MediaInfo.DisplayStyle.PageSwitchAttributes.RemainDuration);
                        previewWidget?.SetPageSwitchAnimation(MediaInfo.DisplayStyle.PageSwitchAttributes.InAnimation
                            .Type);
                        previewWidget?.SetPageSwitchAnimationTime((int)MediaInfo.DisplayStyle.PageSwitchAttributes
                            .InAnimation.Duration);
                        break;
                    case "SCROLL":
                        MediaInfo.DisplayStyle.Type = SwitchingType.SCROLL;
                        previewWidget?.SetDisplayStyle((int)SwitchingType.SCROLL);
                        int isEnable = (MediaInfo.DisplayStyle.ScrollAttributes.Effect.SpeedByPixelEnable ? 1 : 0);
                        previewWidget?.SetScrollType(isEnable);
                        previewWidget?.SetScrollSpeed(MediaInfo.DisplayStyle.ScrollAttributes.Effect.SpeedByPixelEnable,
                            MediaInfo.DisplayStyle.ScrollAttributes.Effect.Speed);
                        break;
                    case "STATIC":
                        MediaInfo.DisplayStyle.Type = SwitchingType.STATIC;
                        previewWidget?.SetDisplayStyle((int)SwitchingType.STATIC);
                        break;
                }
            }
        }

        /// <summary>
        /// Handles changes on the page-switch attributes object itself. RemainDuration is sent to
        /// the preview and saved; other names are ignored.
        /// </summary>
        private void PageSwitchAttributes_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (MediaInfo == null)
            {
                return;
            }

            if (e.PropertyName == "RemainDuration")
            {
                previewWidget?.SetPageSwitchTime(MediaInfo.DisplayStyle.PageSwitchAttributes.RemainDuration);
                SaveData(null);
            }
        }

        private void Effect_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (MediaInfo == null)
            {
                return;
            }

            // Switching between pixel and level speed copies the matching stored speed into
            // Effect.Speed; for example, enabling pixel mode with SpeedPx 30 stores 30. The raised
            // name goes to this view model's PropertyChanged, so ModelPropertyChanged treats it as
            // an unlisted name and saves.
            if (e.PropertyName == "SpeedByPixelEnable")
            {
                previewWidget?.SetScrollType(MediaInfo.DisplayStyle.ScrollAttributes.Effect.SpeedByPixelEnable
                    ? 1
                    : 0);

                if (MediaInfo.DisplayStyle.ScrollAttributes.Effect.SpeedByPixelEnable)
                {
                    MediaInfo.DisplayStyle.ScrollAttributes.Effect.Speed = MediaInfo.SpeedPx;
                    RaisePropertyChanged("SpeedPx");
                }
                else
                {
                    MediaInfo.DisplayStyle.ScrollAttributes.Effect.Speed = MediaInfo.SpeedLevel;
                    RaisePropertyChanged("SpeedLevel");
                }
            }
        }

        /// <summary>
        /// Set as PropertyChangedAction on the label, value, unit and fixed-text fonts, so a change
        /// on any of them recomputes visibility.
        /// </summary>
        private void FontPropertyChanged()
        {
            MediaInfo?.CalcRTVisible();
        }

        /// <summary>
        /// Maps the two flags to one style: neither gives NORMAL, bold alone BOLD, italic alone
        /// ITALIC, both BOLD_ITALIC. A null MediaInfo gives NORMAL.
        /// </summary>
        private CustomFontStyle SetStyle()
        {
            if (MediaInfo == null)
            {
                return CustomFontStyle.NORMAL;
            }

            CustomFontStyle font = MediaInfo.IsItalicChecked
                ? MediaInfo.IsBoldChecked
                    ? CustomFontStyle.BOLD_ITALIC
                    : CustomFontStyle.ITALIC
                : MediaInfo.IsBoldChecked
                    ? CustomFontStyle.BOLD
                    : CustomFontStyle.NORMAL;

            return font;
        }

        /// <summary>
        /// 单位字体相关的属性发生变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MediaInfoUnitTextInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (MediaInfo == null)
            {
                return;
            }

            // Only Size is handled, and it goes to the unit text in the preview.
            if (e.PropertyName == "Size")
            {
                previewWidget?.SetUnitPixelSize(MediaInfo.UnitTextInfo.Font.Size);
            }
        }

        /// <summary>
        /// 字体属性变化处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MediaInfoValueTextInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (MediaInfo == null)
            {
                return;
            }

            // Only Size is handled, and it goes to the value text in the preview.
            if (e.PropertyName == "Size")
            {
                previewWidget?.SetValuePixelSize(MediaInfo.ValueTextInfo.Font.Size);
            }
        }

        /// <summary>
        /// 字体相关的属性发生变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MediaInfoTextInfoFont_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (MediaInfo == null)
            {
                return;
            }

            // Size goes only to the label text in the preview. An underline change on the label
            // font is copied to the value, unit and fixed-text fonts. A Style change sets the bold
            // and italic flags to match the style and updates the preview.
            if (e.PropertyName == "Size")
            {
                previewWidget?.SetLabelPixelSize(MediaInfo.TextInfo.Font.Size);
            }

            if (e.PropertyName == "IsUnderline")
            {
                MediaInfo.ValueTextInfo.Font.IsUnderline = MediaInfo.TextInfo.Font.IsUnderline;
                MediaInfo.UnitTextInfo.Font.IsUnderline = MediaInfo.TextInfo.Font.IsUnderline;
                MediaInfo.FixedTextInfo.TextInfo.Font.IsUnderline = MediaInfo.TextInfo.Font.IsUnderline;
                previewWidget?.SetUnderLine(MediaInfo.TextInfo.Font.IsUnderline);
            }

            if (e.PropertyName == "Style")
            {
                switch (MediaInfo.TextInfo.Font.Style)
                {
                    case CustomFontStyle.NORMAL:
                        MediaInfo.IsBoldChecked = false;
                        MediaInfo.IsItalicChecked = false;
                        previewWidget?.SetBold(false);
                        previewWidget?.SetItalic(false);
                        break;
                    case CustomFontStyle.BOLD:
                        MediaInfo.IsBoldChecked = true;
                        MediaInfo.IsItalicChecked = false;
                        previewWidget?.SetBold(true);
                        break;
                    case CustomFontStyle.ITALIC:
                        MediaInfo.IsBoldChecked = false;
                        MediaInfo.IsItalicChecked = true;
                        previewWidget?.SetItalic(true);
                        break;
                    case CustomFontStyle.BOLD_ITALIC:
                        MediaInfo.IsBoldChecked = true;
                        MediaInfo.IsItalicChecked = true;
                        previewWidget?.SetBold(true);
                        previewWidget?.SetItalic(true);
                        break;
                }
            }
        }

        /// <summary>
        /// 温度补偿发生变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Compensation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (MediaInfo == null)
            {
                return;
            }

            if (e.PropertyName == "Compensation")
            {
                int temp = (int)MediaInfo.RegularContents[0].Compensation;
                previewWidget?.SetTemperatureCompensation(temp);
                previewWidget?.SetRegularContents(MediaInfo.getRegularContents());
            }
        }

        /// <summary>
        /// 动画属性发生变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PageSwitchInAnimation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Type and Duration of the in-animation go to the preview; Duration is truncated to
            // int. Other names are ignored.
            switch (e.PropertyName)
            {
                case "Type":
                    int type = MediaInfo.DisplayStyle.PageSwitchAttributes.InAnimation.Type;
                    previewWidget?.SetPageSwitchAnimation(type);
                    break;
                case "Duration":
                    previewWidget?.SetPageSwitchAnimationTime((int)MediaInfo.DisplayStyle.PageSwitchAttributes
                        .InAnimation.Duration);
                    break;
            }
        }

        /// <summary>
        /// 设置系统字体
        /// </summary>
        private void SetFontFamily()
        {
            // Empties the existing family collection, replaces it with a new one holding only
            // SelectedFontName, and builds a WPF FontFamily from the same name. SetValueFontFamily
            // and SetUnitFontFamily below follow the same pattern for their fonts.
            if (MediaInfo != null)
            {
                MediaInfo.TextInfo.Font.Family.Clear();
                MediaInfo.TextInfo.Font.Family = new ObservableCollection<string>()
                    { MediaInfo.SelectedFontName };
                MediaInfo.FontFamily = new FontFamily(MediaInfo.SelectedFontName);
            }
            else
            {
                NLogHelper.LogDebug($"SetFontFamily");
            }
        }

        private void SetValueFontFamily()
        {
            if (MediaInfo == null)
            {
                return;
            }

            MediaInfo.ValueTextInfo.Font.Family.Clear();
            MediaInfo.ValueTextInfo.Font.Family = new ObservableCollection<string>()
                { MediaInfo.SelectedFontName };
            MediaInfo.ValueFontFamily = new FontFamily(MediaInfo.SelectedFontName);
        }

        private void SetUnitFontFamily()
        {
            if (MediaInfo == null)
            {
                return;
            }

            MediaInfo.UnitTextInfo.Font.Family.Clear();
            MediaInfo.UnitTextInfo.Font.Family = new ObservableCollection<string>()
                { MediaInfo.SelectedFontName };
            MediaInfo.UnitFontFamily = new FontFamily(MediaInfo.SelectedFontName);
        }

        private void SetFixedTextFontFamily()
        {
            if (MediaInfo == null)
            {
                return;
            }

            // Takes its name from MediaInfo.FontFamily.Source rather than SelectedFontName, so the
            // fixed text follows the family currently set on MediaInfo.
            MediaInfo.FixedTextInfo.TextInfo.Font.Family.Clear();
            MediaInfo.FixedTextInfo.TextInfo.Font.Family = new ObservableCollection<string>()
                { MediaInfo.FontFamily.Source };
            MediaInfo.FixedTextFontFamily = new FontFamily(MediaInfo.FontFamily.Source);
        }

        /// <summary>
        /// 设置实时数据字体颜色
        /// </summary>
        private void SetWidgetFontColor2()
        {
            if (MediaInfo == null)
            {
                return;
            }

            // Copies the label colour string unchanged to the value, unit and fixed-text infos.
            MediaInfo.ValueTextInfo.TextColor = MediaInfo.TextInfo.TextColor;
            MediaInfo.UnitTextInfo.TextColor = MediaInfo.TextInfo.TextColor;
            MediaInfo.FixedTextInfo.TextInfo.TextColor = MediaInfo.TextInfo.TextColor;
        }

        private void SetDisplayItems()
        {
            // Looks up the preview fresh, then sends MediaInfo.Regular and the regular contents.
            RealTimeWidgetPreview previewWidget = null;
            if (SelectWidget != null)
            {
                if (PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString()) is
                    RealTimeWidgetPreview previewView)
                {
                    previewWidget = previewView;
                }
            }

            if (MediaInfo == null)
            {
                return;
            }

            previewWidget?.SetRegular(MediaInfo.Regular);
            previewWidget?.SetRegularContents(MediaInfo.getRegularContents());
        }

        /// <summary>
        /// 设置预览字体颜色
        /// </summary>
        private void SetWidgetFontColor()
        {
            if (MediaInfo == null)
            {
                return;
            }

            // All four text infos get the same #AARRGGBB string from the brush.
            MediaInfo.TextInfo.TextColor = SelectedBrush.ToString();
            MediaInfo.ValueTextInfo.TextColor = SelectedBrush.ToString();
            MediaInfo.UnitTextInfo.TextColor = SelectedBrush.ToString();
            MediaInfo.FixedTextInfo.TextInfo.TextColor = SelectedBrush.ToString();
        }

        /// <summary>
        ///  HEX颜色转换为SolidColorBrush
        /// </summary>
        /// <param name="hexColor"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public static SolidColorBrush ConvertHexToSolidColorBrush(string hexColor)
        {
            if (string.IsNullOrEmpty(hexColor))
            {
                throw new ArgumentException("输入的十六进制颜色字符串不能为空。");
            }

            // An optional leading # is removed, so both #RRGGBB and RRGGBB are accepted. After
            // that, only 6 or 8 characters pass the length check.
            if (hexColor.StartsWith("#"))
            {
                hexColor = hexColor.Substring(1);
            }

            if (hexColor.Length != 6 && hexColor.Length != 8)
            {
                throw new ArgumentException("输入的十六进制颜色字符串格式不正确，应为 #RRGGBB 或 #AARRGGBB。");
            }

            byte a = 255;
            byte r, g, b;

            // Six digits give an opaque colour: #1E90FF gives A=255, R=30, G=144, B=255. Eight
            // digits read alpha first: 80FF0000 gives A=128, R=255, G=0, B=0. A non-hex character
            // makes byte.Parse throw FormatException.
            if (hexColor.Length == 6)
            {
                r = byte.Parse(hexColor.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                g = byte.Parse(hexColor.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                b = byte.Parse(hexColor.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
            }
            else
            {
                a = byte.Parse(hexColor.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                r = byte.Parse(hexColor.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                g = byte.Parse(hexColor.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
                b = byte.Parse(hexColor.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
            }

            return new SolidColorBrush(System.Windows.Media.Color.FromArgb(a, r, g, b));
        }

        #endregion

        #region 显示列表

        private ICommand _setDisplayList;

        public ICommand SetDisplayListCommand
        {
            get
            {
                // The command is created on first read and reused after that.
                return _setDisplayList ?? (_setDisplayList = new DelegateCommand<object>(SetDisplayList));
            }
        }

        /// <summary>
        /// Opens the environment-list editor modally on a copy of DisplayItems, or on null when
        /// MediaInfo is null. If the editor's DataContext is not an EnviromentDataViewModel,
        /// nothing is shown. The editor reports through SetListAction: flag 0 keeps the list, flag
        /// 1 replaces it, and other flags do nothing. SaveData runs after the dialog closes,
        /// whatever the result.
        /// </summary>
        private void SetDisplayList(object obj)
        {
            EnvironMentEdit wnd = new EnvironMentEdit(MediaInfo == null
                    ? null
                    : iJsonConvert.CopyObject<
                        ObservableCollection<EnvironmentDataItem>>
                        (DisplayItems),
                MediaTypeEnum.RT_MEDIA, false, IsJt);
            if (wnd.DataContext is not EnviromentDataViewModel environmentDataViewModel)
            {
                return;
            }

            environmentDataViewModel.SetListAction = (flag, items) =>
            {
                if (flag == 0)
                {
                    return;
                }

                if (flag == 1)
                {
                    ClearItems();
                    // Assigning null and then the copy raises DisplayItems twice. After
                    // initRegularContents, ModelPropertyChanged ignores the null pass, and the
                    // second pass rebuilds MediaInfo from the returned items.
                    DisplayItems = null;
                    DisplayItems = iJsonConvert.CopyObject<ObservableCollection<EnvironmentDataItem>>(items);
                }
            };
            wnd.ShowDialog();
            SaveData(null);
        }

        /// <summary>
        /// 清理Item
        /// </summary>
        public void ClearItems()
        {
        }

        #endregion

        #region 数据更改

        private ICommand _dataChangedCommand;

        public ICommand DataChangedCommand
        {
            get
            {
                // The command is created on first read and runs SaveData with its parameter
                // ignored.
                return _dataChangedCommand ?? (_dataChangedCommand = new DelegateCommand<object>(SaveData));
            }
        }

        /// <summary>
        /// Stores the MediaInfo object itself as the widget's Metadata, replacing any JSON form,
        /// then calls SaveWidgetData. It does nothing while loading or when there is no widget or
        /// no MediaInfo.
        /// </summary>
        private void SaveData(object obj)
        {
            if (IsLoadingTextPropertyInfo)
            {
                return;
            }

            if (SelectWidget == null || MediaInfo == null)
            {
                return;
            }

            SelectWidget.Metadata = MediaInfo;
            SaveWidgetData();
        }

        #endregion
    }
}
