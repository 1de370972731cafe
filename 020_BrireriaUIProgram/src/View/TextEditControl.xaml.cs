/*
 * A WPF rich-text editor control. It loads a RichTextInfo model into a RichTextBox FlowDocument
 * through RichTextInfoAndFlowDocConverter and lets toolbar buttons and dependency properties
 * restyle the selection. After typing pauses, it serializes the document with XamlWriter back into
 * the same RichTextInfo and passes it to the confirm callback. InitTextEditControl must run first:
 * it stores the view model, model and callback, builds the debounce timer that TextChanged
 * restarts, and calls Init. The flags _isSettingFontSizeFromCode, _isSettingFontFamilyFromCode and
 * _isUpdatingSelection stop property-changed callbacks from re-applying values that code, rather
 * than the user, is writing. A scale transform, reflection-based caret correction and a plain-text
 * paste handle a zoomed canvas and long pastes, and ExitWidget detaches the timer and event
 * handlers.
 */
using Config;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Helper;
using Brireria.Core.Program.Models.JsonModel.RichText;
using Brireria.UI.Common.Component.Buttons;
using Brireria.UI.Common.Component.Controls;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Device.ViewModel;
using Brireria.UI.Program.Helper;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.ViewModel.RightProperty.Text;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using static Brireria.Core.Program.Helper.CustomFontManager;
using Paragraph = System.Windows.Documents.Paragraph;

namespace Brireria.UI.Program.View
{
    /// <summary>
    /// TextEditControl.xaml 的交互逻辑
    /// </summary>
    public partial class TextEditControl : UserControl
    {
        /// <summary>
        /// Milliseconds of idle typing before the document is written back. Each TextChanged stops
        /// and restarts the timer, so a burst of keystrokes leads to a single UpdateRichText after
        /// the last key.
        /// </summary>
        private const int DebounceDelay = 600;
        /// <summary>
        /// Created in InitTextEditControl and null until then. ExitWidget treats null as "never
        /// initialised" and returns early.
        /// </summary>
        private DispatcherTimer _textChangedTimer;

        /// <summary>
        /// The same object is the source that Init loads and the target that UpdateRichText fills
        /// in place before it goes to the confirm callback.
        /// </summary>
        private RichTextInfo _richTextInfo;

        /// <summary>
        /// Static, so every instance of this control shares it and the last InitTextEditControl
        /// call wins. The font-size setter, Init and ApplyDefaultSettings read it without a null
        /// check, so they need InitTextEditControl to have received a non-null view model.
        /// </summary>
        private static TextPropertyBaseViewModel _textPropertyBaseViewModel;

        /// <summary>
        /// 是否是单行
        /// </summary>
        private bool _isSingleline;

        /// <summary>
        /// 确认编辑回调
        /// </summary>
        private Action<RichTextInfo> _onConfirmAction;

        /// <summary>
        /// The view model's SelectWidget at init time. UpdateRichText compares the current
        /// SelectWidget against it and drops the write-back once another widget is selected.
        /// </summary>
        private object _originalSelectWidget;

        /// <summary>
        /// Re-entrancy guards. They are set around SetValue calls made by code, so
        /// OnFontSizeChanged and OnFontFamilyChanged return early instead of applying the value to
        /// the selection a second time.
        /// </summary>
        private bool _isSettingFontSizeFromCode = false;
        private bool _isSettingFontFamilyFromCode = false;

        /// <summary>
        /// Used by SetDefaultSettings and as the metadata defaults of the text and back color
        /// dependency properties.
        /// </summary>
        private static readonly Color DefaultTextColor = Colors.Red;
        private static readonly Color DefaultBackColor = Colors.Transparent;
        private SolidColorBrush _backgroundColor;

        /// <summary>
        /// DefaultFontSize is the CustomFontSize default ("20"), the last fallback in
        /// EnsureFontSizeExplicitlySet, and the multi-line reset value in CbxFontSize_LostFocus.
        /// DefaultMixLineHeight replaces non-positive line heights.
        /// </summary>
        private static readonly double DefaultFontSize = 20;
        private static readonly double DefaultMixLineHeight = 0.1;
        /// <summary>
        /// The last canvas scale accepted by ApplyScale. Border sizes are divided by it to get the
        /// unscaled content size; it starts at 1, so the border size is used unchanged.
        /// </summary>
        private double _currentScale = 1d;
        /// <summary>
        /// When true, the background button is hidden and SetAllStyle (with isSelect true) styles
        /// the whole document instead of only the selection.
        /// </summary>
        private bool _isJt;

        /// <summary>
        /// The numeric size last accepted by the CustomFontSize setter. It skips repeated numbers
        /// and is the size OnFontSizeChanged applies to the selection.
        /// </summary>
        private double _selectedFontSize;

        /// <summary>
        /// The font manager's shared list. Adding to it (GetFontFamily, OnSelectFontCommand) or
        /// removing from it (delete command) changes it for every reader of
        /// CustomFontManager.Instance.
        /// </summary>
        private List<TerminalFontInfo> FontList => CustomFontManager.Instance.AllFontList;
        private List<TerminalFontInfo> _terminalDefaultFontInfoList = null;

        public TerminalFontInfo SelectedFontFamily
        {
            get { return (TerminalFontInfo)GetValue(SelectedFontFamilyProperty); }
            set { SetValue(SelectedFontFamilyProperty, value); }
        }

        /// <summary>
        /// User changes, for example from a binding on the font combo, reach OnFontFamilyChanged.
        /// Code paths write through SetSelectedFontFamilyInternal so they don't restyle the text.
        /// </summary>
        public static readonly DependencyProperty SelectedFontFamilyProperty =
            DependencyProperty.Register("SelectedFontFamily", typeof(TerminalFontInfo), typeof(TextEditControl), new PropertyMetadata(OnFontFamilyChanged));


        /// <summary>
        /// Null new values are ignored. For a user pick it syncs the combo, selects all if nothing
        /// is selected, and then applies the family to the selection.
        /// </summary>
        private static void OnFontFamilyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TextEditControl control)
            {
                if (e.NewValue is TerminalFontInfo fontInfo)
                {
                    // Set by SetSelectedFontFamilyInternal, so values read back from the selection
                    // only update the UI and never re-apply a font.
                    if (control._isSettingFontFamilyFromCode)
                    {
                        return;
                    }

                    // SetSelectFont writes the same value again through the guarded internal
                    // setter, so this call doesn't start another apply.
                    control.SetSelectFont(fontInfo);
                    control.CheckSelection();
                    control.ApplyFontFamilyToSelection(fontInfo);
                }
            }
        }

        /// <summary>
        /// Rewrites slot 0 of the single-line size list with the auto-size resource text of the new
        /// language and refreshes the combo. It then sets CustomFontSize again so the visible text
        /// matches the language and the view model's auto state.
        /// </summary>
        private void LangChanged(object sender, LanguageType e)
        {
            try
            {
                NLogHelper.LogDebug($"TextEditControl LangChanged {e}");
                FontSizeListSingle[0] = ResourceDictionaryManager.GetResource("Program_Text_AutoFontSize");
                CbxFontSize.Items.Refresh();

                // Without a view model there is nothing to read the size from, so only the list
                // entry is refreshed.
                if (_textPropertyBaseViewModel != null)
                {
                    if (_isSingleline && _textPropertyBaseViewModel.IsAutoFontSize)
                    {
                        CustomFontSize = ResourceDictionaryManager.GetResource("Program_Text_AutoFontSize");
                    }
                    else
                    {
                        CustomFontSize = _textPropertyBaseViewModel.FontSize.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("多语言异常", ex);
            }
        }

        /// <summary>
        /// Hooks LayoutUpdated so the caret correction runs after every layout pass. ExitWidget
        /// removes the handler.
        /// </summary>
        private void TextEditControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (RichTextBox != null)
            {
                RichTextBox.LayoutUpdated += RichTextBox_LayoutUpdated;
            }
        }

        /// <summary>
        /// 初始化TextEditControl
        /// 有数据
        /// </summary>
        public void InitTextEditControl(TextPropertyBaseViewModel textProperty, RichTextInfo richTextInfo, bool isSingleline, bool isJt, SolidColorBrush backgroundColor, Action<RichTextInfo> onConfirmAction)
        {
            // All inputs are stored before Init runs, because Init, the size setter and the
            // paste/apply paths read these fields rather than parameters.
            _textPropertyBaseViewModel = textProperty;
            _richTextInfo = richTextInfo;
            _isSingleline = isSingleline;
            _onConfirmAction = onConfirmAction;
            _backgroundColor = backgroundColor;
            _isJt = isJt;
            // Snapshot for the widget check in UpdateRichText; it is null when no view model is
            // given.
            _originalSelectWidget = textProperty?.SelectWidget;
            backGroundSelectBtn.Visibility = _isJt ? Visibility.Collapsed : Visibility.Visible;

            #region 打字延时器
            // A new timer is built on each call, and a Tick handler is added to it.
            // CancelButton_Click and ExitWidget remove that handler.
            _textChangedTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(DebounceDelay)
            };
            _textChangedTimer.Tick += OnDebounceTimerElapsed;
            #endregion

            #region 行间距
            // Line spacing only applies to multi-line text, so its editor is hidden for
            // single-line text.
            LineSpaceNumericControl.Visibility = isSingleline ? Visibility.Collapsed : Visibility.Visible;
            #endregion

            if (_textPropertyBaseViewModel != null)
            {
                // FontSize changes made in the property panel flow into the editor through this
                // handler. ExitWidget unsubscribes.
                _textPropertyBaseViewModel.PropertyChanged += TextPropertyBaseViewModel_PropertyChanged;
            }
            // Converts the model into the document. TextEditWindow_OnLoaded calls Init again when
            // a model is present, and each run rebuilds the document from _richTextInfo.
            Init();

            scroll.ScrollToLeftEnd();
        }

        /// <summary>
        /// 延时器回调函数
        /// </summary>
        private void OnDebounceTimerElapsed(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire once per pause instead of every 600 ms.
            _textChangedTimer.Stop();
            UpdateRichText();
        }

        /// <summary>
        /// Resets font, colors and spacing to the defaults. When reached from SelectionChanged,
        /// _isUpdatingSelection is set, so the LineSpace, LetterSpace and color callbacks return
        /// without touching the text.
        /// </summary>
        private void SetDefaultSettings()
        {
            SetSelectFont(FontList.FirstOrDefault());
            SelectedTextColorBrush = new SolidColorBrush(DefaultTextColor);
            SelectedBackColor = new SolidColorBrush(DefaultBackColor);

            LineSpace = 0;
            LetterSpace = 0;
            //字体
            ApplyDefaultSettings();
        }

        //当运行时不存在字体下拉列表时处理
        private void ApplyDefaultSettings()
        {
            // If neither the current nor the first listed font exists, it logs and returns, and
            // the document keeps its current font, size and colors.
            if (SelectedFontFamily == null)
            {
                // 如果没有选中字体，尝试设置第一个字体
                SetSelectedFontFamilyInternal(FontList.FirstOrDefault());
                if (SelectedFontFamily == null)
                {
                    NLogHelper.LogInfo(LogModuleType.UI, $"TextEditControl SetDefaultSettings ：未找到默认字体");
                    return;
                }
            }
            CbxFontFamily.SelectedItem = SelectedFontFamily;
            SetSelectFont(SelectedFontFamily);

            var fDoc = RichTextBox.Document;
            // A font inside a file is addressed by the file URI as base plus "./#" and the family
            // name. Document-level values are inherited by runs that have no local value of their
            // own.
            fDoc.FontFamily = new FontFamily(new Uri(SelectedFontFamily.FontPath ?? ""), "./#" + SelectedFontFamily.FontFamilyName);
            fDoc.FontSize = _textPropertyBaseViewModel.FontSize;
            fDoc.Background = SelectedBackColor;
            fDoc.Foreground = SelectedTextColorBrush;
        }

        /// <summary>
        /// 根据选择将一些程序内部的我们认定为默认的字体和颜色应用到选择的文字色块上
        /// </summary>
        private void ApplySettings()
        {
            // Runs when the document is empty (from SelectionChanged), so the caret position
            // carries the defaults and the first typed text picks them up. isSelect false makes
            // each apply act on the current selection even in Jt mode.
            SetDefaultSettings();

            var defaultFontFamily = FontList.FirstOrDefault();

            //字体
            ApplyFontFamilyToSelection(defaultFontFamily, false);

            if (defaultFontFamily != null)
            {
                // Setting the family on the control and on the document too means newly created
                // runs inherit it.
                RichTextBox.FontFamily = new FontFamily(new Uri(defaultFontFamily.FontPath ?? ""), "./#" + defaultFontFamily.FontFamilyName);
                RichTextBox.Document.FontFamily = RichTextBox.FontFamily;
                // 不要使用Foreground属性
            }

            //字号
            ApplyFontSizeToSelection(_textPropertyBaseViewModel.FontSize, false);

            //字体颜色
            ApplyTextColorToSelection(SelectedTextColorBrush, false);

            //背景色
            ApplyBacgkColorToSelection(SelectedBackColor);

            //加粗
            bool isBold = BoldButton.IsChecked.HasValue && BoldButton.IsChecked.Value;
            // The bold, italic and underline buttons keep their states, so an emptied document
            // still starts with the styles the user had switched on.
            ApplyFontWeightToSelection(isBold ? FontWeights.Bold : FontWeights.Normal, false);

            //斜体
            bool isItalic = ItalicButton.IsChecked.HasValue && ItalicButton.IsChecked.Value;
            ApplyFontStyleToSelection(isItalic ? FontStyles.Italic : FontStyles.Normal, false);

            //下划线
            bool isUnderline = UnderlineButton.IsChecked.HasValue && UnderlineButton.IsChecked.Value;
            ApplyTextDecorationsToSelection(isUnderline ? TextDecorations.Underline : null, false);
        }

        #region 字体

        /// <summary>
        /// 加载字体
        /// </summary>
        private void LoadFonts()
        {
            // The command opens the font file dialog and can always execute.
            SelectFontCommand = new DelegateCommand<object>((arg) =>
            {
                OnSelectFontCommand(arg);
            },
            (arg) => { return true; });
        }

        #endregion

        /// <summary>
        /// 多段下拉字体
        /// </summary>
        public List<string> FontSizeListMulti { get; set; }
        /// <summary>
        /// Get-only. Init binds it as the combo source for single-line text, and LangChanged
        /// rewrites its first entry.
        /// </summary>
        public List<string> FontSizeListSingle { get; }

        /// <summary>
        /// Typed as string so it can hold either a number or the auto-size resource text. The
        /// default is "20".
        /// </summary>
        public static readonly DependencyProperty CustomFontSizeProperty =
            DependencyProperty.Register("CustomFontSize", typeof(string), typeof(TextEditControl),
                new PropertyMetadata(DefaultFontSize.ToString(), OnFontSizeChanged));

        /// <summary>
        /// Bindings write through SetValue and so skip this setter. OnFontSizeChanged then calls
        /// it. Trace for "30": callback → setter stores 30, writes "30" under the code flag (the
        /// callback returns early), clears auto → callback applies 30 to the selection.
        /// </summary>
        public string CustomFontSize
        {
            get { return (string)GetValue(CustomFontSizeProperty); }
            set
            {
                // A string equal to the previous one returns at once. This also ends the callback
                // → setter → SetValue loop.
                if (value == _lastSelected)
                {
                    return;
                }
                _lastSelected = value;

                double num;
                // Any numeric change beyond double.Epsilon counts. num.ToString() normalises the
                // stored text, for example "30.0" becomes "30".
                if (double.TryParse(value, out num))
                {
                    if (Math.Abs(num - _selectedFontSize) > double.Epsilon)
                    {
                        _selectedFontSize = num;
                        _isSettingFontSizeFromCode = true;
                        SetValue(CustomFontSizeProperty, num.ToString());
                        _isSettingFontSizeFromCode = false;
                        // Typing a number always leaves auto mode on the view model.
                        _textPropertyBaseViewModel.IsAutoFontSize = false;
                    }
                }
                else if (!double.TryParse(value, out num) && _isSingleline)
                {
                    // Non-numeric text on a single-line box means auto size. After asking the view
                    // model to update with -1, the size read back from it is stored and applied,
                    // while the combo shows the auto resource text. Multi-line non-numeric text
                    // changes only _lastSelected.
                    _textPropertyBaseViewModel.IsAutoFontSize = true;
                    _textPropertyBaseViewModel.UpdateFontSize(-1);
                    _isSettingFontSizeFromCode = true;
                    _selectedFontSize = _textPropertyBaseViewModel.FontSize;
                    SetValue(CustomFontSizeProperty, ResourceDictionaryManager.GetResource("Program_Text_AutoFontSize"));
                    SetFontSize(_textPropertyBaseViewModel.FontSize);
                    _isSettingFontSizeFromCode = false;
                }
            }
        }

        /// <summary>
        /// Skips writes made by code. Trace for "600": it exceeds 512, so the setter and combo both
        /// get "512" and 512 is applied. "0" or "-5" returns without applying anything.
        /// </summary>
        private static void OnFontSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TextEditControl control)
            {
                if (control._isSettingFontSizeFromCode)
                {
                    return;
                }

                if (e.NewValue is string newValue)
                {
                    double num;
                    if (double.TryParse(newValue, out num))
                    {
                        // Sizes above 512 are capped here. Zero or negative sizes are ignored;
                        // the 8 minimum is enforced when the box loses focus.
                        if (num <= 0)
                        {
                            return;
                        }
                        if (num > 512)
                        {
                            // Setting the combo text as well makes the visible value change to the
                            // cap, not only the property.
                            control.CustomFontSize = 512.ToString();
                            control.CbxFontSize.Text = 512.ToString();
                        }
                        else
                        {
                            control.CustomFontSize = newValue;
                        }
                    }
                    else
                    {
                        control.CustomFontSize = newValue;
                    }
                    // Runs for every accepted user value. For non-numeric multi-line text,
                    // _selectedFontSize still holds the previous size, so that size is applied
                    // again.
                    control.CheckSelection();
                    control.ApplyFontSizeToSelection(control._selectedFontSize);
                }
            }
        }

        /// <summary>
        /// 当点击富本框外的区域，等修改东西的时候，光标如果不是在富本区域内，是个未选中状态。
        /// 所以需要做处理，当未选中的时候，默认选中所有，当修改东西的时候，就修改所有
        /// </summary>
        private void CheckSelection()
        {
            // While SelectionChanged is reading values back, the selection must not be widened.
            if (_isUpdatingSelection)
            {
                return;
            }
            // 确保用户必须选择文本，且没有光标闪烁（没有选中任何文本）
            if (RichTextBox.Selection.Start == RichTextBox.Selection.End && !RichTextBox.IsSelectionActive)
            {
                // Only a collapsed selection in a box without keyboard focus is expanded. A
                // toolbar edit made with nothing selected then styles all the text, while a caret
                // in a focused box is left as it is.
                RichTextBox.SelectAll();
            }
        }

        /// <summary>
        /// 设置样式
        /// </summary>
        /// <param name="action"></param>
        /// <param name="isSelect">是否选择</param>
        private void SetAllStyle(Action action, bool isSelect = true)
        {
            // Outside Jt mode, or with isSelect false, the action just acts on the current
            // selection. In Jt mode, with characters 3–5 selected, a bold click styles the whole
            // text and the 3–5 range is then selected again.
            if (!_isJt || !isSelect)
            {
                action.Invoke();
                return;
            }

            // The endpoints are captured before SelectAll so they can be restored afterwards.
            var selection = RichTextBox.Selection;
            var start = selection.Start;
            var end = selection.End;

            RichTextBox.SelectAll();
            action.Invoke();

            // The check runs after the action, on the same selection object the box returns.
            if (start != null && end != null && !selection.IsEmpty)
            {
                RichTextBox.Selection.Select(start, end);
            }
        }

        /// <summary>
        /// 设置字号
        /// </summary>
        private void ApplyFontSizeToSelection(double fontSize, bool isSelect = true)
        {
            // Routed through SetAllStyle so that Jt mode resizes all text.
            SetAllStyle(() => SetFontSize(fontSize), isSelect);
        }

        /// <summary>
        /// Besides applying the size, sizes above 50 recompute PageHeight so large glyphs fit.
        /// Example: border height 20, scale 0.25, size 100 → 20/0.25 = 80, raised to 100/0.25 =
        /// 400.
        /// </summary>
        private void SetFontSize(double fontSize)
        {
            var selection = RichTextBox.Selection;
            selection.ApplyPropertyValue(TextElement.FontSizeProperty, fontSize);
            // Re-selecting the same range after ApplyPropertyValue keeps the user's highlight in
            // place.
            var start = selection.Start;
            var end = selection.End;
            if (start != null && end != null && !selection.IsEmpty)
            {
                RichTextBox.Selection.Select(start, end);
            }
            // 在应用样式后，设置文档的固定尺寸（基于当前缩放比例）
            if (RichTextBox.Document != null && fontSize > 50)
            {
                // 使用当前缩放比例，如果缩放比例为0或负数，使用1
                double currentScale = _currentScale > 0 ? _currentScale : 1;
                // 使用border的实际高度来计算，避免使用固定的10000导致文档过高
                if (border != null && border.ActualHeight > 0)
                {
                    // 计算需要的文档高度（考虑字体大小和缩放）
                    // 确保文档高度至少能容纳当前字体大小
                    double calculatedHeight = border.ActualHeight / currentScale;
                    // 如果缩放比例很小，确保高度足够容纳大字体
                    if (currentScale < 0.5)
                    {
                        calculatedHeight = Math.Max(calculatedHeight, fontSize / currentScale);
                    }
                    RichTextBox.Document.PageHeight = calculatedHeight;
                }
            }
            // 强制刷新布局，确保光标位置正确
            RichTextBox.InvalidateVisual();
            // A synchronous layout pass, so the caret and LayoutUpdated see the new metrics
            // straight away.
            RichTextBox.UpdateLayout();
        }


        /// <summary>
        /// 设置字体
        /// </summary>
        private void ApplyFontFamilyToSelection(TerminalFontInfo? fontItem, bool isSelect = true)
        {
            // Null is ignored. A fresh FontFamily is built from the file path and family name on
            // each call.
            if (fontItem == null)
            {
                return;
            }
            SetAllStyle(() =>
            {
                RichTextBox.Selection.ApplyPropertyValue(TextElement.FontFamilyProperty, new FontFamily(new Uri(fontItem.FontPath ?? ""), "./#" + fontItem.FontFamilyName));
                //不能设置前景色
            }, isSelect);
        }

        /// <summary>
        /// 设置背景颜色
        /// 背景色需要单独设置，不继承整行设置
        /// </summary>
        private void ApplyBacgkColorToSelection(SolidColorBrush backColor)
        {
            // Not wrapped in SetAllStyle, so in Jt mode the background still goes only to the
            // selection.
            RichTextBox.Selection.ApplyPropertyValue(TextElement.BackgroundProperty, backColor);
        }

        /// <summary>
        /// 设置字体颜色
        /// </summary>
        private void ApplyTextColorToSelection(SolidColorBrush textColor, bool isSelect = true)
        {
            // Text color goes to the whole text in Jt mode and otherwise to the selection.
            SetAllStyle(() =>
            {
                RichTextBox.Selection.ApplyPropertyValue(TextElement.ForegroundProperty, textColor);
            }, isSelect);
        }

        /// <summary>
        /// 设置是否加粗
        /// </summary>
        private void ApplyFontWeightToSelection(FontWeight fontWeight, bool isSelect = true)
        {
            // FontWeight is applied to the selection, or to everything in Jt mode.
            SetAllStyle(() =>
            {
                RichTextBox.Selection.ApplyPropertyValue(TextElement.FontWeightProperty, fontWeight);
            }, isSelect);
        }

        /// <summary>
        /// 设置是否斜体
        /// </summary>
        private void ApplyFontStyleToSelection(FontStyle fontStyle, bool isSelect = true)
        {
            // FontStyle (italic or normal) follows the same selection rules as the other styles.
            SetAllStyle(() =>
            {
                RichTextBox.Selection.ApplyPropertyValue(TextElement.FontStyleProperty, fontStyle);
            }, isSelect);
        }

        /// <summary>
        /// 设置删除线（下划线）
        /// </summary>
        private void ApplyTextDecorationsToSelection(TextDecorationCollection textDecorations, bool isSelect = true)
        {
            // Passing null removes all decorations from the range, which is how underline is
            // switched off.
            SetAllStyle(() =>
            {
                RichTextBox.Selection.ApplyPropertyValue(Inline.TextDecorationsProperty, textDecorations);
            }, isSelect);
        }

        /// <summary>
        /// 设置字间距
        /// </summary>
        private void ApplyTextLetterSpacingToSelection(double letterSpacing)
        {
            // The value reaches the model, not the FlowDocument. The action runs UpdateRichText,
            // which copies LetterSpace into _richTextInfo and calls the confirm callback straight
            // away, without waiting for the debounce.
            SetAllStyle(() =>
            {
                UpdateRichText();
            }, true);
        }

        /// <summary>
        /// 设置行间距
        /// </summary>
        private void ApplyTextLineHeightToSelection(double lineHeight, bool isSelect = true)
        {
            // Every top-level paragraph in the document gets the line height, whatever the
            // selection. For example, LineSpace 0 becomes 0.1.
            SetAllStyle(() =>
            {
                // 确保lineHeight是正数，如果传入的值无效，使用默认值
                if (lineHeight <= 0)
                {
                    lineHeight = DefaultMixLineHeight;
                }
                // Only Paragraph blocks are changed; other block types are skipped.
                foreach (var block in RichTextBox.Document.Blocks)
                {
                    if (block is Paragraph paragraph)
                    {
                        paragraph.LineHeight = lineHeight;
                    }
                }
            }, isSelect);
        }

        #region 横向对齐

        /// <summary>
        /// 设置加粗
        /// </summary>
        private void BoldCommand(object sender, RoutedEventArgs e)
        {
            // The toggle has already flipped when the click arrives, so IsChecked is the new
            // state. The selection is captured after CheckSelection, so a select-all done there is
            // what gets restored.
            SetAllStyle(() =>
            {
                NLogHelper.LogDebug("加粗");
                bool isBold = BoldButton.IsChecked.HasValue && BoldButton.IsChecked.Value;
                CheckSelection();

                // 保存原始选择位置
                var originalStart = RichTextBox.Selection.Start;
                var originalEnd = RichTextBox.Selection.End;
                // A TextRange over the captured pointers lets the same span be re-selected after
                // styling.
                var originalSelection = new TextRange(originalStart, originalEnd);

                // 应用加粗样式到整个文本（如果没有选择）或选中的文本
                ApplyFontWeightToSelection(isBold ? FontWeights.Bold : FontWeights.Normal);

                // 恢复原始选择状态
                RichTextBox.Selection.Select(originalSelection.Start, originalSelection.End);
            }, true);
        }

        /// <summary>
        /// 设置斜体倾斜
        /// </summary>
        private void ItalicCommand(object sender, RoutedEventArgs e)
        {
            // Italic state is read from the already-toggled button, and the selection is widened
            // to all text if nothing is selected.
            SetAllStyle(() =>
            {
                NLogHelper.LogDebug("斜体");
                bool isItalic = ItalicButton.IsChecked.HasValue && ItalicButton.IsChecked.Value;
                CheckSelection();

                ApplyFontStyleToSelection(isItalic ? FontStyles.Italic : FontStyles.Normal);
            }, true);
        }

        /// <summary>
        /// 设置下划线
        /// </summary>
        private void UnderlineCommand(object sender, RoutedEventArgs e)
        {
            // Underline either adds the standard underline collection or clears decorations with
            // null.
            SetAllStyle(() =>
            {
                NLogHelper.LogDebug("下划线");
                bool isUnderline = UnderlineButton.IsChecked.HasValue && UnderlineButton.IsChecked.Value;
                CheckSelection();

                ApplyTextDecorationsToSelection(isUnderline ? TextDecorations.Underline : null);
            }, true);
        }

        #endregion

        #region 背景色

        /// <summary>
        /// Kept in sync with the toolbar color picker. While SelectionChanged reads a color back
        /// into it, the change callback does nothing.
        /// </summary>
        public SolidColorBrush SelectedBackColor
        {
            get { return (SolidColorBrush)GetValue(SelectedBackColorProperty); }
            set { SetValue(SelectedBackColorProperty, value); }
        }

        /// <summary>
        /// The default brush comes from DefaultBackColor.
        /// </summary>
        public static readonly DependencyProperty SelectedBackColorProperty =
            DependencyProperty.Register("SelectedBackColor", typeof(SolidColorBrush), typeof(TextEditControl), new PropertyMetadata(new SolidColorBrush(DefaultBackColor), onSelectedBackColorChanged));

        /// <summary>
        /// Non-brush values, foreign senders and read-backs from SelectionChanged are ignored.
        /// Otherwise it widens an empty selection and applies the brush.
        /// </summary>
        private static void onSelectedBackColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NLogHelper.LogDebug("背景色确认");
            if (e.NewValue is not SolidColorBrush newBrush)
            {
                return;
            }
            if (d is not TextEditControl control)
            {
                return;
            }

            if (control._isUpdatingSelection)
            {
                return;
            }
            control.CheckSelection();
            control.ApplyBacgkColorToSelection(newBrush);
        }

        /// <summary>
        /// 行间距
        /// </summary>
        public int LineSpace
        {
            // Whole-number line spacing. The metadata default is 1, while SetDefaultSettings sets
            // it to 0.
            get { return (int)GetValue(LineSpaceProperty); }
            set { SetValue(LineSpaceProperty, value); }
        }

        public static readonly DependencyProperty LineSpaceProperty =
            DependencyProperty.Register("LineSpace", typeof(int), typeof(TextEditControl), new PropertyMetadata(1, onLineSpaceChanged));

        /// <summary>
        /// On a user change it widens an empty selection and sets every paragraph's LineHeight to
        /// this integer; 0 or less becomes 0.1.
        /// </summary>
        private static void onLineSpaceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NLogHelper.LogDebug("行间距确认");
            if (e.NewValue is not int newNumber)
            {
                return;
            }
            if (d is not TextEditControl control)
            {
                return;
            }

            if (control._isUpdatingSelection)
            {
                return;
            }
            control.CheckSelection();
            control.ApplyTextLineHeightToSelection(newNumber);
        }

        /// <summary>
        /// 字间距
        /// </summary>
        public int LetterSpace
        {
            get { return (int)GetValue(LetterSpaceProperty); }
            set { SetValue(LetterSpaceProperty, value); }
        }

        /// <summary>
        /// The metadata default is 0. Changes are copied into the model rather than drawn in the
        /// editor.
        /// </summary>
        public static readonly DependencyProperty LetterSpaceProperty =
            DependencyProperty.Register("LetterSpace", typeof(int), typeof(TextEditControl), new PropertyMetadata(0, onLetterSpaceChanged));

        /// <summary>
        /// A user change triggers an immediate write-back through
        /// ApplyTextLetterSpacingToSelection.
        /// </summary>
        private static void onLetterSpaceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NLogHelper.LogDebug("字间距确认");
            if (e.NewValue is not int newNumber)
            {
                return;
            }
            if (d is not TextEditControl control)
            {
                return;
            }

            if (control._isUpdatingSelection)
            {
                return;
            }
            control.CheckSelection();
            control.ApplyTextLetterSpacingToSelection(newNumber);
        }

        /// <summary>
        /// 文字颜色
        /// </summary>
        public SolidColorBrush SelectedTextColorBrush
        {
            get { return (SolidColorBrush)GetValue(SelectedTextColorBrushProperty); }
            set { SetValue(SelectedTextColorBrushProperty, value); }
        }

        /// <summary>
        /// The metadata default brush comes from DefaultTextColor.
        /// </summary>
        public static readonly DependencyProperty SelectedTextColorBrushProperty =
            DependencyProperty.Register("SelectedTextColorBrush", typeof(SolidColorBrush), typeof(TextEditControl), new PropertyMetadata(new SolidColorBrush(DefaultTextColor), onSelectedTextColorBrushChanged));

        /// <summary>
        /// Same guards as the background color; a user change applies the brush through
        /// SetAllStyle.
        /// </summary>
        private static void onSelectedTextColorBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NLogHelper.LogDebug("文字颜色确认");
            if (e.NewValue is not SolidColorBrush newBrush)
            {
                return;
            }
            if (d is not TextEditControl control)
            {
                return;
            }

            if (control._isUpdatingSelection)
            {
                return;
            }
            control.CheckSelection();
            control.ApplyTextColorToSelection(newBrush);
        }

        /// <summary>
        /// 横向位置
        /// </summary>
        public string HorizontalAliment
        {
            // Holds "LEFT", "CENTER" or "RIGHT" after an alignment button is clicked. Its change
            // callback does nothing.
            get { return (string)GetValue(HorizontalAlimentProperty); }
            set { SetValue(HorizontalAlimentProperty, value); }
        }

        public static readonly DependencyProperty HorizontalAlimentProperty =
            DependencyProperty.Register("HorizontalAliment", typeof(string), typeof(TextEditControl), new PropertyMetadata(OnHorizontalAlimentChanged));

        private static void OnHorizontalAlimentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// 发送横向对齐
        /// </summary>
        public Action<string> HorizontalAlimentAction { get; set; }

        /// <summary>
        /// 左对齐
        /// </summary>
        private void AlignLeftButton_Click(object sender, RoutedEventArgs e)
        {
            // After CheckSelection, a still-empty selection (for example a caret in a focused box)
            // or a running read-back returns without changing anything. Otherwise every paragraph
            // the selection touches is aligned.
            SetAllStyle(() =>
            {
                NLogHelper.LogDebug("左对齐");
                CheckSelection();

                if (_isUpdatingSelection || RichTextBox.Selection.IsEmpty)
                {
                    return;
                }

                // Alignment is a paragraph property, so all paragraphs touched by the range
                // change, not just the selected characters.
                foreach (var paragraph in GetSelectedParagraphs())
                {
                    paragraph.TextAlignment = TextAlignment.Left;
                }

                HorizontalAliment = "LEFT";

                // 保存并恢复选择状态
                UpdateTextSelection();
            }, true);
        }

        /// <summary>
        /// 更新文字选择区域
        /// </summary>
        private void UpdateTextSelection()
        {
            // Re-selects the current range and forces layout so the caret is drawn at its new
            // place after an alignment change.
            var selection = RichTextBox.Selection;
            var start = selection.Start;
            var end = selection.End;
            if (start != null && end != null && !selection.IsEmpty)
            {
                RichTextBox.Selection.Select(start, end);
            }
            // 强制刷新布局，确保光标位置正确
            RichTextBox.InvalidateVisual();
            RichTextBox.UpdateLayout();
        }

        /// <summary>
        /// 获取选中的段落
        /// </summary>
        private List<Paragraph> GetSelectedParagraphs()
        {
            // Collects every distinct paragraph met while walking context positions from the
            // selection start to its end. A collapsed selection gives an empty list because the
            // loop never runs.
            var selection = RichTextBox.Selection;
            var start = selection.Start;
            var end = selection.End;
            if (start == null || end == null)
            {
                return new List<Paragraph>();
            }

            var paragraphs = new List<Paragraph>();
            var pointer = start;
            // Example: a range from the middle of paragraph A to the start of paragraph B gives
            // [A, B]. Contains keeps a paragraph from being added once per run.
            while (pointer != null && pointer.CompareTo(end) < 0)
            {
                var paragraph = pointer.Paragraph;
                if (paragraph != null && !paragraphs.Contains(paragraph))
                {
                    paragraphs.Add(paragraph);
                }
                pointer = pointer.GetNextContextPosition(LogicalDirection.Forward);
            }
            return paragraphs;
        }

        /// <summary>
        /// 居中对齐
        /// </summary>
        private void AlignCenterButton_Click(object sender, RoutedEventArgs e)
        {
            // The same flow as left alignment, with Center and "CENTER".
            SetAllStyle(() =>
            {
                NLogHelper.LogDebug("居中对齐");
                CheckSelection();
                if (_isUpdatingSelection || RichTextBox.Selection.IsEmpty)
                {
                    return;
                }

                foreach (var paragraph in GetSelectedParagraphs())
                {
                    paragraph.TextAlignment = TextAlignment.Center;
                }
                HorizontalAliment = "CENTER";
                // 保存并恢复选择状态
                UpdateTextSelection();
            }, true);

        }

        /// <summary>
        /// 右对齐
        /// </summary>
        private void AlignRightButton_Click(object sender, RoutedEventArgs e)
        {
            // The same flow as left alignment, with Right and "RIGHT".
            SetAllStyle(() =>
            {
                NLogHelper.LogDebug("右对齐");
                CheckSelection();

                if (_isUpdatingSelection || RichTextBox.Selection.IsEmpty)
                {
                    return;
                }

                foreach (var paragraph in GetSelectedParagraphs())
                {
                    paragraph.TextAlignment = TextAlignment.Right;
                }

                HorizontalAliment = "RIGHT";
                // 保存并恢复选择状态
                UpdateTextSelection();
            }, true);

        }
        #endregion 横向对齐

        #region 纵向对齐

        //垂直对齐属性
        public string VerticalAliment
        {
            // Holds "TOP", "CENTER" or "BOTTOM" from the vertical buttons. It starts as null, in
            // which case SetVerticalAlignment leaves the model untouched.
            get { return (string)GetValue(VerticalAlimentProperty); }
            set { SetValue(VerticalAlimentProperty, value); }
        }

        /// <summary>
        /// The change callback is empty; the value only matters when UpdateRichText copies it into
        /// the model.
        /// </summary>
        public static readonly DependencyProperty VerticalAlimentProperty =
            DependencyProperty.Register("VerticalAliment", typeof(string), typeof(TextEditControl), new PropertyMetadata(OnVerticalAlimentChanged));

        private static void OnVerticalAlimentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// 设置垂直对齐
        /// </summary>
        private void SetVerticalAlignment(RichTextInfo richTextInfo)
        {
            // Model paragraphs all get the same vertical alignment. A null list is skipped, and
            // an alignment that was never set keeps the stored values.
            if (VerticalAliment != null && richTextInfo.Content.Paragraphs != null)
            {
                foreach (var paragraph in richTextInfo.Content.Paragraphs)
                {
                    paragraph.VerticalAlignment = VerticalAliment;
                }
            }
        }

        /// <summary>
        /// 发送纵向对齐
        /// </summary>
        public Action<string> VerticalAlimentAction { get; set; }

        /// <summary>
        /// 顶端对齐
        /// </summary>
        private void AlignTopButton_Click(object sender, RoutedEventArgs e)
        {
            // Vertical alignment moves the whole RichTextBox inside its container, not paragraph
            // content. Calling TextChanged with a null sender skips the length check and only
            // restarts the debounce, so the model gets the alignment 600 ms later.
            NLogHelper.LogDebug("顶部对齐");
            RichTextBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
            RichTextBox.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            VerticalAliment = "TOP";
            RichTextBox_TextChanged(null, null);
        }

        /// <summary>
        /// 垂直居中对齐
        /// </summary>
        private void AlignMiddleButton_Click(object sender, RoutedEventArgs e)
        {
            // The same as the top button, with Center and "CENTER".
            NLogHelper.LogDebug("居中对齐");
            RichTextBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            RichTextBox.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            VerticalAliment = "CENTER";
            RichTextBox_TextChanged(null, null);
        }


        /// <summary>
        /// 底端对齐
        /// </summary>
        private void AlignBottomButton_Click(object sender, RoutedEventArgs e)
        {
            // The same as the top button, with Bottom and "BOTTOM".
            NLogHelper.LogDebug("底部对齐");
            RichTextBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Bottom;
            RichTextBox.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            VerticalAliment = "BOTTOM";
            RichTextBox_TextChanged(null, null);
        }
        #endregion


        /// <summary>
        /// 文字修改，同步
        /// </summary>
        private void RichTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Length is measured with TextRange.Text over the whole document, which also counts
            // the line break between paragraphs.
            NLogHelper.LogDebug("文本变化");
            // 只检查是否超限，不处理光标，避免影响点击光标时的显示

            if (sender is RichTextBox rtb)
            {
                // 如果超过最大长度，从末尾删除多余部分
                if (new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd).Text.Length > MAX_LENGTH)
                {
                    // Trims the document back to MAX_LENGTH characters of run text.
                    DeleteOverflow(rtb);
                }

                // 文本变化时更新光标位置
                Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                {
                    // Queued at Input priority so the caret correction runs after the edit has
                    // been laid out.
                    RichTextBox_LayoutUpdated(null, EventArgs.Empty);
                }));
            }

            // Stop then Start restarts the 600 ms countdown, so the write-back happens only after
            // the user pauses.
            _textChangedTimer.Stop();
            _textChangedTimer.Start();
        }

        /// <summary>
        /// 删除文本框的溢出字符
        /// </summary>
        private static void DeleteOverflow(RichTextBox rtb)
        {
            // Walks forward and subtracts each text run's length from the budget. Example with
            // MAX_LENGTH 15000 and runs of 10000 and 8000: 5000 remains at the second run, the
            // pointer moves 5000 chars into it, and the last 3000 are deleted.
            int remaining = MAX_LENGTH;
            var pointer = rtb.Document.ContentStart;
            while (pointer != null && remaining > 0)
            {
                if (pointer.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
                {
                    string text = pointer.GetTextInRun(LogicalDirection.Forward);
                    // Inside a text run each symbol is one character, so
                    // GetPositionAtOffset(remaining) lands exactly on the cut point.
                    if (remaining <= text.Length)
                    {
                        pointer = pointer.GetPositionAtOffset(remaining);
                        break;
                    }
                    remaining -= text.Length;
                }
                pointer = pointer.GetNextContextPosition(LogicalDirection.Forward);
            }

            if (pointer != null)
            {
                // If the walk ran off the end (pointer null), nothing is deleted.
                new TextRange(pointer, rtb.Document.ContentEnd).Text = "";
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // The current text is written back first, then the timer is stopped and its handler
            // removed so no pending tick fires afterwards.
            UpdateRichText();
            _textChangedTimer.Stop();
            // Later typing still restarts the timer, but with no handler attached nothing is
            // written.
            _textChangedTimer.Tick -= OnDebounceTimerElapsed;
        }

        /// <summary>
        /// 退出
        /// </summary>
        public void ExitWidget()
        {
            // Null means InitTextEditControl never ran, so there is nothing to detach.
            if (_textChangedTimer == null)
            {
                return;
            }

            _textChangedTimer.Stop();
            // A one-shot skip: the next UpdateRichText call returns without writing and clears the
            // flag.
            _isStop = true;
            _textChangedTimer.Tick -= OnDebounceTimerElapsed;
            // 取消事件订阅
            if (_textPropertyBaseViewModel != null)
            {
                _textPropertyBaseViewModel.PropertyChanged -= TextPropertyBaseViewModel_PropertyChanged;
            }
            // 取消LayoutUpdated事件订阅
            if (RichTextBox != null)
            {
                RichTextBox.LayoutUpdated -= RichTextBox_LayoutUpdated;
            }
        }

        /// <summary>
        /// 当ViewModel属性改变时更新RichTextBox
        /// </summary>
        private void TextPropertyBaseViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only FontSize is handled; nameof here yields "FontSize". Both branches raise the
            // code flag so that the changes made here don't loop back into the view model.
            if (e.PropertyName == nameof(_textPropertyBaseViewModel.FontSize) && _textPropertyBaseViewModel != null)
            {
                // 如果文本框处于自动字体，则不更新字号输入框
                if (_isSingleline && _textPropertyBaseViewModel.IsAutoFontSize)
                {
                    // In single-line auto mode the combo keeps the auto text; only the size is
                    // applied. isSelect false keeps Jt mode from selecting all.
                    _isSettingFontSizeFromCode = true;
                    _selectedFontSize = _textPropertyBaseViewModel.FontSize;
                    ApplyFontSizeToSelection(_textPropertyBaseViewModel.FontSize, false);
                    _isSettingFontSizeFromCode = false;
                }
                else
                {
                    // Otherwise the combo shows the new number and the same size is applied to the
                    // current selection.
                    _isSettingFontSizeFromCode = true;
                    CustomFontSize = _textPropertyBaseViewModel.FontSize.ToString();
                    _selectedFontSize = _textPropertyBaseViewModel.FontSize;
                    ApplyFontSizeToSelection(_textPropertyBaseViewModel.FontSize, false);
                    _isSettingFontSizeFromCode = false;
                }
            }
        }

        private void UpdateRichText()
        {
            // Consumes the one-shot skip set by ExitWidget.
            if (_isStop)
            {
                _isStop = false;
                return;
            }

            // 检查SelectWidget是否还是同一个，如果不是则不更新
            // 这可以防止在节点切换时将文本内容错误地更新到新节点
            if (_textPropertyBaseViewModel?.SelectWidget != _originalSelectWidget)
            {
                // Logged and returned when the property panel has moved on to another widget, so
                // this text isn't written into it.
                NLogHelper.LogDebug($"UpdateRichText: SelectWidget已切换，跳过更新。当前SelectWidget: {_textPropertyBaseViewModel?.SelectWidget?.GetHashCode()}, 原始SelectWidget: {_originalSelectWidget?.GetHashCode()}");
                return;
            }

            // 确保所有Run元素都明确设置了字体大小，避免在后续编辑中丢失
            EnsureFontSizeExplicitlySet();

            RichTextInfoAndFlowDocConverter richTextInfoAndFlowDocConverter = new RichTextInfoAndFlowDocConverter();
            // Serialization happens after EnsureFontSizeExplicitlySet, so every run carries a size
            // of its own.
            string xamlString = XamlWriter.Save(RichTextBox.Document);
            // 单行文本时，移除所有换行符，确保每个 Run 元素只代表文本的一部分，而不是整个文本
            // 如果包含换行符，ProcessBlock 会将包含换行符的整个文本作为一个 Run 处理，导致替换时整个文本都被替换
            if (_isSingleline && !string.IsNullOrWhiteSpace(xamlString))
            {
                // Single-line text has every CR and LF removed from the serialized markup before
                // conversion.
                xamlString = xamlString.Replace("\r", "").Replace("\n", "");
            }
            // The converter fills the existing _richTextInfo object in place rather than returning
            // a new one.
            richTextInfoAndFlowDocConverter.ConvertToRichTextInfo(xamlString, _richTextInfo, _isSingleline);

            // Spacing comes from the dependency properties, not from the document.
            _richTextInfo.LineSpacing = LineSpace;
            _richTextInfo.LetterSpacing = LetterSpace;

            //置换垂直对齐
            SetVerticalAlignment(_richTextInfo);

            // Runs synchronously on the UI thread; null callbacks are skipped.
            _onConfirmAction?.Invoke(_richTextInfo);
        }

        /// <summary>
        /// 确保所有Run元素都明确设置了字体大小，避免在后续编辑中丢失
        /// </summary>
        private void EnsureFontSizeExplicitlySet()
        {
            // Turns inherited font sizes into local values on each run and span before
            // serialization.
            var doc = RichTextBox.Document;
            if (doc == null)
            {
                return;
            }

            // 获取文档或段落的默认字体大小
            double defaultFontSize = doc.FontSize > 0 ? doc.FontSize : _textPropertyBaseViewModel?.FontSize ?? DefaultFontSize;

            // The fallback order is the document size if positive, then the view model size, then
            // 20. Spans pass their own size down as the fallback for their children.
            void EnsureInlineFontSize(InlineCollection inlines, double defaultSize)
            {
                foreach (var inline in inlines)
                {
                    if (inline is Run run)
                    {
                        // 检查是否已经明确设置了字体大小，必须是本地值而不是继承值
                        var localValue = run.ReadLocalValue(TextElement.FontSizeProperty);
                        // ReadLocalValue tells an explicit value apart from an inherited one; only
                        // runs without a local value are changed.
                        bool needsSet = localValue == DependencyProperty.UnsetValue;

                        if (needsSet)
                        {
                            // 如果没有明确设置字体大小，先尝试从继承值获取，如果没有则使用默认值
                            double fontSize = run.FontSize;
                            if (fontSize <= 0)
                            {
                                fontSize = defaultSize;
                            }
                            // 明确设置字体大小，防止在编辑时丢失
                            run.FontSize = fontSize;
                        }
                    }
                    else if (inline is Span span)
                    {
                        // 检查Span的字体大小，必须是本地值而不是继承值
                        var localValue = span.ReadLocalValue(TextElement.FontSizeProperty);
                        // A span without a local size is given its effective size, and its inlines
                        // are then processed recursively with that size.
                        double spanFontSize = localValue == DependencyProperty.UnsetValue ? defaultSize : span.FontSize;

                        // 如果Span本身没有明确设置字体大小，先从继承值获取，如果没有则使用默认值
                        if (localValue == DependencyProperty.UnsetValue)
                        {
                            spanFontSize = span.FontSize > 0 ? span.FontSize : defaultSize;
                            span.FontSize = spanFontSize;
                        }

                        // 递归处理Span内部的Inline
                        EnsureInlineFontSize(span.Inlines, spanFontSize);
                    }
                }
            }

            // 递归处理所有Block
            foreach (var block in doc.Blocks)
            {
                // Only top-level paragraphs are visited; lists, tables and sections are not
                // walked.
                if (block is Paragraph paragraph)
                {
                    EnsureInlineFontSize(paragraph.Inlines, defaultFontSize);
                }
            }
        }

        /// <summary>
        /// Set for the whole of RichTextBox_SelectionChanged so the property callbacks and
        /// CheckSelection ignore the values being read back.
        /// </summary>
        private bool _isUpdatingSelection;
        /// <summary>
        /// The last string given to the CustomFontSize setter; an equal string is ignored.
        /// </summary>
        private string _lastSelected;
        /// <summary>
        /// Maximum character count enforced by RichTextBox_TextChanged and DeleteOverflow.
        /// </summary>
        private const int MAX_LENGTH = 15000;
        /// <summary>
        /// Set by ExitWidget and cleared by the next UpdateRichText call.
        /// </summary>
        private bool _isStop;

        /// <summary>
        /// Mirrors the selection's formatting into the toolbar. Values that differ across the
        /// selection come back as UnsetValue and leave their controls unchanged, except the toggle
        /// buttons, which turn off.
        /// </summary>
        private void RichTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            _isUpdatingSelection = true;
            try
            {
                // IsSelectionActive is true only while the box has keyboard focus, so selection
                // changes made by code in an unfocused box are not mirrored.
                if (sender is RichTextBox rtb && rtb.IsSelectionActive)
                {
                    TextSelection selection = rtb.Selection;

                    //如果是空字符
                    if (RichTextBox.Document.ContentStart.CompareTo(RichTextBox.Document.ContentEnd) == 0)
                    {
                        // An empty document has nothing to read, so the defaults are stamped at
                        // the caret instead. The flag is cleared before the early return.
                        ApplySettings();
                        _isUpdatingSelection = false;
                        return;
                    }

                    // Update controls with selected text properties
                    FontFamily fontFamily = GetSelectionValue<FontFamily>(selection, TextElement.FontFamilyProperty);
                    // GetFontFamily may register a font found on disk in the shared list; null
                    // leaves the font combo as it is.
                    if (fontFamily != null)
                    {
                        SetSelectFont(GetFontFamily(fontFamily));
                    }

                    // A selection mixing colors returns null, and the color button keeps its
                    // previous brush.
                    SolidColorBrush? textColor = GetSelectionValue<SolidColorBrush>(selection, TextElement.ForegroundProperty);
                    if (textColor != null)
                    {
                        SelectedTextColorBrush = textColor;
                    }

                    SolidColorBrush? backColor = GetSelectionValue<SolidColorBrush>(selection, TextElement.BackgroundProperty);
                    if (backColor != null)
                    {
                        SelectedBackColor = backColor;
                    }

                    // In single-line auto mode the combo shows the auto text. Otherwise a uniform
                    // size is shown as a number, and the setter also clears the view model's auto
                    // flag.
                    object fontSize = selection.GetPropertyValue(TextElement.FontSizeProperty);
                    if (_richTextInfo.IsAutoFontSize && _isSingleline)
                    {
                        CustomFontSize = ResourceDictionaryManager.GetResource("Program_Text_AutoFontSize");
                    }
                    else if (fontSize != null && fontSize != DependencyProperty.UnsetValue)
                    {
                        CustomFontSize = fontSize.ToString() ?? "8px";
                    }

                    // Update toggle buttons
                    SetToggleState(BoldButton, selection, TextElement.FontWeightProperty, v => v.Equals(FontWeights.Bold));
                    SetToggleState(ItalicButton, selection, TextElement.FontStyleProperty, v => v.Equals(FontStyles.Italic));
                    SetToggleState(UnderlineButton, selection,
                        Inline.TextDecorationsProperty,
                        res =>
                        {
                            return res is TextDecorationCollection tdc && tdc.Count > 0 &&
                                (tdc.Any(td => td.Location == TextDecorationLocation.Underline));
                        });
                }
                // 强制刷新布局，确保光标位置正确
                Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                {
                    // Queued after the selection change so the caret correction sees the final
                    // caret.
                    RichTextBox_LayoutUpdated(null, EventArgs.Empty);
                }));
            }
            finally
            {
                // Reset in finally so an exception can't leave all property callbacks switched
                // off.
                _isUpdatingSelection = false;
            }
        }

        private TerminalFontInfo GetFontFamily(FontFamily fontFamily)
        {
            // A family built as "./#Name" matches the list entry whose FontFamilyName is "Name".
            var font = FontList.FirstOrDefault(x => x.FontFamilyName == fontFamily.ToString().Replace("./#", ""));

            if (font != null)
            {
                return font;
            }

            // A name missing from the list is looked up by path; without a path or an existing
            // file it returns null.
            string path = CustomFontManager.Instance.GetFontPath(fontFamily.ToString());
            //字库中不存在的时候
            if (string.IsNullOrEmpty(path) ||
                !Brireria.Base.Uitls.FileHelper.IsExistFile(path))
            {
                return null;
            }
            // A found file becomes a deletable entry added to the shared list, so later lookups
            // match on the first step.
            font = new TerminalFontInfo
            {
                FontFamilyName = fontFamily.ToString().Replace("./#", ""),
                FontDisplayName = fontFamily.ToString().Replace("./#", ""),
                FontPath = path,
                IsCanDelete = true,
                FontFamily = fontFamily
            };

            //主动赋值字库
            FontList.Add(font);
            return font;
        }

        private void TextEditWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Binding to itself lets the XAML read these dependency properties and commands.
            DataContext = this;
            //无富本初始化
            if (_richTextInfo == null)
            {
                return;
            }

            // Without a model nothing is loaded; with one, Init runs again and rebuilds the
            // document from it.
            Init();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            #region 默认字号
            // Single-line boxes use the list that includes the auto entry.
            if (_isSingleline)
            {
                CbxFontSize.ItemsSource = FontSizeListSingle;
            }
            else
            {
                CbxFontSize.ItemsSource = FontSizeListMulti;
            }

            // The combo shows the auto text or the view model size, and the setter's guards keep
            // this from being applied as a user change.
            if (_isSingleline && _textPropertyBaseViewModel.IsAutoFontSize)
            {
                CustomFontSize = ResourceDictionaryManager.GetResource("Program_Text_AutoFontSize");
            }
            else
            {
                CustomFontSize = _textPropertyBaseViewModel.FontSize.ToString();
            }
            #endregion

            #region 背景色
            RichTextBox.Background = _backgroundColor;
            #endregion

            // The current document is passed to the converter, and its result replaces the
            // document below.
            RichTextInfoAndFlowDocConverter modifier = new RichTextInfoAndFlowDocConverter();
            FlowDocument flowDocument = modifier.ConvertToFlowDocument(_richTextInfo, RichTextBox.Document);

            // The cast truncates, for example 1.5 becomes 1. Each assignment runs its change
            // callback when the value actually changes.
            LineSpace = (int)_richTextInfo.LineSpacing;
            LetterSpace = _richTextInfo.LetterSpacing;

            // A null conversion result leaves an empty document rather than a null one.
            RichTextBox.Document = flowDocument ?? (new FlowDocument());

            RichTextBox.Focus();

            // When focus was taken, SelectionChanged reads the font; otherwise the font is read
            // from the selection here.
            if (!RichTextBox.IsFocused)
            {
                //字体
                FontFamily? fontFamily = GetSelectionValue<FontFamily>(RichTextBox.Selection, TextElement.FontFamilyProperty);
                if (fontFamily != null)
                {
                    SetSelectFont(GetFontFamily(fontFamily));
                }
            }

            //全选
            // 检查文本框是否为空（兼容xaml序列化不同格式的富本）
            bool isEmpty = false;

            // 检查ViewModel中的RichTextInfo
            if (_richTextInfo?.Content?.Paragraphs == null || _richTextInfo.Content.Paragraphs.Count == 0)
            {
                // Counts as empty: no paragraphs, one paragraph with no lines, or one line with no
                // segments or a single segment equal to the placeholder resource text.
                isEmpty = true;
            }
            else if (_richTextInfo.Content.Paragraphs.Count == 1)
            {
                var para = _richTextInfo.Content.Paragraphs[0];
                if (para.Lines.Count == 0)
                {
                    isEmpty = true;
                }
                else if (para.Lines.Count == 1)
                {
                    // 检查是否为空或只包含请输入占位符
                    if (para.Lines[0].Segs.Count == 1)
                    {
                        if (para.Lines[0].Segs[0].Content == Brireria.Base.Utils.Helper.ResourceDictionaryManager.GetResource("Program_Text_PleaseInput"))
                        {
                            isEmpty = true;
                        }
                    }
                    else if (para.Lines[0].Segs.Count == 0)
                    {
                        isEmpty = true;
                    }
                }
            }
            // For empty text everything is selected so typing replaces the placeholder; otherwise
            // the caret goes to the end and the view scrolls there.
            if (isEmpty)
            {
                RichTextBox.SelectAll();
            }
            else
            {
                RichTextBox.Selection.Select(RichTextBox.Document.ContentEnd, RichTextBox.Document.ContentEnd);
                RichTextBox.ScrollToEnd();
            }

            // 注意：这里使用的是控件自身的垂直对齐，不是段落的垂直对齐
            switch (_richTextInfo.VerTextAlignment)
            {
                // Values other than these three (including null) keep the box's current vertical
                // alignment.
                case "CENTER":
                    RichTextBox.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    break;
                case "TOP":
                    RichTextBox.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    break;
                case "BOTTOM":
                    RichTextBox.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                    break;
            }

            // 在Loaded事件中初始化LayoutTransform（此时ActualWidth已可用）
            InitializeRichTextBoxWidth();
        }

        /// <summary>
        /// 当文档布局更新时，修复光标位置
        /// 通过反射获取光标元素并添加反向缩放，解决WPF RichTextBox在RenderTransform缩放情况下光标位置偏移的问题
        /// 参考: https://github.com/dotnet/wpf/issues/8566#issuecomment-3285226990
        /// </summary>
        private void RichTextBox_LayoutUpdated(object sender, EventArgs e)
        {
            // Runs after every layout pass, so it exits early when the box or its scale transform
            // is missing.
            if (RichTextBox == null || EditScaleTransform == null)
            {
                return;
            }

            // 只有当RichTextBox有焦点时才修复光标位置（光标只在焦点状态下显示）
            if (!RichTextBox.IsFocused)
            {
                // The caret is only drawn with focus, so unfocused passes are skipped.
                return;
            }

            try
            {
                // 获取当前的Selection对象
                TextSelection selection = RichTextBox.Selection;
                if (selection == null) return;

                // 使用反射获取SelectionEditor的CaretElement属性或_caretElement字段
                // 方案1: 尝试获取CaretElement属性
                PropertyInfo caretProp = selection.GetType().GetProperty("CaretElement",
                    BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

                // Looks for a non-public property on the selection object, first "CaretElement"
                // and then "Caret"; if neither exists nothing happens.
                if (caretProp == null)
                {
                    // 方案2: 如果CaretElement属性不存在，尝试获取Caret属性（某些WPF版本可能使用不同名称）
                    caretProp = selection.GetType().GetProperty("Caret",
                        BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                }

                if (caretProp != null)
                {
                    // Any reflection failure is caught below and only logged at debug level.
                    object caretElement = caretProp.GetValue(selection, null);
                    if (caretElement != null)
                    {
                        // 为光标添加反向缩放变换
                        UpdateCaretElement(caretElement, EditScaleTransform.ScaleX);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // 如果修复失败，记录日志但不中断程序
                NLogHelper.LogDebug($"修复光标位置时发生异常: {ex.Message}");
            }
        }

        /// <summary>
        /// 更新光标元素以处理缩放
        /// </summary>
        private static void UpdateCaretElement(object caretElement, double scaleX)
        {
            // 获取光标UIElement（可能是_caretElement字段或直接是UIElement）
            UIElement uiCaret = null;
            // The inner element is looked for in the "_caretElement" or "caretElement" field; if
            // neither field exists, the object itself is used when it is a UIElement.
            FieldInfo caretField = caretElement.GetType().GetField("_caretElement",
                BindingFlags.Instance | BindingFlags.NonPublic);
            if (caretField == null)
            {
                caretField = caretElement.GetType().GetField("caretElement",
                    BindingFlags.Instance | BindingFlags.NonPublic);
            }

            // A field that holds something other than a UIElement gives null, and no transform is
            // set.
            if (caretField != null)
            {
                uiCaret = caretField.GetValue(caretElement) as UIElement;
            }
            else
            {
                // 如果caretElement本身就是UIElement，直接使用
                uiCaret = caretElement as UIElement;
            }

            // 计算反向缩放：如果RichTextBox被缩放了5倍（scaleX = 5.0），光标需要反向缩放（1.0 / scaleX = 0.2）来抵消
            if (uiCaret != null)
            {
                // 创建一个与EditScaleTransform相反的缩放变换来抵消文档的缩放效果
                var inverseScale = new ScaleTransform(1.0 / scaleX, 1.0);
                // Only X is counter-scaled; Y stays 1, so the caret's height still follows the
                // zoom.
                uiCaret.RenderTransform = inverseScale;
            }
        }


        /// <summary>
        /// Updates the dependency property under the code flag and selects the same entry in the
        /// combo.
        /// </summary>
        private void SetSelectFont(TerminalFontInfo obj)
        {
            SetSelectedFontFamilyInternal(obj);
            CbxFontFamily.SelectedItem = obj;
        }

        /// <summary>
        /// 内部方法：设置字体属性，不触发外部调用
        /// </summary>
        private void SetSelectedFontFamilyInternal(TerminalFontInfo font)
        {
            // The flag makes OnFontFamilyChanged return, so reading a font back never restyles the
            // text.
            _isSettingFontFamilyFromCode = true;
            SetValue(SelectedFontFamilyProperty, font);
            _isSettingFontFamilyFromCode = false;
        }

        /// <summary>
        /// 辅助方法：从 TextSelection 安全地获取属性值（处理类型转换）
        /// </summary>
        private static T GetSelectionValue<T>(TextSelection selection, DependencyProperty property) where T : class
        {
            // Mixed values (UnsetValue) and values of another type both become null.
            object value = selection.GetPropertyValue(property);
            if (value == DependencyProperty.UnsetValue)
            {
                return null;
            }
            return value as T;
        }

        /// <summary>
        /// 辅助方法：设置 ToggleButton 的状态（根据是否所有文本都匹配）
        /// </summary>
        private static void SetToggleState(ToggleButton button, TextSelection selection,
            DependencyProperty property, Func<object, bool> checkFunc)
        {
            // A selection with mixed values turns the button off; otherwise the predicate decides.
            object value = selection.GetPropertyValue(property);

            // 如果值不一致，设为未选中，否则根据 checkFunc 判断
            if (value == DependencyProperty.UnsetValue)
            {
                button.IsChecked = false;
            }
            else
            {
                button.IsChecked = checkFunc(value);
            }
        }

        #region 新增字体对话框

        /// <summary>
        /// 选择字库文件命令
        /// </summary>
        public ICommand SelectFontCommand { get; set; }

        /// <summary>
        /// 选择文件，得到字体并加载
        /// </summary>
        public void OnSelectFontCommand(object obj)
        {
            //创建文件对话框
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            //设置文件对话框中需要打开的文件的扩展名
            openFileDialog.Filter = "(*.ttf)|*.ttf";
            //通过文件对话款得到点击的文件
            var res = openFileDialog.ShowDialog();
            // Only a confirmed .ttf choice continues. If the font manager can't load the file, an
            // error toast is shown and nothing is added.
            if (res == true)
            {
                var path = openFileDialog.FileName;
                //尝试加载字体，得到字体名称
                System.Drawing.FontFamily? name = CustomFontManager.AddFontToSystem(path);

                // A null family means the file could not be registered as a font.
                if (name == null)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("FontAddFail"), ResultType.Error);
                    return;
                }
                //实例化一个字库对象
                TerminalFontInfo font = new TerminalFontInfo
                {
                    FontFamilyName = name.Name,
                    FontDisplayName = name.Name,
                    FontPath = path,
                    FontFamily = new FontFamily(new Uri(path ?? ""), $"./#{name.Name}")
                };
                //主动赋值字库
                FontList.Add(font);
                // 为了避免多次添加相同的字库影响到后续工程文件中的文字段能获取字库，这里对其进行字典化管理
                CustomFontManager.Instance.AddFont(font.FontFamilyName, font.FontPath);
                //通知C++添加系统字体
                qt.RtPreviewDll.AddSystemFont(font.FontPath, font.FontFamilyName);
                // The new font is selected, the selection is widened if empty, and the font is
                // applied to it.
                SetSelectFont(font);
                CheckSelection();
                ApplyFontFamilyToSelection(font);
            }
        }


        //手动输入的字号 失去焦点时重设值（保证字体位置不偏移）
        private void CbxFontSize_OnLostFocus(object sender, EventArgs e)
        {
            // Clamps typed numbers to 8–512, for example "3" → 8 and "900" → 512, then applies the
            // size.
            if (sender is ComboBox comboBox && double.TryParse(comboBox.Text, out var result))
            {
                // After clamping, the value is stored, applied to the selection, and auto mode is
                // turned off in the model.
                result = Math.Min(512d, Math.Max(8d, result));
                CustomFontSize = result.ToString();
                ApplyFontSizeToSelection(result);
                _richTextInfo.IsAutoFontSize = false;
            }
            else
            {
                // Non-numeric text means auto size for single-line boxes only.
                _richTextInfo.IsAutoFontSize = _isSingleline;
            }
        }

        /// <summary>
        /// 手动输入的字号失去焦点
        /// </summary>
        private ICommand _editComboBoxInputFocusedCommand;
        /// <summary>
        /// Created lazily on first access and always executable.
        /// </summary>
        public ICommand EditComboBoxInputFocusedCommand
        {
            get
            {
                return _editComboBoxInputFocusedCommand ?? (_editComboBoxInputFocusedCommand = new DelegateCommand<object>((arg) =>
                {
                    OnEditComboBoxInputFocusedCommand(arg);
                },
                (arg) => { return true; }));
            }
        }
        /// <summary>
        /// The argument is the focus state. Only a loss of focus with integer text applies a
        /// clamped size; "12.5" fails int.TryParse and, on a single-line box, sets auto.
        /// </summary>
        private void OnEditComboBoxInputFocusedCommand(object obj)
        {
            bool isNum = int.TryParse(CustomFontSize, out int fontSize);
            if (obj is bool isFocused && !isFocused && isNum)
            {
                fontSize = Math.Min(512, Math.Max(8, fontSize));
                CustomFontSize = fontSize.ToString();
                ApplyFontSizeToSelection(fontSize);
                _richTextInfo.IsAutoFontSize = false;
            }
            else
            {
                // Also reached when focus is gained, so the model's auto flag follows whether the
                // current text is an integer.
                _richTextInfo.IsAutoFontSize = _isSingleline && !isNum;
            }
        }

        /// <summary>
        /// Created lazily; the argument must be a TerminalFontInfo or the call does nothing.
        /// </summary>
        public ICommand DeleteFontCommand
        {
            get
            {
                return _deleteFontCommand ?? (_deleteFontCommand = new DelegateCommand<object>((arg) =>
                {
                    OnDeleteFontCommand(arg);
                },
                (arg) => { return true; }));
            }
        }

        /// <summary>
        /// 删除字库命令
        /// </summary>
        private ICommand _deleteFontCommand;
        /// <summary>
        /// Nothing is removed until the user confirms the warning dialog, and the dialog only opens
        /// when its DataContext is a DialogBoxViewModel.
        /// </summary>
        private void OnDeleteFontCommand(object obj)
        {
            var item = obj as TerminalFontInfo;
            if (item != null)
            {
                {
                    DialogWindow dialogWindow = new DialogWindow(true);
                    DialogBoxViewModel? dialogContent = dialogWindow.DataContext as DialogBoxViewModel;
                    if (dialogContent != null)
                    {
                        dialogContent.SetDialogType(DialogType.Warning, "");
                        dialogContent.Content = string.Format(ResourceDictionaryManager.GetResource("Program_Font_DeleteTip1") ?? "");
                        dialogContent.ContentTip = ResourceDictionaryManager.GetResource("Program_Font_DeleteTip2");
                        dialogContent.TipsVisibility = Visibility.Visible;
                        // On confirm the font is removed from the manager's dictionary and from
                        // the shared list, then a success toast is shown.
                        dialogContent.ConfirmCallback = () =>
                        {
                            //将对象从资源字典删除
                            CustomFontManager.Instance.RemoveFont(item.FontFamilyName);
                            //将对象从列表中删除
                            FontList.Remove(item);
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Common_DeleteSuccess"), ResultType.Success);
                        };

                        dialogWindow.ShowDialog();
                    }
                }
            }
        }
        #endregion


        /// <summary>
        /// 拦截Ctrl+V快捷键
        /// </summary>
        private void RichTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Ctrl alone with V is caught. Marking it handled stops the built-in paste, so
            // only clipboard text arrives, styled like the text at the caret.
            if (e.Key == Key.V && Keyboard.Modifiers == ModifierKeys.Control)
            {
                PasteWithInheritedStyles(RichTextBox);
                e.Handled = true;
            }
        }

        /// <summary>
        /// 高效将剪贴板文本转为多Run富文本（支持超长文本）
        /// </summary>
        public static void PasteAsMultipleRuns(RichTextBox richTextBox)
        {
            // 1. 获取剪贴板纯文本
            string text = Clipboard.GetText();
            // Empty or non-text clipboard content does nothing.
            if (string.IsNullOrEmpty(text)) return;

            // 2. 删除当前选中的文本（避免覆盖冲突）
            if (!richTextBox.Selection.IsEmpty)
            {
                richTextBox.Selection.Text = string.Empty;
            }


            // 3. 初始化文档和插入位置
            richTextBox.Document ??= new FlowDocument();
            // With no paragraph at the caret, a new one is appended and insertion starts at its
            // beginning.
            TextPointer caretPos = richTextBox.CaretPosition;
            Paragraph currentParagraph = caretPos.Paragraph;

            // 强制创建新段落（如果光标不在有效段落）
            if (currentParagraph == null)
            {
                currentParagraph = new Paragraph();
                richTextBox.Document.Blocks.Add(currentParagraph);
                caretPos = currentParagraph.ContentStart;
            }

            // 4. 按换行符拆分文本（支持Windows/Linux/Mac）
            var lines = Regex.Split(text, @"\r\n|\r|\n", RegexOptions.None, TimeSpan.FromSeconds(1));
            // Splitting on CRLF, CR or LF with a one-second regex timeout; each line after the
            // first starts a new paragraph.
            TextPointer lastInsertPos = caretPos;

            for (int i = 0; i < lines.Length; i++)
            {
                // 空行直接新建段落（保留原始格式）
                if (string.IsNullOrEmpty(lines[i]))
                {
                    // An empty line adds a paragraph with no run.
                    var emptyPara = new Paragraph();
                    richTextBox.Document.Blocks.InsertAfter(currentParagraph, emptyPara);
                    currentParagraph = emptyPara;
                    lastInsertPos = currentParagraph.ContentStart;
                    continue;
                }

                // 创建Run并继承当前格式(这样不依赖控件的特定样式属性)
                Run run = new Run(lines[i]);
                // Runs take the control-level font, size, color and weight, not the formatting at
                // the caret.
                run.FontFamily = richTextBox.FontFamily;
                run.FontSize = richTextBox.FontSize;
                run.Foreground = richTextBox.Foreground;
                run.FontWeight = richTextBox.FontWeight;

                // 插入到当前插入位置所在的Inline之后，否则追加到段落末尾
                Inline refInline = lastInsertPos.Parent as Inline;
                // A run goes after the whole inline that holds the insertion position, not at the
                // exact character; otherwise it is appended to the paragraph.
                if (refInline != null)
                {
                    currentParagraph.Inlines.InsertAfter(refInline, run);
                }
                else
                {
                    currentParagraph.Inlines.Add(run);
                }
                lastInsertPos = run.ContentEnd;

                // 非最后一行：在当前段落后新建段落
                if (i < lines.Length - 1)
                {
                    // Each line except the last is followed by a new paragraph inserted after the
                    // current one.
                    var newParagraph = new Paragraph();
                    richTextBox.Document.Blocks.InsertAfter(currentParagraph, newParagraph);
                    currentParagraph = newParagraph;
                    lastInsertPos = currentParagraph.ContentStart;
                }
            }

            // 5. 移动光标到最后
            richTextBox.CaretPosition = lastInsertPos;
        }

        /// <summary>
        /// 带格式继承的粘贴优化版（比MultipleRuns更精准继承格式层级）
        /// </summary>
        public static void PasteWithInheritedStyles(RichTextBox richTextBox)
        {
            // 1. 获取剪贴板文本（纯文本）
            string text = Clipboard.GetText();
            // Empty or non-text clipboard content does nothing; a non-empty selection is deleted
            // first.
            if (string.IsNullOrEmpty(text)) return;

            // 2. 删除当前选中的文本（类似原生RichTextBox的粘贴行为）
            if (!richTextBox.Selection.IsEmpty)
            {
                richTextBox.Selection.Text = string.Empty;
            }

            // 3. 初始化文档（确保大文本输入时Document有效）
            richTextBox.Document ??= new FlowDocument();

            // 4. 获取插入位置的上下文：区分文档根级/段落内级
            TextPointer caretPos = richTextBox.CaretPosition;
            // A caret directly in the document root uses the first paragraph; a caret inside
            // content uses its own paragraph and inline.
            Paragraph currentParagraph;
            Inline currentInline = null; // 光标所在的Inline（如Run/Span，可能为null）

            // 关键：区分光标是在Document根级还是段落内级
            if (caretPos.Parent is FlowDocument)
            {
                // 场景1：粘贴在Document根级（Blocks级）→ 使用或创建段落作为包裹
                currentParagraph = GetOrCreateParagraphAtDocumentRoot(richTextBox, caretPos);
            }
            else
            {
                // 场景2：粘贴在段落内级（Inlines级）→ 使用光标所在的段落和Inline
                currentInline = caretPos.Parent as Inline;
                // Falls back to a new paragraph at the end when the caret has no paragraph or the
                // paragraph isn't a top-level block.
                currentParagraph = GetValidCurrentParagraph(richTextBox, caretPos);
            }

            // 5. 按优先级继承格式（Inline > 段落 > 控件默认）
            InlineStyle currentStyle = GetInheritedStyle(richTextBox, currentInline, currentParagraph);

            // 6. 按换行符拆分文本（支持Windows/Linux/Mac格式）
            List<string> textParts = SplitTextProperly(text);

            // At the document root, insertion starts at the paragraph's start so that runs are
            // created inside it.
            TextPointer lastInsertPos = caretPos;
            // 如果是Document根级，后续插入基于段落的ContentStart（确保段落结构完整）
            if (caretPos.Parent is FlowDocument)
            {
                lastInsertPos = currentParagraph.ContentStart;
            }

            // 7. 处理每个文本片段
            for (int i = 0; i < textParts.Count; i++)
            {
                // 7.1 创建Run并应用继承格式（Run是最小样式单元，精准继承）
                Inline refInline = lastInsertPos.Parent as Inline;
                // Given a position, the Run constructor inserts at that point. Example: caret
                // after "He" in "Hello" and pasting "X\nY" gives "He", X, "llo" in the first
                // paragraph and Y in a new one.
                Run newRun = new Run(textParts[i], refInline != null ? lastInsertPos : null)
                {
                    FontFamily = currentStyle.FontFamily,       // 继承字体
                    FontSize = currentStyle.FontSize,           // 继承字号
                    Foreground = currentStyle.Foreground,       // 继承文字颜色
                    FontWeight = currentStyle.FontWeight,       // 继承加粗
                    FontStyle = currentStyle.FontStyle,         // 继承斜体
                    TextDecorations = currentStyle.TextDecorations, // 继承下划线
                    FontStretch = currentStyle.FontStretch       // 继承字体拉伸（如紧凑/扩展）
                };

                // 7.2 插入Run到当前段落（保留原有段落格式）
                // 优先判断光标是否在Inline级（存在父Inline），有则已在光标处插入
                // The pasted run is placed at the insertion point when an inline holds it; with no
                // such inline it goes at the paragraph's end.
                if (refInline == null)
                {
                    // Without an enclosing inline, for example the start of a new paragraph, the
                    // run is appended to the paragraph.
                    currentParagraph.Inlines.Add(newRun); // 段落内首次插入
                }

                // 7.3 更新插入位置
                lastInsertPos = newRun.ContentEnd;

                // 7.4 非最后一段：在当前段落后新建段落
                if (i < textParts.Count - 1)
                {
                    // Parts after the first each go into a fresh paragraph inserted after the
                    // current one.
                    currentParagraph = InsertNewParagraphAfter(richTextBox, currentParagraph);
                    lastInsertPos = currentParagraph.ContentStart;
                }
            }

            // 8. 移动光标到文本末尾（用户体验优化）
            richTextBox.CaretPosition = lastInsertPos;
        }

        /// <summary>
        /// 获取/创建Document根级的段落（用于安全插入Run）
        /// </summary>
        private static Paragraph GetOrCreateParagraphAtDocumentRoot(RichTextBox richTextBox,
                                                                   TextPointer caretPos)
        {
            // 情况1：Document为空 → 创建第一个段落
            if (richTextBox.Document.Blocks.Count == 0)
            {
                // An empty document gets its first paragraph here; otherwise the first block is
                // used.
                var firstParagraph = new Paragraph();
                richTextBox.Document.Blocks.Add(firstParagraph);
                return firstParagraph;
            }
            else
            {
                // 情况2：Document有段落 → 优先在第一个段落插入（符合文本输入习惯）
                return richTextBox.Document.Blocks.FirstBlock as Paragraph ?? new Paragraph();
            }
        }

        /// <summary>
        /// 获取当前有效段落（避免在大文本中因光标位置问题无法插入）
        /// </summary>
        private static Paragraph GetValidCurrentParagraph(RichTextBox richTextBox,
                                                         TextPointer caretPos)
        {
            // 优先使用光标所在段落
            var currentParagraph = caretPos.Paragraph;

            // 若光标不在任何段落（如极端情况），在文档末尾新建段落
            if (currentParagraph == null)
            {
                // A caret outside any paragraph gets a new paragraph appended to the document.
                var newParagraph = new Paragraph();
                richTextBox.Document.Blocks.Add(newParagraph);
                return newParagraph;
            }

            // 若光标段落不属于当前Document（极端情况），同样在文档末尾新建段落
            bool isParagraphInDocument = IsParagraphInDocument(richTextBox, currentParagraph);
            // A paragraph nested in a list, table or section is not a top-level block, so the
            // paste goes into a new paragraph at the end.
            if (!isParagraphInDocument)
            {
                var newParagraph = new Paragraph();
                richTextBox.Document.Blocks.Add(newParagraph);
                return newParagraph;
            }

            return currentParagraph;
        }

        /// <summary>
        /// 辅助方法：检查段落是否属于某个Document（避免通过Document属性访问）
        /// </summary>
        private static bool IsParagraphInDocument(RichTextBox richTextBox, Paragraph paragraph)
        {
            // 遍历Document的所有Block，检查是否包含当前段落（替代paragraph.Document比较）
            foreach (var block in richTextBox.Document.Blocks)
            {
                // Only top-level blocks are compared, by reference.
                if (block == paragraph) // 引用相等即为同一个段落（兼容所有WPF版本）
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 插入新段落的辅助方法（避免重复代码）
        /// </summary>
        private static Paragraph InsertNewParagraphAfter(RichTextBox richTextBox, Paragraph targetParagraph)
        {
            // 若段落不属于当前Document（极端情况），新建段落添加到文档末尾
            if (!IsParagraphInDocument(richTextBox, targetParagraph))
            {
                // Used between pasted parts; a target outside the top-level blocks makes the new
                // paragraph go at the end.
                var newParagraph = new Paragraph();
                richTextBox.Document.Blocks.Add(newParagraph);
                return newParagraph;
            }

            // 正常情况：在目标段落后插入新段落
            Paragraph insertedParagraph = new Paragraph();
            richTextBox.Document.Blocks.InsertAfter(targetParagraph, insertedParagraph);
            return insertedParagraph;
        }


        /// <summary>
        /// 优化的样式继承方法（按优先级：Inline > 段落 > 控件默认）
        /// </summary>
        private static InlineStyle GetInheritedStyle(RichTextBox richTextBox,
                                                    Inline currentInline,
                                                    Paragraph currentParagraph)
        {
            // 优先级1：光标在Inline级 → 继承该Inline的格式（如Run/Span）
            if (currentInline != null)
            {
                // The inline's values come first. Weight, style and stretch fall back to the
                // paragraph, then the control, only when the inline's value is Normal.
                return new InlineStyle
                {
                    FontFamily = currentInline.FontFamily ?? currentParagraph?.FontFamily ?? richTextBox.FontFamily,
                    FontSize = currentInline.FontSize > 0 ? currentInline.FontSize : (currentParagraph != null && currentParagraph.FontSize > 0 ? currentParagraph.FontSize : richTextBox.FontSize),
                    Foreground = currentInline.Foreground ?? currentParagraph?.Foreground ?? richTextBox.Foreground,
                    Background = currentInline.Background ?? currentParagraph?.Background ?? richTextBox.Background,
                    FontWeight = currentInline.FontWeight != FontWeights.Normal ? currentInline.FontWeight : currentParagraph?.FontWeight ?? richTextBox.FontWeight,
                    FontStyle = currentInline.FontStyle != FontStyles.Normal ? currentInline.FontStyle : currentParagraph?.FontStyle ?? richTextBox.FontStyle,
                    FontStretch = currentInline.FontStretch != FontStretches.Normal ? currentInline.FontStretch : currentParagraph?.FontStretch ?? richTextBox.FontStretch
                };
            }
            // 优先级2：光标在段落级 → 继承段落格式
            else if (currentParagraph != null)
            {
                // Without an inline, paragraph values are used, with the control filling a missing
                // family, brush or non-positive size.
                return new InlineStyle
                {
                    FontFamily = currentParagraph.FontFamily ?? richTextBox.FontFamily,
                    FontSize = currentParagraph.FontSize > 0 ? currentParagraph.FontSize : richTextBox.FontSize,
                    Foreground = currentParagraph.Foreground ?? richTextBox.Foreground,
                    Background = currentParagraph.Background ?? richTextBox.Background,
                    FontWeight = currentParagraph.FontWeight,
                    FontStyle = currentParagraph.FontStyle,
                    FontStretch = currentParagraph.FontStretch
                };
            }
            // 优先级3：无段落 → 继承控件默认格式
            else
            {
                // With neither inline nor paragraph, the control's own values are used.
                return new InlineStyle
                {
                    FontFamily = richTextBox.FontFamily,
                    FontSize = richTextBox.FontSize,
                    Foreground = richTextBox.Foreground,
                    Background = richTextBox.Background,
                    FontWeight = richTextBox.FontWeight,
                    FontStyle = richTextBox.FontStyle,
                    FontStretch = richTextBox.FontStretch
                };
            }
        }

        //高效拆分文本的辅助方法
        private static List<string> SplitTextProperly(string text)
        {
            // CRLF counts as one break and a lone CR or LF as one each; the result always has
            // breaks + 1 entries. Example: "a\r\nb\n" → ["a", "b", ""].
            var parts = new List<string>();
            int start = 0;
            int length = text.Length;

            for (int i = 0; i < length; i++)
            {
                // The index skips the LF so CRLF doesn't produce an extra empty part.
                if (text[i] == '\r' && i + 1 < length && text[i + 1] == '\n')
                {
                    parts.Add(text.Substring(start, i - start));
                    i++; // 跳过\n
                    start = i + 1;
                }
                else if (text[i] == '\r' || text[i] == '\n')
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }

            // 添加最后一个部分
            parts.Add(text.Substring(start));
            // A trailing break leaves a final empty part, which becomes an empty run in a new
            // paragraph.
            return parts;
        }



        #region 右侧滚动

        /// <summary>
        /// Scrolls the toolbar strip to its right end; the left button does the opposite.
        /// </summary>
        private void rightBtn_Click(object sender, RoutedEventArgs e)
        {
            scroll.ScrollToRightEnd();
        }

        private void leftBtn_Click(object sender, RoutedEventArgs e)
        {
            scroll.ScrollToLeftEnd();
        }

        /// <summary>
        /// Single-line boxes accept any key, so the auto text can be typed.
        /// </summary>
        private void CbxFontSize_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (_isSingleline)
            {
                return;
            }
            bool isCtrl = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            bool isCtrlA = isCtrl && e.Key == Key.A;
            bool isErase = e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Left || e.Key == Key.Right;

            // Multi-line boxes allow top-row and keypad digits, Backspace, Delete, Left, Right and
            // Ctrl+A.
            if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) ||
                isErase || isCtrlA)
            {
                return;
            }

            // Every other key is swallowed before it reaches the combo text.
            e.Handled = true;
        }

        private void CbxFontSize_LostFocus(object sender, RoutedEventArgs e)
        {
            // Blank or non-integer text (including "12.5") is reset to the auto text for
            // single-line boxes or to "20" otherwise.
            if (string.IsNullOrWhiteSpace(CbxFontSize.Text) || !int.TryParse(CbxFontSize.Text, out int _))
            {
                if (_isSingleline)
                {
                    CbxFontSize.Text = ResourceDictionaryManager.GetResource("Program_Text_AutoFontSize");
                }
                else
                {
                    CbxFontSize.Text = DefaultFontSize.ToString();
                }
            }
        }

        #endregion
        /// <summary>
        /// Scales of zero or less, or a missing transform or box, are ignored.
        /// </summary>
        internal void ApplyScale(double canvasScale)
        {
            if (canvasScale <= 0 || EditScaleTransform == null || RichTextBox == null)
            {
                return;
            }

            // Stored before the queued update, which reads this field.
            _currentScale = canvasScale;

            // Loaded priority runs after pending layout, so the border's actual size is known when
            // the width is computed.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                UpdateRichTextBoxWidth();
                // 确保光标位置正确
                RichTextBox_LayoutUpdated(null, EventArgs.Empty);
            }), DispatcherPriority.Loaded);
        }

        /// <summary>
        /// 初始化RichTextBox的宽度（在控件加载完成后调用）
        /// </summary>
        private void InitializeRichTextBoxWidth()
        {
            // Without the box or its border there is nothing to size; otherwise the update is
            // queued until layout has run.
            if (RichTextBox == null || border == null)
            {
                return;
            }
            // 延迟初始化，确保控件已完全加载和布局
            Dispatcher.BeginInvoke(new Action(UpdateRichTextBoxWidth), DispatcherPriority.Loaded);
        }

        /// <summary>
        /// 更新RichTextBox的宽度以适应border的实际缩放后的宽度
        /// </summary>
        private void UpdateRichTextBoxWidth()
        {
            // Sets the zoom and lays the document out at unscaled size. Example: border width 400
            // and scale 2 → content width 200, which the transform scales back to 400.
            if (RichTextBox == null || border == null)
            {
                return;
            }
            // Both axes share one factor.
            EditScaleTransform.ScaleX = _currentScale;
            EditScaleTransform.ScaleY = _currentScale;

            // 只有当border的宽度大于0时才更新（避免初始化时出现异常值）
            if (border.ActualWidth > 0)
            {
                // 考虑到内容被缩放，需要用border的ActualWidth除以缩放比例得到真实内容宽度
                // 使用实际缩放比例，如果缩放比例为0或负数，使用1作为默认值
                double currentScale = _currentScale > 0 ? _currentScale : 1;
                // A border width of 0 (before first layout) skips the resize.
                double contentWidth = border.ActualWidth / currentScale;
                NLogHelper.LogDebug($"更新RichTextBox宽度 : {RichTextBox.Width}=>{contentWidth}, 缩放比例={currentScale}");
                RichTextBox.Width = contentWidth;

                // 设置文档的固定宽度，确保RichTextBox保持原始大小，不随scroll缩放
                // 这样可以保持光标偏移计算的准确性
                if (RichTextBox.Document != null)
                {
                    // PageWidth matches the box width so text wraps at the visible edge after
                    // scaling.
                    RichTextBox.Document.PageWidth = contentWidth;

                    // 同时需要设置文档的固定高度，以避免高度被缩放
                    // 使用border的实际高度
                    if (border.ActualHeight > 0)
                    {
                        // 计算需要的文档高度
                        double calculatedHeight = border.ActualHeight / currentScale;
                        // 如果缩放比例很小，确保高度足够容纳内容
                        if (currentScale < 0.5)
                        {
                            // 至少保证高度足够容纳一个标准行（400px）
                            calculatedHeight = Math.Max(calculatedHeight, 400 / currentScale);
                        }
                        // Example: scale 0.25 and border height 50 → 50/0.25 = 200, raised to
                        // 400/0.25 = 1600.
                        RichTextBox.Document.PageHeight = calculatedHeight;
                    }
                    else
                    {
                        // 如果border高度为0，使用一个较大的默认值，但确保至少能容纳400px的内容
                        double minHeight = Math.Max(10000 / currentScale, 400 / currentScale);
                        // For any positive scale, 10000/scale is the larger of the two, so that is
                        // the height used.
                        RichTextBox.Document.PageHeight = minHeight;
                    }

                    // 强制刷新布局，确保新设置的PageHeight能正确容纳现有内容
                    RichTextBox.InvalidateVisual();
                    RichTextBox.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// RichTextBox大小改变时更新宽度
        /// </summary>
        private void RichTextBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Re-runs the width and page-size calculation whenever the box size changes.
            UpdateRichTextBoxWidth();
        }

        /// <summary>
        /// border大小改变时更新RichTextBox的宽度
        /// </summary>
        private void Border_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the document width in step with the border when the window or panel is
            // resized.
            UpdateRichTextBoxWidth();
        }
    }
}
