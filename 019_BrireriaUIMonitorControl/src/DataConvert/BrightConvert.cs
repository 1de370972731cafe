/*
 * Converts timed brightness schedules between the device model and the rows a brightness editor
 * binds to. In the device model each condition holds a brightness, an enable flag, start and end
 * timestamps and a seven-field cron string. TimesBrightnessToUI turns each condition's first cron
 * back into a time of day, a repeat type and weekday or month-day check boxes, parsing it with
 * CronExpressionGenerat. UIToTimesBrightness goes the other way and builds one cron per row from
 * its repeat type and selections. Both directions treat an end time in the year 4016 as a schedule
 * with no end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Control.Brightness.Model;
using Brireria.UI.MonitorControl.Models;

namespace Brireria.UI.MonitorControl.DataConvert
{
    /// <summary>
    /// Holds no state; every member is static.
    /// </summary>
    internal class BrightConvert
    {
        /// <summary>
        /// Returns an empty collection for null input, and otherwise one row per condition,
        /// numbered from 1 in condition order. Only Cron[0] of each condition is read, so any
        /// further cron entries are ignored.
        /// </summary>
        internal static ObservableCollection<IntelligentBrightnessAdjustInfo> TimesBrightnessToUI(TimesBrightSolution floatBright)
        {
            ObservableCollection<IntelligentBrightnessAdjustInfo> bJInfoCollection = new ObservableCollection<IntelligentBrightnessAdjustInfo>();
            if (floatBright != null)
            {
                for (int i = 0; i < floatBright.Conditions.Count; i++)
                {
                    IntelligentBrightnessAdjustInfo tempJustInfo = new IntelligentBrightnessAdjustInfo();
                    tempJustInfo.BrightValue = floatBright.Conditions[i].ScreenBrightness;
                    // The cron's hour, minute and second fields become SetTime; for "0 30 8 * * ?
                    // *" that is 08:30:00.
                    tempJustInfo.SetTime = CronExpressionGenerat.GetGetTimeSpan(floatBright.Conditions[i].Cron[0]);//解析时间
                    // Sets RepeatType and, for weekly or monthly crons, the matching check boxes
                    // on the same row object.
                    CornAnalysis(floatBright.Conditions[i].Cron[0], tempJustInfo);//解析corn
                    tempJustInfo.IsUsed = floatBright.Conditions[i].Enable;
                    // StartTime is stored as "date time", so the part before the first space is
                    // the date; "yyyy-MM-dd 00:00:00" gives "yyyy-MM-dd".
                    tempJustInfo.StartDate = floatBright.Conditions[i].StartTime.Split(' ')[0];
                    // Any end time containing 4016 marks a permanent schedule. EndDate is then
                    // fixed to 4016-06-06 whatever time was stored, and UIToTimesBrightness writes
                    // that back as 4016-06-06 23:59:59.
                    if (floatBright.Conditions[i].EndTime.Contains("4016"))
                    {
                        tempJustInfo.IsPermanent = true;
                        tempJustInfo.EndDate = "4016-06-06";
                    }
                    else
                    {
                        tempJustInfo.IsPermanent = false;
                        tempJustInfo.EndDate = floatBright.Conditions[i].EndTime.Split(' ')[0];
                    }

                    if (tempJustInfo.IsPermanent)
                    {
                        // Permanent rows show the start date followed by the localized
                        // Control_ForeverValid text instead of an end date.
                        tempJustInfo.EffectDateStr = tempJustInfo.StartDate + "～" + ResourceDictionaryManager.GetResource("Control_ForeverValid");
                    }
                    else
                    {
                        tempJustInfo.EffectDateStr = tempJustInfo.StartDate + "～" + tempJustInfo.EndDate;
                    }
                    tempJustInfo.Index = i + 1;
                    bJInfoCollection.Add(tempJustInfo);
                }
            }
            return bJInfoCollection;
        }

        /// <summary>
        /// Builds one TimeCondition per row, in row order. It also writes defaults back into the
        /// rows passed in: an empty StartDate becomes today's date and an empty EndDate becomes the
        /// localized forever text, so callers see those values afterwards.
        /// </summary>
        internal static TimesBrightSolution UIToTimesBrightness(ObservableCollection<IntelligentBrightnessAdjustInfo> brightparam)
        {
            TimesBrightSolution timesBrightSolution = new TimesBrightSolution();
            for (int i = 0; i < brightparam.Count; i++)
            {
                TimeCondition conditionItem = new TimeCondition();
                conditionItem.Cron = new List<string>();
                if (brightparam[i].StartDate == null || brightparam[i].StartDate == "")
                {
                    brightparam[i].StartDate = DateTime.Now.Date.ToString("yyyy-MM-dd");
                }
                // The start is midnight of StartDate, because TimeSpan(0,0,0) prints as 00:00:00.
                conditionItem.StartTime = brightparam[i].StartDate + " " + new TimeSpan(0, 0, 0).ToString();//开始日期
                if (brightparam[i].EndDate == null || brightparam[i].EndDate == "")
                {
                    brightparam[i].EndDate = ResourceDictionaryManager.GetResource("Control_ForeverValid");
                }
                // The end is the last second of EndDate, or 4016-06-06 23:59:59 when EndDate
                // equals the forever text. A row that TimesBrightnessToUI read as permanent has
                // EndDate 4016-06-06, so it takes the second branch and still yields 4016-06-06
                // 23:59:59.
                conditionItem.EndTime = brightparam[i].EndDate == ResourceDictionaryManager.GetResource("Control_ForeverValid") ? "4016-06-06 23:59:59" : brightparam[i].EndDate + " 23:59:59";//结束日期
                // Each case adds exactly one cron entry; a RepeatType outside these four cases
                // leaves Cron empty.
                switch (brightparam[i].RepeatType)
                {
                    case RepeatEnum.NoRepeat:
                        // Convert.ToDateTime parses StartDate with the current culture. The date's
                        // day, month and year pin the cron to a single day: BeginTime 08:30:00 on
                        // day D of month M in year Y gives "0 30 8 D M ? Y", which IsOnce
                        // recognizes by its year field not being *.
                        DateTime tempDt = Convert.ToDateTime(brightparam[i].StartDate);
                        conditionItem.Cron.Add(CronExpressionGenerat.GeneratCronExpression(brightparam[i].BeginTime, tempDt.Day.ToString(), tempDt.Month.ToString(), "?", tempDt.Year.ToString()));
                        break;
                    case RepeatEnum.RepeatEveryDay:
                        // Day and month are both *, which is the shape IsEveryDay tests for.
                        conditionItem.Cron.Add(CronExpressionGenerat.GeneratCronExpression(brightparam[i].BeginTime, "*", "*", "?", "*"));
                        break;
                    case RepeatEnum.RepeatEveryWeek:
                        // Day of month is ? and the weekday field lists the ticked days; Monday
                        // and Wednesday give "0 30 8 ? * 2,4 *".
                        conditionItem.Cron.Add(CronExpressionGenerat.GeneratCronExpression(brightparam[i].BeginTime, "?", "*", GetWeekStr(brightparam[i]), "*"));
                        break;
                    case RepeatEnum.RepeatEveryMonth:
                        // Day of month lists the ticked days and weekday is ?; days 1 and 15 give
                        // "0 30 8 1,15 * ? *".
                        conditionItem.Cron.Add(CronExpressionGenerat.GeneratCronExpression(brightparam[i].BeginTime, GetMonthStr(brightparam[i]), "*", "?", "*"));
                        break;
                }
                conditionItem.Enable = brightparam[i].IsUsed;//是否启用
                // BrightValue is narrowed to float for the device model.
                conditionItem.ScreenBrightness = (float)brightparam[i].BrightValue;//亮度值
                timesBrightSolution.Conditions.Add(conditionItem);
            }
            return timesBrightSolution;
        }

        /// <summary>
        /// Numbers days from Sunday=1 to Saturday=7, the same numbering that WeekConvertInt and
        /// SetSelecteValue use. Sunday and Thursday give "1,5", and no ticked day gives "?".
        /// </summary>
        private static string GetWeekStr(IntelligentBrightnessAdjustInfo bjInfo)
        {
            string str = "";
            str += bjInfo.WeekSelect.IsCheckedSun ? "1," : "";
            str += bjInfo.WeekSelect.IsCheckedMon ? "2," : "";
            str += bjInfo.WeekSelect.IsCheckedTue ? "3," : "";
            str += bjInfo.WeekSelect.IsCheckedWed ? "4," : "";
            str += bjInfo.WeekSelect.IsCheckedThu ? "5," : "";
            str += bjInfo.WeekSelect.IsCheckedFri ? "6," : "";
            // Saturday adds no comma; TrimEnd removes the comma left by an earlier day when
            // Saturday is not ticked.
            str += bjInfo.WeekSelect.IsCheckedSat ? "7" : "";
            str = str.TrimEnd(',');
            if(str=="")
            {
                return "?";
            }
            return str;
        }

        /// <summary>
        /// Joins the ticked days 1 to 31 in the same way: days 2, 15 and 25 give "2,15,25", and no
        /// ticked day gives "?".
        /// </summary>
        private static string GetMonthStr(IntelligentBrightnessAdjustInfo bjInfo)
        {
            string str = "";
            str += bjInfo.MonthSelect.IsNo1Selected ? "1," : "";
            str += bjInfo.MonthSelect.IsNo2Selected ? "2," : "";
            str += bjInfo.MonthSelect.IsNo3Selected ? "3," : "";
            str += bjInfo.MonthSelect.IsNo4Selected ? "4," : "";
            str += bjInfo.MonthSelect.IsNo5Selected ? "5," : "";
            str += bjInfo.MonthSelect.IsNo6Selected ? "6," : "";
            str += bjInfo.MonthSelect.IsNo7Selected ? "7," : "";
            str += bjInfo.MonthSelect.IsNo8Selected ? "8," : "";
            str += bjInfo.MonthSelect.IsNo9Selected ? "9," : "";
            str += bjInfo.MonthSelect.IsNo10Selected ? "10," : "";
            str += bjInfo.MonthSelect.IsNo11Selected ? "11," : "";
            str += bjInfo.MonthSelect.IsNo12Selected ? "12," : "";
            str += bjInfo.MonthSelect.IsNo13Selected ? "13," : "";
            str += bjInfo.MonthSelect.IsNo14Selected ? "14," : "";
            str += bjInfo.MonthSelect.IsNo15Selected ? "15," : "";
            str += bjInfo.MonthSelect.IsNo16Selected ? "16," : "";
            str += bjInfo.MonthSelect.IsNo17Selected ? "17," : "";
            str += bjInfo.MonthSelect.IsNo18Selected ? "18," : "";
            str += bjInfo.MonthSelect.IsNo19Selected ? "19," : "";
            str += bjInfo.MonthSelect.IsNo20Selected ? "20," : "";
            str += bjInfo.MonthSelect.IsNo21Selected ? "21," : "";
            str += bjInfo.MonthSelect.IsNo22Selected ? "22," : "";
            str += bjInfo.MonthSelect.IsNo23Selected ? "23," : "";
            str += bjInfo.MonthSelect.IsNo24Selected ? "24," : "";
            str += bjInfo.MonthSelect.IsNo25Selected ? "25," : "";
            str += bjInfo.MonthSelect.IsNo26Selected ? "26," : "";
            str += bjInfo.MonthSelect.IsNo27Selected ? "27," : "";
            str += bjInfo.MonthSelect.IsNo28Selected ? "28," : "";
            str += bjInfo.MonthSelect.IsNo29Selected ? "29," : "";
            str += bjInfo.MonthSelect.IsNo30Selected ? "30," : "";
            str += bjInfo.MonthSelect.IsNo31Selected ? "31" : "";
            str = str.TrimEnd(',');
            if (str == "")
            {
                return "?";
            }
            return str;
        }

        /// <summary>
        /// The tests run in order. A year other than * means once; day and month both * mean daily;
        /// a weekday field other than ? means weekly. Anything left is labelled monthly.
        /// </summary>
        private static void CornAnalysis(string corn, IntelligentBrightnessAdjustInfo tempJustInfo)
        {
            if (CronExpressionGenerat.IsOnce(corn))
            {//单次
                tempJustInfo.RepeatType = RepeatEnum.NoRepeat;
            }
            else
            {
                if (CronExpressionGenerat.IsEveryDay(corn))
                {//1.   每天:'DateTime对象.hour  分   秒    *       *      ?'，                      监测结果为 就返回 01 这样的格式,不是0-6
                    tempJustInfo.RepeatType = RepeatEnum.RepeatEveryDay;
                }
                else
                {
                    // Empty placeholder. IsWeekCheck replaces it with a new seven-element array,
                    // and IsMonthCheck with a 31-element one.
                    bool[] tempValueList = Array.Empty<bool>();
                    if (CronExpressionGenerat.IsWeekCheck(corn,ref tempValueList))
                    {//2.每周：*，DateTime对象.hour  分   秒    ？        *      0-6;0-6选项
                        SetSelecteValue(tempJustInfo, tempValueList);
                        tempJustInfo.RepeatType=RepeatEnum.RepeatEveryWeek;
                    }
                    else
                    {//3.每月：  2,15,25  * 1-31选项
                        CronExpressionGenerat.IsMonthCheck(corn,ref tempValueList);
                        SetSelecteValue(tempJustInfo, tempValueList);
                        tempJustInfo.RepeatType=RepeatEnum.RepeatEveryMonth;
                    }
                }
            }
        }

        /// <summary>
        /// The array length picks the target. Length 7 fills the weekday boxes with index 0 as
        /// Sunday, and length 31 fills the month days with index 0 as day 1. Null or any other
        /// length changes nothing.
        /// </summary>
        private static void SetSelecteValue(IntelligentBrightnessAdjustInfo tempJustInfo, bool[] tempList)
        {
            if (tempList != null)
            {
                switch (tempList.Length)
                {
                    case 7:
                        tempJustInfo.WeekSelect.IsCheckedSun = tempList[0];
                        tempJustInfo.WeekSelect.IsCheckedMon = tempList[1];
                        tempJustInfo.WeekSelect.IsCheckedTue = tempList[2];
                        tempJustInfo.WeekSelect.IsCheckedWed = tempList[3];
                        tempJustInfo.WeekSelect.IsCheckedThu = tempList[4];
                        tempJustInfo.WeekSelect.IsCheckedFri = tempList[5];
                        tempJustInfo.WeekSelect.IsCheckedSat = tempList[6];
                        break;
                    case 31:
                        tempJustInfo.MonthSelect.IsNo1Selected = tempList[0];
                        tempJustInfo.MonthSelect.IsNo2Selected = tempList[1];
                        tempJustInfo.MonthSelect.IsNo3Selected = tempList[2];
                        tempJustInfo.MonthSelect.IsNo4Selected = tempList[3];
                        tempJustInfo.MonthSelect.IsNo5Selected = tempList[4];
                        tempJustInfo.MonthSelect.IsNo6Selected = tempList[5];
                        tempJustInfo.MonthSelect.IsNo7Selected = tempList[6];
                        tempJustInfo.MonthSelect.IsNo8Selected = tempList[7];
                        tempJustInfo.MonthSelect.IsNo9Selected = tempList[8];
                        tempJustInfo.MonthSelect.IsNo10Selected = tempList[9];
                        tempJustInfo.MonthSelect.IsNo11Selected = tempList[10];
                        tempJustInfo.MonthSelect.IsNo12Selected = tempList[11];
                        tempJustInfo.MonthSelect.IsNo13Selected = tempList[12];
                        tempJustInfo.MonthSelect.IsNo14Selected = tempList[13];
                        tempJustInfo.MonthSelect.IsNo15Selected = tempList[14];
                        tempJustInfo.MonthSelect.IsNo16Selected = tempList[15];
                        tempJustInfo.MonthSelect.IsNo17Selected = tempList[16];
                        tempJustInfo.MonthSelect.IsNo18Selected = tempList[17];
                        tempJustInfo.MonthSelect.IsNo19Selected = tempList[18];
                        tempJustInfo.MonthSelect.IsNo20Selected = tempList[19];
                        tempJustInfo.MonthSelect.IsNo21Selected = tempList[20];
                        tempJustInfo.MonthSelect.IsNo22Selected = tempList[21];
                        tempJustInfo.MonthSelect.IsNo23Selected = tempList[22];
                        tempJustInfo.MonthSelect.IsNo24Selected = tempList[23];
                        tempJustInfo.MonthSelect.IsNo25Selected = tempList[24];
                        tempJustInfo.MonthSelect.IsNo26Selected = tempList[25];
                        tempJustInfo.MonthSelect.IsNo27Selected = tempList[26];
                        tempJustInfo.MonthSelect.IsNo28Selected = tempList[27];
                        tempJustInfo.MonthSelect.IsNo29Selected = tempList[28];
                        tempJustInfo.MonthSelect.IsNo30Selected = tempList[29];
                        tempJustInfo.MonthSelect.IsNo31Selected = tempList[30];
                        break;
                }
            }
        }
    }
}
