/*
 * Backs the property panel of a colorful text widget. It copies the selected widget's
 * ColorfulTextMediaInfo metadata into bindable properties, then carries edits back into that
 * metadata, into a live preview found through PreviewManager, and through SaveWidgetData.
 * OnSetWidgetData is the entry point: it detaches every handler, loads the panel state in a fixed
 * order with _isLoadInfo raised, then attaches handlers to the metadata sub-objects, to the widget
 * and to this view model. After that, panel edits flow through
 * ColorfulTextViewModel_PropertyChanged into the metadata, metadata changes flow through the
 * per-object handlers into the preview, and both paths end in a save. Fonts picked from disk join
 * the shared font list, and can be removed after a confirmation dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GongSolutions.Wpf.DragDrop.Utilities;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.WindowsAPICodePack.Dialogs;
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.ColorfulText;
using Brireria.Core.Program.Models.JsonModel.RichText;
using Brireria.UI.Common.Component.Controls;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Device.ViewModel;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.qt.widgets;
using ColorTextWidgetPreview = Brireria.UI.Program.qt.widgets.ColorTextWidgetPreview;
using brireria.Core.Device.Model.Device;

namespace Brireria.UI.Program.ViewModel.RightProperty.ColorText
{
    /// <summary>
    /// SelectWidget, SelectWidgetContainer, WidgetOrderName and SaveWidgetData are inherited.
    /// Almost every handler reads SelectWidget.Metadata cast to ColorfulTextMediaInfo, so they rely
    /// on OnSetWidgetData having stored that metadata before any of them runs.
    /// </summary>
    public class ColorTextPropertyControlViewModel : ColorTextPropertyBaseViewModel
                                                            
    {
        /// <summary>
        /// Upper bound for the automatic font size. UpdateFontSize clamps to it, so a very tall
        /// container cannot push the size past 512.
        /// </summary>
        private const int MaxFontSize = 512;
        /// <summary>
        /// Factor from container height to font size in UpdateFontSize. A height of 64 gives
        /// (int)(64 * 0.72) = 46.
        /// </summary>
        private const double AutoFontSizeScale = 0.72;
        /// <summary>
        /// Lower bound of the font size to height ratio that IsAutoFontSizeImpl accepts as an
        /// automatic size.
        /// </summary>
        private const double AutoFontSizeScaleMin = 0.6699999999999999;
        /// <summary>
        /// Upper bound of that same ratio. A ratio above it is treated as a size chosen by hand.
        /// </summary>
        private const double AutoFontSizeScaleMax = 0.77;

        /// <summary>
        /// Starts at the manager's default font name. After that, SetSelectFont keeps it equal to
        /// the selected font's family name.
        /// </summary>
        private string _fontName = CustomFontManager.DefaultFontName;
        /// <summary>
        /// Cached preview for the selected widget. GetWidgetPreview refreshes it, and every call
        /// into it is null-conditional, so a widget without a preview only loses preview updates.
        /// </summary>
        private ColorTextWidgetPreview _colorTextWidgetPreview;
        /// <summary>
        /// Raised in the constructor and while OnSetWidgetData loads. While it is raised, the
        /// change handler and FlushUIAndSetColorList update only the UI state and leave the
        /// metadata as loaded.
        /// </summary>
        private bool _isLoadInfo;
        private string _lastSelectedPath;
        public string FontName 
        {
            get => _fontName; 
            set => SetProperty(ref _fontName, value);
        }
        private bool _boldFS;
        public bool BoldFS
        {
            get => _boldFS;
            set => SetProperty(ref _boldFS, value);
        }
        private bool _italicFS;
        public bool ItalicFS
        {
            get => _italicFS;
            set => SetProperty(ref _italicFS, value);
        }
        private bool _underlineFS;
        public bool UnderlineFS
        {
            get => _underlineFS;
            set => SetProperty(ref _underlineFS, value);
        }
        private bool _isAutoFontSize;
        public bool IsAutoFontSize
        {
            get => _isAutoFontSize;
            set => SetProperty(ref _isAutoFontSize, value);
        }
        private int _fontSize;
        public int FontSize
        {
            get => _fontSize;
            set => SetProperty(ref _fontSize, value);
        }
        private bool _textEffectEnable;
        public bool TextEffectEnable
        {
            get => _textEffectEnable;
            set => SetProperty(ref _textEffectEnable, value);
        }
        private Visibility _suspensionVisible;
        public Visibility SuspensionVisible
        {
            get => _suspensionVisible;
            set => SetProperty(ref _suspensionVisible, value);
        }
        private Visibility _strokeVisible;
        public Visibility StrokeVisible
        {
            get => _strokeVisible;
            set => SetProperty(ref _strokeVisible, value);
        }
        private ObservableCollection<MemberValue> _textEffectTypeList;
        public ObservableCollection<MemberValue> TextEffectTypeList
        {
            get => _textEffectTypeList; 
            set => SetProperty(ref _textEffectTypeList, value);
        }
        private MemberValue _textEffectType;
        public MemberValue TextEffectType
        {
            get => _textEffectType;
            set => SetProperty(ref _textEffectType, value);
        }
        private string _textEffectForColor;
        public string TextEffectForColor
        {
            get => _textEffectForColor;
            set => SetProperty(ref _textEffectForColor, value);
        }
        
        /// <summary>
        /// Default level shown before a widget is loaded. initSpeed overwrites it only when the
        /// loaded widget uses level speed.
        /// </summary>
        private int _speedLevel = 3;
        public int SpeedLevel
        {
            get => _speedLevel;
            set => SetProperty(ref _speedLevel, value);
        }

        private MemberValue _scrollSpeedType;
        private ObservableCollection<MemberValue> _scrollSpeedTypeList;
        public ObservableCollection<MemberValue> ScrollSpeedTypeList
        {
            get => _scrollSpeedTypeList; 
            set => SetProperty(ref _scrollSpeedTypeList, value);
        }
        
        private Visibility _sPxVisible;
        public Visibility SPxVisible
        {
            get => _sPxVisible;
            set => SetProperty(ref _sPxVisible, value);
        }
        
        private Visibility _sLVisible;
        public Visibility SLVisible
        {
            get => _sLVisible;
            set => SetProperty(ref _sLVisible, value);
        }
        
        /// <summary>
        /// Default pixel speed shown before a widget is loaded. initSpeed overwrites it only when
        /// the loaded widget uses pixel speed.
        /// </summary>
        private int _speedPx = 160;
        public int SpeedPx
        {
            get => _speedPx;
            set => SetProperty(ref _speedPx, value);
        }
        private string _colorTextType;
        public string ColorTextType
        {
            get => _colorTextType;
            set => SetProperty(ref _colorTextType, value);
        }
        /// <summary>
        /// Height of the text effect options area. The TextEffectEnable branch of the change
        /// handler sets it to 92 when effects are on and to 0 when they are off.
        /// </summary>
        private int _textEffectHeight;
        public int TextEffectHeight
        {
            get => _textEffectHeight;
            set => SetProperty(ref _textEffectHeight, value);
        }
        private string _verticalAliment;
        public string VerticalAliment
        {
            get => _verticalAliment;
            set => SetProperty(ref _verticalAliment, value);
        }
        private string _horizontalAliment;
        public string HorizontalAliment
        {
            get => _horizontalAliment;
            set => SetProperty(ref _horizontalAliment, value);
        }
        private MemberValue _colorfulTextType;
        public MemberValue ColorfulTextType
        {
            get => _colorfulTextType;
            set
            {
                // A null value is ignored, so the previous selection is kept. This matters in
                // initEffectType, where FirstOrDefault can return null when no member matches and
                // the panel then keeps its earlier choice.
                if (value == null)
                {
                    return;
                }
                SetProperty(ref _colorfulTextType, value);
            }
        }
        
        private ObservableCollection<MemberValue> _colorfulTextTypeList;
        public ObservableCollection<MemberValue> ColorfulTextTypeList
        {
            get => _colorfulTextTypeList; 
            set => SetProperty(ref _colorfulTextTypeList, value);
        }
        
        private Visibility _hollowVisible;
        public Visibility HollowVisible
        {
            get => _hollowVisible;
            set => SetProperty(ref _hollowVisible, value);
        }
        private Visibility _gradientVisible;
        public Visibility GradientVisible
        {
            get => _gradientVisible;
            set => SetProperty(ref _gradientVisible, value);
        }
        private Visibility _thirdColorVisible;
        public Visibility ThirdColorVisible
        {
            get => _thirdColorVisible;
            set => SetProperty(ref _thirdColorVisible, value);
        }
        private Visibility _forthColorVisible;
        public Visibility ForthColorVisible
        {
            get => _forthColorVisible;
            set => SetProperty(ref _forthColorVisible, value);
        }
        private Visibility _fifthColorVisible;
        public Visibility FifthColorVisible
        {
            get => _fifthColorVisible;
            set => SetProperty(ref _fifthColorVisible, value);
        }
        private Visibility _sixthColorVisible;
        public Visibility SixthColorVisible
        {
            get => _sixthColorVisible;
            set => SetProperty(ref _sixthColorVisible, value);
        }
        private string _firstBColor = "#FF0000";
        public string FirstBColor
        {
            get => _firstBColor;
            set => SetProperty(ref _firstBColor, value);
        }
        private string _secondBColor = "#00FFFF";
        public string SecondBColor
        {
            get => _secondBColor;
            set => SetProperty(ref _secondBColor, value);
        }
        private string _thirdBColor = "#00FF00";
        public string ThirdBColor
        {
            get => _thirdBColor;
            set => SetProperty(ref _thirdBColor, value);
        }
        private string _forthBColor = "#FFFF00";
        public string ForthBColor
        {
            get => _forthBColor;
            set => SetProperty(ref _forthBColor, value);
        }
        private string _fifthBColor = "#0000FF";
        public string FifthBColor
        {
            get => _fifthBColor;
            set => SetProperty(ref _fifthBColor, value);
        }
        private string _sixthBColor = "#FF00FF";
        public string SixthBColor
        {
            get => _sixthBColor;
            set => SetProperty(ref _sixthBColor, value);
        }
        private bool _isCheckBackgroundPicture;
        public bool IsCheckBackgroundPicture
        {
            get => _isCheckBackgroundPicture;
            set => SetProperty(ref _isCheckBackgroundPicture, value);
        }
        private bool _isCheckColor = true;
        public bool IsCheckColor
        {
            get => _isCheckColor;
            set => SetProperty(ref _isCheckColor, value);
        }
        private bool _isSupportColorfulTextStroke;
        public bool IsSupportColorfulTextStroke
        {
            get => _isSupportColorfulTextStroke;
            set => SetProperty(ref _isSupportColorfulTextStroke, value);
        }
        private bool _isCheckColorRegister;
        public bool IsCheckColorRegister
        {
            get => _isCheckColorRegister;
            set => SetProperty(ref _isCheckColorRegister, value);
        }
        private bool _isDisplayStyleScroll;
        public bool IsDisplayStyleScroll
        {
            get => _isDisplayStyleScroll;
            set => SetProperty(ref _isDisplayStyleScroll, value);
        }
        private bool _isDisplayStyleStatic;
        public bool IsDisplayStyleStatic
        {
            get => _isDisplayStyleStatic;
            set => SetProperty(ref _isDisplayStyleStatic, value);
        }
        
        private ObservableCollection<MemberValue> _scrollTypeList;
        public ObservableCollection<MemberValue> ScrollTypeList
        { 
            get=>_scrollTypeList;
            set=>SetProperty(ref _scrollTypeList,value);
        }
        private bool _isPixelSpeed;
        private bool _isLevelSpeed;
        /// <summary>
        /// Alignment saved when switching to scroll mode, so that switching back to static can
        /// restore it. An empty string means there is nothing to restore.
        /// </summary>
        private string staticVertical = "";
        /// <summary>
        /// YOffset captured on the switch to scroll and written back first when returning to
        /// static.
        /// </summary>
        private int staticOffset;
        /// <summary>
        /// YOffset captured together with staticVertical. It is written back after the alignment
        /// when returning to static.
        /// </summary>
        private int staticVerticalOffset;

        public bool IsPixelSpeed
        {
            get => _isPixelSpeed;
            set => SetProperty(ref _isPixelSpeed, value);
        }

        public bool IsLevelSpeed
        {
            get => _isLevelSpeed;
            set => SetProperty(ref _isLevelSpeed, value);
        }

        /// <summary>
        /// Copy of the manager's default font list, taken once in the constructor.
        /// </summary>
        private readonly List<TerminalFontInfo> _terminalDefaultFontInfoList;

        /// <summary>
        /// Reads the manager's shared list on every access. Adding or removing through it changes
        /// the list for every user of CustomFontManager.Instance.
        /// </summary>
        private List<TerminalFontInfo> FontList => CustomFontManager.Instance.AllFontList;

        private bool _isCheckSystem = true;
        
        public bool IsCheckSystem
        {
            get => _isCheckSystem;
            set => SetProperty(ref _isCheckSystem, value);
        }
        
        private bool _isCheckLocal;
        
        public bool IsCheckLocal
        {
            get => _isCheckLocal;
            set => SetProperty(ref _isCheckLocal, value);
        }

        private TerminalFontInfo _selectedFont;

        public TerminalFontInfo SelectedFont
        {
            get => _selectedFont;
            set => SetProperty(ref _selectedFont, value);
        }
        private TerminalFontInfo _selectedFontMenuItem;
        public TerminalFontInfo SelectedFontMenuItem
        {
            get => _selectedFontMenuItem;
            set
            {
                // SetSelectFont runs only when SetProperty reports a real change, so reselecting
                // the same font does nothing.
                if (SetProperty(ref _selectedFontMenuItem, value))
                {
                    SetSelectFont(_selectedFontMenuItem);
                }
            }
        }

        private bool _LineSpaceCheck;
        public bool LineSpaceCheck
        {
            get => _LineSpaceCheck;
            set => SetProperty(ref _LineSpaceCheck, value);
        }


        private MemberValue _moveTypeSelect;
        public MemberValue MoveTypeSelect {
            get => _moveTypeSelect;
            set => SetProperty(ref _moveTypeSelect, value);
        }

        private bool IsAutoFontSizeImpl(ColorfulTextMediaInfo textInfo)
        {
            // Automatic sizing is only recognised for single-line text whose container layout has
            // a height.
            if (SelectWidget?.singleLine != true)
                return false;
            if (SelectWidgetContainer?.Layout?.heightNum is not { })
                return false;
            var fontSize = GetFontSize(textInfo);
            // Example: a font size of 46 in a 64 high container gives 0.71875, which lies inside
            // the min and max bounds, so the result is true. A size of 20 gives 0.3125, so the
            // result is false.
            var ratio = (double)fontSize / SelectWidgetContainer.Layout.heightNum;
            return ratio >= AutoFontSizeScaleMin && ratio <= AutoFontSizeScaleMax;
        }

        private int GetFontSize(ColorfulTextMediaInfo textInfo)
        {
            // Falls back to DefaultFontSize when the text info, content, text property or font is
            // missing.
            return textInfo?.ContentInfo?.TextProperty?.Font is {} font ? font.Size : DefaultFontSize;
        }

        const int DefaultFontSize = 20;

        private void UpdateTextInfoAttr(WidgetData widgetData)
        {
            // Only ColorfulTextMediaInfo metadata is read. Anything else leaves IsAutoFontSize and
            // FontSize as they were.
            if (widgetData?.Metadata is ColorfulTextMediaInfo textInfo)
            {
                // With _isResetPropertity raised, the change handler neither recomputes the size
                // nor writes FontSize back into the font. Loading the stored values therefore
                // cannot overwrite them.
                _isResetPropertity = true;
                var isAutoSize = textInfo.IsAutoFontSize;
                IsAutoFontSize = isAutoSize;
                FontSize = GetFontSize(textInfo);
                
                _isResetPropertity = false;
            }
        }

        public override void OnSetDeviceModel(DeviceModel deviceModel)
        {
            // Stroke counts as supported only when every link in the config chain exists and the
            // flag is true. A missing link gives false.
            IsSupportColorfulTextStroke = deviceModel?.SFConfig?.ConfigInfo?.PlayManager?.ColorfulTextStroke == true;
        }
        protected override void OnSetWidgetData(WidgetData value)
        {
            // The widget's metadata is replaced with the typed ColorfulTextMediaInfo read from the
            // incoming data. Detaching from these same objects before attaching again below keeps
            // a handler from being registered twice when the same metadata is loaded again.
            SelectWidget.Metadata = value.GetMetadata<ColorfulTextMediaInfo>();
            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.
                PropertyChanged -= ContentInfo_PropertyChanged;
            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty.Font.
                PropertyChanged -= Font_PropertyChanged;
            // This view model's own change handler is detached too. The property setters during
            // loading therefore neither write into the metadata nor save.
            PropertyChanged -= ColorfulTextViewModel_PropertyChanged;
            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty.
                PropertyChanged -= TextProperty_PropertyChanged;
            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.ParagraphAttributes.
                PropertyChanged -= ParagraphAttributes_PropertyChanged;
            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.Offset.
                PropertyChanged -= Offset_PropertyChanged;
            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TwinkleAttributes.
                PropertyChanged -= TwinkleAttributes_PropertyChanged;
            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.ScrollAttributes.
                Effect.PropertyChanged -= ScrollAttributes_PropertyChanged;
            SelectWidget.PropertyChanged -= WidgetModel_PropertyChanged;
            _isLoadInfo = true;
            // Clears the alignment saved by a previous scroll switch, so it is never restored onto
            // a different widget.
            staticVertical = "";

            // Reads the auto size flag and font size first, while _isResetPropertity suppresses
            // their side effects.
            UpdateTextInfoAttr(SelectWidget);

            // The order matters. Font, style, speed, effect type, display type and move type are
            // each read from the metadata into panel properties, and initEffectType relies on the
            // type lists filled in the constructor.
            initFont();
            initFontStyle();
            initSpeed();
            initEffectType();
            InitContextType();
            initMoveType();
            // Loading ends before SetContentInfo, which then pushes offset, blink, scroll and text
            // settings to the preview in one pass.
            _isLoadInfo = false;
            SetContentInfo();
            
            if (SelectWidget.singleLine) {
                // The label is the localized type name followed by the 1-based position among
                // widgets of the same kind. For example, the second single-line colorful text gets
                // the single-line name followed by 2.
                WidgetOrderName = ResourceDictionaryManager.GetResource("Program_MediaType_SingleLineColorfulText") + GetWidgetIndex(true);
            }
            else
            {
                WidgetOrderName = ResourceDictionaryManager.GetResource("Program_MediaType_MultilineColorfulText") + GetWidgetIndex(false);
            }
            
            // Line spacing is offered only for multi-line text.
            if (!SelectWidget.singleLine)
            {
                LineSpaceCheck = true;
            }
            else
            {
                LineSpaceCheck = false;
            }
     


            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.
                PropertyChanged += ContentInfo_PropertyChanged;
            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty.Font.
                PropertyChanged += Font_PropertyChanged;
            // From here on, panel edits go back into the metadata and are saved.
            PropertyChanged += ColorfulTextViewModel_PropertyChanged;
            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty.
                PropertyChanged += TextProperty_PropertyChanged;
            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.ParagraphAttributes.
                PropertyChanged += ParagraphAttributes_PropertyChanged;
            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.Offset.
                PropertyChanged += Offset_PropertyChanged;
            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TwinkleAttributes.
                PropertyChanged += TwinkleAttributes_PropertyChanged;
            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.ScrollAttributes.
                Effect.PropertyChanged += ScrollAttributes_PropertyChanged;
            // Widget level changes, such as background colour or duration, reach the preview from
            // this point.
            SelectWidget.PropertyChanged += WidgetModel_PropertyChanged;
            //到此，初始化完成，开始监听属性的变化
        }

        public void OnContainerLayoutHeightPropertyChanged(int height)
        {
            // The explicit height skips the container lookup inside UpdateFontSize. The call still
            // does nothing while automatic sizing is off.
            UpdateFontSize(height);
        }

        private void UpdateFontSize(int height = -1)
        {
            var textInfo = SelectWidget?.GetMetadata<ColorfulTextMediaInfo>();
            // With automatic sizing off, the font size the user chose is left untouched.
            if (!IsAutoFontSize)
            {
	            NLogHelper.LogInfo("UpdateFontSize IsAutoFontSize false");
                return;
            }
            // A negative height, the default, means the height is read from the selected
            // container's layout. Without a container or text info it logs and returns.
            if (height < 0)
            {
                if (SelectWidgetContainer is not {  } || textInfo is not {  })
                {
	                NLogHelper.LogInfo($"UpdateFontSize  SelectWidgetContainer is {SelectWidgetContainer}, TextInfo is {textInfo}");
                    return;
                }
                height = (int)SelectWidgetContainer.Layout.heightNum;
            }

            // Example: a height of 64 gives 46. A height of 800 gives 576, which is clamped to
            // 512. The FontSize change then reaches the handler, which writes the size into the
            // font when not resetting.
            FontSize = Math.Min((int)(height * AutoFontSizeScale), MaxFontSize);

        }

        private int GetWidgetIndex(bool SingleLine)
        {
            // Returns 0 when the container, its widget list or the selection is missing. Callers
            // append that 0 to the label as it is.
            if (SelectWidgetContainer == null || SelectWidgetContainer.Contents == null || SelectWidgetContainer.Contents.Widgets == null || SelectWidget == null)
            {
                return 0;
            }
            // 获取所有类型相同的 Widget
            var filteredWidgets = SelectWidgetContainer.Contents.Widgets.Where(x => x.Type == SelectWidget.Type && x.singleLine == SingleLine);
            int index = 0;
            //根据 UUID 查找当前选中 Widget 的序号
            foreach (var widget in filteredWidgets)
            {
                // The counter is raised before the comparison, so the result is 1-based. For the
                // list A (single), B (multi), C (single, selected), the filter keeps A and C, and
                // the result is 2. If the selection is absent, the result is the number of
                // filtered widgets.
                index++;
                if (widget.Uuid == SelectWidget.Uuid)
                {
                    break;
                }
            }

            return index;
        }
        #region 选择字体
        public ICommand SelectFontCommand
        {
            // Each read of the property builds a new command object that can always execute.
            get => new DelegateCommand<object>(OnSelectFontCommand, (arg) => { return true; });
        }

        public void OnSelectFontCommand(object obj)
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Filter = $"(*.ttf)|*.ttf";
            if (openFileDialog.ShowDialog() == true)
            {
                string path = openFileDialog.FileName;
                // Registers the file with the system. A null result shows an error and leaves the
                // font list unchanged.
                var font = CustomFontManager.AddFontToSystem(path);
                if (font == null)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("FontAddFail"), ResultType.Error);
                    return;
                }
                // Fonts added this way are marked as local and deletable. Their FontFamily is
                // built from the file URI with a "./#" plus the family name fragment, so WPF can
                // resolve the family inside that file.
                var terminalFont = new TerminalFontInfo()
                {
                    FontFamilyName = font.Name,
                    FontDisplayName = font.Name,
                    FontPath = path,
                    IsLocalAdd = true,
                    IsCanDelete = true,
                    FontFamily = new System.Windows.Media.FontFamily(new Uri(path), $"./#{font.Name}")
                };
                // The font is added in three places: the shared list shown in the menu, the
                // manager's registry and the preview library. This keeps the menu, the saved data
                // and the preview in step.
                FontList.Add(terminalFont);
                CustomFontManager.Instance.AddFont(terminalFont.FontFamilyName, terminalFont.FontPath);
                RtPreviewDll.AddSystemFont(terminalFont.FontPath, terminalFont.FontFamilyName);
                // Selecting the new font sets SelectedFont and FontName. The change handler then
                // writes the family into the metadata and saves.
                SelectedFontMenuItem = terminalFont;
                SetSelectFont(terminalFont);
            }
        }


        #endregion

        #region 删除字体
        /// <summary>
        /// 删除字体
        /// </summary>
        public ICommand DeleteFontCommand
        {
            get => new DelegateCommand<object>(OnDeleteFontCommand, (arg) => { return true; });
        }

        /// <summary>
        /// 删除字体
        /// </summary>
        /// <param name="obj"></param>
        private void OnDeleteFontCommand(object obj)
        {
            // Only a TerminalFontInfo argument is handled. If the dialog's DataContext is not a
            // DialogBoxViewModel, no dialog is shown.
            if (obj is TerminalFontInfo fontInfo)
            {
                var dialog = new DialogWindow(true);
                if (dialog.DataContext is DialogBoxViewModel vm)
                {
                    vm.SetDialogType(DialogType.Warning);
                    vm.Content = string.Format(ResourceDictionaryManager.GetResource("Program_Font_DeleteTip1") ?? "");
                    vm.ContentTip = ResourceDictionaryManager.GetResource("Program_Font_DeleteTip2");
                    vm.TipsVisibility = Visibility.Visible;
                    // Runs only when the user confirms. The font leaves the manager and the shared
                    // list, but the current selection and the stored family name are not changed
                    // here.
                    vm.ConfirmCallback = () =>
                    {
                        CustomFontManager.Instance.RemoveFont(fontInfo.FontFamilyName);
                        FontList.Remove(fontInfo);
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_DeleteSuccess"), ResultType.Success);
                    };
                    dialog.ShowDialog();
                }
            }
        }
        #endregion

        private void ContentInfo_PropertyChanged(
            object sender, PropertyChangedEventArgs e)
        {

            // The preview is looked up again on each change, because the widget's preview can be
            // created or replaced after the panel has loaded.
            GetWidgetPreview();
            switch (e.PropertyName)
            {
                case "Content":
                    // For single-line text, "\r\n" pairs are removed before display, so "ab\r\ncd"
                    // is shown as "abcd". Multi-line text is passed through unchanged.
                    if (SelectWidget.singleLine)
                    {
                        _colorTextWidgetPreview?.SetText(((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.
                        Content.Replace("\r\n", string.Empty));
                    }
                    else
                    {
                        _colorTextWidgetPreview?.SetText(((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.
                        Content);
                    }
                    break;
                case "Type":
                    _colorTextWidgetPreview?.
                        SetDisplayType(((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.Type);
                    break;
                // Any other ContentInfo property leads to a full preview refresh through
                // SetContentInfo.
                default:
                    SetContentInfo();
                    break;
            }
            // Every ContentInfo change is saved, whichever branch ran.
            SaveWidgetData();
        }

        private void Offset_PropertyChanged(
            object sender, PropertyChangedEventArgs e)
        {
            // The value is read from the metadata rather than from the event, so a change to any
            // Offset property pushes the current YOffset.
            GetWidgetPreview();
            // Like the other handlers, this one skips the preview when none is found.
            _colorTextWidgetPreview?.SetYOffset(((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.Offset.YOffset);
            SaveWidgetData();
        }

        private void TwinkleAttributes_PropertyChanged(
            object sender, PropertyChangedEventArgs e)
        {
            // Any change on the twinkle attributes pushes only the Enable flag to the preview.
            GetWidgetPreview();
            _colorTextWidgetPreview?.SetBlink(((ColorfulTextMediaInfo)SelectWidget.Metadata)!.
                ContentInfo.TwinkleAttributes.Enable);
            SaveWidgetData();
        }

        private void ScrollAttributes_PropertyChanged(
            object sender, PropertyChangedEventArgs e)
        {
            // Any change on the scroll effect pushes the whole ScrollAttributes object, so speed,
            // move type and unit are refreshed together.
            GetWidgetPreview();
            _colorTextWidgetPreview?.SetScrollProprity(((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.
                ScrollAttributes);
            SaveWidgetData();
        }

        private void WidgetModel_PropertyChanged(object sender,
            PropertyChangedEventArgs e)
        {
            GetWidgetPreview();
            // Only BackgroundColor and Duration are forwarded to the preview, but every widget
            // property change is still saved below.
            switch (e.PropertyName)
            {
                case "BackgroundColor":
                    _colorTextWidgetPreview?.SetBackgroundColor(SelectWidget.BackgroundColor);
                    break;
                case "Duration":
                    _colorTextWidgetPreview?.SetWidgetDuration(SelectWidget.Duration);
                    break;
            }

            SaveWidgetData();
        }

        private void ParagraphAttributes_PropertyChanged(
            object sender, PropertyChangedEventArgs e)
        {
            GetWidgetPreview();
            switch (e.PropertyName)
            {
                case "VerticalAlignment":
                    _colorTextWidgetPreview?.
                            SetVerticalAlignment(((ColorfulTextMediaInfo)SelectWidget.Metadata)!.
                                ContentInfo.ParagraphAttributes.VerticalAlignment);
                    break;
                case "HorizontalAlignment":
                    _colorTextWidgetPreview?.
                            SetHorizontalAlignment(((ColorfulTextMediaInfo)SelectWidget.Metadata)!.
                                ContentInfo.ParagraphAttributes.HorizontalAlignment);
                    
                    break;
                case "LineSpacing":
                    // Line spacing is passed through an int cast before it reaches the preview.
                    _colorTextWidgetPreview?.
                            SetLineSpacing((int)((ColorfulTextMediaInfo)SelectWidget.Metadata)!.
                                ContentInfo.ParagraphAttributes.LineSpacing);
                    break;
            }
            SaveWidgetData();
        }

        private void Font_PropertyChanged(
            object sender, PropertyChangedEventArgs e)
        {
            GetWidgetPreview();
            // Any font change, such as family, size, style or underline, pushes the whole
            // TextProperty, not just the field that changed.
            _colorTextWidgetPreview?.SetFontProperty(((ColorfulTextMediaInfo)SelectWidget.Metadata)!.
                ContentInfo.TextProperty);
            SaveWidgetData();
        }

        private void SetContentInfo()
        {
            // Full preview refresh without a save. It is used right after loading and for
            // ContentInfo properties that have no specific branch.
            GetWidgetPreview();
            _colorTextWidgetPreview?.SetYOffset(((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.Offset.YOffset);
            _colorTextWidgetPreview?.SetBlink(((ColorfulTextMediaInfo)SelectWidget.Metadata)!.
                ContentInfo.TwinkleAttributes.Enable);
            _colorTextWidgetPreview?.SetScrollProprity(((ColorfulTextMediaInfo)SelectWidget.Metadata)!.
                ContentInfo.ScrollAttributes);
            _colorTextWidgetPreview?.SetTextProprity(((ColorfulTextMediaInfo)SelectWidget.Metadata)!.
                ContentInfo.TextProperty);
        }

        #region 单行对齐按钮
        public ICommand StatusTip
        {
            get => new DelegateCommand<object>(OnStatusTip, (res) => { return true; });
        }

        private void OnStatusTip(object obj)
        {
            // Only an explicit false clears the flag. A null IsChecked counts as checked.
            if (((BulletCheckBox)obj).IsChecked == false)
            {
                IsCheckColorRegister = false;
            }
            else
            {
                IsCheckColorRegister = true;
            }
        }
        #endregion


        #region 更新显示方式
        public ICommand SwichRadioButton
        {
            get => new DelegateCommand<object>(OnSwichRadioButton, (arg) => { return true; });
        }

        public void OnSwichRadioButton(object obj)
        {
            if (obj != null)
            {
                // The parameter may be any value Convert.ToInt16 accepts, such as "0" or "1". Any
                // other number leaves everything unchanged.
                var num = Convert.ToInt16(obj);
                switch (num)
                {
                    case 0:
                        IsDisplayStyleScroll = false;
                        IsDisplayStyleStatic = true;
                        // Runs only after an earlier switch to scroll captured a value. The offset
                        // is restored before Type changes, so the preview receives the static type
                        // with the old offset already in place.
                        if (!string.IsNullOrEmpty(staticVertical))
                        {
                            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.Offset.YOffset = staticOffset;
                        }
                        ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.Type = "STATIC";
                        // Restores the alignment and offset saved on the switch to scroll, then
                        // clears the saved alignment so the restore happens once. Example: static,
                        // BOTTOM, offset 5, then scroll gives CENTER and 0, and back to static
                        // gives BOTTOM and 5.
                        if (!string.IsNullOrEmpty(staticVertical))
                        {
                            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.ParagraphAttributes.VerticalAlignment = staticVertical;
                            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.Offset.YOffset = staticVerticalOffset;
                            staticVertical = "";
                        }
                        break;
                    case 1:
                        IsDisplayStyleScroll = true;
                        IsDisplayStyleStatic = false;
                        ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.Type = "SCROLL";
                        // The current offset and alignment are kept before scroll mode forces
                        // CENTER and a YOffset of 0.
                        staticOffset = ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.Offset.YOffset;
                        staticVertical = ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.ParagraphAttributes.VerticalAlignment;

                        staticVerticalOffset = ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.Offset.YOffset;

                        ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.ParagraphAttributes.VerticalAlignment = "CENTER";

                        ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.Offset.YOffset = 0;
                        // Picks the entry matching the stored MoveType. With no match, an empty
                        // MemberValue is used. Its null Svalue makes the change handler parse
                        // MARQUEE_RIGHT into the metadata.
                        var scrollModel = ScrollTypeList.FirstOrDefault(x => x.Svalue == ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.ScrollAttributes.Effect.MoveType.ToString()) ?? new();
                            MoveTypeSelect = scrollModel;
                        break;
                }
            }
        }
        public ICommand CheckSpeedButton
        {
            get => new DelegateCommand<object>(OnCheckSpeedButton, (arg) => { return true; });
        }

        public void OnCheckSpeedButton(object obj)
        {
            if (obj != null)
            {
                // 0 selects level speed and 1 selects pixel speed. Both store into the single
                // Speed field, and SpeedByPixelEnable records which unit that number is in.
                var num = Convert.ToInt16(obj);
                switch (num)
                {
                    case 0:
                        IsPixelSpeed = false;
                        IsLevelSpeed = true;
                        ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.
                            ContentInfo.ScrollAttributes.Effect.Speed = SpeedLevel;
                        ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.
                            ContentInfo.ScrollAttributes.Effect.SpeedByPixelEnable = false;
                        // The preview is told the unit together with the value, because one number
                        // means either a level or pixels per step.
                        _colorTextWidgetPreview?.SetScrollSpeed(false, SpeedLevel);

                        break;
                    case 1:
                        IsPixelSpeed = true;
                        IsLevelSpeed = false;
                        ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.
                            ContentInfo.ScrollAttributes.Effect.Speed = SpeedPx;
                        ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.
                            ContentInfo.ScrollAttributes.Effect.SpeedByPixelEnable = true;
                        _colorTextWidgetPreview?.SetScrollSpeed(true, SpeedPx);

                        break;
                }
            }
        }
        #endregion

        #region 选择背景图片
        public ICommand SelectPictureCommand
        {
            get => new DelegateCommand<object>(OnSelectPictureCommand, arg => true);
        }

        private void OnSelectPictureCommand(object obj)
        {
            // Without a selected widget nothing happens, not even the dialog.
            if (SelectWidget == null) return;

            var dialog = new CommonOpenFileDialog
            {
                Title = ResourceDictionaryManager.GetResource("Open"),
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                AllowNonFileSystemItems = false,
                IsFolderPicker = false,
                Multiselect = false,
            };
            dialog.Filters.Add(new CommonFileDialogFilter("media", "*.jpg;*.png"));
            if (dialog.ShowDialog() != CommonFileDialogResult.Ok)
                return;
            var selectedFilePath = dialog.FileName;
            // An empty or missing file is logged, and the texture paths are left as they were.
            if (string.IsNullOrEmpty(selectedFilePath) || !File.Exists(selectedFilePath))
            {
                NLogHelper.LogError("selectedFilePath unvalid");
                return;
            }

            var textInfo = SelectWidget.GetMetadata<ColorfulTextMediaInfo>();
            if (textInfo is not null)
            {
                // The same path goes into both texture fields, and the preview's effect settings
                // are refreshed at once.
                textInfo.ContentInfo.TextProperty.EffectTypeInfo.UserTexturePath = selectedFilePath;
                textInfo.ContentInfo.TextProperty.EffectTypeInfo.TempTexturePath = selectedFilePath;
                _colorTextWidgetPreview?.SetEffectProprity(textInfo.ContentInfo.TextProperty.EffectTypeInfo);
            }
            // The widget is saved even when its metadata is not ColorfulTextMediaInfo.
            SaveWidgetData();
        }
        #endregion

        #region 水平对齐command
        private ICommand _horizontalAlimentCommand;

        /// <summary>
        /// 水平对齐Command
        /// </summary>
        public ICommand HorizontalAlimentCommand =>
            _horizontalAlimentCommand ?? (_horizontalAlimentCommand = new DelegateCommand<object>(OnHorizontalAlimentAction));

        /// <summary>
        /// Only a string parameter is used. It becomes HorizontalAliment, which the change handler
        /// writes into ParagraphAttributes, and the paragraph handler then updates the preview.
        /// </summary>
        private void OnHorizontalAlimentAction(object obj)
        {
            if (obj is string param)
            {
                HorizontalAliment = param;
            }
        }

        #endregion

        #region 垂直居中command

        private ICommand _verticalAlimentCommand;


        /// <summary>
        /// 垂直对齐Command
        /// </summary>
        public ICommand VerticalAlimentCommand => _verticalAlimentCommand ?? (_verticalAlimentCommand = new DelegateCommand<object>(OnVerticalAlimentAction));

        /// <summary>
        /// Same path as the horizontal command: the value reaches VerticalAlignment in the metadata
        /// through the change handler.
        /// </summary>
        private void OnVerticalAlimentAction(object obj)
        {
            if (obj is string param)
            {
                VerticalAliment = param;
            }
        }
        #endregion

        /// <summary>
        /// Raised only inside UpdateTextInfoAttr, while the stored auto size flag and size are
        /// copied into the panel.
        /// </summary>
        private bool _isResetPropertity = false;

        /// <summary>
        /// Maps UI properties to the metadata and then saves. Branches guarded by _isLoadInfo only
        /// refresh the UI during a load. The cases that return early skip the save.
        /// </summary>
        private void ColorfulTextViewModel_PropertyChanged(object sender,
            PropertyChangedEventArgs e)
        {
            // Some branches push to the preview directly, so the cached preview is refreshed
            // first.
            GetWidgetPreview();
            switch (e.PropertyName)
            {
                case "SelectedFont":
                    // A null selection returns before the save. Otherwise the family list is
                    // replaced with a new list holding only that name.
                    if (SelectedFont == null) return;
                    ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty.Font.
                        Family = new ObservableCollection<string> { SelectedFont.FontFamilyName };
                    break;
                case "MoveTypeSelect":
                        if (MoveTypeSelect is null)
                        {
                            return;
                        }
                        
                        ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.ScrollAttributes.Effect.MoveType = (MoveType)Enum.Parse(typeof(MoveType), MoveTypeSelect?.Svalue ?? MoveType.MARQUEE_RIGHT.ToString());
                    break;
                case "FontName":
                    if (!_isLoadInfo) {
                        SetFontFamily();
                    }
                    break;
                case "IsAutoFontSize":
                    // When the user turns automatic sizing on, the size is recomputed from the
                    // container height. When it is turned off, UpdateFontSize returns at once and
                    // the current size is kept. The flag is stored in either case.
                    if (!_isResetPropertity)
                    {
                        UpdateFontSize();

                    }
                    ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.IsAutoFontSize = IsAutoFontSize;
                    break;
                case "FontSize":
                    // Skipped while loading, so copying the stored size into the panel does not
                    // write it back.
                    if (!_isResetPropertity)
                    {
                        ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.
                            TextProperty.Font.Size = FontSize;
                    }

                    break;
                case "ItalicFS":
                case "BoldFS":
                    if (!_isLoadInfo) {
                        SetFontStyle();
                    }
                    break;
                case "UnderlineFS":
                    if (!_isLoadInfo) {
                        ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty.Font.
                            IsUnderline = UnderlineFS;
                    }
                    break;
                case "TextEffectEnable":
                    // The options area height follows the flag even while loading. Only the
                    // metadata changes below wait for the load to finish.
                    TextEffectHeight = TextEffectEnable ? 92 : 0;
                    if (!_isLoadInfo) {
                        // Turning effects off clears both stroke and shadow. Turning them on
                        // always starts with the shadow effect.
                        if (!TextEffectEnable) {
                            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty!.
                                StrokeEnable = ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty!.
                                    ShadowEnable = false;
                        }
                        else {
                            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty!.
                                ShadowEnable = true;
                            // Setting TextEffectType here re-enters this handler through its
                            // TextEffectType branch, which sets shadow on, stroke off and copies
                            // the shadow colour, and then saves.
                            TextEffectType = TextEffectTypeList.FirstOrDefault(x => x.Svalue == "Suspension");
                            TextEffectForColor = ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty!.
                                ShadowColor;
                            SuspensionVisible = Visibility.Visible;
                            StrokeVisible = Visibility.Hidden;
                        }
                    }

                    break;
                case "TextEffectType":
                    if (!_isLoadInfo) {
                        // "Suspension" selects the shadow effect. Any other type selects stroke.
                        // The two are exclusive, so exactly one enable flag ends up true, and the
                        // shared colour box shows that effect's colour.
                        SuspensionVisible = TextEffectType.Svalue == "Suspension"
                            ? Visibility.Visible
                            : Visibility.Hidden;
                        StrokeVisible = SuspensionVisible == Visibility.Hidden
                            ? Visibility.Visible
                            : Visibility.Hidden;
                        ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty!.
                                ShadowEnable = SuspensionVisible != Visibility.Hidden;
                        ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty!.
                            StrokeEnable = SuspensionVisible == Visibility.Hidden;
                        if (((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty!.
                            ShadowEnable) {
                            TextEffectForColor = ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty!.
                                ShadowColor;
                        }

                        if (((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty!.
                            StrokeEnable) {
                            TextEffectForColor = ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty!.
                                StrokeColor;
                        }
                    }

                    break;
                case "TextEffectForColor":
                    if (!_isLoadInfo) {
                        // The single colour box feeds whichever effect is enabled. If both flags
                        // are set, both colours receive the value.
                        if (((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty!.
                            StrokeEnable) {
                            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty!.
                                StrokeColor = TextEffectForColor;
                        }

                        if (((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty!.
                            ShadowEnable) {
                            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty!.
                                ShadowColor = TextEffectForColor;
                        }
                    }

                    break;
                case "ColorfulTextType":
                    if (!_isLoadInfo)
                    {
                        // Outside loading, this writes the effect type and rebuilds the colour
                        // list. During loading, only the visibilities are set.
                        FlushUIAndSetColorList();
                    }
                    _colorTextWidgetPreview?.SetColorfulEnable(((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.
                         TextProperty.ColorfulEnable);
                    // The effect settings are pushed only when colorful text is enabled in the
                    // metadata.
                    if (((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.
                        TextProperty.ColorfulEnable)
                    {
                        _colorTextWidgetPreview?.SetEffectProprity(((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.
                        TextProperty.EffectTypeInfo);
                    }
                    break;
                // The speed is written and pushed with its unit, and the pixel flag is left as
                // OnCheckSpeedButton set it.
                case "SpeedLevel":
                    ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.
                        ContentInfo.ScrollAttributes.Effect.Speed = SpeedLevel;
                    _colorTextWidgetPreview?.SetScrollSpeed(false, SpeedLevel);
                    break;
                case "SpeedPx":
                    ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.
                        ContentInfo.ScrollAttributes.Effect.Speed = SpeedPx;
                    _colorTextWidgetPreview?.SetScrollSpeed(true, SpeedPx);
                    break;
                case "SecondBColor":
                case "FirstBColor":
                case "ForthBColor":
                case "ThirdBColor":
                case "FifthBColor":
                case "SixthBColor":
                    // Any colour slot edit rebuilds the whole ColorList from the slots that the
                    // current type shows.
                    if (!_isLoadInfo)
                    {
                        FlushUIAndSetColorList();
                    }
                    _colorTextWidgetPreview?.SetColorfulEnable(true);

                    _colorTextWidgetPreview?.SetEffectProprity(((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.
                        TextProperty.EffectTypeInfo);
                    break;

                case "VerticalAliment":
                    ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.
                        ParagraphAttributes.VerticalAlignment = VerticalAliment;
                    break;
                case "HorizontalAliment":
                    ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.
                        ParagraphAttributes.HorizontalAlignment = HorizontalAliment;
                    break;
                case "SelectWidget":
                case "SelectWidgetContainer":
                // IsSupportColorfulTextStroke is set by OnSetDeviceModel, and the two selection
                // names are not text settings. None of the three touches the metadata.
                case "IsSupportColorfulTextStroke":
                    return;

            }
            // Any property not matched above also reaches this save, including the visibility
            // flags and TextEffectHeight.
            SaveWidgetData();
        }

        private void SetFontFamily()
        {
            // while FontName is same, no property changed raised, when font list changed later.
            // so SetFontFamily not work if only remove with check
            ((ColorfulTextMediaInfo)SelectWidget.Metadata).ContentInfo.TextProperty.Font.
                Family.Clear();
            ((ColorfulTextMediaInfo)SelectWidget.Metadata).ContentInfo.TextProperty.Font.
                Family = new ObservableCollection<string> { FontName };
            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.FontFamily = new FontFamily(FontName);
        }

        /// <summary>
        /// Bold and italic map to one style value. Both give BoldItalic, and neither gives NORMAL.
        /// </summary>
        private void SetFontStyle()
        {
            // Underline is kept out of this value. The UnderlineFS branch writes it separately.
            CustomFontStyle fontStyle = CustomFontStyle.NORMAL;
            if (BoldFS)
            {
                fontStyle = CustomFontStyle.BOLD;
                if (ItalicFS) {
                    fontStyle = CustomFontStyle.BOLD_ITALIC;
                }
            }
            else if (ItalicFS)
            {
                fontStyle = CustomFontStyle.ITALIC;
            }

            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty.Font.
                Style = fontStyle;
        }

        private void FlushUIAndSetColorList()
        {
            // Svalue must name a ColorfulTextEffectType, or Enum.Parse throws. "TEXTURE" from
            // SwitchTextStyleBackground is parsed the same way.
            if (!_isLoadInfo && ColorfulTextType != null)
            {
                ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty.EffectTypeInfo.EffectType = (ColorfulTextEffectType)Enum.Parse(typeof(ColorfulTextEffectType), ColorfulTextType.Svalue);
            }
            if (ColorfulTextType != null)
            {
                // Fade in and fade out hides both the hollow and the gradient controls. Outside
                // loading, the existing list is cleared in place and refilled with three fixed
                // colour strings.
                if (ColorfulTextType.Svalue == "FADE_IN_FADE_OUT")
                {
                    HollowVisible = Visibility.Hidden;
                    GradientVisible = Visibility.Hidden;
                    if (!_isLoadInfo)
                    {
                        ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty.EffectTypeInfo.ColorList.Clear();
                        ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty.EffectTypeInfo.ColorList.Add("#000000");
                        ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty.EffectTypeInfo.ColorList.Add("#FFFFFF");
                        ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty.EffectTypeInfo.ColorList.Add("#000000");
                    }
                }
                else
                {
                    // Mvalue sets how many colour slots are shown and stored: 0 gives two, 1
                    // three, 2 four, 3 five, and any other value six. Example: Mvalue 2 stores
                    // {First, Second, Third, Forth} and hides the fifth and sixth slots.
                    if (ColorfulTextType.Mvalue == 0)
                    {
                        HollowVisible = Visibility.Hidden;
                        GradientVisible = Visibility.Visible;
                        ThirdColorVisible = Visibility.Hidden;
                        ForthColorVisible = Visibility.Hidden;
                        FifthColorVisible = Visibility.Hidden;
                        SixthColorVisible = Visibility.Hidden;
                        if (!_isLoadInfo)
                        {
                            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty.EffectTypeInfo.ColorList.Clear();
                            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty.EffectTypeInfo.ColorList = new List<string>() { FirstBColor, SecondBColor };
                        }
                    }
                    else if (ColorfulTextType.Mvalue == 1)
                    {
                        HollowVisible = Visibility.Hidden;
                        GradientVisible = Visibility.Visible;
                        ThirdColorVisible = Visibility.Visible;
                        ForthColorVisible = Visibility.Hidden;
                        FifthColorVisible = Visibility.Hidden;
                        SixthColorVisible = Visibility.Hidden;
                        if (!_isLoadInfo)
                        {
                            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty.EffectTypeInfo.ColorList.Clear();
                            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty.EffectTypeInfo.ColorList = new List<string>() { FirstBColor, SecondBColor, ThirdBColor };
                        }
                    }
                    else if (ColorfulTextType.Mvalue == 2)
                    {
                        HollowVisible = Visibility.Hidden;
                        GradientVisible = Visibility.Visible;
                        ThirdColorVisible = Visibility.Visible;
                        ForthColorVisible = Visibility.Visible;
                        FifthColorVisible = Visibility.Hidden;
                        SixthColorVisible = Visibility.Hidden;
                        if (!_isLoadInfo)
                        {
                            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty.EffectTypeInfo.ColorList.Clear();
                            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty.EffectTypeInfo.ColorList = new List<string>() { FirstBColor, SecondBColor, ThirdBColor, ForthBColor };
                        }
                    }
                    else if (ColorfulTextType.Mvalue == 3)
                    {
                        HollowVisible = Visibility.Hidden;
                        GradientVisible = Visibility.Visible;
                        ThirdColorVisible = Visibility.Visible;
                        ForthColorVisible = Visibility.Visible;
                        FifthColorVisible = Visibility.Visible;
                        SixthColorVisible = Visibility.Hidden;
                        if (!_isLoadInfo)
                        {
                            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty.EffectTypeInfo.ColorList.Clear();
                            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty.EffectTypeInfo.ColorList = new List<string>() { FirstBColor, SecondBColor, ThirdBColor, ForthBColor, FifthBColor };
                        }
                    }
                    else
                    {
                        HollowVisible = Visibility.Hidden;
                        GradientVisible = Visibility.Visible;
                        ThirdColorVisible = Visibility.Visible;
                        ForthColorVisible = Visibility.Visible;
                        FifthColorVisible = Visibility.Visible;
                        SixthColorVisible = Visibility.Visible;
                        if (!_isLoadInfo)
                        {
                            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty.EffectTypeInfo.ColorList.Clear();
                            ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.TextProperty.EffectTypeInfo.ColorList = new List<string>() {
                            FirstBColor, SecondBColor, ThirdBColor, ForthBColor, FifthBColor,SixthBColor };
                        }
                    }

                }
            }
        }

        public ColorTextPropertyControlViewModel()
        {
            // The language change subscription is made here, so LangChanged can run before any
            // widget is loaded.
            Config.CommonAppConfig.AppLanguageChanged += LangChanged;
            // Starts in loading mode. Change handlers therefore treat everything before the first
            // OnSetWidgetData as a load.
            _isLoadInfo = true;
            // The type lists are filled once here. The init methods and FlushUIAndSetColorList
            // select from them by Svalue and Mvalue.
            TextEffectTypeList = MemberValue.GetTextEffectType();
            ColorfulTextTypeList = MemberValue.GetColorfulTextType();
            ScrollSpeedTypeList = MemberValue.GetScrollSpeedTypeList();
            ScrollTypeList=MemberValue.GetColorTextScrollType();
            _lastSelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            _terminalDefaultFontInfoList = CustomFontManager.Instance.DefaultFontInfoList;
        }

        private void LangChanged(object sender, Config.LanguageType e)
        {
            try {
                NLogHelper.LogDebug($"ColorTextPropertyControlViewModel LangChanged {e}");
                // Display text is updated on the existing members. The raised notifications make
                // bound controls read them again.
                MemberValue.UpdateMember(ColorfulTextTypeList.ToList());

                RaisePropertyChanged("ColorfulTextTypeList");
                // If the change handler is attached, this notification also reaches its
                // ColorfulTextType branch, which rebuilds the colour list and saves. The
                // MoveTypeSelect notification below parses the move type again in the same way.
                RaisePropertyChanged("ColorfulTextType");
                MemberValue.UpdateMember(ScrollTypeList.ToList());
                RaisePropertyChanged("ScrollTypeList");
                RaisePropertyChanged("MoveTypeSelect");
            }
            catch (Exception ex) {
                // Failures are logged and not rethrown, so a language switch cannot stop the
                // application here.
                NLogHelper.LogError("多语言异常", ex);
            }
        }

        private void GetWidgetPreview()
        {
            // Looks up by the widget Uuid as a string. A null result leaves the earlier cached
            // preview in place, and a preview of another type sets the cache to null.
            var widgetBase = PreviewManager.Instance.GetWidgetPreview(SelectWidget?.Uuid.ToString());

            if (widgetBase != null)
                _colorTextWidgetPreview = widgetBase as ColorTextWidgetPreview;
        }
        public ICommand Loaded => new DelegateCommand<object>(OnLoaded, arg => true);

        private void OnLoaded(object obj)
        {
            var widget = SelectWidget;
        }

        private void TextProperty_PropertyChanged(
            object sender, PropertyChangedEventArgs e)
        {
            GetWidgetPreview();
            // Any TextProperty change pushes the whole text property set to the preview.
            _colorTextWidgetPreview?.SetTextProprity(((ColorfulTextMediaInfo)SelectWidget.Metadata)!.
                ContentInfo.TextProperty);
            SaveWidgetData();
        }

        public void SwitchTextStyleColor()
        {
            // Picks the first colorful type, which sends the change handler through
            // FlushUIAndSetColorList to write the effect type and colours.
            ColorfulTextType = ColorfulTextTypeList[0];
        }
        public void SwitchTextStyleBackground() {
            if (SelectWidget is null) {
                return;
            }

            // The texture member is built here rather than taken from ColorfulTextTypeList. Its
            // Svalue "TEXTURE" is what FlushUIAndSetColorList parses into the effect type.
            ColorfulTextType = new MemberValue {
                Member = ResourceDictionaryManager.GetResource("Hollow"),
                Svalue = "TEXTURE",
            };
        }

        private void initFont()
        {
            if (SelectWidget != null)
            {
                
                
                // Matches the first stored family name, or the default name when the stored family
                // list is empty, against the shared font list.
                SelectedFontMenuItem = FontList.FirstOrDefault(x =>
                           x.FontFamilyName == (((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.
                               TextProperty.Font.Family.Count > 0
                               ? ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.
                                   TextProperty.Font.Family[0]
                               : CustomFontManager.DefaultFontName));
                // A known font sets the system flags. Otherwise the first listed font is selected
                // and the local flags are set. With an empty list the selection becomes null, and
                // FontName keeps its previous value.
                if (SelectedFontMenuItem != null)
                {
                    IsCheckSystem = true;
                    IsCheckLocal = false;
                    SetSelectFont(SelectedFontMenuItem);
                }
                else
                {
                    SelectedFontMenuItem = FontList.FirstOrDefault();
                    IsCheckSystem = false;
                    IsCheckLocal = true;
                    SetSelectFont(SelectedFontMenuItem);
                }

                // The combined style value is split back into the two check boxes, and any
                // unlisted style clears both.
                switch (((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.
                            TextProperty.Font.Style)
                {
                    case CustomFontStyle.BOLD:
                        BoldFS = true;
                        ItalicFS = false;
                        break;
                    case CustomFontStyle.ITALIC:
                        BoldFS = false;
                        ItalicFS = true;
                        break;
                    case CustomFontStyle.BOLD_ITALIC:
                        BoldFS = true;
                        ItalicFS = true;
                        break;
                    default:
                        BoldFS = false;
                        ItalicFS = false;
                        break;
                }

                UnderlineFS = ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.
                    TextProperty.Font.IsUnderline;
            }
        }

        private void SetSelectFont(TerminalFontInfo item)
        {
            SelectedFont = item;
            // A null item clears SelectedFont but leaves FontName unchanged.
            if (SelectedFont != null)
            {
                FontName = SelectedFont.FontFamilyName;
            }
        }

        private void initFontStyle()
        {
            if (SelectWidget != null)
            {
                // Effects count as on when either shadow or stroke is enabled.
                TextEffectEnable = ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.
                                            ContentInfo.TextProperty!.ShadowEnable ||
                                            (((ColorfulTextMediaInfo)SelectWidget.Metadata)!.
                                            ContentInfo.TextProperty!.StrokeEnable);
                if (((ColorfulTextMediaInfo)SelectWidget.Metadata)!.
                                            ContentInfo.TextProperty!.ShadowEnable)
                {
                    SuspensionVisible = Visibility.Visible;
                    StrokeVisible = Visibility.Hidden;
                    TextEffectType = TextEffectTypeList.
                        FirstOrDefault(x => x.Svalue == "Suspension");
                    TextEffectForColor = ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.
                                            ContentInfo.TextProperty!.ShadowColor;
                }

                // This check runs after the shadow check, so when both are enabled the stroke
                // type, colour and visibility win.
                if (((ColorfulTextMediaInfo)SelectWidget.Metadata)!.
                                            ContentInfo.TextProperty!.StrokeEnable)
                {
                    SuspensionVisible = Visibility.Hidden;
                    StrokeVisible = Visibility.Visible;
                    TextEffectType = TextEffectTypeList.
                        FirstOrDefault(x => x.Svalue == "Stroke");
                    TextEffectForColor = ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.
                                            ContentInfo.TextProperty!.StrokeColor;
                }
            }
        }

        private void initSpeed()
        {
            if (SelectWidget != null)
            {
                // The single Speed value is read as pixels or as a level according to
                // SpeedByPixelEnable. The other mode's field keeps whatever value it held before.
                if (((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.
                    ScrollAttributes.Effect.SpeedByPixelEnable)
                {
                    
                    IsPixelSpeed = true;
                    IsLevelSpeed = false;
                    SpeedPx = ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.
                        ScrollAttributes.Effect.Speed;
                }
                else
                {
                    IsLevelSpeed = true;
                    IsPixelSpeed = false;
                    SpeedLevel = ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.
                        ScrollAttributes.Effect.Speed;
                }
            }
        }

        private void initEffectType()
        {
            if (SelectWidget?.Metadata is null)
            {
	            NLogHelper.LogInfo(" initEffectType SelectWidget is null  ");
                return;
            }
            ColorfulTextEffectType effectType = ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.
                ContentInfo.TextProperty!.EffectTypeInfo.EffectType;
            // Texture mode uses a member built on the spot and switches the panel to background
            // picture mode. Every other effect is looked up by name, falling back to the first
            // list entry.
            if (effectType == ColorfulTextEffectType.TEXTURE)
            {
                ColorfulTextType = new MemberValue {
                    Member = ResourceDictionaryManager.GetResource("Hollow"),
                    Svalue = "TEXTURE",
                };
                IsCheckColor = false;
                IsCheckBackgroundPicture = true;
            }
            else
            {
                ColorfulTextType = ColorfulTextTypeList.FirstOrDefault(x => x.Svalue == ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.
                ContentInfo.TextProperty!.EffectTypeInfo.EffectType.ToString()) ?? ColorfulTextTypeList[0];
                IsCheckColor = true;
                IsCheckBackgroundPicture = false;
            }

            var colorList = ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.
                TextProperty!.EffectTypeInfo.ColorList;
            // modelList holds only the members of this effect type, so the Mvalue choices below
            // pick a variant of the same effect.
            var modelList = ColorfulTextTypeList.
                Where(x => x.Svalue == effectType.ToString()).ToList();
            switch (effectType)
            {
                case ColorfulTextEffectType.FADE_IN_FADE_OUT:
                    ColorfulTextType =
                        modelList.FirstOrDefault(x => x.Svalue == "FADE_IN_FADE_OUT");
                    break;
                case ColorfulTextEffectType.GRADIENT_HORIZONTAL:
                    // Colour counts 2 to 6 map to Mvalue 0 to 4, filling the slots from the list
                    // and the remaining slots with default hex strings. Example: three colours
                    // fill slots one to three and select Mvalue 1. Any other count resets all six
                    // slots and selects Mvalue 4.
                    switch (colorList.Count())
                    {
                        case 2:
                            FirstBColor = colorList[0];
                            SecondBColor = colorList[1];
                            ThirdBColor = "#00FF00";
                            ForthBColor = "#FFFF00";
                            FifthBColor = "#0000FF";
                            SixthBColor = "#FF00FF";
                            ColorfulTextType = modelList.FirstOrDefault(x => x.Mvalue == 0);
                            
                            break;
                        case 3:
                            FirstBColor = colorList[0];
                            SecondBColor = colorList[1];
                            ThirdBColor = colorList[2];
                            ForthBColor = "#FFFF00";
                            FifthBColor = "#0000FF";
                            SixthBColor = "#FF00FF";
                            ColorfulTextType = modelList.FirstOrDefault(x => x.Mvalue == 1);
                            
                            break;
                        case 4:
                            FirstBColor = colorList[0];
                            SecondBColor = colorList[1];
                            ThirdBColor = colorList[2];
                            ForthBColor = colorList[3];
                            FifthBColor = "#0000FF";
                            SixthBColor = "#FF00FF";
                            ColorfulTextType = modelList.FirstOrDefault(x => x.Mvalue == 2);
                            
                            break;
                        case 5:
                            FirstBColor = colorList[0];
                            SecondBColor = colorList[1];
                            ThirdBColor = colorList[2];
                            ForthBColor = colorList[3];
                            FifthBColor = colorList[4];
                            SixthBColor = "#FF00FF";
                            ColorfulTextType = modelList.FirstOrDefault(x => x.Mvalue == 3);
                            
                            break;
                        case 6:
                            FirstBColor = colorList[0];
                            SecondBColor = colorList[1];
                            ThirdBColor = colorList[2];
                            ForthBColor = colorList[3];
                            FifthBColor = colorList[4];
                            SixthBColor = colorList[5];
                            ColorfulTextType = modelList.FirstOrDefault(x => x.Mvalue == 4);
                            
                            break;
                        default:
                            FirstBColor = "#FF0000";
                            SecondBColor = "#00FFFF";
                            ThirdBColor = "#00FF00";
                            ForthBColor = "#FFFF00";
                            FifthBColor = "#0000FF";
                            SixthBColor = "#FF00FF";
                            ColorfulTextType = modelList.FirstOrDefault(x => x.Mvalue == 4);
                            
                            break;

                    }
                    break;

                case ColorfulTextEffectType.GRADIENT_VERTICAL:
                    // Same mapping as the horizontal gradient: count minus two gives the Mvalue,
                    // and unexpected counts reset the six defaults and select Mvalue 4.
                    switch (colorList.Count())
                    {
                        case 2:
                            FirstBColor = colorList[0];
                            SecondBColor = colorList[1];
                            ThirdBColor = "#00FF00";
                            ForthBColor = "#FFFF00";
                            FifthBColor = "#0000FF";
                            SixthBColor = "#FF00FF";
                            ColorfulTextType = modelList.FirstOrDefault(x => x.Mvalue == 0);
                            
                            break;
                        case 3:
                            FirstBColor = colorList[0];
                            SecondBColor = colorList[1];
                            ThirdBColor = colorList[2];
                            ForthBColor = "#FFFF00";
                            FifthBColor = "#0000FF";
                            SixthBColor = "#FF00FF";
                            ColorfulTextType = modelList.FirstOrDefault(x => x.Mvalue == 1);
                            
                            break;
                        case 4:
                            FirstBColor = colorList[0];
                            SecondBColor = colorList[1];
                            ThirdBColor = colorList[2];
                            ForthBColor = colorList[3];
                            FifthBColor = "#0000FF";
                            SixthBColor = "#FF00FF";
                            ColorfulTextType = modelList.FirstOrDefault(x => x.Mvalue == 2);
                            
                            break;
                        case 5:
                            FirstBColor = colorList[0];
                            SecondBColor = colorList[1];
                            ThirdBColor = colorList[2];
                            ForthBColor = colorList[3];
                            FifthBColor = colorList[4];
                            SixthBColor = "#FF00FF";
                            ColorfulTextType = modelList.FirstOrDefault(x => x.Mvalue == 3);
                            
                            break;
                        case 6:
                            FirstBColor = colorList[0];
                            SecondBColor = colorList[1];
                            ThirdBColor = colorList[2];
                            ForthBColor = colorList[3];
                            FifthBColor = colorList[4];
                            SixthBColor = colorList[5];
                            ColorfulTextType = modelList.FirstOrDefault(x => x.Mvalue == 4);
                            
                            break;
                        default:
                            FirstBColor = "#FF0000";
                            SecondBColor = "#00FFFF";
                            ThirdBColor = "#00FF00";
                            ForthBColor = "#FFFF00";
                            FifthBColor = "#0000FF";
                            SixthBColor = "#FF00FF";
                            ColorfulTextType = modelList.FirstOrDefault(x => x.Mvalue == 4);
                            
                            break;
                    }
                    break;

                case ColorfulTextEffectType.GRADIENT_OBLIQUE:
                    // Same mapping again for the oblique gradient. Effect types without a case
                    // here, such as TEXTURE, keep the selection made above.
                    switch (colorList.Count())
                    {
                        case 2:
                            FirstBColor = colorList[0];
                            SecondBColor = colorList[1];
                            ThirdBColor = "#00FF00";
                            ForthBColor = "#FFFF00";
                            FifthBColor = "#0000FF";
                            SixthBColor = "#FF00FF";
                            ColorfulTextType = modelList.FirstOrDefault(x => x.Mvalue == 0);
                            
                            break;
                        case 3:
                            FirstBColor = colorList[0];
                            SecondBColor = colorList[1];
                            ThirdBColor = colorList[2];
                            ForthBColor = "#FFFF00";
                            FifthBColor = "#0000FF";
                            SixthBColor = "#FF00FF";
                            ColorfulTextType = modelList.FirstOrDefault(x => x.Mvalue == 1);
                            
                            break;
                        case 4:
                            FirstBColor = colorList[0];
                            SecondBColor = colorList[1];
                            ThirdBColor = colorList[2];
                            ForthBColor = colorList[3];
                            FifthBColor = "#0000FF";
                            SixthBColor = "#FF00FF";
                            ColorfulTextType = modelList.FirstOrDefault(x => x.Mvalue == 2);
                            
                            break;
                        case 5:
                            FirstBColor = colorList[0];
                            SecondBColor = colorList[1];
                            ThirdBColor = colorList[2];
                            ForthBColor = colorList[3];
                            FifthBColor = colorList[4];
                            SixthBColor = "#FF00FF";
                            ColorfulTextType = modelList.FirstOrDefault(x => x.Mvalue == 3);
                            
                            break;
                        case 6:
                            FirstBColor = colorList[0];
                            SecondBColor = colorList[1];
                            ThirdBColor = colorList[2];
                            ForthBColor = colorList[3];
                            FifthBColor = colorList[4];
                            SixthBColor = colorList[5];
                            ColorfulTextType = modelList.FirstOrDefault(x => x.Mvalue == 4);
                            
                            break;
                        default:
                            FirstBColor = "#FF0000";
                            SecondBColor = "#00FFFF";
                            ThirdBColor = "#00FF00";
                            ForthBColor = "#FFFF00";
                            FifthBColor = "#0000FF";
                            SixthBColor = "#FF00FF";
                            ColorfulTextType = modelList.FirstOrDefault(x => x.Mvalue == 4);
                            
                            break;
                    }
                    break;
            }

            // Runs with _isLoadInfo still as loaded, so on every load it only sets slot
            // visibility.
            FlushUIAndSetColorList();
        }

        public void InitContextType()
        {
            if (SelectWidget is not null)
            {
                // Only "STATIC" selects static mode. Any other value, including null, is shown as
                // scroll.
                if (((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.Type == "STATIC")
                {
                    IsDisplayStyleScroll = false;
                    IsDisplayStyleStatic = true;
                }
                else
                {
                    IsDisplayStyleScroll = true;
                    IsDisplayStyleStatic = false;
                }
                // The alignments are copied only when paragraph attributes exist. Otherwise the
                // previous widget's values stay in the panel.
                if (((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.ParagraphAttributes != null)
                {
                    VerticalAliment = ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.
                                ContentInfo.ParagraphAttributes.VerticalAlignment;
                    HorizontalAliment = ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.
                                ContentInfo.ParagraphAttributes.HorizontalAlignment;
                }

            }
        }

        public void initMoveType()
        {
            // With no matching name the selection becomes null, which the change handler ignores
            // without saving.
            MoveTypeSelect = ScrollTypeList.FirstOrDefault(x => x.Svalue == ((ColorfulTextMediaInfo)SelectWidget.Metadata)!.ContentInfo.ScrollAttributes.Effect.MoveType.ToString());
        }
        }
}
