/*
 * Backs the property panel of a timer widget that counts down or up. It loads the widget's
 * TimerMedia metadata into bindable fields, and when those fields change it writes them back to
 * the model, updates the live preview and saves. OnSetWidgetData loads through InitViewData with
 * both change handlers detached and the font callback muted, then reattaches them, so filling the
 * panel does not echo into the model. The display format is a token string that UpdateRegular
 * builds from the fixed text and the day/hour/minute/second checkboxes, and that InitRegular and
 * InitLine read back.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Media;

using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel.TimerMedia;
using Brireria.UI.Program.Helper;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.qt.widgets;
using Brireria.UI.Program.ViewModel.RightProperty.AnalogClock;
using Brireria.UI.Program.ViewModel.RightProperty.Common;

namespace Brireria.UI.Program.ViewModel.RightProperty.TimerMedia
{
    public class TimerMediaPropertBaseViewModel : WidgetPropertyBaseViewModel
    {
        #region 运行正则表达式符号
        /// <summary>
        /// Tokens of the display format string. $T is appended when there is fixed text,
        /// $d/$H/$m/$s are the time parts and the $U tokens their units. SPACE is the HTML entity
        /// for a non-breaking space placed between them.
        /// </summary>
        private const string SOLIDTEXT = "$T";
        private const string DAY = "$d";
        private const string HOUR = "$H";
        private const string MINUTE = "$m";
        private const string SCEOND = "$s";
        private const string SPACE = "&#160;";
        private const string UNIT_D = "$Ud";
        private const string UNIT_H = "$UH";
        private const string UNIT_M = "$Um";
        private const string UNIT_S = "$Us";
        #endregion

        #region TimerMedia 数据
        /// <summary>
        /// After a successful InitViewData this is the same object as SelectWidget.Metadata, so
        /// writing to it changes the widget's stored data.
        /// </summary>
        private Core.Program.Models.JsonModel.TimerMedia.TimerMedia? _timerMedia;
        public Core.Program.Models.JsonModel.TimerMedia.TimerMedia? TimerMedia
        {
            get { return _timerMedia; }
            set
            {
                SetProperty(ref _timerMedia, value);
            }
        }
        #endregion


        #region Date 日期

        private string _dateStr;
        public string DateStr
        {
            get { return _dateStr; }
            set
            {
                SetProperty(ref _dateStr, value);
            }
        }
        private DateTime _date;
        public DateTime Date
        {
            get { return _date; }
            set
            {
                SetProperty(ref _date, value);
            }
        }
        #endregion

        #region Time时间
        private string _timeStr;
        public string TimeStr
        {
            get { return _timeStr; }
            set
            {
                SetProperty(ref _timeStr, value);
            }
        }
        private string _time;
        public string Time
        {
            get { return _time; }
            set
            {
                SetProperty(ref _time, value);
            }
        }
        /// <summary>
        /// Copies the stored date and time into the editors and picks labels by direction.
        /// COUNT_DOWN gets end-date/end-time labels and a count-down name; every other type gets
        /// start labels and a count-up name. Each name is a localized prefix followed by
        /// GetWidgetIndex().
        /// </summary>
        private void UpdateDateTime()
        {
            Date = TimerMedia.DateTime;
            Time = TimerMedia.TimeStr;

            if (TimerMedia.CountdownType == CountdownType.COUNT_DOWN)
            {
                DateStr = ResourceDictionaryManager.GetResource("TimerMedia_EndDate");
                TimeStr = ResourceDictionaryManager.GetResource("TimerMedia_EndTime");
                WidgetOrderName = ResourceDictionaryManager.GetResource("PlayList_Edit_Timer_CountDown") + GetWidgetIndex().ToString();
            }
            else
            {
                DateStr = ResourceDictionaryManager.GetResource("TimerMedia_StartDate");
                TimeStr = ResourceDictionaryManager.GetResource("TimerMedia_StartTime");
                WidgetOrderName = ResourceDictionaryManager.GetResource("PlayList_Edit_Timer_CountUp") + GetWidgetIndex().ToString();
            }
        }
        #endregion

        #region 显示样式
        #region 显示方式

        private bool _isDayChecked;
        public bool IsDayChecked
        {
            get { return _isDayChecked; }
            set
            {
                SetProperty(ref _isDayChecked, value);
            }
        }

        private bool _isHourChecked;
        public bool IsHourChecked
        {
            get { return _isHourChecked; }
            set
            {
                SetProperty(ref _isHourChecked, value);
            }
        }

        private bool _isMinuteChecked;
        public bool IsMinuteChecked
        {
            get { return _isMinuteChecked; }
            set
            {
                SetProperty(ref _isMinuteChecked, value);
            }
        }

        private bool _isSecondChecked;
        public bool IsSecondChecked
        {
            get { return _isSecondChecked; }
            set
            {
                SetProperty(ref _isSecondChecked, value);
            }
        }

        /// <summary>
        /// Derives the four checkboxes from which tokens appear in RegularNew. Unit tokens cause no
        /// false matches, because '$Ud' does not contain '$d'. Example:
        /// '$T\n$d&amp;#160;$Ud&amp;#160;$s&amp;#160;$Us' checks Day and Second only.
        /// </summary>
        private void InitRegular()
        {
            string content = TimerMedia.RegularNew;
            IsDayChecked = content.Contains(DAY);
            IsHourChecked = content.Contains(HOUR);
            IsMinuteChecked = content.Contains(MINUTE);
            IsSecondChecked = content.Contains(SCEOND);
        }
        #endregion
        #region 换行方式
        public string? LineRadioGroupName { get; set; }

        private bool _isSingleRowChecked;
        public bool IsSingleRowChecked
        {
            get { return _isSingleRowChecked; }
            set
            {
                SetProperty(ref _isSingleRowChecked, value);
            }
        }

        private bool _isMultiLineChecked;
        public bool IsMultiLineChecked
        {
            get { return _isMultiLineChecked; }
            set
            {
                SetProperty(ref _isMultiLineChecked, value);
            }
        }
        /// <summary>
        /// Multi-line only when the format holds a newline and the fixed text is non-blank;
        /// otherwise single row. InitLine sets the two flags as opposites.
        /// </summary>
        private void InitLine()
        {
            string content = TimerMedia.RegularNew;
            IsSingleRowChecked = !content.Contains('\n') || string.IsNullOrWhiteSpace(TimerMedia.FixedTextInfo.FixedText);
            IsMultiLineChecked = !IsSingleRowChecked;
        }
        #endregion
        #region 输入规则字符

        private string _watchDialTextTip;
        public string WatchDialTextTip
        {
            get { return _watchDialTextTip; }
            set
            {
                SetProperty(ref _watchDialTextTip, value);
            }
        }

        /// <summary>
        /// Used here only to build the counter text, e.g. '7/20'. Whether a value is accepted is
        /// decided by TextLengthVerificationHelper.
        /// </summary>
        private const int InputMaxLength = 20;
        private string _watchDialText;
        public string WatchDialText
        {
            get { return _watchDialText; }
            set
            {
                // A rejected value keeps the old text and tip and raises no change, so
                // ModelPropertyChanged never sees it.
                if (!TextLengthVerificationHelper.VerifyTextLength(_watchDialText, value, out var len))
                    return;
                SetProperty(ref _watchDialText, value);
                WatchDialTextTip = $"{len}/{InputMaxLength}";
            }
        }
        #endregion
        #endregion

        public TimerMediaPropertBaseViewModel()
        {
            // The text-attributes editor reports each font change through
            // TextFontPropertyChangedAction.
            _textFontDataContext = new TextAttributesBaseViewModel { PropertyChangedAction = TextFontPropertyChangedAction };
        }

        #region 文本属性
        private TextAttributesBaseViewModel? _textFontDataContext;
        public TextAttributesBaseViewModel? TextFontDataContext
        {
            get { return _textFontDataContext; }
            set
            {
                SetProperty(ref _textFontDataContext, value);
            }
        }
        /// <summary>
        /// True while OnSetWidgetData loads, so font changes made by the load are neither pushed to
        /// the preview nor saved.
        /// </summary>
        private bool IsLoadingTextPropertyInfo { set; get; }

        /// <summary>
        /// Pushes the font style to this widget's preview and saves. It does nothing while loading,
        /// with no selected widget, or when the preview is not a timer preview.
        /// </summary>
        private void TextFontPropertyChangedAction()
        {
            if (IsLoadingTextPropertyInfo) return;
            if (SelectWidget == null) return;
            if (qt.PreviewManager.Instance.GetWidgetPreview(this.SelectWidget.Uuid.ToString()) is not TimerMediaWidgetPreview TimerMediaPreview) return;
            TimerMediaPreview.SetFontStyle(TimerMedia.FixedTextInfo.TextInfo);
            SaveWidgetData();
        }
        /// <summary>
        /// Points the font editor and TimerMedia.TextInfo at FixedTextInfo.TextInfo. The fixed text
        /// is assigned through WatchDialText, so it passes the length check.
        /// </summary>
        private void UpdateTextInfo()
        {
            TextFontDataContext.TextPropertyInfo = TimerMedia.FixedTextInfo.TextInfo;
            TimerMedia.TextInfo = TimerMedia.FixedTextInfo.TextInfo;
            WatchDialText = TimerMedia.FixedTextInfo.FixedText;
        }
        #endregion

        #region 背景色
        private SolidColorBrush? _widgetBackground;
        public SolidColorBrush? WidgetBackground
        {
            get { return _widgetBackground; }
            set
            {
                SetProperty(ref _widgetBackground, value);
            }
        }
        /// <summary>
        /// Turns the widget's stored background colour string into a brush for the colour picker;
        /// skipped when no widget is selected.
        /// </summary>
        private void InitBackground()
        {
            if (SelectWidget == null)
                return;
            AnalogClockPropertBaseViewModel.ConvertStringToSolidColorBrush(SelectWidget.BackgroundColor, out var solidColorBrush);
            WidgetBackground = solidColorBrush;
        }
        #endregion


        #region 初始化数据
        /// <summary>
        /// Detaching before InitViewData keeps the assignment of every bindable field from writing
        /// back, refreshing the preview and saving. Using -= before += keeps a widget from being
        /// subscribed twice when it is set again.
        /// </summary>
        protected override void OnSetWidgetData(WidgetData widgetData)
        {
            if (widgetData == null)
                return;
            widgetData.PropertyChanged -= SelectWidgetPropertyChanged;
            PropertyChanged -= ModelPropertyChanged;
            IsLoadingTextPropertyInfo = true;
            InitViewData();
            widgetData.PropertyChanged += SelectWidgetPropertyChanged;
            PropertyChanged += ModelPropertyChanged;
            IsLoadingTextPropertyInfo = false;
        }
        /// <summary>
        /// Maps a changed panel property onto the model and the preview, then saves. Unlisted
        /// properties still fall through to the save; only SelectWidget and SelectWidgetContainer
        /// return without saving. Exceptions are logged, not rethrown.
        /// </summary>
        private void ModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (SelectWidget == null)
                    return;
                if (qt.PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString()) is not qt.widgets.TimerMediaWidgetPreview preview)
                    return;
                switch (e.PropertyName)
                {
                    case nameof(Date):
                    case nameof(Time):
                        {
                            TimerMedia.DateTime = Date;
                            TimerMedia.TimeStr = Time;
                            // TargetDateTime is recomputed from both parts, so it stays consistent
                            // whichever one changed.
                            TimerMedia.TargetDateTime = Core.Program.Models.JsonModel.TimerMedia.TimerMedia.GetTargetDateTime(Date, Time);
                            preview.SetDataTimeStyle(Date, Time);
                        }
                        break;
                    case nameof(WatchDialText):
                        {
                            TimerMedia.FixedTextInfo.FixedText = WatchDialText;
                            preview.SetContent(WatchDialText);
                            // The format must be rebuilt, since blank or non-blank text decides
                            // whether $T and the line break are included.
                            UpdateRegular();
                            preview.SetDisplayStyle(TimerMedia.IsMultiLine, TimerMedia.RegularNew, TimerMedia.Regular, TimerMedia.Units);
                        }
                        break;
                    case nameof(IsHourChecked):
                    case nameof(IsDayChecked):
                    case nameof(IsMinuteChecked):
                    case nameof(IsSecondChecked):
                    case nameof(IsSingleRowChecked):
                    case nameof(IsMultiLineChecked):
                        {
                            UpdateRegular();
                            preview.SetDisplayStyle(TimerMedia.IsMultiLine, TimerMedia.RegularNew, TimerMedia.Regular, TimerMedia.Units);
                        }
                        break;
                    case nameof(WidgetBackground):
                        {
                            // Stored as the brush's string form, which InitBackground converts
                            // back on the next load.
                            SelectWidget.BackgroundColor = WidgetBackground.ToString();
                            preview.SetBackground(SelectWidget.BackgroundColor);
                        }
                        break;
                    case nameof(SelectWidget):
                        return;
                    case nameof(SelectWidgetContainer):
                        return;
                    default:
                        break;
                }
                this.SaveWidgetData();
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("TimerMediaPropertBaseViewModel ModelPropertyChanged", ex);
            }
        }
        /// <summary>
        /// Each checked part adds its token, a space, its unit token and a space; seconds get no
        /// trailing space. Example: text 'Left', multi-line, Day and Second checked gives
        /// '$T\n$d&amp;#160;$Ud&amp;#160;$s&amp;#160;$Us'. Multi-line needs non-blank text and at
        /// least one part, so blank text never gets a newline. Regular is kept equal to RegularNew.
        /// </summary>
        private void UpdateRegular()
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(WatchDialText))
            {
                sb.Append(SOLIDTEXT);
            }
            TimerMedia.IsMultiLine = IsMultiLineChecked && !string.IsNullOrWhiteSpace(WatchDialText) && (IsDayChecked || IsHourChecked || IsMinuteChecked || IsSecondChecked);
            if (TimerMedia.IsMultiLine)
            {
                sb.Append('\n');
            }
            if (IsDayChecked)
            {
                sb.Append(DAY).Append(SPACE).Append(UNIT_D).Append(SPACE);
            }
            if (IsHourChecked)
            {
                sb.Append(HOUR).Append(SPACE).Append(UNIT_H).Append(SPACE);
            }
            if (IsMinuteChecked)
            {
                sb.Append(MINUTE).Append(SPACE).Append(UNIT_M).Append(SPACE);
            }
            if (IsSecondChecked)
            {
                sb.Append(SCEOND).Append(SPACE).Append(UNIT_S);
            }
            TimerMedia.RegularNew = sb.ToString();
            TimerMedia.Regular = TimerMedia.RegularNew;
        }
        /// <summary>
        /// Uses the metadata directly when it is already a TimerMedia. Otherwise it deserializes
        /// the metadata's string form and writes the result back to Metadata, so later edits reach
        /// the widget. Nothing loads without a widget or metadata.
        /// </summary>
        private void InitViewData()
        {
            if (SelectWidget == null || SelectWidget.Metadata == null)
                return;

            if (SelectWidget.Metadata is Core.Program.Models.JsonModel.TimerMedia.TimerMedia sjon)
            {
                TimerMedia = sjon;
            }
            else
            {
                Core.Program.Models.JsonModel.TimerMedia.TimerMedia? localJson = iJsonConvert.DeserializeObject<Core.Program.Models.JsonModel.TimerMedia.TimerMedia>(SelectWidget.Metadata.ToString());
                if (localJson != null)
                {
                    TimerMedia = localJson;
                    SelectWidget.Metadata = localJson;
                }
            }

            UpdateDateTime();
            UpdateTextInfo();

            InitLine();
            InitRegular();
            InitBackground();
        }
        /// <summary>
        /// Refreshes only the date and time labels for the new language, using the same COUNT_DOWN
        /// rule as UpdateDateTime; WidgetOrderName is left as is.
        /// </summary>
        private void OnLanguageChanged(object s, Config.LanguageType e)
        {
            if (TimerMedia.CountdownType == CountdownType.COUNT_DOWN)
            {
                DateStr = ResourceDictionaryManager.GetResource("TimerMedia_EndDate");
                TimeStr = ResourceDictionaryManager.GetResource("TimerMedia_EndTime");
            }
            else
            {
                DateStr = ResourceDictionaryManager.GetResource("TimerMedia_StartDate");
                TimeStr = ResourceDictionaryManager.GetResource("TimerMedia_StartTime");
            }
        }
        /// <summary>
        /// Handles edits on the widget itself. A Duration change goes to the preview (10 if there
        /// is no widget), and every change is saved.
        /// </summary>
        private void SelectWidgetPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            var pre = PreviewManager.Instance.GetWidgetPreview(SelectWidget?.Uuid.ToString());
            if (e.PropertyName == nameof(SelectWidget.Duration) && pre != null)
            {
                pre.SetWidgetDuration((SelectWidget == null) ? 10 : SelectWidget.Duration);
            }
            this.SaveWidgetData();
        }
        #endregion
    }
}
