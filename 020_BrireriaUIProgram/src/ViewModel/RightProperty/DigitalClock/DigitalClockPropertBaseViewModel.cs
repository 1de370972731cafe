/*
 * Edits the settings of a digital clock widget and keeps its live preview in step with them.
 * InitViewData loads the clock model from the selected widget's metadata and reads its display
 * pattern, a string of tokens such as $yyyy, $E and $HH, into checkbox, radio and list selections.
 * After that, ModelPropertyChanged handles every change by property name: it rebuilds the pattern
 * through UpdateRegular, GetDateRegular and GetTimeRegular, pushes the result or templates to the
 * DigitalClockWidgetPreview, and saves the widget data. OnSetWidgetData detaches the handlers and
 * raises a loading flag while the state is filled, so loading does not trigger rebuilds or saves.
 * DigitalClockInfo is the shared model that nearly every method reads or writes.
 */
using Config;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.DigitalClockMedia;
using DigitalClockMedia = Brireria.Core.Program.Models.JsonModel.DigitalClockMedia;
using Brireria.UI.Program.ViewModel.RightProperty.AnalogClock;
using Brireria.UI.Program.ViewModel.RightProperty.Common;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.qt.widgets;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Windows.Media;
namespace Brireria.UI.Program.ViewModel.RightProperty.DigitalClock
{
    /// <summary>
    /// 数字时钟
    /// </summary>
    public class DigitalClockPropertBaseViewModel : WidgetPropertyBaseViewModel
    {
        #region Const
        /// <summary>
        /// Pattern tokens found by plain substring checks. Several are prefixes of longer ones
        /// ("$yy" of "$yyyy", "$M" of "$MM", "$d" of "$dd"), so every check and removal below
        /// handles the longer token first.
        /// </summary>
        private const string FYEAR = "$yyyy";
        private const string TYEAR = "$yy";
        private const string MONTH = "$MM";
        private const string SINGLEMONTH = "$M";
        private const string DAY = "$dd";
        private const string SINGLEDAY = "$d";
        private const string WEEK = "$E";
        private const string HOUR = "$HH";
        private const string TWHOUR = "$hh";
        private const string MINUTE = "$mm";
        private const string SCEOND = "$ss";
        private const string AMPM = "$N";
        /// <summary>
        /// The HTML entity for a non-breaking space. It separates the date, weekday and time parts
        /// on a single line and comes before the AM/PM token.
        /// </summary>
        private const string SPACE = "&#160;";
        private const string SLASH = "/";
        private const string ROD = "-";
        /// <summary>
        /// Chinese unit characters used by the ZH date styles. Switching separators turns the year
        /// and month characters into the separator and drops the day character.
        /// </summary>
        private const string ZHYEAR = "年";
        private const string ZHMONTH = "月";
        private const string ZHDAY = "日";
        #endregion

        /// <summary>
        /// The lists are filled before a widget is loaded, because InitTimeZone and InitLanguage
        /// search them and fall back to their first element.
        /// </summary>
        public DigitalClockPropertBaseViewModel()
        {
            _timeZoneList = MemberValue.GetTimeZone();
            // One entry per LanguageType value, with the enum name as both Member and Svalue, so
            // Svalue can be compared with strings such as LanguageType.ZH.ToString().
            _languageList = new ObservableCollection<MemberValue>(Enum.GetValues<LanguageType>().Select(x => new MemberValue { Member = x.ToString(), Svalue = x.ToString() }));
            // The date font sub-view-model calls DateFontPropertyChangedAction whenever its text
            // attributes change, including during loading; IsLoadingTextPropertyInfo filters those
            // calls.
            _dateFontDataContext = new TextAttributesBaseViewModel { PropertyChangedAction = DateFontPropertyChangedAction };
            // Removing the handler before adding it keeps this instance subscribed at most once.
            CommonAppConfig.AppLanguageChanged -= LanguageChanged;
            CommonAppConfig.AppLanguageChanged += LanguageChanged;
        }

        #region Property
        /// <summary>
        /// The clock model being edited. Its Regular string is the display pattern that UpdateDate,
        /// UpdateWeek, UpdateTime and InitLine read and UpdateRegular rewrites.
        /// </summary>
        private DigitalClockMedia.DigitalClock _digitalClock;
        /// <summary>
        /// 当前选中插件属性
        /// </summary>
        public DigitalClockMedia.DigitalClock DigitalClockInfo
        {
            get => _digitalClock;
            set => SetProperty(ref _digitalClock, value, true);
        }

        /// <summary>
        /// 时区
        /// </summary>
        private ObservableCollection<MemberValue> _timeZoneList;
        /// <summary>
        /// Replaced as a whole by LanguageChanged, so bindings see a new collection rather than
        /// changed items.
        /// </summary>
        public ObservableCollection<MemberValue> TimeZoneList
        {
            get => _timeZoneList;
            set => SetProperty(ref _timeZoneList, value, true);
        }

        /// <summary>
        /// 当前选中的时区
        /// </summary>
        private MemberValue _selectedTimeZone;
        public MemberValue SelectedTimeZone
        {
            get => _selectedTimeZone;
            set
            {
                // Remembering the Svalue id lets LanguageChanged reselect the same zone in a
                // rebuilt list. Assigning null keeps the last id.
                SetProperty(ref _selectedTimeZone, value, true);
                if (value != null)
                {
                    recordSelectedTimeZoneId = value.Svalue;
                }
            }
        }

        /// <summary>
        /// 用于记录时区Id
        /// </summary>
        private string recordSelectedTimeZoneId;

        /// <summary>
        /// 初始化时区
        /// </summary>
        /// <param name="timeZoneID">时区Id</param>
        /// <returns>结果</returns>
        private MemberValue InitTimeZone(string timeZoneID = "Asia/Shanghai")
        {
            // Matches the id exactly. InitViewData passes the stored zone, so the default argument
            // applies only to calls with no argument. An unknown id falls back to the first entry,
            // and an empty list makes the indexer throw.
            var result = TimeZoneList.FirstOrDefault(x => x.Svalue == timeZoneID);
            if (result != null)
            {
                return result;
            }
            return TimeZoneList[0];
        }

        /// <summary>
        /// 语言列表
        /// </summary>
        private ObservableCollection<MemberValue> _languageList;
        public ObservableCollection<MemberValue> LanguageList
        {
            get => _languageList;
            set => SetProperty(ref _languageList, value, true);
        }

        private MemberValue _selectedLanguage;
        public MemberValue SelectedLanguage
        {
            get => _selectedLanguage;
            set => SetProperty(ref _selectedLanguage, value, true);
        }

        /// <summary>
        /// 初始化语言
        /// </summary>
        /// <param name="languageKey">语言key  eg:zh</param>
        /// <returns>结果</returns>
        private MemberValue InitLanguage(string languageKey)
        {
            // Exact match on the enum name, for example "ZH". Anything else falls back to the
            // first LanguageType value.
            var result = LanguageList.FirstOrDefault(x => x.Svalue == languageKey);
            if (result != null)
            {
                return result;
            }
            return LanguageList[0];
        }

        /// <summary>
        /// 是否可以设置日期正则表达式
        /// </summary>
        private bool _dateIsEnable;
        /// <summary>
        /// Set by UpdateDate to true when any of year, month or day is present in the pattern. When
        /// it is false, GetDateRegular drops the whole date part.
        /// </summary>
        public bool DateIsEnable
        {
            get => _dateIsEnable;
            set => SetProperty(ref _dateIsEnable, value, true);
        }

        private bool _isYearChecked;
        /// <summary>
        /// 年是否选中
        /// </summary>
        public bool IsYearChecked
        {
            get => _isYearChecked;
            set => SetProperty(ref _isYearChecked, value, true);
        }

        private bool _isMonthChecked;
        /// <summary>
        /// 月是否选中
        /// </summary>
        public bool IsMonthChecked
        {
            get => _isMonthChecked;
            set => SetProperty(ref _isMonthChecked, value, true);
        }

        private bool _isDayChecked;
        /// <summary>
        /// 日是否选中
        /// </summary>
        public bool IsDayChecked
        {
            get => _isDayChecked;
            set => SetProperty(ref _isDayChecked, value, true);
        }

        /// <summary>
        /// 年样式RadioGroup名
        /// </summary>
        public string YearRegularRadioGroupName
        {
            get;
            set;
        }

        /// <summary>
        /// UpdateDate sets this flag or IsTwoYearChecked from the pattern. GetDateRegular reads
        /// only IsTwoYearChecked when it shortens "$yyyy" to "$yy".
        /// </summary>
        private bool _isFourYearChecked;
        /// <summary>
        /// 年是否四位样式选中
        /// </summary>
        public bool IsFourYearChecked
        {
            get => _isFourYearChecked;
            set => SetProperty(ref _isFourYearChecked, value, true);
        }

        private bool _isTwoYearChecked;
        /// <summary>
        /// 年是否两位样式选中
        /// </summary>
        public bool IsTwoYearChecked
        {
            get => _isTwoYearChecked;
            set => SetProperty(ref _isTwoYearChecked, value, true);
        }

        /// <summary>
        /// 分割符连接样式RadioGroup名
        /// </summary>
        public string SeparatorRadioGroupName
        {
            get;
            set;
        }

        private bool _isSlashChecked;
        /// <summary>
        /// 分割符是否斜杠选中
        /// </summary>
        public bool IsSlashChecked
        {
            get => _isSlashChecked;
            set => SetProperty(ref _isSlashChecked, value, true);
        }

        private bool _isRodYearChecked;
        /// <summary>
        /// 分割符是否横杠选中
        /// </summary>
        public bool IsRodYearChecked
        {
            get => _isRodYearChecked;
            set => SetProperty(ref _isRodYearChecked, value, true);
        }

        /// <summary>
        /// 日期正则集合
        /// </summary>
        private ObservableCollection<MemberValue> _dateRegularList;
        /// <summary>
        /// Rebuilt by InitDateRegular and UpdateSelectedDateRegular for the current language and
        /// separator, so its entries always use the separator that IsSlashChecked chooses.
        /// </summary>
        public ObservableCollection<MemberValue> DateRegularList
        {
            get => _dateRegularList;
            set => SetProperty(ref _dateRegularList, value, true);
        }

        private MemberValue _selectedDateRegular;
        /// <summary>
        /// 日期正则表达式
        /// </summary>
        public MemberValue SelectedDateRegular
        {
            get => _selectedDateRegular;
            set => SetProperty(ref _selectedDateRegular, value, true);
        }

        /// <summary>
        /// 更新选择日期正则
        /// </summary>
        private void UpdateSelectedDateRegular()
        {
            // Rewrites both the live pattern and the current style to the chosen separator, then
            // reselects the matching entry in a freshly built list. For example, "$yyyy年$MM月$dd日"
            // with slash chosen becomes "$yyyy/$MM/$dd".
            var selectedRegular = SelectedDateRegular.Svalue;
            var slashOrRod = IsSlashChecked ? SLASH : ROD;
            var dateRegularList = SelectedLanguage.Svalue == LanguageType.ZH.ToString() ? MemberValue.GetZHDateStyle(slashOrRod) : MemberValue.GetDateStyle(slashOrRod);
            if (IsSlashChecked)
            {
                DigitalClockInfo.Regular = DigitalClockInfo.Regular.Replace(ROD, SLASH).Replace(ZHYEAR, SLASH).Replace(ZHMONTH, SLASH).Replace(ZHDAY, "");
                selectedRegular = selectedRegular.Replace(ROD, SLASH).Replace(ZHYEAR, SLASH).Replace(ZHMONTH, SLASH).Replace(ZHDAY, "");
            }
            else
            {
                DigitalClockInfo.Regular = DigitalClockInfo.Regular.Replace(SLASH, ROD).Replace(ZHYEAR, ROD).Replace(ZHMONTH, ROD).Replace(ZHDAY, "");
                selectedRegular = selectedRegular.Replace(SLASH, ROD).Replace(ZHYEAR, ROD).Replace(ZHMONTH, ROD).Replace(ZHDAY, "");
            }
            // Exact match after the rewrite. If the language change leaves no equal style, the
            // first style of the new list is used.
            var dateRegularModel = dateRegularList.FirstOrDefault(x => x.Svalue == selectedRegular);
            if (dateRegularModel != null)
            {
                // When this raises its change with ModelPropertyChanged attached, the
                // SelectedDateRegular case rebuilds the pattern from the new style.
                SelectedDateRegular = dateRegularModel;
            }
            else
            {
                SelectedDateRegular = dateRegularList[0];
            }
            // The list is swapped only after the selection is set. The selection is an item of the
            // new list, so the bound selector can show it.
            DateRegularList = dateRegularList;
        }

        /// <summary>
        /// 初始化日期正则模型
        /// </summary>
        /// <param name="dateRegularKey">日期正则KEY</param>
        /// <returns></returns>
        private MemberValue InitDateRegular(string dateRegularKey)
        {
            // Uses substring matching rather than equality. A stored key contained in several
            // styles selects the first of them, and an empty key selects the first entry.
            var slashOrRod = IsSlashChecked ? SLASH : ROD;
            // Reads IsSlashChecked and SelectedLanguage, so InitViewData must run UpdateDate and
            // InitLanguage before this.
            DateRegularList = SelectedLanguage.Svalue == LanguageType.ZH.ToString() ? MemberValue.GetZHDateStyle(slashOrRod) : MemberValue.GetDateStyle(slashOrRod);
            var dateRegular = DateRegularList.FirstOrDefault(x => x.Svalue.Contains(dateRegularKey));
            if (dateRegular != null)
            {
                return dateRegular;
            }
            return DateRegularList[0];
        }


        /// <summary>
        /// 更新日期选中
        /// </summary>
        private void UpdateDate()
        {
            // Reads the separator and date-part flags from the pattern. A pattern such as
            // "$HH:$mm" with neither '/' nor '-' defaults to slash. The helpers set each part's
            // checkbox.
            var reg = DigitalClockInfo.Regular;
            StringBuilder regularResult = new StringBuilder();
            IsSlashChecked = reg.Contains(SLASH);
            IsRodYearChecked = reg.Contains(ROD);
            if (!IsSlashChecked && !IsRodYearChecked)
                IsSlashChecked = true;
            var key = IsSlashChecked ? SLASH : ROD;
            GetYearkRegular(reg, regularResult, key);
            GetMonthRegular(reg, regularResult, key);
            GetDayRegular(reg, regularResult);
            DateIsEnable = IsYearChecked || IsMonthChecked || IsDayChecked;

        }

        /// <summary>
        /// 获取年正则表达式
        /// </summary>
        /// <param name="regular">当前正则</param>
        /// <param name="regularResult">日期正则</param>
        /// <param name="key">默认分割符</param>
        private void GetYearkRegular(string regular, StringBuilder regularResult, string key)
        {
            // Tested before "$yy" because "$yyyy" also contains "$yy". A ZH pattern keeps the year
            // character as the year's separator.
            if (regular.Contains(FYEAR))
            {
                IsYearChecked = true;
                IsFourYearChecked = true;
                regularResult.Append(FYEAR).Append(regular.Contains(ZHYEAR) ? ZHYEAR : key);
                return;
            }
            if (regular.Contains(TYEAR))
            {
                IsYearChecked = true;
                IsTwoYearChecked = true;
                regularResult.Append(TYEAR).Append(key);
                return;
            }
            IsYearChecked = false;
        }

        /// <summary>
        /// 获取月正则表达式
        /// </summary>
        /// <param name="regular">当前正则</param>
        /// <param name="regularResult">日期正则</param>
        /// <param name="key">默认分割符</param>
        private void GetMonthRegular(string regular, StringBuilder regularResult, string key)
        {
            // "$MM" is checked first because it contains "$M". Either form marks the month as
            // present.
            if (regular.Contains(MONTH))
            {
                IsMonthChecked = true;
                regularResult.Append(MONTH).Append(regular.Contains(ZHMONTH) ? ZHMONTH : key);
                return;
            }
            if (regular.Contains(SINGLEMONTH))
            {
                IsMonthChecked = true;
                regularResult.Append(SINGLEMONTH).Append(regular.Contains(ZHMONTH) ? ZHMONTH : key);
                return;
            }
            IsMonthChecked = false;
        }

        /// <summary>
        /// 获取日正则表达式
        /// </summary>
        /// <param name="regular">当前正则</param>
        /// <param name="regularResult">日期正则</param>
        private void GetDayRegular(string regular, StringBuilder regularResult)
        {
            // "$dd" is checked before "$d" for the same prefix reason. The day takes no trailing
            // separator because it ends the date part.
            if (regular.Contains(DAY))
            {
                IsDayChecked = true;
                regularResult.Append(DAY);
                if (regular.Contains(ZHDAY))
                    regularResult.Append(ZHDAY);
                return;
            }
            if (regular.Contains(SINGLEDAY))
            {
                IsDayChecked = true;
                regularResult.Append(SINGLEDAY);
                return;
            }
            IsDayChecked = false;
        }

        /// <summary>
        /// 是否可以设置星期正则表达式
        /// </summary>
        private bool _weekIsEnable;
        public bool WeekIsEnable
        {
            get => _weekIsEnable;
            set => SetProperty(ref _weekIsEnable, value, true);
        }

        /// <summary>
        /// 星期样式RadioGroup名
        /// </summary>
        public string WeekRegularRadioGroupName
        {
            get;
            set;
        }

        /// <summary>
        /// 是否完整显示星期样式
        /// </summary>
        private bool _isShowWeekRegular;
        public bool IsShowWeekRegular
        {
            get => _isShowWeekRegular;
            set => SetProperty(ref _isShowWeekRegular, value, true);
        }

        /// <summary>
        /// 完整星期是否选中
        /// </summary>
        private bool _isWeekfullChecked;
        public bool IsWeekfullChecked
        {
            get => _isWeekfullChecked;
            set => SetProperty(ref _isWeekfullChecked, value, true);
        }

        /// <summary>
        /// 简写星期是否选中
        /// </summary>
        private bool _isWeekAbbreviationChecked;
        public bool IsWeekAbbreviationChecked
        {
            get => _isWeekAbbreviationChecked;
            set => SetProperty(ref _isWeekAbbreviationChecked, value, true);
        }

        /// <summary>
        /// 更新是否是星期
        /// </summary>
        private void UpdateWeek()
        {
            // The weekday counts as present only if the "$E" token is in the pattern. The full and
            // abbreviated radios come from the model's IsFull flag, not from the pattern.
            if (DigitalClockInfo.Regular.Contains(WEEK))
            {
                WeekIsEnable = true;
            }
            else
            {
                WeekIsEnable = false;
            }
            IsShowWeekRegular = GetIsShowWeekRegular();
            IsWeekfullChecked = DigitalClockInfo.IsFull;
            IsWeekAbbreviationChecked = !DigitalClockInfo.IsFull;
        }

        /// <summary>
        /// 是否设置时间可用状态
        /// </summary>
        private bool _timeIsEnable;
        public bool TimeIsEnable
        {
            get => _timeIsEnable;
            set => SetProperty(ref _timeIsEnable, value, true);
        }

        private bool _isHourChecked;
        /// <summary>
        /// 小时是否选中
        /// </summary>
        public bool IsHourChecked
        {
            get => _isHourChecked;
            set => SetProperty(ref _isHourChecked, value, true);
        }

        private bool _isMinuteChecked;
        /// <summary>
        /// 分钟是否选中
        /// </summary>
        public bool IsMinuteChecked
        {
            get => _isMinuteChecked;
            set => SetProperty(ref _isMinuteChecked, value, true);
        }

        private bool _isSecondChecked;
        /// <summary>
        /// 秒钟是否选中
        /// </summary>
        public bool IsSecondChecked
        {
            get => _isSecondChecked;
            set => SetProperty(ref _isSecondChecked, value, true);
        }

        /// <summary>
        /// 时间样式RadioGroup名
        /// </summary>
        public string TimeRegularRadioGroupName
        {
            get;
            set;
        }

        private bool _is12HChecked;
        /// <summary>
        /// 12小时是否选中
        /// </summary>
        public bool Is12HChecked
        {
            get => _is12HChecked;
            set => SetProperty(ref _is12HChecked, value, true);
        }

        private bool _is24HChecked;
        /// <summary>
        /// 24小时是否选中
        /// </summary>
        public bool Is24HChecked
        {
            get => _is24HChecked;
            set => SetProperty(ref _is24HChecked, value, true);
        }

        private bool _AMPMIsEnable;
        /// <summary>
        /// 是否启用上下午
        /// </summary>
        public bool AMPMIsEnable
        {
            get => _AMPMIsEnable;
            set => SetProperty(ref _AMPMIsEnable, value, true);
        }

        /// <summary>
        /// 时间正则集合
        /// </summary>
        private ObservableCollection<MemberValue> _timeRegularList;
        /// <summary>
        /// Only searched here, by InitTimeRegular. GetTimeRegular starts from the selected entry's
        /// Svalue and removes the parts that are switched off.
        /// </summary>
        public ObservableCollection<MemberValue> TimeRegularList
        {
            get => _timeRegularList;
            set => SetProperty(ref _timeRegularList, value, true);
        }

        private MemberValue _selectedTimeRegular;
        /// <summary>
        /// 时间正则表达式
        /// </summary>
        public MemberValue SelectedTimeRegular
        {
            get => _selectedTimeRegular;
            set => SetProperty(ref _selectedTimeRegular, value, true);
        }

        /// <summary>
        /// 初始化时间正则模型
        /// </summary>
        /// <param name="dateRegularKey">时间正则KEY</param>
        /// <returns></returns>
        private MemberValue InitTimeRegular(string dateRegularKey)
        {
            // An empty key matches the first entry, since every string contains "". For example, a
            // key "$hh:$mm:" matches the first entry that contains it.
            var dateRegular = TimeRegularList.FirstOrDefault(x => x.Svalue.Contains(dateRegularKey));
            if (dateRegular != null)
            {
                return dateRegular;
            }
            return TimeRegularList[0];
        }


        /// <summary>
        /// 更新时间选中
        /// </summary>
        private string UpdateTime()
        {
            // Builds a search key for InitTimeRegular from the tokens present. For example,
            // "$yyyy/$MM/$dd&#160;$hh:$mm&#160;$N" gives "$hh:$mm:" and sets 12-hour and AM/PM.
            // Only the 12-hour branch updates AMPMIsEnable.
            var reg = DigitalClockInfo.Regular;
            StringBuilder regularResult = new StringBuilder();
            var key = ":";
            if (reg.Contains(HOUR))
            {
                IsHourChecked = true;
                Is24HChecked = true;
                regularResult.Append(HOUR).Append(key);
            }
            else if (reg.Contains(TWHOUR))
            {
                IsHourChecked = true;
                Is12HChecked = true;
                regularResult.Append(TWHOUR).Append(key);
                AMPMIsEnable = reg.Contains(AMPM);
            }
            else
            {
                IsHourChecked = false;
            }

            if (reg.Contains(MINUTE))
            {
                IsMinuteChecked = true;
                regularResult.Append(MINUTE).Append(key);
            }
            else
            {
                IsMinuteChecked = false;
            }


            if (reg.Contains(SCEOND))
            {
                IsSecondChecked = true;
                regularResult.Append(SCEOND);
            }
            else
            {
                IsSecondChecked = false;
            }
            // The time part counts as enabled if any of hour, minute or second is present. When it
            // is off, UpdateRegular leaves the time out entirely.
            TimeIsEnable = IsHourChecked || IsMinuteChecked || IsSecondChecked;
            return regularResult.ToString();
        }

        /// <summary>
        /// 单行/多行RadioGroup
        /// </summary>
        public string LineRadioGroupName
        {
            get;
            set;
        }

        /// <summary>
        /// 单行选择
        /// </summary>
        private bool _isSingleRowChecked;
        /// <summary>
        /// Paired with IsMultiLineChecked. UpdateRegular uses this flag to choose between the
        /// non-breaking-space separator and a newline.
        /// </summary>
        public bool IsSingleRowChecked
        {
            get => _isSingleRowChecked;
            set => SetProperty(ref _isSingleRowChecked, value, true);
        }

        /// <summary>
        /// 多行选择
        /// </summary>
        private bool _isMultiLineChecked;
        public bool IsMultiLineChecked
        {
            get => _isMultiLineChecked;
            set => SetProperty(ref _isMultiLineChecked, value, true);
        }

        /// <summary>
        /// 初始化单行/多行
        /// </summary>
        private void InitLine()
        {
            var regular = DigitalClockInfo.Regular;
            // A pattern counts as multi-line exactly when it contains a newline, which matches the
            // separator UpdateRegular writes.
            IsSingleRowChecked = !regular.Contains('\n');
            IsMultiLineChecked = !IsSingleRowChecked;
        }

        /// <summary>
        /// 日期字体属性
        /// </summary>
        private TextAttributesBaseViewModel _dateFontDataContext;
        public TextAttributesBaseViewModel DateFontDataContext
        {
            get => _dateFontDataContext;
            set => SetProperty(ref _dateFontDataContext, value, true);
        }

        /// <summary>
        /// 更新日期属性信息
        /// </summary>
        private void UpdateDateInfo()
        {
            // Runs while IsLoadingTextPropertyInfo is true, so any callback this assignment causes
            // in DateFontPropertyChangedAction returns early instead of saving.
            DateFontDataContext.TextPropertyInfo = DigitalClockInfo.TextAttributes;
        }

        private SolidColorBrush _backgroundColor;
        /// <summary>
        /// A change writes the brush's string form to the widget and to the preview. InitViewData
        /// sets it only when the stored color string converts.
        /// </summary>
        public SolidColorBrush BackgroundColor
        {
            get => _backgroundColor;
            set => SetProperty(ref _backgroundColor, value, true);
        }
        #endregion

        #region private

        /// <summary>
        /// True only inside OnSetWidgetData, where it suppresses font callbacks.
        /// </summary>
        private bool IsLoadingTextPropertyInfo { get; set; }

        /// <summary>
        /// 语言改变事件
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">事件参数</param>
        private void LanguageChanged(object sender, LanguageType e)
        {
            // Rebuilds the zone list when the app language changes and reselects the remembered
            // id, or the first zone if it is gone. The reselection, if it raises a change, goes
            // through the SelectedTimeZone case.
            TimeZoneList = MemberValue.GetTimeZone();
            SelectedTimeZone = TimeZoneList.FirstOrDefault(x => x.Svalue == recordSelectedTimeZoneId) ?? TimeZoneList[0];
        }

        /// <summary>
        /// 选中小部件属性改变
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">事件参数</param>
        private void SelectWidgetPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Any change on the widget data is saved. A "Duration" change is also pushed to the
            // preview, with 10 used when no widget is selected.
            WidgetPreviewBase? previewBase = PreviewManager.Instance.GetWidgetPreview(SelectWidget?.Uuid.ToString());
            if (e.PropertyName == "Duration")
            {
                previewBase?.SetWidgetDuration(SelectWidget == null ? 10 : SelectWidget.Duration);
            }
            SaveWidgetData();
        }

        protected override void OnSetWidgetData(WidgetData widgetData)
        {
            if (widgetData == null)
            {
                return;
            }
            // Both handlers are detached before loading, so setting the many properties in
            // InitViewData neither rebuilds the pattern nor saves. Detaching first also keeps each
            // handler attached once after repeated loads.
            widgetData.PropertyChanged -= SelectWidgetPropertyChanged;
            PropertyChanged -= ModelPropertyChanged;
            IsLoadingTextPropertyInfo = true;
            // The title is a localized resource string followed by the widget's index.
            WidgetOrderName = ResourceDictionaryManager.GetResource("PlayList_Edit_DigitalClock") + GetWidgetIndex().ToString();
            // InitViewData reads SelectWidget, not the widgetData parameter.
            InitViewData();
            widgetData.PropertyChanged += SelectWidgetPropertyChanged;
            PropertyChanged += ModelPropertyChanged;
            // The flag is cleared only after the handlers are back, so font changes from here on
            // reach the preview and are saved.
            IsLoadingTextPropertyInfo = false;
        }

        /// <summary>
        /// 属性值改变事件
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">事件参数</param>
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (SelectWidget == null)
                {
                    return;
                }
                // Without a digital clock preview for the selected widget, the change is neither
                // applied nor saved.
                if (PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString()) is not DigitalClockWidgetPreview outerWidget)
                    return;
                var pName = e.PropertyName;
                // Dispatch is on string property names, so renaming a property needs the matching
                // case here too. Names not listed fall through to the save.
                switch (pName)
                {
                    case "SelectedTimeZone":
                        UpdateTimeZone(outerWidget);
                        break;
                    case "BackgroundColor":
                        SelectWidget.BackgroundColor = BackgroundColor.ToString();
                        outerWidget.SetBackgroundColor(SelectWidget.BackgroundColor);
                        break;
                    case "SelectedLanguage":
                        // The order matters. The date styles and AM/PM suffixes follow the new
                        // language, and DigitalClockInfo.Language must be set before
                        // UpdateWeekTemplates, which builds its resource keys from it.
                        UpdateSelectedDateRegular();
                        UpdateSuffixTemplates();
                        DigitalClockInfo.Language = CommonAppConfig.GetLanguageByStr(SelectedLanguage.Svalue);
                        UpdateWeekTemplates();
                        // The templates are spread into new collections for the preview.
                        outerWidget.SetWeekTemplates([.. DigitalClockInfo.WeekTemplates]);
                        outerWidget.SetSuffixTemplates([.. DigitalClockInfo.SuffixTemplates]);
                        break;
                    case "IsWeekfullChecked":
                    case "IsWeekAbbreviationChecked":
                        // Both radio names land here because each radio raises its own change. The
                        // templates are built from IsWeekfullChecked, and the model's IsFull is
                        // stored from the same flag.
                        UpdateWeekTemplates();
                        DigitalClockInfo.IsFull = IsWeekfullChecked;
                        outerWidget.SetWeekTemplates([.. DigitalClockInfo.WeekTemplates]);
                        break;

                    case "IsFourYearChecked":
                    case "IsTwoYearChecked":
                    case "IsYearChecked":
                    case "IsMonthChecked":
                    case "IsDayChecked":
                    case "DateIsEnable":
                    case "IsHourChecked":
                    case "IsMinuteChecked":
                    case "IsSecondChecked":
                    case "Is12HChecked":
                    case "Is24HChecked":
                    case "TimeIsEnable":
                    case "AMPMIsEnable":
                    case "SelectedDateRegular":
                    case "SelectedTimeRegular":
                    case "IsSingleRowChecked":
                    case "IsMultiLineChecked":
                        // Every date, time and line option rebuilds the whole pattern. The
                        // selected date style is also stored as DateDisplayFormat, which
                        // InitDateRegular later matches by substring.
                        UpdateRegular();
                        DigitalClockInfo.DateDisplayFormat = SelectedDateRegular.Svalue;
                        outerWidget.SetDataTimeRegular(DigitalClockInfo.Regular);
                        break;
                    case "WeekIsEnable":
                        // Recomputed before the rebuild so the weekday style options show or hide
                        // along with the weekday token.
                        IsShowWeekRegular = GetIsShowWeekRegular();
                        UpdateRegular();
                        outerWidget.SetDataTimeRegular(DigitalClockInfo.Regular);
                        break;
                    case "IsRodYearChecked":
                    case "IsSlashChecked":
                        // Only reselects the date style. The pattern rebuild follows from the
                        // SelectedDateRegular change that this causes.
                        UpdateSelectedDateRegular();
                        break;
                    case "SelectWidget":
                    // Selection changes return before the save at the end.
                    case "SelectWidgetContainer":
                        return;
                }
                SaveWidgetData();
            }
            catch (Exception exx)
            {
                // Errors are logged and not rethrown, so a failed update leaves the earlier
                // pattern and preview unchanged.
                Brireria.Base.Log.NLogHelper.LogError("AnalogClockPropertBaseViewModel ModelPropertyChanged", exx);
            }
        }

        /// <summary>
        /// 是否显示日期星期设置
        /// </summary>
        /// <returns></returns>
        private bool GetIsShowWeekRegular()
        {
            // Weekday style options show only when the weekday is on and IsJt is false.
            return WeekIsEnable && !IsJt;
        }


        /// <summary>
        /// 更新时区
        /// </summary>
        /// <param name="previewWidget">数字时钟界面</param>
        private void UpdateTimeZone(DigitalClockWidgetPreview previewWidget)
        {
            // The GMT text comes from the zone's display name, from the part after the first '('.
            // For example, "Beijing (UTC+08:00)" gives "GMT+08:00". A name without '(' leaves Gmt
            // unchanged.
            DigitalClockInfo.TimeZone = SelectedTimeZone.Svalue;
            string[] strs = SelectedTimeZone.Member.Split('(');
            if (strs.Length >= 2)
            {
                string result = strs[1].TrimEnd(')');
                DigitalClockInfo.Gmt = result.Replace("UTC", "GMT");
            }
            previewWidget.SetTimeZone(DigitalClockInfo.TimeZone);
            previewWidget.SetGMT(DigitalClockInfo.Gmt);
        }

        /// <summary>
        /// 更新星期模板
        /// </summary>
        private void UpdateWeekTemplates()
        {
            IsShowWeekRegular = GetIsShowWeekRegular();
            // Resource keys join the day, an optional "Full" and the language text. For example,
            // full names in ZH look up "SundayFullZH". The array starts with Sunday at index 0.
            string isFull = IsWeekfullChecked ? "Full" : "";
            DigitalClockInfo.WeekTemplates = [ResourceDictionaryManager.GetResource($"Sunday{isFull}{DigitalClockInfo.Language}"),
                                                      ResourceDictionaryManager.GetResource($"Monday{isFull}{DigitalClockInfo.Language}"),
                                                      ResourceDictionaryManager.GetResource($"Tuesday{isFull}{DigitalClockInfo.Language}"),
                                                      ResourceDictionaryManager.GetResource($"Wednesday{isFull}{DigitalClockInfo.Language}"),
                                                      ResourceDictionaryManager.GetResource($"Thursday{isFull}{DigitalClockInfo.Language}"),
                                                      ResourceDictionaryManager.GetResource($"Friday{isFull}{DigitalClockInfo.Language}"),
                                                      ResourceDictionaryManager.GetResource($"Saturday{isFull}{DigitalClockInfo.Language}")];
        }

        /// <summary>
        /// 更新上下午模板
        /// </summary>
        private void UpdateSuffixTemplates()
        {
            // Only ZH uses localized morning and afternoon strings. Every other language uses
            // fixed "AM" and "PM", in that order.
            if (SelectedLanguage.Svalue == LanguageType.ZH.ToString())
            {
                DigitalClockInfo.SuffixTemplates = [ResourceDictionaryManager.GetResource("DigitalClock_Morning"),
                                                        ResourceDictionaryManager.GetResource("DigitalClock_Afternoon")];
            }
            else
            {
                DigitalClockInfo.SuffixTemplates = ["AM", "PM"];
            }

        }

        /// <summary>
        /// Pushes the model's text attributes to the preview and saves. It does nothing while
        /// loading, with no selected widget, or when the preview is not a digital clock preview.
        /// </summary>
        private void DateFontPropertyChangedAction()
        {
            if (IsLoadingTextPropertyInfo)
            {
                return;
            }
            if (SelectWidget == null)
            {
                return;
            }
            if (PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString()) is not DigitalClockWidgetPreview outerWidget)
                return;
            outerWidget.SetFontStyle(DigitalClockInfo.TextAttributes);
            SaveWidgetData();
        }

        /// <summary>
        /// 更新日期时间正则模型
        /// </summary>
        private void UpdateRegular()
        {
            // The pattern is rebuilt as date, weekday and time parts joined by a separator:
            // "&#160;" for a single line, "\n" for multiple lines. InitLine later reads the layout
            // back by looking for '\n', so the separator choice must stay in step with that check.
            var newLine = IsSingleRowChecked ? SPACE : "\n";
            // Returns "" when the date is disabled, so no separator follows it.
            string dateRegular = GetDateRegular(SelectedDateRegular.Svalue);
            // The weekday is the bare "$E" token, with no style text. The full or abbreviated form
            // travels separately through the week templates.
            string weekRegular = WeekIsEnable ? WEEK : "";
            // Starts from the selected time style and removes unchecked parts. With the time
            // disabled, the part is dropped.
            string timeRegular = SelectedTimeRegular.Svalue;
            if (TimeIsEnable)
            {
                timeRegular = GetTimeRegular(timeRegular);
            }
            else
            {
                timeRegular = "";
            }

            // A separator is added only after a non-empty part, so a disabled part leaves no extra
            // separator. For example, date "$yyyy/$MM/$dd" with the weekday off and time "$HH:$mm"
            // on a single line gives "$yyyy/$MM/$dd&#160;&#160;$HH:$mm": the second check sees the
            // accumulated text, not the weekday alone, so two separators appear. If every part is
            // empty, the result is "".
            var result = dateRegular;
            if (result != "")
            {
                result = result + newLine;
            }
            result = result + weekRegular;
            if (result != "")
            {
                result = result + newLine;
            }
            result = result + timeRegular;
            DigitalClockInfo.Regular = result;
        }

        /// <summary>
        /// 获取时间正则表达式
        /// </summary>
        /// <param name="timeRegular">时间正则</param>
        /// <returns></returns>
        private string GetTimeRegular(string timeRegular)
        {
            // The order matters. With hours unchecked, the "$HH", "$hh", "$H" and "$h" tokens are
            // removed.
            // Otherwise every 'h' or 'H' is swapped, which turns "$hh" into "$HH" and back, and
            // would also change any other 'h' or 'H' in the pattern.
            if (!IsHourChecked)
            {
                // "$HH" and "$hh" are removed before "$H" and "$h" so that no stray letter remains
                // from the two-letter tokens.
                timeRegular = timeRegular.Replace(HOUR, "").Replace("$H", "").Replace(TWHOUR, "").Replace("$h", "");
            }
            else if (Is24HChecked)
            {
                timeRegular = timeRegular.Replace("h", "H");
            }
            else
            {
                timeRegular = timeRegular.Replace("H", "h");
            }
            // Removing a middle token leaves a doubled colon. For example, "$HH:$mm:$ss" with
            // minutes off becomes "$HH::$ss", which TrimRegular turns into "$HH:$ss".
            if (!IsMinuteChecked)
            {
                timeRegular = timeRegular.Replace(MINUTE, "");
            }
            if (!IsSecondChecked)
            {
                timeRegular = timeRegular.Replace(SCEOND, "");
            }
            // Trimming happens before AM/PM is added, so the non-breaking space and "$N" are never
            // touched by TrimRegular.
            timeRegular = TrimRegular(timeRegular);
            if (IsHourChecked && !Is24HChecked)
            {
                // Only 12-hour mode with hours shown gets the suffix, for example
                // "$hh:$mm&#160;$N".
                timeRegular = AMPMIsEnable ? (timeRegular + SPACE + AMPM) : timeRegular;
            }
            return timeRegular;
        }

        /// <summary>
        /// 获取日期正则表达式
        /// </summary>
        /// <param name="dateRegular">日期正则</param>
        /// <returns></returns>
        private string GetDateRegular(string dateRegular)
        {
            // Removes unchecked parts from the selected style and trims leftover separators. For
            // example, "$yyyy/$MM/$dd" with the year off becomes "/$MM/$dd" and then "$MM/$dd". A
            // ZH year removal also drops the year character.
            if (DateIsEnable)
            {
                if (!IsYearChecked)
                {
                    dateRegular = dateRegular.Replace(FYEAR, "").Replace(ZHYEAR, "");
                }
                else if (IsTwoYearChecked)
                {
                    // The two-digit choice takes effect only by shortening "$yyyy" in the style
                    // text.
                    dateRegular = dateRegular.Replace(FYEAR, TYEAR);
                }
                if (!IsMonthChecked)
                {
                    // "$MM" is replaced before "$M", because the reverse order would leave an "M"
                    // behind from "$MM".
                    dateRegular = dateRegular.Replace(MONTH, "").Replace(SINGLEMONTH, "").Replace(ZHMONTH, "");
                }
                if (!IsDayChecked)
                {
                    dateRegular = dateRegular.Replace(DAY, "").Replace(SINGLEDAY, "").Replace(ZHDAY, "");
                }
                dateRegular = TrimRegular(dateRegular);
            }
            else
            {
                dateRegular = "";
            }

            return dateRegular;
        }

        /// <summary>
        /// 去除首尾分隔符
        /// </summary>
        /// <param name="regular">正则</param>
        /// <returns>修剪后正则</returns>
        private static string TrimRegular(string regular)
        {
            // Strips '/', '-' and ':' from both ends, then collapses doubled separators once. For
            // example, "$yyyy//$dd" becomes "$yyyy/$dd". Other characters, such as the Chinese
            // units, are not trimmed. Empty input returns "".
            while (regular != "" && (regular.First() == '/' || regular.First() == '-' || regular.First() == ':'))
            {
                regular = regular.Substring(1, regular.Length - 1);
            }
            while (regular != "" && (regular.EndsWith('/') || regular.EndsWith('-') || regular.EndsWith(':')))
            {
                regular = regular.Substring(0, regular.Length - 1);
            }
            // A year character followed directly by the month character is reduced to the year
            // character alone.
            return regular.Replace("::", ":").Replace("//", "/").Replace("--", "-").Replace("年月", "年");
        }
        #endregion

        #region 属性

        /// <summary>
        /// 初始化属性数据
        /// </summary>
        private void InitViewData()
        {
            // With no selected widget or no metadata, the view keeps its earlier state.
            if (SelectWidget == null || SelectWidget.Metadata == null)
            {
                return;
            }
            // Metadata that is already a clock model is used directly. Otherwise it is converted
            // and written back, so the next load takes the first branch. If conversion gives null,
            // the earlier DigitalClockInfo stays.
            if (SelectWidget.Metadata is DigitalClockMedia.DigitalClock digitalClock)
            {
                // 添加
                DigitalClockInfo = digitalClock;
            }
            else
            {
                //读取
                var property = SelectWidget.GetMetadata<DigitalClockMedia.DigitalClock>();
                if (property != null)
                {
                    DigitalClockInfo = property;
                    this.SelectWidget.Metadata = property;
                }
            }
            // The order below is required. The language must be set before InitDateRegular chooses
            // the style list, UpdateDate sets the separator that list uses, and UpdateTime builds
            // the key for InitTimeRegular.
            SelectedTimeZone = InitTimeZone(DigitalClockInfo.TimeZone);

            SelectedLanguage = InitLanguage(DigitalClockInfo.Language.ToString());

            UpdateDate();
            SelectedDateRegular = InitDateRegular(DigitalClockInfo.DateDisplayFormat);

            UpdateWeek();

            // UpdateTime both sets the time flags and returns the search key, so its side effects
            // happen before the selection.
            SelectedTimeRegular = InitTimeRegular(UpdateTime());
            InitLine();
            UpdateDateInfo();
            // The background brush is set only when the stored color string converts. Otherwise
            // the earlier brush stays.
            if (AnalogClockPropertBaseViewModel.ConvertStringToSolidColorBrush(SelectWidget.BackgroundColor, out SolidColorBrush backgroundColor))
            {
                BackgroundColor = backgroundColor;
            }
        }
        #endregion
    }
}
