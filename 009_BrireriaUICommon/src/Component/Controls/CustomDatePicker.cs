/*
 * Extends DatePicker so that its text follows the format produced by DateTimeToDateConverter,
 * StartDate and EndData track the Sunday-to-Saturday week of the selected date, and a command
 * selects today and closes the calendar. OnApplyTemplate picks up the popup and text box parts and
 * subscribes to Text changes through a property descriptor, and Loaded and Unloaded add and remove
 * that subscription. Formatting runs when the template is applied, the popup closes, the selected
 * date changes and the text changes. _isUpdatingText stops these writes from re-entering the
 * handlers.
 */
using Brireria.UI.Common.Component.Buttons;
using WPF.UI.Toolkit.Controls.Buttons;
using Brireria.UI.Common.Converters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Brireria.UI.Common.Component.Controls
{
    /// <summary>
    /// 自定义 <see cref="DatePicker"/> 日期选择器控件，实现 "Go to Today" 一键回到本日功能。<br />
    /// 本控件在默认 <see cref="DatePicker"/> 的基础上增加了如下能力：<br />
    ///  - 新增依赖属性 <see cref="StartDate"/>、<see cref="EndData"/>，方便绑定日期区间范围；<br />
    ///  - 通过 <see cref="CustomCalendarStyle"/> 可灵活覆盖原有日历样式；<br />
    ///  - 内置命令 <see cref="GoToTodayCommand"/>，绑定按钮即可一键跳转至今天。
    /// </summary>
    public class CustomDatePicker : DatePicker
    {
        /// <summary>
        /// 日期转换器，用于将选中日期格式化为显示文本。
        /// </summary>
        private static readonly DateTimeToDateConverter _dateConverter = new();
        
        /// <summary>
        /// 标记是否正在更新Text属性，防止循环更新
        /// </summary>
        private bool _isUpdatingText = false;
        /// <summary>
        /// Descriptor for DatePicker.Text used to watch text changes; it is kept so the same
        /// handler can be removed on unload and added again on load.
        /// </summary>
        private DependencyPropertyDescriptor? _textDescriptor;
        public CustomDatePicker()
        {
            // The command is set here as a local value; a binding or setter on GoToTodayCommand
            // replaces it.
            GoToTodayCommand = new RelayCommand(GoToday_Click);
            // Removing the handler on unload matters because the descriptor's value-changed
            // registration keeps a reference to the control.
            Unloaded += (s, e) => _textDescriptor?.RemoveValueChanged(this, OnTextPropertyChanged);
            Loaded += (s, e) =>
            {
                // 重新加载时恢复订阅，先移除避免重复
                _textDescriptor?.RemoveValueChanged(this, OnTextPropertyChanged);
                _textDescriptor?.AddValueChanged(this, OnTextPropertyChanged);
            };
        }
        /// <summary>
        /// The template's PART_TextBox. It stays null until a template is applied, or if the
        /// template lacks that part; the formatting code writes only when it is set.
        /// </summary>
        public DatePickerTextBox? textBox;
        private Popup? popup;
        private ImageButton goToday = new ImageButton();
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            // 移除旧事件订阅
            if (popup != null)
            {
                popup.Opened -= Popup_Opened;
                popup.Closed -= Popup_Closed;
            }
            
            // Either part may be null if the template lacks it; the code below checks before using
            // them.
            popup = GetTemplateChild("PART_Popup") as Popup;
            textBox = GetTemplateChild("PART_TextBox") as DatePickerTextBox;
            
            // 订阅Popup事件
            if (popup != null)
            {
                popup.Opened += Popup_Opened;
                popup.Closed += Popup_Closed;
            }
            
            // 移除旧的事件订阅
            if (_textDescriptor != null)
            {
                _textDescriptor.RemoveValueChanged(this, OnTextPropertyChanged);
            }
            
            // 订阅Text属性变化事件
            _textDescriptor = DependencyPropertyDescriptor.FromProperty(TextProperty, typeof(DatePicker));
            if (_textDescriptor != null)
            {
                _textDescriptor.AddValueChanged(this, OnTextPropertyChanged);
            }
            
            // 确保在UI线程上执行
            if (Dispatcher != null && Dispatcher.CheckAccess())
            {
                // On the UI thread, formatting is applied at once. Otherwise it is queued at
                // Loaded priority and skipped if no text box was found.
                UpdateDateFormat();
            }
            else
            {
                Dispatcher?.BeginInvoke(() =>
                {
                    if (textBox != null)
                    {
                        UpdateDateFormat();
                    }
                }, System.Windows.Threading.DispatcherPriority.Loaded);
            }
        }
        
        /// <summary>
        /// Popup打开事件
        /// </summary>
        private void Popup_Opened(object? sender, System.EventArgs e)
        {
            // Popup打开时不需要更新格式，因为用户可能还在选择日期
            // 格式会在Popup关闭时或者SelectedDate改变时更新
        }
        
        /// <summary>
        /// Popup关闭事件
        /// </summary>
        private void Popup_Closed(object? sender, System.EventArgs e)
        {
            // Popup关闭时，确保格式正确
            if (Dispatcher != null && Dispatcher.CheckAccess())
            {
                UpdateDateFormat();
            }
            else
            {
                Dispatcher?.BeginInvoke(() =>
                {
                    if (textBox != null)
                    {
                        UpdateDateFormat();
                    }
                }, System.Windows.Threading.DispatcherPriority.Loaded);
            }
        }
        
        /// <summary>
        /// 监听Text属性变化
        /// </summary>
        private void OnTextPropertyChanged(object? sender, System.EventArgs e)
        {
            // 如果正在更新中，不处理
            if (_isUpdatingText)
            {
                return;
            }
            
            // 只在SelectedDate已经设置但Text格式不对时才更新Text
            // 避免在初始化时覆盖绑定传递过来的格式
            if (SelectedDate.HasValue)
            {
                string currentText = Text ?? "";
                // 如果Text包含斜杠，说明可能被WPF重置了，需要更新
                if (!string.IsNullOrEmpty(currentText) && currentText.Contains("/"))
                {
                    // The text is compared with the converter output first, so an already
                    // formatted value causes no further write or change notification.
                    string formatted = (string)_dateConverter.Convert(SelectedDate.Value, typeof(string), null, CultureInfo.CurrentCulture);
                    if (!string.IsNullOrEmpty(formatted) && currentText != formatted)
                    {
                        // The guard stays set around both writes, so the Text change they raise
                        // comes back to this handler and returns at once.
                        _isUpdatingText = true;
                        try
                        {
                            // SetCurrentValue leaves any binding on Text in place instead of
                            // replacing it with a local value.
                            SetCurrentValue(TextProperty, formatted);
                            if (textBox != null)
                            {
                                textBox.SetCurrentValue(TextBox.TextProperty, formatted);
                            }
                        }
                        finally
                        {
                            _isUpdatingText = false;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// 更新日期显示格式
        /// </summary>
        private void UpdateDateFormat()
        {
            if (_isUpdatingText)
            {
                return;
            }
            
            if (SelectedDate.HasValue && textBox != null)
            {
                string formattedText = (string)_dateConverter.Convert(SelectedDate.Value, typeof(string), null, CultureInfo.CurrentCulture);
                if (!string.IsNullOrEmpty(formattedText))
                {
                    string currentText = Text ?? "";
                    // 只在Text格式不对时才更新，避免覆盖绑定传递过来的格式
                    if (currentText != formattedText)
                    {
                        // 如果Text包含斜杠，说明被WPF重置了，需要更新
                        // 如果Text不包含斜杠且为空，说明还没初始化，需要设置
                        // 如果Text包含横线，说明是绑定传递过来的格式，不应该更新
                        if (currentText.Contains("/") || string.IsNullOrEmpty(currentText) || !currentText.Contains("-"))
                        {
                            _isUpdatingText = true;
                            try
                            {
                                SetCurrentValue(TextProperty, formattedText);
                                textBox.SetCurrentValue(TextBox.TextProperty, formattedText);
                            }
                            finally
                            {
                                _isUpdatingText = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 跳转到本日。
        /// 选中 <see cref="DateTime.Now"/> 并关闭日历弹出层，保证 UI 及时反馈。
        /// </summary>
        private void GoToday_Click(object? obj)
        {
            // Setting SelectedDate also runs OnSelectedDateChanged, which reformats the text and
            // moves StartDate and EndData to this week.
            SelectedDate = DateTime.Now;
            ClosePopup();
        }

        /// <summary>
        /// 关闭日历弹出层（如已打开）。
        /// 额外暴露，以方便外部在 Loaded 事件等场景中调用。
        /// </summary>
        protected void ClosePopup()
        {
            if (popup != null && popup.IsOpen)
            {
                popup.IsOpen = false;
            }
        }

        /// <summary>
        /// 开始日期依赖属性
        /// </summary>
        public static readonly DependencyProperty StartDateProperty =
            DependencyProperty.Register(nameof(StartDate), typeof(DateTime), typeof(CustomDatePicker), new PropertyMetadata(DateTime.Now));

        /// <summary>
        /// 结束日期依赖属性
        /// </summary>
        public static readonly DependencyProperty EndDataProperty =
            DependencyProperty.Register(nameof(EndData), typeof(DateTime), typeof(CustomDatePicker), new PropertyMetadata(DateTime.Now));

        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime StartDate
        {
            // Until a date is selected, this returns the DateTime.Now default, which is captured
            // once when the type is initialized and shared by every instance.
            get => (DateTime)GetValue(StartDateProperty);
            set => SetValue(StartDateProperty, value);
        }

        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime EndData
        {
            // After a selection, OnSelectedDateChanged sets this to the Saturday six days after
            // StartDate.
            get => (DateTime)GetValue(EndDataProperty);
            set => SetValue(EndDataProperty, value);
        }

        /// <summary>
        /// 自定义日历样式依赖属性
        /// 外部可传入自定义 <see cref="Style"/> 以覆盖 <see cref="Calendar"/> 的默认皮肤。
        /// </summary>
        public static readonly DependencyProperty CustomCalendarStyleProperty =
            DependencyProperty.Register(nameof(CustomCalendarStyle), typeof(Style), typeof(CustomDatePicker), new FrameworkPropertyMetadata() { DefaultValue = null });

        public Style CustomCalendarStyle
        {
            // This class only stores the style and does not read it itself.
            get => (Style)GetValue(CustomCalendarStyleProperty);
            set => SetValue(CustomCalendarStyleProperty, value);
        }

        /// <summary>
        /// 当 <see cref="DatePicker.SelectedDate"/> 改变时触发。<br />
        /// 在触发默认逻辑后，额外按需求更新 <see cref="StartDate"/> 与 <see cref="EndData"/>，
        /// 以便外部可以根据当前选择动态绑定。
        /// </summary>
        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDateChanged(e);
            
            // 格式化日期显示
            if (Dispatcher != null && Dispatcher.CheckAccess())
            {
                UpdateDateFormat();
            }
            else
            {
                Dispatcher?.BeginInvoke(() =>
                {
                    if (textBox != null)
                    {
                        UpdateDateFormat();
                    }
                }, System.Windows.Threading.DispatcherPriority.Loaded);
            }

            // A cleared date gives null here, so StartDate and EndData keep their last values.
            // Example: a selected Wednesday gives the Sunday three days earlier as StartDate and
            // the following Saturday as EndData.
            var week = GetCurrentWeekDaysFromSundayToSaturday(SelectedDate);
            if (week == null || week.Count < 7)
                return; // 若参数非法直接返回，避免异常

            StartDate = week[0];
            EndData = week[6];
        }

        /// <summary>
        /// “Go to Today” 命令依赖属性
        /// </summary>
        public static readonly DependencyProperty GoToTodayCommandProperty =
            DependencyProperty.Register(nameof(GoToTodayCommand), typeof(ICommand), typeof(CustomDatePicker), new PropertyMetadata(null));

        /// <summary>
        /// 绑定一个自定义命令到按钮上，若未显式赋值则使用内部 <see cref="GoToToday_Click"/> 处理器的包装命令。
        /// </summary>
        public ICommand GoToTodayCommand
        {
            get => (ICommand)GetValue(GoToTodayCommandProperty);
            set => SetValue(GoToTodayCommandProperty, value);
        }


        /// <summary>
        /// 根据指定日期返回所在周（周日至周六）的 7 天日期集合。
        /// </summary>
        /// <param name="day">任意日期。</param>
        /// <returns>
        /// 成功：长度为 7 的集合，顺序固定为 Sunday → Saturday；<br />
        /// 失败（参数非法或出现异常）：返回 <c>null</c>。
        /// </returns>
        public static List<System.DateTime>? GetCurrentWeekDaysFromSundayToSaturday(System.DateTime? day)
        {
            // default(DateTime) is treated the same as no date, so no week is computed for it.
            if (day == null || day == default(System.DateTime))
                return null; // 参数非法直接返回 null

            // 直接强转失败时返回 null，避免异常
            int? dayOfWeekNumber = (int?)day?.DayOfWeek;
            if (dayOfWeekNumber == null)
                return null;                 // 理论上不会发生，但作为保险

            System.DateTime? firstDay;
            // AddDays throws ArgumentOutOfRangeException when the result would fall before
            // DateTime.MinValue; this is caught and returned as null.
            try
            {
                // 以 Sunday 作为一周的第一天
                firstDay = day?.AddDays(-dayOfWeekNumber.Value);
            }
            catch (System.Exception)
            {
                return null; // 极端情况下 AddDays 失败
            }

            if (firstDay == null)
                return null;                 // 防御式编程

            var week = new List<System.DateTime>();
            // Adds 0 to 6 days to Sunday, so a returned list always has exactly seven entries in
            // Sunday-to-Saturday order.
            for (int i = 0; i < 7; i++)
            {
                var d = firstDay?.AddDays(i);
                if (d == null)
                    return null;             // 安全检查
                week.Add(d.Value);           // 转成不可空类型再添加
            }

            return week;
        }
    }
}
