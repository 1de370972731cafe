/*
 * Backs the property panel of an analog clock widget: it holds the clock model, the list of time
 * zones and the chosen zone. The constructor builds the zone list, picks a default zone and
 * subscribes to the static app language event. When the language changes, the list is rebuilt and
 * the selection is found again by its remembered Svalue. UpdateTimeZone copies the chosen zone
 * into the model and the preview widget. ConvertStringToSolidColorBrush turns stored color strings
 * into brushes for the bindable color properties.
 */
using System;
using Brireria.Base.Log;
using Config;
using System.Windows.Media;
using Brireria.Core.Program.Models.JsonModel;
using System.Collections.ObjectModel;
using Brireria.UI.Program.ViewModel.RightProperty;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel.AnalogClockMedia;
using System.Linq;
using Brireria.UI.Program.qt.widgets;

namespace Brireria.UI.Program.ViewModel.RightProperty.AnalogClock
{
    /// <summary>
    /// 模拟时钟
    /// </summary>
    public abstract class AnalogClockPropertBaseViewModel : WidgetPropertyBaseViewModel
    {
        #region 字段

        protected ObservableCollection<MemberValue> _timeZoneList;
        protected MemberValue _selectedTimeZone;
        /// <summary>
        /// Starts as a fresh Common clock model, so AnalogClockInfo is never null before any
        /// widget's data is loaded.
        /// </summary>
        protected Core.Program.Models.JsonModel.AnalogClockMedia.AnalogClock _analogClock = new(Core.Program.Model.Data.ProgramType.Common);
        // 记录上一个选择的TimeZone ID，用于语言切换时恢复
        private string recordSelectedTimeZoneId = string.Empty;

        #endregion

        /// <summary>
        /// The list must be assigned before InitTimeZone runs, because InitTimeZone searches
        /// TimeZoneList. The remembered id is seeded from the chosen zone. Removing the handler
        /// before adding it keeps at most one subscription of this instance's handler.
        /// </summary>
        protected AnalogClockPropertBaseViewModel()
        {
            // 初始化时初始化时区列表
            _timeZoneList = MemberValue.GetTimeZone();
            _selectedTimeZone = InitTimeZone();
            recordSelectedTimeZoneId = _selectedTimeZone.Svalue;
            CommonAppConfig.AppLanguageChanged -= LanguageChanged;
            CommonAppConfig.AppLanguageChanged += LanguageChanged;
        }

        /// <summary>
        /// A rebuilt list holds new MemberValue objects, so the old selection cannot be reused and
        /// is matched again by Svalue. If no entry matches, the first entry is used, and an empty
        /// list throws here. Setting SelectedTimeZone raises its change notification like any user
        /// selection.
        /// </summary>
        private void LanguageChanged(object? sender, LanguageType e)
        {
            // 语言切换时重新获取时区列表，保持选中项
            TimeZoneList = MemberValue.GetTimeZone();
            SelectedTimeZone = TimeZoneList.FirstOrDefault(x => x.Svalue == recordSelectedTimeZoneId) ?? TimeZoneList[0];
        }

        #region 属性

        /// <summary>
        /// 模拟时钟对象
        /// </summary>
        public Core.Program.Models.JsonModel.AnalogClockMedia.AnalogClock AnalogClockInfo
        {
            get => _analogClock;
            set => SetProperty(ref _analogClock, value);
        }

        /// <summary>
        /// 时区列表
        /// </summary>
        public ObservableCollection<MemberValue> TimeZoneList
        {
            get => _timeZoneList;
            set => SetProperty(ref _timeZoneList, value);
        }

        /// <summary>
        /// 当前选中的时区
        /// </summary>
        public MemberValue SelectedTimeZone
        {
            get => _selectedTimeZone;
            set
            {
                // A null value is stored but does not overwrite the remembered id, so a later
                // language switch can still restore the last real zone.
                SetProperty(ref _selectedTimeZone, value);
                // 记录最新选中的ID
                if (value != null)
                {
                    recordSelectedTimeZoneId = value.Svalue;
                }
            }
        }

        #endregion

        #region 方法

        /// <summary>
        /// 初始化时区
        /// </summary>
        protected MemberValue InitTimeZone(string timeZoneID = "Asia/Shanghai")
        {
            // 找到对应的时区
            var timeZone = TimeZoneList.FirstOrDefault(x => x.Svalue == timeZoneID);
            // A null or unknown id gives no match and falls back to the first entry. An empty list
            // makes the indexer throw ArgumentOutOfRangeException.
            if (timeZone != null)
                return timeZone;

            // 如果没找到，默认使用列表中的第一个时区
            return TimeZoneList[0];
        }

        /// <summary>
        /// 更新时区设置到预览控件
        /// </summary>
        /// <param name="previewWidget">时钟预览控件</param>
        protected void UpdateTimeZone(AnalogClockWidgetPreview previewWidget)
        {
            // Svalue is stored as the zone id, and the offset is parsed from the display text. For
            // a display text such as "(UTC+08:00) Beijing", parts[0] is "(UTC+08:00)", trimming
            // gives "UTC+08:00", and Gmt becomes "GMT+08:00". If the text has no space, Gmt keeps
            // its previous value.
            AnalogClockInfo.TimeZone = SelectedTimeZone.Svalue;
            var parts = SelectedTimeZone.Member.Split(' ');
            if (parts.Length >= 2)
            {
                var gmt = parts[0].Trim('(', ')');
                AnalogClockInfo.Gmt = gmt.Replace("UTC", "GMT");
            }

            // 直接传递两个参数给预览控件
            previewWidget.SetTimeZone(AnalogClockInfo.TimeZone, AnalogClockInfo.Gmt);
        }

        /// <summary>
        /// 将字符串颜色值转换为SolidColorBrush
        /// </summary>
        /// <param name="colorString">颜色字符串，如 "#FFFF0000" 或 "Red"</param>
        /// <param name="solidColorBrush">输出的SolidColorBrush对象</param>
        /// <returns>转换是否成功</returns>
        public static bool ConvertStringToSolidColorBrush(string colorString, out SolidColorBrush solidColorBrush)
        {
            // The out brush is white before any check, so callers that ignore the return value
            // still get a usable brush, and every failure shows as white.
            solidColorBrush = new SolidColorBrush(Colors.White);

            if (string.IsNullOrWhiteSpace(colorString))
            {
                NLogHelper.LogError("ConvertStringToSolidColorBrush fail: colorString is null or empty");
                return false;
            }

            try
            {
                // 使用ColorConverter转换字符串为Color
                object? convertedColor = ColorConverter.ConvertFromString(colorString);

                if (convertedColor == null)
                {
                    NLogHelper.LogError($"ConvertStringToSolidColorBrush fail: ColorConverter returned null for '{colorString}'");
                    return false;
                }

                Color color;
                if (convertedColor is Color colorValue)
                {
                    color = colorValue;
                }
                else
                {
                    NLogHelper.LogError($"ConvertStringToSolidColorBrush fail: Conversion result is not a Color for '{colorString}'");
                    return false;
                }

                // 创建SolidColorBrush
                solidColorBrush = new SolidColorBrush(color);
                return true;
            }
            catch (FormatException ex)
            {
                NLogHelper.LogError($"ConvertStringToSolidColorBrush fail: Invalid format for '{colorString}'", ex);
                return false;
            }
            catch (NullReferenceException ex)
            {
                NLogHelper.LogError($"ConvertStringToSolidColorBrush fail: Null reference encountered for '{colorString}'", ex);
                return false;
            }
            catch (Exception ex)
            {
                NLogHelper.LogError($"ConvertStringToSolidColorBrush fail: Unexpected error for '{colorString}'", ex);
                return false;
            }
        }
        #endregion
    }
}
