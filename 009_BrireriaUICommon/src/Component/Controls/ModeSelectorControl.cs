/*
 * A templated three-way mode switch whose template must supply three ToggleButtons that behave
 * like radio buttons. When the template is applied, the buttons are looked up and each gets the
 * shared Checked handler, which unchecks the previously checked button. Each button also gets its
 * own Click handler, which records a mode name in SelectedMode and raises the matching event. A
 * ToggleButton flips its state before it raises Click, so the Checked handler runs first. Clicking
 * the button that is already selected only restores its checked state and raises no event.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Brireria.UI.Common.Component.Controls
{
    [TemplatePart(Name = "PART_StopButton", Type = typeof(System.Windows.Controls.Button))]
    [TemplatePart(Name = "PART_ScrollButton", Type = typeof(System.Windows.Controls.Button))]
    [TemplatePart(Name = "PART_PageTurnButton", Type = typeof(System.Windows.Controls.Button))]
    public class ModeSelectorControl : System.Windows.Controls.Control
    {

        #region 依赖属性
        // 依赖属性注册，统一定义所有控件的宽度
        public static readonly DependencyProperty ButtonWidthProperty =
        DependencyProperty.Register("ButtonWidth", typeof(double), typeof(ModeSelectorControl), new FrameworkPropertyMetadata(80.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));
        // 依赖属性注册，统一定义静止按钮的显示内容
        public static readonly DependencyProperty StopButtonContentProperty =
        DependencyProperty.Register("StopButtonContent", typeof(string), typeof(ModeSelectorControl), new PropertyMetadata("静止"));
        // 依赖属性注册，统一定义滚动按钮的显示内容
        public static readonly DependencyProperty ScrollButtonContentProperty =
        DependencyProperty.Register("ScrollButtonContent", typeof(string), typeof(ModeSelectorControl), new PropertyMetadata("滚动"));
        // 依赖属性注册，统一定义翻页按钮的显示内容
        public static readonly DependencyProperty PageTurnButtonContentProperty =
        DependencyProperty.Register("PageTurnButtonContent", typeof(string), typeof(ModeSelectorControl), new PropertyMetadata("翻页"));
        // 注册 SelectedMode 依赖属性
        public static readonly DependencyProperty SelectedModeProperty =
        DependencyProperty.Register("SelectedMode", typeof(string), typeof(ModeSelectorControl), new PropertyMetadata(""));

        // 注册 IsStop 依赖属性
        public static readonly DependencyProperty IsStopProperty =
        DependencyProperty.Register("IsStop", typeof(bool), typeof(ModeSelectorControl), new PropertyMetadata(false));

        // 注册 IsScroll 依赖属性
        public static readonly DependencyProperty IsScrollProperty =
        DependencyProperty.Register("IsScroll", typeof(bool), typeof(ModeSelectorControl), new PropertyMetadata(false));

        // 注册 IsTurn 依赖属性
        public static readonly DependencyProperty IsTurnProperty =
        DependencyProperty.Register("IsTurn", typeof(bool), typeof(ModeSelectorControl), new PropertyMetadata(false));

        #endregion
        #region 字段

        /// <summary>
        /// These stay null until OnApplyTemplate finds the parts; _currentCheckedButton tracks the
        /// one button that is allowed to stay checked.
        /// </summary>
        private ToggleButton? _stopButton;
        private ToggleButton? _scrollButton;
        private ToggleButton? _pageTurnButton;
        private ToggleButton? _currentCheckedButton;

        #endregion
        #region 类属性

        /// <summary>
        /// 静止模式是否选中
        /// </summary>
        public bool IsStop
        {
            get { return (bool)GetValue(IsStopProperty); }
            set { SetValue(IsStopProperty, value); }
        }

        /// <summary>
        /// 滚动模式是否选中
        /// </summary>
        public bool IsScroll
        {
            get { return (bool)GetValue(IsScrollProperty); }
            set { SetValue(IsScrollProperty, value); }
        }

        /// <summary>
        /// 翻页模式是否选中
        /// </summary>
        public bool IsTurn
        {
            get { return (bool)GetValue(IsTurnProperty); }
            set { SetValue(IsTurnProperty, value); }
        }
        /// <summary>
        /// 自定义"静止"按钮的显示内容
        /// </summary>
        public string StopButtonContent
        {
            get { return (string)GetValue(StopButtonContentProperty); }
            set { SetValue(StopButtonContentProperty, value); }
        }

        /// <summary>
        /// 自定义"滚动"按钮的显示内容
        /// </summary>
        public string ScrollButtonContent
        {
            get { return (string)GetValue(ScrollButtonContentProperty); }
            set { SetValue(ScrollButtonContentProperty, value); }
        }

        /// <summary>
        /// 自定义"翻页"按钮的显示内容
        /// </summary>
        public string PageTurnButtonContent
        {
            get { return (string)GetValue(PageTurnButtonContentProperty); }
            set { SetValue(PageTurnButtonContentProperty, value); }
        }
        /// <summary>
        /// 选中的按钮
        /// </summary>
        public string SelectedMode
        {
            get => (string)GetValue(SelectedModeProperty);
            set => SetValue(SelectedModeProperty, value);
        }

        /// <summary>
        /// 统一按钮的宽度
        /// </summary>
        public double ButtonWidth
        {
            get { return (double)GetValue(ButtonWidthProperty); }
            set { SetValue(ButtonWidthProperty, value); }
        }

        #endregion
        #region 类事件

        /// <summary>
        /// Raised with this control as sender and the original click arguments, and only when a
        /// button that was not selected is clicked.
        /// </summary>
        public event RoutedEventHandler? StopSelected;
        public event RoutedEventHandler? ScrollSelected;
        public event RoutedEventHandler? PageTurnSelected;

        #endregion
        #region override方法
        // 注册该控件的默认样式
        static ModeSelectorControl()
        {
            // Points the default style key at this type, so WPF applies the theme style registered
            // for it, and with it the template that provides the PART_ buttons.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ModeSelectorControl), new FrameworkPropertyMetadata(typeof(ModeSelectorControl)));
        }

        // 重写该方法，表示控件被正确挂载到可视化树上后，才能查找模板中的子控件
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Each part is cast to ToggleButton, so a part that is missing or of another type
            // leaves its field null. The early return below then leaves all three buttons unwired.
            _stopButton = GetTemplateChild("PART_StopButton") as ToggleButton;
            _scrollButton = GetTemplateChild("PART_ScrollButton") as ToggleButton;
            _pageTurnButton = GetTemplateChild("PART_PageTurnButton") as ToggleButton;

            //判空
            if (_stopButton == null || _scrollButton == null || _pageTurnButton == null)
                return;

            //注册所有按钮的事件处理程序，一个处理程序处理所有按钮的事件
            foreach (var btn in new[] { _stopButton, _scrollButton, _pageTurnButton })
            {
                if (btn != null)
                {
                    // Sharing OnButtonChecked across the three buttons is what makes them mutually
                    // exclusive.
                    btn.Checked += OnButtonChecked;
                }
            }

            //  如果某个 ToggleButton 被用户直接点击过，这段代码会触发每一个之前定义的 "Click" 事件
            if (_stopButton != null)
                _stopButton.Click += OnStopButtonClick;
            if (_scrollButton != null)
                _scrollButton.Click += OnScrollButtonClick;
            if (_pageTurnButton != null)
                _pageTurnButton.Click += OnPageTurnButtonClick;
        }

        #endregion
        #region 时间处理程序

        /// <summary>
        /// 定义"静止"按钮的事件处理程序
        /// </summary>
        private void OnStopButtonClick(object sender, RoutedEventArgs e)
        {
            // By the time Click fires, the button has already toggled. A button that was not
            // selected is now checked, OnButtonChecked has already run, and KeepChecked returns
            // false. The selected button has just unchecked itself, so KeepChecked re-checks it
            // and the method stops without raising StopSelected.
            if (KeepChecked(sender)) return;
            // This overwrites the Tag-based value that OnButtonChecked just wrote with a fixed
            // name.
            SelectedMode = "Stop";
            StopSelected?.Invoke(this, e); // 分发事件
        }

        /// <summary>
        /// 定义"滚动"按钮的事件处理程序
        /// </summary>
        private void OnScrollButtonClick(object sender, RoutedEventArgs e)
        {
            // Same flow as the Stop handler: a repeated click on the selected button is turned
            // back into a checked state and raises nothing.
            if (KeepChecked(sender)) return;
            SelectedMode = "Scroll";
            ScrollSelected?.Invoke(this, e);//分发事件
        }

        /// <summary>
        /// 定义"翻页"按钮的事件处理程序
        /// </summary>
        private void OnPageTurnButtonClick(object sender, RoutedEventArgs e)
        {
            // Same flow as the Stop handler, ending with the "PageTurn" name and the
            // PageTurnSelected event.
            if (KeepChecked(sender)) return;
            SelectedMode = "PageTurn";
            PageTurnSelected?.Invoke(this, e);
        }

        #endregion
        #region 内部方法

        // 此段代码确保同一时间只有一个 ToggleButton 被选中
        private void OnButtonChecked(object sender, RoutedEventArgs e)
        {

            // 如果当前已经有一个按钮选中，取消选中
            if (_currentCheckedButton != null && _currentCheckedButton != sender)
            {
                // Unchecking raises Unchecked rather than Checked, so this handler is not
                // re-entered; for example, with Stop checked, checking Scroll clears Stop here.
                _currentCheckedButton.IsChecked = false;  // 取消选中上一个按钮
            }
            _currentCheckedButton = sender as ToggleButton;
            // At this point the mode comes from the button's Tag; the Click handler that runs next
            // replaces it with its fixed name.
            SelectedMode = _currentCheckedButton?.Tag.ToString();  // 通过 Tag 获取模式

        }


        // 点击已选中的按钮时保持其选中状态，返回 true 表示无需再分发事件
        private static bool KeepChecked(object sender)
        {
            // Returns true only when it had to restore the check mark. Setting IsChecked to true
            // raises Checked again, and OnButtonChecked finds the same button as current and only
            // re-reads its Tag.
            if (sender is ToggleButton button && button.IsChecked != true)
            {
                button.IsChecked = true;
                return true;
            }
            return false;
        }

        #endregion
    }
}
