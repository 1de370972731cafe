/*
 * Code-behind for a WPF rich-text editor window: it loads a RichTextInfo model into a RichTextBox,
 * lets the user style the text through toolbar buttons, combo boxes and bound dependency
 * properties, and writes the edited document back into the same model. Styling flows from
 * property-changed callbacks or click handlers through CheckSelection and SetAllStyle into
 * TextSelection.ApplyPropertyValue; when _isJt is set, most styles go to the whole document.
 * Selection changes run the other way, reading the selection's formatting back into the bound
 * properties, and three flags stop those writes from reapplying styles. Every text change restarts
 * a 600 ms timer whose tick converts the document into the model and hands it to the confirm
 * callback. Fonts come from CustomFontManager, can be added from .ttf files, and can be removed
 * after a confirmation dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Brireria.Base.Log;
using Brireria.Base.TrackingPoint;
using Brireria.Base.Uitls;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Helper;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.RichText;
using TextAlignment = System.Windows.TextAlignment;
using Paragraph = System.Windows.Documents.Paragraph;
using Brireria.UI.Program.Models;
using Brireria.UI.Common.View;
using System.Windows.Markup;
using Brireria.UI.Program.Helper;
using Brireria.UI.Program.qt;

namespace Brireria.UI.Program.View;

/// <summary>
/// TextEditWindow.xaml 的交互逻辑
/// </summary>
public partial class TextEditWindow : Window
{
    private const int DebounceDelay = 600; // 防抖延迟，单位毫秒
    /// <summary>
    /// One-shot debounce timer: it is created stopped, each text change stops and restarts it, and
    /// its tick stops it again before pushing the document to the model.
    /// </summary>
    private DispatcherTimer _textChangedTimer;
    /// <summary>
    /// The model being edited. UpdateRichText passes this same instance to the converter and to the
    /// confirm callback on every update.
    /// </summary>
    private RichTextInfo _richTextInfo = null;
    /// <summary>
    /// When true, UpdateRichText strips CR and LF from the serialised XAML and tells the converter
    /// the text is single-line.
    /// </summary>
    private bool _isSingleline = false;
    private Action<RichTextInfo> _onConfirmAction = null;
    private SolidColorBrush _backgroundColor;
    /// <summary>
    /// When true, the background-colour button is hidden and SetAllStyle applies styles to the
    /// whole document instead of the current selection.
    /// </summary>
    private readonly bool _isJt;
    private readonly List<TerminalFontInfo> _terminalDefaultFontInfoList;
    private static readonly Color DefaultTextColor = Colors.Red;
    private static readonly Color DefaultBackColor = Colors.Transparent;
    private static readonly double DefaultFontSize = 20;
    /// <summary>
    /// Lower bound for paragraph line height: a LineSpace of zero or less becomes 0.1 in
    /// ApplyTextLineHeightToSelection.
    /// </summary>
    private static readonly double DefaultMixLineHeight = 0.1;
    public TextEditWindow(RichTextInfo richTextInfo, bool isSingleline, bool isJt, SolidColorBrush backgroundColor, Action<RichTextInfo> onConfirmAction)
    {
        _backgroundColor = ResourceDictionaryManager.GetResourceObj("DefaultBorderBrush", new SolidColorBrush(Colors.Black));

        // Entries for the font size drop-down. Typed sizes are not limited to these; the
        // lost-focus handlers clamp them to 8..512.
        FontSizeList = new List<string>
        {
            "8",
            "9",
            "10",
            "11",
            "12",
            "14",
            "16",
            "18",
            "20",
            "22",
            "24",
            "26",
            "28",
            "36",
            "48",
            "72",
            "96"
        };
        // Starts equal to the CustomFontSize default of "20", so setting CustomFontSize to "20"
        // again is a no-op in its setter.
        _selectedFontSize = DefaultFontSize;
        
        // The named controls used below (backGroundSelectBtn, CbxFontFamily, RichTextBox) only
        // exist after InitializeComponent.
        InitializeComponent();
        // The XAML binds to this window's own dependency properties and commands, so the window is
        // its own data context.
        DataContext = this;
        _richTextInfo = richTextInfo;
        _isSingleline = isSingleline;
        _onConfirmAction = onConfirmAction;
        _backgroundColor = backgroundColor;
        _isJt = isJt;
        backGroundSelectBtn.Visibility = _isJt? Visibility.Collapsed : Visibility.Visible;
        _terminalDefaultFontInfoList = CustomFontManager.Instance.DefaultFontInfoList;
        LoadFonts();
        
        // The timer is not started here; the first TextChanged starts it.
        _textChangedTimer = new DispatcherTimer()
        {
            Interval = TimeSpan.FromMilliseconds(DebounceDelay)
        };
        _textChangedTimer.Tick += OnDebounceTimerElapsed;
    }
    
    private void OnDebounceTimerElapsed(object? sender, EventArgs e)
    {
        // Stopping first turns the repeating DispatcherTimer into a single tick per burst of
        // edits. For example, with keystrokes 200 ms apart the timer keeps restarting, and
        // UpdateRichText runs once, 600 ms after the last key.
        _textChangedTimer.Stop();
        UpdateRichText();
    }
    
    /// <summary>
    /// Resets the toolbar state to defaults (first font, red text, transparent background, zero
    /// spacing), then pushes font, size and colours onto the FlowDocument itself. It is only
    /// reached from ApplySettings, which runs inside SelectionChanged while _isUpdatingSelection is
    /// true, so the colour and spacing callbacks return early here.
    /// </summary>
    private void SetDefaultSettings()
    {
        SetSelectFont(FontList.FirstOrDefault());
        SelectedTextColorBrush = new SolidColorBrush(DefaultTextColor);
        SelectedBackColor = new SolidColorBrush(DefaultBackColor);
        LineSpace = 0;
        LetterSpace = 0;
        ApplyDefaultSettings();
    }
    
    /// <summary>
    /// Sets document-level defaults, so text typed into an empty document inherits them. If the
    /// font list is empty it logs and leaves the document unchanged.
    /// </summary>
    private void ApplyDefaultSettings()
    {
        // 确保SelectedFontFamily不为null
        if (SelectedFontFamily == null)
        {
            SetSelectedFontFamilyInternal(FontList.FirstOrDefault());
            if (SelectedFontFamily == null)
            {
                NLogHelper.LogInfo(LogModuleType.GENERAL, "TextEditWindow SetDefaultSettings ：未找到默认字体");
                return;
            }
        }
        
        CbxFontFamily.SelectedItem = SelectedFontFamily;
        SetSelectFont(SelectedFontFamily);
        FlowDocument flowDocument = RichTextBox.Document;
        //获取一个字体类型
        flowDocument.FontFamily = new FontFamily(new Uri(SelectedFontFamily.FontPath ?? ""),"./#" + SelectedFontFamily.FontFamilyName);
        flowDocument.FontSize = DefaultFontSize;
        flowDocument.Background = SelectedBackColor;
        flowDocument.Foreground = SelectedTextColorBrush;
    }
    
    /// <summary>
    /// Restores the defaults and applies them to the current selection with isSelect false, so even
    /// in _isJt mode only the selection is touched. Bold, italic and underline follow the toggle
    /// buttons' current states instead of being reset.
    /// </summary>
    private void ApplySettings()
    {
        SetDefaultSettings();
        TerminalFontInfo? font = FontList.FirstOrDefault();
        ApplyFontFamilyToSelection(font, false);
        if (font != null)
        {
          // Setting the control's font as well as the document's makes new text in the empty box
          // use this font.
          RichTextBox.FontFamily = new FontFamily(new Uri(font.FontPath ?? ""), "./#" + font.FontFamilyName);
          RichTextBox.Document.FontFamily = RichTextBox.FontFamily;
        }
            
        ApplyFontSizeToSelection(DefaultFontSize, false);
        ApplyTextColorToSelection(SelectedTextColorBrush, false);
        ApplyBacgkColorToSelection(SelectedBackColor);
        ApplyFontWeightToSelection(BoldButton.IsChecked.HasValue &&BoldButton.IsChecked.Value ? FontWeights.Bold : FontWeights.Normal, false);
        ApplyFontStyleToSelection(ItalicButton.IsChecked.HasValue && ItalicButton.IsChecked.Value ? FontStyles.Italic : FontStyles.Normal, false);
        ApplyTextDecorationsToSelection(UnderlineButton.IsChecked.HasValue && UnderlineButton.IsChecked.Value ? TextDecorations.Underline : null, false);
    }
    
    /// <summary>
    /// Shows the first available font in the combo box and creates the command that opens the .ttf
    /// file picker.
    /// </summary>
    private void LoadFonts()
    {
        CbxFontFamily.SelectedItem = FontList.FirstOrDefault();
        SelectFontCommand = new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(OnSelectFontCommand, arg => true);
    }

    /// <summary>
    /// Each read fetches CustomFontManager.Instance.AllFontList, so Add and Remove below act on
    /// whatever list that property returns.
    /// </summary>
    private List<TerminalFontInfo> FontList => CustomFontManager.Instance.AllFontList;

    public static readonly DependencyProperty SelectedFontFamilyProperty =
    DependencyProperty.Register("SelectedFontFamily", typeof(TerminalFontInfo), typeof(TextEditWindow), new PropertyMetadata(OnFontFamilyChanged));

    public TerminalFontInfo SelectedFontFamily
    {
        get => (TerminalFontInfo)GetValue(SelectedFontFamilyProperty);
        set => SetValue(SelectedFontFamilyProperty, value);
    }
    /// <summary>
    /// Raised while code writes SelectedFontFamily, so OnFontFamilyChanged does not treat the write
    /// as a user choice and restyle the selection.
    /// </summary>
    private bool _isSettingFontFamilyFromCode; // 添加标志位

    /// <summary>
    /// Runs only for changes that did not come through SetSelectedFontFamilyInternal, that is, a
    /// pick bound from the font combo box. It re-syncs the combo box, selects all text when no
    /// selection is active, and applies the font.
    /// </summary>
    private static void OnFontFamilyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e != null && d is TextEditWindow ctrl)
        {
            TerminalFontInfo? fontItem = e.NewValue as TerminalFontInfo;
            if (fontItem != null && !ctrl._isSettingFontFamilyFromCode)
            {
                // 用户直接选择时才触发
                ctrl.SetSelectFont(fontItem);
                ctrl.CheckSelection();
                ctrl.ApplyFontFamilyToSelection(fontItem);
            }
        }
    }

    #region 字体大小

    public List<string> FontSizeList { get; }

    public static readonly DependencyProperty CustomFontSizeProperty =
        DependencyProperty.Register("CustomFontSize", typeof(string), typeof(TextEditWindow), new PropertyMetadata(DefaultFontSize.ToString(), OnFontSizeChanged));
    private double _selectedFontSize;
    /// <summary>
    /// Setting this from code records the parsed size in _selectedFontSize and stores the
    /// normalised number string, with _isSettingFontSizeFromCode raised so OnFontSizeChanged
    /// ignores the write. Text that is not a number, or equals the current size, changes nothing.
    /// For example, "24" while the size is 20 stores 24 and "24"; "abc" is ignored.
    /// </summary>
    public string CustomFontSize
    {
        get => (string)GetValue(CustomFontSizeProperty);
        set
        {
            if (double.TryParse(value, out double numericValue) && Math.Abs(numericValue - _selectedFontSize) > double.Epsilon)
            {
                _selectedFontSize = numericValue;
                _isSettingFontSizeFromCode = true;
                SetValue(CustomFontSizeProperty, numericValue.ToString());
                _isSettingFontSizeFromCode = false;
            }
        }
    }
    
    /// <summary>
    /// Raised by the CustomFontSize setter around its own SetValue, so that write does not re-enter
    /// OnFontSizeChanged.
    /// </summary>
    private bool _isSettingFontSizeFromCode; // 添加标志位

    /// <summary>
    /// Handles size text typed into or bound from the combo box. Anything above 512 is clamped to
    /// 512 in both the property and the visible box, then the stored size is applied to the
    /// selection. Zero or negative sizes are ignored on this path.
    /// </summary>
    private static void OnFontSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Bindings write the dependency property directly, bypassing the CLR setter, so this
        // callback is where typed text first arrives. Example: "600" sets CustomFontSize to "512",
        // which stores 512 under the flag, puts "512" in the box and applies 512. "abc" goes
        // through the setter unchanged, so the previous size is reapplied.
        if (e == null || !(d is TextEditWindow ctrl) || ctrl._isSettingFontSizeFromCode)
            return;
        if (e.NewValue is string value)
        {
            if (double.TryParse(value, out var parsedValue) && parsedValue <= 0)
            {
                return;
            }
            // parsedValue is 0 when the text is not a number.
            if (parsedValue > 512)
            {
                ctrl.CustomFontSize = 512.ToString();
                ctrl.CbxFontSize.Text = 512.ToString();
            }
            else
            {
                ctrl.CustomFontSize = value;
            }
            ctrl.CheckSelection();
            ctrl.ApplyFontSizeToSelection(ctrl._selectedFontSize);
        }
    }

    #endregion

    #region 公共方法
    
    /// <summary>
    /// Extends a toolbar action to the whole document when there is only a caret and the box does
    /// not hold keyboard focus. It does nothing while selection formatting is being read back into
    /// the toolbar.
    /// </summary>
    private void CheckSelection()
    {
        if (_isUpdatingSelection)
        {
            return;
        }

        //  没有全选时候，选中所有
        if (RichTextBox.Selection.Start == RichTextBox.Selection.End && !RichTextBox.IsSelectionActive)
        {
            RichTextBox.SelectAll();
        }
    }
    
    // 添加辅助方法统一处理选区操作
    private void SetAllStyle(Action action, bool isSelect = true)
    {
        if (!_isJt || !isSelect)
        {
            action.Invoke();
            return;
        }
        
        var selection = RichTextBox.Selection;
        var start = selection.Start;
        var end = selection.End;

        // 全选应用样式
        RichTextBox.SelectAll();
        action.Invoke();

        // 恢复原始选区
        if (start != null && end != null && !selection.IsEmpty)
        {
            RichTextBox.Selection.Select(start, end);
        }
    }

    #endregion
    #region 字体大小设定

    /// <summary>
    /// Routed through SetAllStyle, so in _isJt mode the size is applied to all text. After
    /// applying, it reselects the range and forces a layout pass so the new size is drawn
    /// immediately.
    /// </summary>
    private void ApplyFontSizeToSelection(double fontSize, bool isSelect = true)
    {
        // 字号配置
        SetAllStyle(() =>
        {
            // 设置图形界面中被选中文本范围的字体大小值
            var selection = RichTextBox.Selection;
            selection.ApplyPropertyValue(
                TextElement.FontSizeProperty,
                fontSize);
            var start = selection.Start;  // 开始位置
            var end = selection.End;      // 结束位置
            
            // 非空选区才恢复
            if (start != null && end != null && !selection.IsEmpty)
            {
                RichTextBox.Selection.Select(start, end);
            }
            // 使样式修改立即生效
            RichTextBox.InvalidateVisual();
            RichTextBox.UpdateLayout();
        }, isSelect);
    }

    #endregion

    #region 字体类型

    private void ApplyFontFamilyToSelection(TerminalFontInfo? fontItem, bool isSelect = true)
    {
        // Null is ignored, so a call with an empty font list leaves the text untouched.
        if (fontItem == null) return;
        // 字体配置
        SetAllStyle(() =>
        {
            RichTextBox.Selection.ApplyPropertyValue(TextElement.FontFamilyProperty,
                new FontFamily(new Uri(fontItem.FontPath ?? ""), "./#" + fontItem.FontFamilyName));
        }, isSelect);
    }

    #endregion

    #region 背景色

    /// <summary>
    /// Unlike the other Apply methods, this one does not go through SetAllStyle, so it always
    /// colours only the current selection, even in _isJt mode.
    /// </summary>
    private void ApplyBacgkColorToSelection(SolidColorBrush backColor)
    {
            RichTextBox.Selection
                .ApplyPropertyValue(TextElement.BackgroundProperty, backColor);
    }

    #endregion

    #region 文字颜色

    private void ApplyTextColorToSelection(SolidColorBrush textColor, bool isSelect = true)
    {
        SetAllStyle(() =>
        {
            RichTextBox.Selection
                .ApplyPropertyValue(TextElement.ForegroundProperty, textColor);
        }, isSelect);
    }

    #endregion

    #region 粗体

    private void ApplyFontWeightToSelection(FontWeight fontWeight, bool isSelect = true)
    {
        SetAllStyle(() =>
        {
            RichTextBox.Selection.ApplyPropertyValue(TextElement.FontWeightProperty, fontWeight);
        }, isSelect);
    }

    #endregion

    #region 斜形体

    private void ApplyFontStyleToSelection(FontStyle fontStyle, bool isSelect = true)
    {
        SetAllStyle(() =>
        {
            RichTextBox.Selection.ApplyPropertyValue(TextElement.FontStyleProperty, fontStyle);
        }, isSelect);
    }

    #endregion

    #region 下划线

    private void ApplyTextDecorationsToSelection(TextDecorationCollection textDecorations, bool isSelect = true)
    {
        SetAllStyle(() =>
        {
            RichTextBox.Selection.ApplyPropertyValue(Inline.TextDecorationsProperty, textDecorations);
        }, isSelect);
    }

    #endregion

    #region 字体间距

    private void ApplyTextLetterSpacingToSelection(double letterSpacing)
    {
    }

    #endregion

    #region 行高

    /// <summary>
    /// Ignores the selection: every top-level Paragraph in the document gets the same LineHeight in
    /// device-independent units, and blocks of any other type are skipped. Example: LineSpace 30
    /// gives every paragraph a line height of 30; LineSpace 0 gives 0.1.
    /// </summary>
    private void ApplyTextLineHeightToSelection(double lineHeight, bool isSelect = true)
    {
        SetAllStyle(() =>
        {
            if (lineHeight <= 0)
            {
                lineHeight = DefaultMixLineHeight;
            }
            
            // 直接设置所有段落（不依赖选区）
            foreach (Block block in RichTextBox.Document.Blocks)
            {
                if (block is Paragraph paragraph)
                {
                    paragraph.LineHeight = lineHeight;
                }
            }
        }, isSelect);
    }

    #endregion

    #region 文字加粗

    // 加粗
    private void BoldCommand(object sender, RoutedEventArgs e)
    {
        // The toggle has already changed state when this runs, so IsChecked is the new state. The
        // range is captured after CheckSelection, and that range is selected again once the weight
        // is applied.
        SetAllStyle(() =>
        {
            NLogHelper.LogDebug("加粗");
            var isBold = BoldButton.IsChecked.HasValue && BoldButton.IsChecked.Value;
            CheckSelection();
            var start = RichTextBox.Selection.Start;
            var end = RichTextBox.Selection.End;
            var range = new TextRange(start, end);

            ApplyFontWeightToSelection(isBold ? FontWeights.Bold : FontWeights.Normal);
            RichTextBox.Selection.Select(range.Start, range.End);
        });
    }

    #endregion

    #region 文字斜体

    // 斜体
    private void ItalicCommand(object sender, RoutedEventArgs e)
    {
        // Applies italic or normal according to the button's new checked state, over the whole
        // text when only a caret is present and the box is unfocused.
        SetAllStyle(() =>
        {
            NLogHelper.LogDebug("斜体");

            var isItalic = ItalicButton.IsChecked.HasValue && ItalicButton.IsChecked.Value;
            CheckSelection();
            ApplyFontStyleToSelection(isItalic ? FontStyles.Italic : FontStyles.Normal);
        }, true);
    }

    #endregion

    #region 文字下划线

    // 下划线
    private void UnderlineCommand(object sender, RoutedEventArgs e)
    {
        // Null decorations remove the underline; otherwise the standard underline collection is
        // applied.
        SetAllStyle(() =>
        {
            NLogHelper.LogDebug("下划线");

            var isUnderline = UnderlineButton.IsChecked.HasValue && UnderlineButton.IsChecked.Value;
            CheckSelection();
            ApplyTextDecorationsToSelection(isUnderline ? TextDecorations.Underline : null);
        }, true);
    }

    #endregion

    #region 背景色颜色

    /// <summary>
    /// 选中背景颜色
    /// </summary>
    public static readonly DependencyProperty SelectedBackColorProperty =
        DependencyProperty.Register("SelectedBackColor", typeof(SolidColorBrush), typeof(TextEditWindow),
            new PropertyMetadata(new SolidColorBrush(DefaultBackColor), onSelectedBackColorChanged));

    public SolidColorBrush SelectedBackColor
    {
        get => (SolidColorBrush)GetValue(SelectedBackColorProperty);
        set => SetValue(SelectedBackColorProperty, value);
    }
    /// <summary>
    /// Raised while SelectionChanged copies the selection's formatting into the bound properties.
    /// The property callbacks, CheckSelection and the alignment handlers check it, so reading
    /// formatting never writes it back.
    /// </summary>
    private bool _isUpdatingSelection = false;
    /// <summary>
    /// 背景色颜色变化
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    private static void onSelectedBackColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        NLogHelper.LogDebug("背景色确认");
        if (!(e.NewValue is SolidColorBrush solidColorBrush))
            return;

        if (!(d is TextEditWindow editRichTextBox))
            return;

        if (editRichTextBox._isUpdatingSelection)
        {
            return;
        }
        
        editRichTextBox.CheckSelection();
        editRichTextBox.ApplyBacgkColorToSelection(solidColorBrush);
    }

    #endregion

    #region 行间距

    /// <summary>
    /// 选中的 行间距
    /// </summary>
    public static readonly DependencyProperty LineSpaceProperty =
        DependencyProperty.Register("LineSpace", typeof(int), typeof(TextEditWindow), new PropertyMetadata(1,onLineSpaceChanged));

    public int LineSpace
    {
        get => (int)GetValue(LineSpaceProperty);
        set => SetValue(LineSpaceProperty, value);
    }

    /// <summary>
    /// 行间距变化
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    private static void onLineSpaceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        NLogHelper.LogDebug("行间距确认");
        if (!(e.NewValue is int value))
            return;

        if (!(d is TextEditWindow editRichTextBox))
        {
            return;
        }
        
        if (editRichTextBox._isUpdatingSelection)
        {
            return;
        }
        
        editRichTextBox.CheckSelection();
        editRichTextBox.ApplyTextLineHeightToSelection(value);
    }

    #endregion

    #region 字间距

    /// <summary>
    /// 选中的 字间距
    /// </summary>
    public static readonly DependencyProperty LetterSpaceProperty =
        DependencyProperty.Register("LetterSpace", typeof(int), typeof(TextEditWindow), new PropertyMetadata(0, onLetterSpaceChanged));

    public int LetterSpace
    {
        get => (int)GetValue(LetterSpaceProperty);
        set => SetValue(LetterSpaceProperty, value);
    }

    /// <summary>
    /// 字间距变化
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    private static void onLetterSpaceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        NLogHelper.LogDebug("字间距确认");
        if (!(e.NewValue is int value))
            return;

        if (!(d is TextEditWindow editRichTextBox))
        {
            return;
        }
        
        if (editRichTextBox._isUpdatingSelection)
        {
            return;
        }
        
        editRichTextBox.CheckSelection();
        editRichTextBox.ApplyTextLetterSpacingToSelection(value);
    }

    #endregion

    #region 文字颜色

    /// <summary>
    /// 选中文字颜色
    /// </summary>
    public static readonly DependencyProperty SelectedTextColorBrushProperty =
        DependencyProperty.Register("SelectedTextColorBrush", typeof(SolidColorBrush), typeof(TextEditWindow),
            new PropertyMetadata(new SolidColorBrush(DefaultTextColor), onSelectedTextColorBrushChanged));

    public SolidColorBrush SelectedTextColorBrush
    {
        get => (SolidColorBrush)GetValue(SelectedTextColorBrushProperty);
        set => SetValue(SelectedTextColorBrushProperty, value);
    }

    /// <summary>
    /// 文字颜色变化
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    private static void onSelectedTextColorBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        NLogHelper.LogDebug("文字颜色确认");
        if (!(e.NewValue is SolidColorBrush solidColorBrush))
            return;

        if (!(d is TextEditWindow editRichTextBox))
        {
            return;
        }
        if (editRichTextBox._isUpdatingSelection)
        {
            return;
        }
        
        editRichTextBox.CheckSelection();
        editRichTextBox.ApplyTextColorToSelection(solidColorBrush);
    }

    #endregion

    #region 文本文件对齐

    /// <summary>
    /// 水平对齐
    /// </summary>
    public static readonly DependencyProperty HorizontalAlimentProperty =
        DependencyProperty.Register("HorizontalAliment", typeof(string), typeof(TextEditWindow),
            new PropertyMetadata(OnHorizontalAlimentChanged));

    public string HorizontalAliment
    {
        get => (string)GetValue(HorizontalAlimentProperty);
        set => SetValue(HorizontalAlimentProperty, value);
    }

    private static void OnHorizontalAlimentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    }
    
    public Action<string> HorizontalAlimentAction { get; set; }

    /// <summary>
    /// 左对齐
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void AlignLeftButton_Click(object sender, RoutedEventArgs e)
    {
        // The shared alignment pattern: select all text if only a caret is present and the box is
        // unfocused, stop if the selection is still empty, set the alignment on every paragraph
        // the selection touches, record the choice as a string, then refresh the display.
        SetAllStyle((() =>
        {
            NLogHelper.LogDebug("左对齐");

            CheckSelection();
            
            if (_isUpdatingSelection || RichTextBox.Selection.IsEmpty)
            {
                return;
            }
            
            var paragraphs = GetSelectedParagraphs();
        
            foreach (var paragraph in paragraphs)
            {
                paragraph.TextAlignment = TextAlignment.Left;
            }
            HorizontalAliment = "LEFT";
            
            UpdateTextSelection();
        }));
    }
    
    // 更新选择区的辅助方法
    private void UpdateTextSelection()
    {
        var selection = RichTextBox.Selection;
        var start = selection.Start;
        var end = selection.End;
        
        if (start != null && end != null && !selection.IsEmpty)
        {
            RichTextBox.Selection.Select(start, end);
        }
        
        // 强制刷新
        RichTextBox.InvalidateVisual();
        RichTextBox.UpdateLayout();
    }
    
    // 获取所有被选段落的辅助方法
    private List<Paragraph> GetSelectedParagraphs()
    {
        var range = RichTextBox.Selection;
        var start = range.Start;
        var end = range.End;
        
        if (start == null || end == null)
        {
            return new List<Paragraph>();
        }
        
        var paragraphs = new List<Paragraph>();
        
        while (start != null && start.CompareTo(end) < 0)
        {
            Paragraph paragraph = start.Paragraph;
            if (paragraph != null && !paragraphs.Contains(paragraph))
            {
                paragraphs.Add(paragraph);
            }
            start = start.GetNextContextPosition(LogicalDirection.Forward);
        }
        
        return paragraphs;
    }

        /// <summary>
        /// 居中对齐
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AlignCenterButton_Click(object sender, RoutedEventArgs e)
        {
            SetAllStyle(() => {
            NLogHelper.LogDebug("居中对齐");
            
            CheckSelection();
            
            if (_isUpdatingSelection || RichTextBox.Selection.IsEmpty)
            {
                return;
            }
            
            var paragraphs = GetSelectedParagraphs();
        
            foreach (var paragraph in paragraphs)
            {
                paragraph.TextAlignment = TextAlignment.Center;
            }
            
            HorizontalAliment = "CENTER";
            
            UpdateTextSelection();
            }
        );
    }

    /// <summary>
    /// 右对齐
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void AlignRightButton_Click(object sender, RoutedEventArgs e)
    {
        SetAllStyle(() =>
            {
            NLogHelper.LogDebug("右对齐");
            
            CheckSelection();
            if (_isUpdatingSelection || RichTextBox.Selection.IsEmpty)
            {
                return;
            }
        
            var paragraphs = GetSelectedParagraphs();
    
            foreach (var paragraph in paragraphs)
            {
                paragraph.TextAlignment = TextAlignment.Right;
            }
            
            HorizontalAliment = "RIGHT";
            
            UpdateTextSelection();
        });
    }

    /// <summary>
    /// 垂直对齐
    /// </summary>
    public static readonly DependencyProperty VerticalAlimentProperty =
        DependencyProperty.Register("VerticalAliment", typeof(string), typeof(TextEditWindow),
            new PropertyMetadata(OnVerticalAlimentChanged));

    public string VerticalAliment
    {
        get => (string)GetValue(VerticalAlimentProperty);
        set => SetValue(VerticalAlimentProperty, value);
    }

    private static void OnVerticalAlimentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    }
    
    /// <summary>
    /// Copies the window's VerticalAliment string ("TOP", "CENTER" or "BOTTOM") onto every
    /// paragraph of the model. If it was never set, the stored values are kept.
    /// </summary>
    private void SetVerticalAlignment(RichTextInfo richTextInfo)
    {
        if (VerticalAliment != null && richTextInfo.Content.Paragraphs != null)
        {
            foreach (var paragraph in richTextInfo.Content.Paragraphs)
            {
                paragraph.VerticalAlignment = VerticalAliment;
            }
        }
    }

    /// <summary>
    /// 垂直对齐
    /// </summary>
    public Action<string> VerticalAlimentAction { get; set; }
    
    /// <summary>
    /// 顶部对齐
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void AlignTopButton_Click(object sender, RoutedEventArgs e)
    {
        NLogHelper.LogDebug("顶部对齐");
        // Vertical alignment is only shown through the control's content alignment; the document
        // is not changed. Calling the text-changed handler with null arguments skips the length
        // check and just restarts the debounce timer, so the new VerticalAliment reaches the model
        // through UpdateRichText.
        RichTextBox.VerticalContentAlignment = VerticalAlignment.Top;

        VerticalAliment = "TOP";
        RichTextBox_TextChanged(null,null);
    }

    /// <summary>
    /// 中部对齐
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void AlignMiddleButton_Click(object sender, RoutedEventArgs e)
    {
        NLogHelper.LogDebug("居中对齐");

        RichTextBox.VerticalContentAlignment = VerticalAlignment.Center;

        VerticalAliment = "CENTER";
        
        RichTextBox_TextChanged(null,null);
    }

    /// <summary>
    /// 底部对齐
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void AlignBottomButton_Click(object sender, RoutedEventArgs e)
    {
        NLogHelper.LogDebug("底部对齐");
        
        RichTextBox.VerticalContentAlignment = VerticalAlignment.Bottom;

        VerticalAliment = "BOTTOM";
        
        RichTextBox_TextChanged(null,null);
    }

    #endregion
    
    #region 文本变化
    
    /// <summary>
    /// Character limit on the document text, measured on TextRange.Text, which also counts
    /// paragraph line breaks.
    /// </summary>
    private const int MAX_LENGTH = 15000;
    /// <summary>
    /// Handles both real edits, with the RichTextBox as sender, and the null-sender calls from the
    /// vertical alignment buttons. Only real edits are checked against MAX_LENGTH.
    /// </summary>
    private void RichTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        NLogHelper.LogDebug("文本变化");
        
        // 1. 校验删除
        if (sender is RichTextBox rtb )
        {
            var totalCount = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd).Text.Length;
            if (totalCount > MAX_LENGTH)
            {
                DeleteOverflow(rtb);
            }
        }
        
        // 2. 触发定时
        _textChangedTimer.Stop();
        _textChangedTimer.Start();
    }
    
    /// <summary>
    /// Walks the text runs from the document start, subtracting each run's length until the
    /// remaining count fits inside one run, then deletes from that point to the end. Example: runs
    /// of 10000 and 8000 characters leave 5000 after the first run, so the cut falls 5000
    /// characters into the second run. If the runs hold no more than MAX_LENGTH characters, the
    /// pointer runs off the end and nothing is deleted. The deletion raises TextChanged again,
    /// which re-checks the length.
    /// </summary>
    private static void DeleteOverflow(RichTextBox rtb)
    {
        var deleteCount = MAX_LENGTH;
        var start = rtb.Document.ContentStart;
        while (start != null && deleteCount > 0)
        {
            if (start.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
            {
                string textRun = start.GetTextInRun(LogicalDirection.Forward);
                if (deleteCount <= textRun.Length)
                {
                    start = start.GetPositionAtOffset(deleteCount);
                    break;
                }
                deleteCount -= textRun.Length;
            }
            start = start.GetNextContextPosition(LogicalDirection.Forward);
        }
        if (start != null)
        {
            new TextRange(start, rtb.Document.ContentEnd).Text = "";
        }
    }

    #endregion


    #region 取消确认按钮点击事件
    
    private void CancelButton_Click(object? sender, RoutedEventArgs? e)
    {
            // This button also pushes the current document to the confirm callback before closing.
            // The timer is then stopped and its Tick handler detached, so a pending tick cannot
            // run after the window closes.
            UpdateRichText();
            _textChangedTimer.Stop();
            _textChangedTimer.Tick -= OnDebounceTimerElapsed;
            Close();
    }
    
    private void UpdateRichText()
    {
        // Serialises the live FlowDocument to XAML and has the converter fill _richTextInfo from
        // it, ignoring any return value. Spacing and vertical alignment are then copied in, and
        // the same instance is handed to the callback.
        RichTextInfoAndFlowDocConverter RF = new RichTextInfoAndFlowDocConverter();
        string xaml = XamlWriter.Save(RichTextBox.Document);
        if (_isSingleline && !string.IsNullOrWhiteSpace(xaml))
        {
            xaml = xaml.Replace("\r", "").Replace("\n", "");
        }
        RF.ConvertToRichTextInfo(xaml, _richTextInfo, _isSingleline);
        _richTextInfo.LineSpacing = LineSpace;
        _richTextInfo.LetterSpacing = LetterSpace;
        SetVerticalAlignment(_richTextInfo);

        _onConfirmAction?.Invoke(_richTextInfo);
    }
    #endregion

    #region TextBox获取变化值

    private void RichTextBox_SelectionChanged(object sender, RoutedEventArgs e)
    {
        // Everything below writes bound properties from the selection. This flag makes their
        // change callbacks return early, so reading formatting never restyles text; the finally
        // block clears it on every path.
        _isUpdatingSelection = true; // 设置标志位
        try
        {
            // 获取RichTextBox上的文件格式
            if (sender is RichTextBox richTextBox && richTextBox.IsSelectionActive)
            {
                var selection = richTextBox.Selection;
                // ContentStart equals ContentEnd only when the document has no content at all.
                // Then there is nothing to read, so the defaults are restored instead.
                if (RichTextBox.Document.ContentStart.CompareTo(RichTextBox.Document.ContentEnd) == 0)
                {
                    ApplySettings();
                    _isUpdatingSelection = false; // 重置标志位
                    return; // 重要！避免内容为空时的冲突
                }
                
                // 字体名称
                var fontFamily = GetSelectionValue<FontFamily>(selection, TextElement.FontFamilyProperty);
                if (fontFamily != null)
                {
                    SetSelectFont(GetFontFamily(fontFamily));
                }

                // 获取字体颜色
                var textColor = GetSelectionValue<SolidColorBrush>(selection, TextElement.ForegroundProperty);
                if (textColor != null)
                {
                    SelectedTextColorBrush = textColor;
                }
                
                // 获取背景色
                var backColor = GetSelectionValue<SolidColorBrush>(selection, TextElement.BackgroundProperty);
                if (backColor != null)
                {
                    SelectedBackColor = backColor;
                }
                // 获取字体大小
                var fontSize = selection.GetPropertyValue(TextElement.FontSizeProperty);
                if (fontSize != null && fontSize != DependencyProperty.UnsetValue)
                {
                    // Goes through the CLR setter, which raises _isSettingFontSizeFromCode, so the
                    // size shown in the box changes without being reapplied to the text.
                    CustomFontSize = $"{fontSize}";
                }
                
                // 加粗
                SetToggleState(BoldButton, selection, 
                    TextElement.FontWeightProperty, 
                    (v) => v.Equals(FontWeights.Bold));

                // 斜体
                SetToggleState(ItalicButton, selection, 
                    TextElement.FontStyleProperty, 
                    (v) => v.Equals(FontStyles.Italic));

                // 下划线
                SetToggleState(UnderlineButton, selection, 
                    Inline.TextDecorationsProperty, 
                    (res) => res is TextDecorationCollection td && td.Count > 0 
                        && td.Any(x => x.Location == TextDecorationLocation.Underline));
            }
        }
        finally
        {
            _isUpdatingSelection = false; // 确保标志位被重置
        }
    }
    
    /// <summary>
    /// Maps a WPF FontFamily back to a font list entry, first by its source string with the "./#"
    /// prefix removed. Failing that, it asks CustomFontManager for a file path and, if that file
    /// exists, appends a new deletable entry. It returns null when neither lookup succeeds.
    /// </summary>
    private TerminalFontInfo? GetFontFamily(FontFamily fontFamily)
    {
        var item = FontList.FirstOrDefault(x => x.FontFamilyName == fontFamily.ToString().Replace("./#", ""));
        if (item != null)
        {
            return item;
        }

        var fontPath = CustomFontManager.Instance.GetFontPath(fontFamily.ToString());
        if (string.IsNullOrEmpty(fontPath) || !FileHelper.IsExistFile(fontPath))
        {
            return null;
        }
        item = new TerminalFontInfo
        {
            FontFamilyName = fontFamily.ToString().Replace("./#", ""),
            FontDisplayName = fontFamily.ToString().Replace("./#", ""),
            FontPath = fontPath,
            IsCanDelete = true,
            FontFamily = fontFamily
        };
        FontList.Add(item);
        return item;
    }

    /// <summary>
    /// Runs once the window is shown: builds the document from the model, loads the spacing values
    /// and decides where the caret goes. Setting LineSpace here is not inside selection read-back,
    /// so it also restyles paragraph line heights.
    /// </summary>
    private void TextEditWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
        RichTextBox.Background = _backgroundColor;
        RichTextInfoAndFlowDocConverter RF = new RichTextInfoAndFlowDocConverter();
        FlowDocument? flowDocument = RF.ConvertToFlowDocument(_richTextInfo, RichTextBox.Document);
        
        LineSpace = (int)_richTextInfo.LineSpacing;
        LetterSpace = _richTextInfo.LetterSpacing;
        
        RichTextBox.Document = flowDocument ?? new FlowDocument();
        
        // 聚焦，防止光标为0（第二行选中问题）
        RichTextBox.Focus();

        // Content counts as empty when the model has no paragraphs, or has one paragraph with no
        // lines, or one line with no segments, or one line whose single segment is the "please
        // input" placeholder from the resources. Anything else, such as one line with two
        // segments, is real content.
        bool isEmptyContent = false;

        // 判断 1: 没有段落
        if (_richTextInfo?.Content?.Paragraphs == null || _richTextInfo.Content.Paragraphs.Count == 0)
        {
            isEmptyContent = true;
        }
        // 判断 2: 只有一个段落，但该段落内容为空或只包含默认文本
        else if (_richTextInfo.Content.Paragraphs.Count == 1)
        {
            var para = _richTextInfo.Content.Paragraphs[0];
            if (para.Lines.Count == 0)
            {
                isEmptyContent = true;
            }
            else if (para.Lines.Count == 1)
            {
                if (para.Lines[0].Segs.Count == 1)
                {
                    // 如果是默认的提示文本，也算作空内容
                    var defaultTextCustom = ResourceDictionaryManager.GetResource("Program_Text_PleaseInput");
                    if (para.Lines[0].Segs[0].Content == defaultTextCustom)
                    {
                        isEmptyContent = true;
                    }
                }
                else if (para.Lines[0].Segs.Count == 0)
                {
                    isEmptyContent = true;
                }
            }
        }

        if (isEmptyContent)
        {
            // 空内容时全选
            RichTextBox.SelectAll();
            return;
        }

        // 默认：将光标移至末尾
        RichTextBox.Selection.Select(RichTextBox.Document.ContentEnd, RichTextBox.Document.ContentEnd);
        RichTextBox.ScrollToEnd();
        
    }

    #endregion

    #region RichTextBox

    /// <summary>
    /// Updates the bound font property without triggering OnFontFamilyChanged, and keeps the combo
    /// box showing the same item.
    /// </summary>
    private void SetSelectFont(TerminalFontInfo? obj)
    {
        SetSelectedFontFamilyInternal(obj);
        CbxFontFamily.SelectedItem = obj;
    }

    private void SetSelectedFontFamilyInternal(TerminalFontInfo font)
    {
        _isSettingFontFamilyFromCode = true;
        SetValue(SelectedFontFamilyProperty, font);
        _isSettingFontFamilyFromCode = false;
    }

    /// <summary>
    /// Returns null both for a mixed selection (UnsetValue) and for a value that is not of type T.
    /// </summary>
    private static T? GetSelectionValue<T>(TextSelection selection, DependencyProperty property) where T : class
    {
        var value = selection.GetPropertyValue(property);
        if (value == DependencyProperty.UnsetValue)
            return null;

        return value as T;
    }

    // 通用状态设置方法
    private static void SetToggleState(
        ToggleButton button, 
        TextSelection selection,
        DependencyProperty property,
        Func<object, bool> checkFunc)
    {
        object value = selection.GetPropertyValue(property);
        if (value == DependencyProperty.UnsetValue)
        {
            button.IsChecked = false;
            return;
        }
        button.IsChecked = checkFunc(value);
    }

    #endregion

    public ICommand? SelectFontCommand { set; get; }

    /// <summary>
    /// Lets the user pick a .ttf file and installs it through CustomFontManager.AddFontToSystem,
    /// showing an error if that returns null. On success the font is added to the list, registered
    /// with CustomFontManager and RtPreviewDll, selected, and applied to the selection or to all
    /// text.
    /// </summary>
    public void OnSelectFontCommand(object obj)
    {
        var dialog = new Microsoft.Win32.OpenFileDialog();
        dialog.Filter = "(*.ttf)|*.ttf";
        // 显示获取字体文件路径的对话框
        bool? result = dialog.ShowDialog();

        // 点击确定按钮
        if (result == true)
        {
            // 获取选择的文件名(包含路径信息)
            string filePath = dialog.FileName;
            var font = CustomFontManager.AddFontToSystem(filePath);
            if (font == null)
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("FontAddFail"), Brireria.UI.Common.Enum.ResultType.Error);
                return;
            }

            //新加载的字体名
            var newFontInfo = new TerminalFontInfo()
            {
                FontFamilyName = font.Name,
                FontDisplayName = font.Name,
                FontPath = filePath,
                IsCanDelete = true,
                FontFamily = new FontFamily(new Uri(filePath ?? ""), $"./#{font.Name}")
            };

            FontList.Add(newFontInfo);
            CustomFontManager.Instance.AddFont(newFontInfo.FontFamilyName, newFontInfo.FontPath);
            RtPreviewDll.AddSystemFont(newFontInfo.FontPath, newFontInfo.FontFamilyName);
            SetSelectFont(newFontInfo);
            CheckSelection();
            ApplyFontFamilyToSelection(newFontInfo);
        }
    }

    /// <summary>
    /// Clamps the typed size to 8..512 before storing and applying it. For example, "4" becomes 8
    /// and "700" becomes 512. Text that is not a number leaves everything unchanged.
    /// </summary>
    private void CbxFontSize_OnLostFocus(object sender, EventArgs e)
    {
        if (sender is ComboBox cbx &&
            double.TryParse(cbx.Text, out var fontSize))
        {
            fontSize = Math.Min(512, Math.Max(8, fontSize));
            CustomFontSize = fontSize.ToString();
            ApplyFontSizeToSelection(fontSize);
        }
    }

    private ICommand _editComboBoxInputFocusedCommand;

    public ICommand EditComboBoxInputFocusedCommand
        => _editComboBoxInputFocusedCommand
            ?? (_editComboBoxInputFocusedCommand = new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(OnEditComboBoxInputFocusedCommand, arg => true));

    /// <summary>
    /// Runs when the size box's focus state changes and acts only on loss of focus (false). It uses
    /// int parsing, so a stored size like "10.5" is left as it is here, while "700" is clamped to
    /// 512 and applied.
    /// </summary>
    private void OnEditComboBoxInputFocusedCommand(object obj)
    {
        if (obj is bool b && !b && int.TryParse(CustomFontSize, out var fontSize))
        {
            fontSize = Math.Min(512, Math.Max(8, fontSize));
            CustomFontSize = fontSize.ToString();
            ApplyFontSizeToSelection(fontSize);
        }
    }


    private ICommand _deleteFontCommand;

    public ICommand DeleteFontCommand
        => _deleteFontCommand
            ?? (_deleteFontCommand = new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(OnDeleteFontCommand, arg => true));

    /// <summary>
    /// Asks for confirmation in a warning dialog. Only the confirm callback removes the font from
    /// CustomFontManager and from the font list. If the dialog's DataContext is not a
    /// DialogBoxViewModel, no dialog is shown.
    /// </summary>
    private void OnDeleteFontCommand(object obj)
    {
        if (obj is TerminalFontInfo selectedItem)
        {
            DialogWindow window = new DialogWindow(true);
            var viewModel = window.DataContext as Device.ViewModel.DialogBoxViewModel;
            if (viewModel != null)
            {
                viewModel.SetDialogType(Brireria.UI.Common.Enum.DialogType.Warning);

                viewModel.Content = string.Format(ResourceDictionaryManager.GetResource("Program_Font_DeleteTip1")??"");
                viewModel.ContentTip =
                    ResourceDictionaryManager.GetResource("Program_Font_DeleteTip2");
                viewModel.TipsVisibility = Visibility.Visible;
                viewModel.ConfirmCallback = () =>
                    {
                        CustomFontManager.Instance.RemoveFont(selectedItem.FontFamilyName);
                        FontList.Remove(selectedItem);
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_DeleteSuccess"),
                            Brireria.UI.Common.Enum.ResultType.Success);
                    };
                
                window.ShowDialog();
            }
        }
    }
    
    // Ctrl+V 以纯文本粘贴
    private void RichTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Matches Ctrl+V with no other modifier. Marking the key handled stops the box's own paste
        // from inserting clipboard formatting; when the clipboard holds no text, the key is still
        // swallowed and nothing is pasted.
        if (e.Key == Key.V && (Keyboard.Modifiers == ModifierKeys.Control))
        {
            if (Clipboard.ContainsText())
            {
                // 替换选中内容
                if (!RichTextBox.Selection.IsEmpty)
                {
                    RichTextBox.Selection.Text = string.Empty;
                }
                
                var pasteText = Clipboard.GetText();
                RichTextBox.Document ??= new FlowDocument();
                // The text goes into the run at the caret, so it takes on that run's formatting
                // instead of the source's.
                RichTextBox.CaretPosition.InsertTextInRun(pasteText);
            }
            e.Handled = true;
        }
    }
}
