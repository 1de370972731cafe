/*
 * A DatePicker that adds a Watermark string, a style for its drop-down calendar and two command
 * properties, and reformats its text through DateTimeToDateConverter. After the selected date
 * changes, and whenever Text changes while a date is selected, Text is replaced with the
 * converter's output if it contains "/" (or, after a date change, if it is empty). The
 * _isUpdatingText flag keeps those writes from starting another pass. The Text listener is created
 * in OnApplyTemplate and attached or detached on Loaded and Unloaded. ClearSearchCommand is
 * created in the constructor, while GoToTodayCommand has no default.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Brireria.UI.Common.Converters;
using Microsoft.Practices.Composite.Presentation.Commands;
using System.Windows.Input;
using System.Windows.Threading;
using System.Globalization;
using System;

namespace Brireria.UI.Common.Component.Controls
{
    /// <summary>
    /// 带水印的日期选择控件
    /// </summary>
    public class WatermarkDatePicker : DatePicker
    {
        // 日期转换器实例
        private static readonly DateTimeToDateConverter _dateConverter = new DateTimeToDateConverter();

        // 标识是否正在更新文本，防止递归调用
        private bool _isUpdatingText;

        // 文本属性的描述符，用于监听属性变化
        private DependencyPropertyDescriptor _textDescriptor;

        // 依赖属性：自定义日历样式
        public static readonly DependencyProperty CustomCalendarStyleProperty =
            DependencyProperty.Register(
            "CustomCalendarStyle",
            typeof(Style),
            typeof(WatermarkDatePicker),
            new FrameworkPropertyMetadata(null));

        // 依赖属性：水印文本
        public static readonly DependencyProperty WatermarkProperty =
        DependencyProperty.Register(
        "Watermark",
        typeof(string),
        typeof(WatermarkDatePicker),
        new PropertyMetadata(null));

        // 依赖属性：清空搜索命令
        public static readonly DependencyProperty ClearSearchCommandProperty =
            DependencyProperty.Register(
            "ClearSearchCommand",
            typeof(ICommand),
            typeof(WatermarkDatePicker),
            new PropertyMetadata(null));

        // 依赖属性：转到今天命令
        public static readonly DependencyProperty GoToTodayCommandProperty =
            DependencyProperty.Register(
            "GoToTodayCommand",
            typeof(ICommand),
            typeof(WatermarkDatePicker),
            new PropertyMetadata(null));

        // 日期文本框
        public DatePickerTextBox textBox;
        // 弹出窗口
        private Popup popup;

        /// <summary>
        /// 应用模板时调用
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // 获取模板中的日期文本框和弹出窗口
            textBox = GetTemplateChild("PART_TextBox") as DatePickerTextBox;
            popup = GetTemplateChild("PART_Popup") as Popup;

            // 应用自定义日历样式
            FrameworkElement calendar = popup.Child as System.Windows.Controls.Calendar;
            // The template is expected to give PART_Popup a Calendar as its child. ApplyTemplate
            // builds the calendar's visual tree from the new style at once instead of waiting for
            // the popup to open.
            calendar.Style = this.CustomCalendarStyle;
            calendar.ApplyTemplate();

            // 移除之前的监听
            if (_textDescriptor != null)
            {
                // A template can be applied more than once, and the earlier subscription is
                // removed so that only one handler stays attached.
                _textDescriptor.RemoveValueChanged(this, OnTextPropertyChanged);
            }

            // 创建新的监听
            _textDescriptor = DependencyPropertyDescriptor.FromProperty(TextProperty, typeof(DatePicker));
            // The descriptor stays null until the first template is applied, and the Loaded and
            // Unloaded handlers check for that.
            if (_textDescriptor != null)
            {
                _textDescriptor.AddValueChanged(this, OnTextPropertyChanged);
            }
        }

        /// <summary>
        /// Text属性发生变化时调用
        /// 用于实时格式化输入的文本
        /// </summary>
        private void OnTextPropertyChanged(object sender, EventArgs e)
        {
            if (_isUpdatingText)
            {
                return;
            }

            // Nothing happens without a selected date, or when Text is empty or has no "/", so
            // such text is left as typed.
            if(this.SelectedDate.HasValue)
            {
                // 获取当前文本
                string currentText = this.Text ?? "";

                // 只处理包含"/"分隔符的文本（可能是用户输入过程中）
                if (!string.IsNullOrEmpty(currentText) && currentText.Contains("/"))
                {
                    // 将日期转换为显示文本
                    string newText = (string)_dateConverter.Convert(
                        this.SelectedDate.Value, typeof(string), null, CultureInfo.CurrentCulture);

                    // 如果转换后的文本与当前文本不同，则更新
                    if (!string.IsNullOrEmpty(newText) && currentText != newText)
                    {
                        // Both the Text property and the inner text box are set. While the flag is
                        // set, the Text change raised by this write returns at once.
                        _isUpdatingText = true;
                        try
                        {
                            // 更新Text属性和文本框
                            SetCurrentValue(TextProperty, newText);
                            if(this.textBox!=null) this.textBox.SetCurrentValue(TextBox.TextProperty, newText);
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
        /// 构造函数
        /// 初始化清空搜索命令
        /// </summary>
        public WatermarkDatePicker()
        {
            // 设置清空搜索命令
            this.SetValue(ClearSearchCommandProperty, new DelegateCommand<object>(OnClearSearchCommand, (p) => true));

            // 加载时恢复监听，卸载时移除监听
            this.Loaded += (s, e) =>
            {
                // Removing and then adding keeps one subscription if Loaded fires more than once.
                // Before the first template there is no descriptor, and nothing is attached.
                if (_textDescriptor != null)
                {
                    _textDescriptor.RemoveValueChanged(this, OnTextPropertyChanged);
                    _textDescriptor.AddValueChanged(this, OnTextPropertyChanged);
                }
            };
            this.Unloaded += (s, e) =>
            {
                if (_textDescriptor != null)
                {
                    _textDescriptor.RemoveValueChanged(this, OnTextPropertyChanged);
                }
            };
        }

        /// <summary>
        /// 当选中日期改变时调用
        /// </summary>
        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
        {
            // The base handling runs first. The reformat is queued on the dispatcher at Loaded
            // priority, so it runs after this selection change has been processed.
            base.OnSelectedDateChanged(e);

            // 延迟更新日期格式
            // 使用BeginInvoke确保在UI线程更新
            Dispatcher.BeginInvoke(new Action(() =>
            {
                UpdateDateFormat();
            }), DispatcherPriority.Loaded);
        }

        /// <summary>
        /// 更新日期格式
        /// </summary>
        private void UpdateDateFormat()
        {
            // Returns if a text write from this class is still in progress when the queued call
            // runs.
            if (_isUpdatingText)
            {
                return;
            }

            // Needs the template's text box, so nothing is reformatted before OnApplyTemplate
            // finds PART_TextBox.
            if (this.SelectedDate.HasValue && this.textBox != null)
            {
                // 将选中的日期转换为显示文本
                string newDateText = (string)_dateConverter.Convert(
                    this.SelectedDate.Value, typeof(string), null, CultureInfo.CurrentCulture);

                if (!string.IsNullOrEmpty(newDateText))
                {
                    // 获取当前文本
                    string currentText = this.Text ?? "";

                    // 如果新日期文本与当前文本不同，则更新
                    if (currentText != newDateText)
                    {
                        // 只更新包含"/"分隔符或者为空的文本
                        // 这样可以避免覆盖用户手动输入的有效日期
                        if (currentText.Contains("/") || string.IsNullOrEmpty(currentText))
                        {
                            // Unlike OnTextPropertyChanged, this also fills an empty Text, so a
                            // date chosen into a blank box gets the converter's format.
                            _isUpdatingText = true;
                            try
                            {
                                // 更新Text属性和文本框
                                this.SetCurrentValue(TextProperty, newDateText);
                                this.textBox.SetCurrentValue(TextBox.TextProperty, newDateText);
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
        /// 自定义日历样式属性
        /// </summary>
        public Style CustomCalendarStyle
        {
            // Read only in OnApplyTemplate, so a change after the template is applied does not
            // restyle the calendar.
            get { return (Style)GetValue(CustomCalendarStyleProperty); }
            set { SetValue(CustomCalendarStyleProperty, value); }
        }

        /// <summary>
        /// 水印文本属性
        /// </summary>
        public string Watermark
        {
            get { return (string)GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        /// <summary>
        /// 清空搜索命令属性
        /// </summary>
        public ICommand ClearSearchCommand
        {
            // The constructor fills this with a command that calls OnClearSearchCommand, and
            // assigning another command replaces it.
            get { return (ICommand)GetValue(ClearSearchCommandProperty); }
            set { SetValue(ClearSearchCommandProperty, value); }
        }

        /// <summary>
        /// 清空搜索命令处理函数
        /// </summary>
        /// <param name="obj">参数对象</param>
        public void OnClearSearchCommand(object obj)
        {
            // 清空日期选择器的文本
            this.SetValue(TextProperty, "");
        }

        /// <summary>
        /// 转到今天命令属性
        /// </summary>
        public ICommand GoToTodayCommand
        {
            // No default is assigned in this class, so the value stays null unless a caller sets
            // it.
            get { return (ICommand)GetValue(GoToTodayCommandProperty); }
            set { SetValue(GoToTodayCommandProperty, value); }
        }
    }
}
