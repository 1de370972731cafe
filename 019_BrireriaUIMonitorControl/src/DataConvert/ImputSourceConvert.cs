/*
 * Converts schedule conditions between two forms: the stored video-source models
 * (VideoSourceConfigData holding Condition, or VideoConditions holding VideoCondition) and the
 * BlackScreenInfo rows the UI binds to. The ScreenToUI overloads walk each stored condition and
 * match its Source to an input entry by index. They copy the enabled flag, cut start and end times
 * down to their date part, and use CornAnalysis with SetSelecteValue to recover the repeat kind
 * and the checked weekdays or days of month from the cron string. The UIToScreen overloads go the
 * other way: they rebuild a fresh condition list and compose a cron string, using GetWeekStr or
 * GetMonthStr for weekly and monthly rows. A permanent end round-trips as the localized
 * forever-valid text on the UI side and a fixed far-future end timestamp on the stored side.
 */
using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Control.VideoSource.Model;
using Brireria.UI.MonitorControl.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;



namespace Brireria.UI.MonitorControl.DataConvert
{
    /// <summary>
    /// 输入源转换
    /// </summary>
    internal class ImputSourceConvert
    {
        /// <summary>
        /// 将实体数据转成显示数据
        /// </summary>
        /// <param name="data"></param>
        /// <param name="tempList"></param>
        /// <returns></returns>
        internal static ObservableCollection<BlackScreenInfo> ScreenToUI(VideoSourceConfigData data, List<InputTimeTempData> tempList)
        {
            // Null data, a null list or an empty list all return an empty collection rather than
            // null, so callers can bind the result directly.
            ObservableCollection<BlackScreenInfo> result = new ObservableCollection<BlackScreenInfo>();
            if (data == null || data.Conditions == null || data.Conditions.Count == 0)
            {
                return result;
            }
            for (int i = 0; i < data.Conditions.Count; i++)
            {
                BlackScreenInfo bjInfo = new BlackScreenInfo();
                // This is a linear search over the input list with no break. If several entries
                // share the same index, the last one wins. If none matches, SelectedHDMI keeps
                // whatever value BlackScreenInfo starts with.
                for (int j = 0; j < tempList.Count; j++)
                {
                    if (data.Conditions[i].Source == tempList[j].index)
                    {
                        bjInfo.SelectedHDMI = tempList[j];
                    }
                }
                bjInfo.IsUsed = data.Conditions[i].Enable;
                // SetTime is taken from the cron string through the helper. CornAnalysis then sets
                // RepeatType on the same object and, for weekly or monthly schedules, its checkbox
                // selections.
                bjInfo.SetTime = CronExpressionGenerat.GetGetTimeSpan(data.Conditions[i].Cron);
                CornAnalysis(data.Conditions[i].Cron, bjInfo);
                //计算时间
                if (data.Conditions[i].StartTime == null)
                {
                    // A missing start is shown as today's date in yyyy-MM-dd, the same format
                    // UIToScreen writes back when the field is empty.
                    bjInfo.StartDate = DateTime.Now.Date.ToString("yyyy-MM-dd");
                }
                else
                {
                    // Stored times are "date time" strings, so taking the text before the first
                    // space leaves the date: "yyyy-MM-dd 00:00:00" becomes "yyyy-MM-dd". A string
                    // with no space is kept whole.
                    bjInfo.StartDate = data.Conditions[i].StartTime.Split(' ')[0];
                }
                if (data.Conditions[i].EndTime == null)
                {
                    bjInfo.IsPermanent = true;
                    // A null end is shown as permanent and given the localized forever-valid
                    // text, which UIToScreen maps back to the far-future marker.
                    bjInfo.EndDate = ResourceDictionaryManager.GetResource("Control_ForeverValid");
                }
                else if (data.Conditions[i].EndTime.Contains("4016"))
                {
                    // An EndTime containing 4016 is the far-future marker that UIToScreen writes
                    // for permanent rows, so it is shown the same way as a null end.
                    bjInfo.IsPermanent = true;
                    bjInfo.EndDate = ResourceDictionaryManager.GetResource("Control_ForeverValid");
                }
                else
                {
                    // Any other end is treated as a real date and shown by its date part only.
                    bjInfo.IsPermanent = false;
                    bjInfo.EndDate = data.Conditions[i].EndTime.Split(' ')[0];
                }
                if (bjInfo.IsPermanent)
                {
                    // The range text joins start and end with a full-width tilde. For permanent
                    // rows the right side is the localized forever-valid text.
                    bjInfo.EffectDateStr = bjInfo.StartDate + "～" + ResourceDictionaryManager.GetResource("Control_ForeverValid");
                }
                else
                {
                    bjInfo.EffectDateStr = bjInfo.StartDate + "～" + bjInfo.EndDate;
                }
                // Index is 1-based display numbering, so the first condition gets 1.
                bjInfo.Index = i + 1;
                result.Add(bjInfo);
            }
            return result;
        }
        /// <summary>
        /// 将实体数据转成显示数据
        /// </summary>
        /// <param name="data"></param>
        /// <param name="tempList"></param>
        /// <returns></returns>
        internal static ObservableCollection<BlackScreenInfo> ScreenToUI(VideoConditions data, List<InputTimeTempData> tempList)
        {
            // Same conversion as the VideoSourceConfigData overload, but for the VideoConditions
            // model, whose cron field is named Corn. It also sets ShowIcon.
            ObservableCollection<BlackScreenInfo> result = new ObservableCollection<BlackScreenInfo>();
            if (data != null)
            {
                // The null-conditional makes a null list compare as false, so null data, a null
                // list and an empty list all return an empty collection.
                if (data.conditions?.Count > 0)
                {
                    for (int i = 0; i < data.conditions.Count; i++)
                    {
                        BlackScreenInfo bjInfo = new BlackScreenInfo();
                        for (int j = 0; j < tempList.Count; j++)
                        {
                            if (data.conditions[i].Source == tempList[j].index)
                            {
                                bjInfo.SelectedHDMI = tempList[j];
                            }
                        }
                        bjInfo.Index = i + 1;
                        bjInfo.IsUsed = data.conditions[i].Enable;
                        // ShowIcon copies IsSelected from SelectedHDMI as the search above left
                        // it. It therefore depends on Source matching an entry, or on
                        // BlackScreenInfo's initial value for that property.
                        bjInfo.ShowIcon = bjInfo.SelectedHDMI.IsSelected;
                        bjInfo.SetTime = CronExpressionGenerat.GetGetTimeSpan(data.conditions[i].Corn);
                        CornAnalysis(data.conditions[i].Corn, bjInfo);
                        //计算时间
                        if (data.conditions[i].StartTime == null)
                        {
                            bjInfo.StartDate = DateTime.Now.Date.ToString("yyyy-MM-dd");
                        }
                        else
                        {
                            bjInfo.StartDate = data.conditions[i].StartTime.Split(' ')[0];
                        }
                        if (data.conditions[i].EndTime == null)
                        {
                            bjInfo.IsPermanent = true;
                            bjInfo.EndDate = ResourceDictionaryManager.GetResource("Control_ForeverValid");
                        }
                        else if (data.conditions[i].EndTime.Contains("4016"))
                        {
                            bjInfo.IsPermanent = true;
                            bjInfo.EndDate = ResourceDictionaryManager.GetResource("Control_ForeverValid");
                        }
                        else
                        {
                            bjInfo.IsPermanent = false;
                            bjInfo.EndDate = data.conditions[i].EndTime.Split(' ')[0];
                        }
                        if (bjInfo.IsPermanent)
                        {
                            bjInfo.EffectDateStr = bjInfo.StartDate + "～" + ResourceDictionaryManager.GetResource("Control_ForeverValid");
                        }
                        else
                        {
                            bjInfo.EffectDateStr = bjInfo.StartDate + "～" + bjInfo.EndDate;
                        }
                        result.Add(bjInfo);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 将显示数据转成实体数据
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        internal static VideoConditions UIToScreen(ObservableCollection<BlackScreenInfo> items)
        {
            // Builds a new VideoConditions from scratch with one VideoCondition per row, in row
            // order. An empty collection yields an empty list, not null.
            VideoConditions data = new VideoConditions();
            data.conditions = new List<VideoCondition>();
            for (int i = 0; i < items.Count; i++)
            {
                VideoCondition condition = new VideoCondition();
                condition.Enable = items[i].IsUsed;
                // Source stores the selected input's index, which is the key ScreenToUI matches
                // against when reading back, so every row needs SelectedHDMI set.
                condition.Source = items[i].SelectedHDMI.index;

                // Empty start or end values are written back into the row itself, so after this
                // call the UI items show the defaults that were saved.
                if (items[i].StartDate == null || items[i].StartDate == "")
                {
                    items[i].StartDate = DateTime.Now.Date.ToString("yyyy-MM-dd");
                }
                // TimeSpan(0,0,0).ToString() gives "00:00:00", so StartTime becomes "yyyy-MM-dd
                // 00:00:00", the start of the chosen day.
                condition.StartTime = items[i].StartDate + " " + new TimeSpan(0, 0, 0).ToString();

                if (items[i].EndDate == null || items[i].EndDate == "")
                {
                    items[i].EndDate = ResourceDictionaryManager.GetResource("Control_ForeverValid");
                }
                // Permanence is detected by comparing EndDate with the localized forever-valid
                // text, so EndDate must hold exactly that text for the far-future marker to be
                // written. Any other end is stored as the chosen day at 23:59:59, which makes the
                // end date inclusive.
                condition.EndTime = (items[i].EndDate == ResourceDictionaryManager.GetResource("Control_ForeverValid") ? "4016-06-06 23:59:59" : items[i].EndDate + " 23:59:59");

                // Each branch passes OpreateTime plus day, month, weekday and year slots in that
                // order. One-off pins day, month and year to the start date. Daily uses "*" with
                // "?" for weekday. Weekly leaves day as "?" and lists weekdays. Monthly lists days
                // and leaves weekday as "?". Any other RepeatType assigns no cron string.
                switch (items[i].RepeatType)
                {
                    case MonitorControl.Models.RepeatEnum.NoRepeat:
                        // Convert.ToDateTime parses StartDate with the current culture and throws
                        // FormatException if the text is not a date. The parsed day, month and
                        // year become fixed cron fields, so the expression names one calendar day.
                        DateTime dateNew = Convert.ToDateTime(items[i].StartDate);
                        condition.Corn = CronExpressionGenerat.GeneratCronExpression(items[i].OpreateTime, dateNew.Day.ToString(), dateNew.Month.ToString(), "?", dateNew.Year.ToString());
                        break;
                    case MonitorControl.Models.RepeatEnum.RepeatEveryDay:
                        condition.Corn = CronExpressionGenerat.GeneratCronExpression(items[i].OpreateTime, "*", "*", "?", "*");
                        break;
                    case MonitorControl.Models.RepeatEnum.RepeatEveryWeek:
                        condition.Corn = CronExpressionGenerat.GeneratCronExpression(items[i].OpreateTime, "?", "*", GetWeekStr(items[i]), "*");
                        break;
                    case MonitorControl.Models.RepeatEnum.RepeatEveryMonth:
                        condition.Corn = CronExpressionGenerat.GeneratCronExpression(items[i].OpreateTime, GetMonthStr(items[i]), "*", "?", "*");
                        break;
                    default:
                        break;
                }
                // Rows are added in collection order, so the Index numbering that ScreenToUI
                // assigns on reload follows the same order.
                data.conditions.Add(condition);
            }
            return data;
        }
        /// <summary>
        /// 将显示数据转成实体数据
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        internal static VideoSourceConfigData UIToScreen(ObservableCollection<BlackScreenInfo> items, VideoSourceConfigData data)
        {
            // data must not be null. Its Conditions list is replaced wholesale, its other members
            // stay as they were, and the same instance is returned. The steps match the
            // VideoConditions overload but write to Cron instead of Corn.
            data.Conditions = new List<Condition>();
            for (int i = 0; i < items.Count; i++)
            {
                Condition condition = new Condition();
                condition.Enable = items[i].IsUsed;
                condition.Source = items[i].SelectedHDMI.index;

                if (items[i].StartDate == null || items[i].StartDate == "")
                {
                    items[i].StartDate = DateTime.Now.Date.ToString("yyyy-MM-dd");
                }
                condition.StartTime = items[i].StartDate + " " + new TimeSpan(0, 0, 0).ToString();

                if (items[i].EndDate == null || items[i].EndDate == "")
                {
                    items[i].EndDate = ResourceDictionaryManager.GetResource("Control_ForeverValid");
                }
                condition.EndTime = (items[i].EndDate == ResourceDictionaryManager.GetResource("Control_ForeverValid") ? "4016-06-06 23:59:59" : items[i].EndDate + " 23:59:59");
                switch (items[i].RepeatType)
                {
                    // NoRepeat needs a parseable StartDate, since the default filled in above is
                    // only today's date when the field was empty.
                    case RepeatEnum.NoRepeat:
                        DateTime dateNew = Convert.ToDateTime(items[i].StartDate);
                        condition.Cron = CronExpressionGenerat.GeneratCronExpression(items[i].OpreateTime, dateNew.Day.ToString(), dateNew.Month.ToString(), "?", dateNew.Year.ToString());
                        break;
                    case RepeatEnum.RepeatEveryDay:
                        condition.Cron = CronExpressionGenerat.GeneratCronExpression(items[i].OpreateTime, "*", "*", "?", "*");
                        break;
                    case RepeatEnum.RepeatEveryWeek:
                        condition.Cron = CronExpressionGenerat.GeneratCronExpression(items[i].OpreateTime, "?", "*", GetWeekStr(items[i]), "*");
                        break;
                    case RepeatEnum.RepeatEveryMonth:
                        condition.Cron = CronExpressionGenerat.GeneratCronExpression(items[i].OpreateTime, GetMonthStr(items[i]), "*", "?", "*");
                        break;
                    default:
                        break;
                }
                data.Conditions.Add(condition);
            }
            return data;
        }
        /// <summary>
        /// 获取周期
        /// </summary>
        /// <param name="bjInfo"></param>
        /// <returns></returns>
        private static string GetWeekStr(BlackScreenInfo bjInfo)
        {
            // Weekdays are numbered 1 for Sunday through 7 for Saturday, the same order
            // SetSelecteValue reads them back in. Example: with Monday and Friday checked the loop
            // builds "2,6," and the trim leaves "2,6".
            string temp = "";
            temp += bjInfo.WeekSelect.IsCheckedSun ? "1," : "";
            temp += bjInfo.WeekSelect.IsCheckedMon ? "2," : "";
            temp += bjInfo.WeekSelect.IsCheckedTue ? "3," : "";
            temp += bjInfo.WeekSelect.IsCheckedWed ? "4," : "";
            temp += bjInfo.WeekSelect.IsCheckedThu ? "5," : "";
            temp += bjInfo.WeekSelect.IsCheckedFri ? "6," : "";
            // Saturday comes last and adds no trailing comma; TrimEnd below removes the comma left
            // by any other last day.
            temp += bjInfo.WeekSelect.IsCheckedSat ? "7" : "";
            temp = temp.TrimEnd(',');
            // With no day checked the field becomes "?" instead of an empty string.
            if (temp == "")
            {
                return "?";
            }
            return temp;
        }

        /// <summary>
        /// 获取周期
        /// </summary>
        /// <param name="bjInfo"></param>
        /// <returns></returns>
        private static string GetMonthStr(BlackScreenInfo bjInfo)
        {
            // Each day of the month maps to its own number. Example: with days 1 and 15 checked
            // the result is "1,15"; with none checked it is "?".
            string temp = "";
            temp += bjInfo.MonthSelect.IsNo1Selected ? "1," : "";
            temp += bjInfo.MonthSelect.IsNo2Selected ? "2," : "";
            temp += bjInfo.MonthSelect.IsNo3Selected ? "3," : "";
            temp += bjInfo.MonthSelect.IsNo4Selected ? "4," : "";
            temp += bjInfo.MonthSelect.IsNo5Selected ? "5," : "";
            temp += bjInfo.MonthSelect.IsNo6Selected ? "6," : "";
            temp += bjInfo.MonthSelect.IsNo7Selected ? "7," : "";
            temp += bjInfo.MonthSelect.IsNo8Selected ? "8," : "";
            temp += bjInfo.MonthSelect.IsNo9Selected ? "9," : "";
            temp += bjInfo.MonthSelect.IsNo10Selected ? "10," : "";
            temp += bjInfo.MonthSelect.IsNo11Selected ? "11," : "";
            temp += bjInfo.MonthSelect.IsNo12Selected ? "12," : "";
            temp += bjInfo.MonthSelect.IsNo13Selected ? "13," : "";
            temp += bjInfo.MonthSelect.IsNo14Selected ? "14," : "";
            temp += bjInfo.MonthSelect.IsNo15Selected ? "15," : "";
            temp += bjInfo.MonthSelect.IsNo16Selected ? "16," : "";
            temp += bjInfo.MonthSelect.IsNo17Selected ? "17," : "";
            temp += bjInfo.MonthSelect.IsNo18Selected ? "18," : "";
            temp += bjInfo.MonthSelect.IsNo19Selected ? "19," : "";
            temp += bjInfo.MonthSelect.IsNo20Selected ? "20," : "";
            temp += bjInfo.MonthSelect.IsNo21Selected ? "21," : "";
            temp += bjInfo.MonthSelect.IsNo22Selected ? "22," : "";
            temp += bjInfo.MonthSelect.IsNo23Selected ? "23," : "";
            temp += bjInfo.MonthSelect.IsNo24Selected ? "24," : "";
            temp += bjInfo.MonthSelect.IsNo25Selected ? "25," : "";
            temp += bjInfo.MonthSelect.IsNo26Selected ? "26," : "";
            temp += bjInfo.MonthSelect.IsNo27Selected ? "27," : "";
            temp += bjInfo.MonthSelect.IsNo28Selected ? "28," : "";
            temp += bjInfo.MonthSelect.IsNo29Selected ? "29," : "";
            temp += bjInfo.MonthSelect.IsNo30Selected ? "30," : "";
            temp += bjInfo.MonthSelect.IsNo31Selected ? "31" : "";
            temp = temp.TrimEnd(',');
            if (temp == "")
            {
                return "?";
            }
            return temp;
        }

        /// <summary>
        /// 解析corn表达式对应的类型
        /// </summary>
        /// <param name="corn"></param>
        /// <param name="blackScreenInfo"></param>
        private static void CornAnalysis(string corn, BlackScreenInfo blackScreenInfo)
        {
            // Order matters: the one-off and daily tests run first, then the weekly test, and any
            // string that fails all three is treated as monthly.
            if (CronExpressionGenerat.IsOnce(corn))
            {
                blackScreenInfo.RepeatType = RepeatEnum.NoRepeat;
            }
            else if (CronExpressionGenerat.IsEveryDay(corn))
            {
                blackScreenInfo.RepeatType = RepeatEnum.RepeatEveryDay;
            }
            else
            {
                // temp starts as an empty array, so if the helper leaves it unchanged,
                // SetSelecteValue matches neither length and changes no checkbox.
                bool[] temp = [];
                if (CronExpressionGenerat.IsWeekCheck(corn, ref temp))
                {
                    SetSelecteValue(blackScreenInfo, temp);
                    blackScreenInfo.RepeatType = RepeatEnum.RepeatEveryWeek;
                }
                else
                {
                    // The monthly check's return value is not used; the row is marked monthly
                    // whatever it returns.
                    CronExpressionGenerat.IsMonthCheck(corn, ref temp);
                    SetSelecteValue(blackScreenInfo, temp);
                    blackScreenInfo.RepeatType = RepeatEnum.RepeatEveryMonth;
                }
            }
        }

        /// <summary>
        /// 设置选择值
        /// </summary>
        /// <param name="blackScreenInfo"></param>
        /// <param name="tempList"></param>
        private static void SetSelecteValue(BlackScreenInfo blackScreenInfo, bool[] tempList)
        {
            // The array length decides which checkbox set is filled. Seven entries are weekdays,
            // and 31 entries are days of the month at index day minus one. Null or any other
            // length leaves the row unchanged.
            if (tempList == null)
            {
                return;
            }
            //周
            if (tempList.Length == 7)
            {

                // Index 0 is Sunday, which matches GetWeekStr writing 1 for Sunday, so a weekly
                // schedule round-trips to the same checkboxes.
                blackScreenInfo.WeekSelect.IsCheckedSun = tempList[0];
                blackScreenInfo.WeekSelect.IsCheckedMon = tempList[1];
                blackScreenInfo.WeekSelect.IsCheckedTue = tempList[2];
                blackScreenInfo.WeekSelect.IsCheckedWed = tempList[3];
                blackScreenInfo.WeekSelect.IsCheckedThu = tempList[4];
                blackScreenInfo.WeekSelect.IsCheckedFri = tempList[5];
                blackScreenInfo.WeekSelect.IsCheckedSat = tempList[6];
            }
            else if (tempList.Length == 31)
            {
                //月
                blackScreenInfo.MonthSelect.IsNo1Selected = tempList[0];
                // Example: tempList[14] set means day 15 was in the cron day list, the same number
                // GetMonthStr writes back for IsNo15Selected.
                blackScreenInfo.MonthSelect.IsNo2Selected = tempList[1];
                blackScreenInfo.MonthSelect.IsNo3Selected = tempList[2];
                blackScreenInfo.MonthSelect.IsNo4Selected = tempList[3];
                blackScreenInfo.MonthSelect.IsNo5Selected = tempList[4];
                blackScreenInfo.MonthSelect.IsNo6Selected = tempList[5];
                blackScreenInfo.MonthSelect.IsNo7Selected = tempList[6];
                blackScreenInfo.MonthSelect.IsNo8Selected = tempList[7];
                blackScreenInfo.MonthSelect.IsNo9Selected = tempList[8];
                blackScreenInfo.MonthSelect.IsNo10Selected = tempList[9];
                blackScreenInfo.MonthSelect.IsNo11Selected = tempList[10];
                blackScreenInfo.MonthSelect.IsNo12Selected = tempList[11];
                blackScreenInfo.MonthSelect.IsNo13Selected = tempList[12];
                blackScreenInfo.MonthSelect.IsNo14Selected = tempList[13];
                blackScreenInfo.MonthSelect.IsNo15Selected = tempList[14];
                blackScreenInfo.MonthSelect.IsNo16Selected = tempList[15];
                blackScreenInfo.MonthSelect.IsNo17Selected = tempList[16];
                blackScreenInfo.MonthSelect.IsNo18Selected = tempList[17];
                blackScreenInfo.MonthSelect.IsNo19Selected = tempList[18];
                blackScreenInfo.MonthSelect.IsNo20Selected = tempList[19];
                blackScreenInfo.MonthSelect.IsNo21Selected = tempList[20];
                blackScreenInfo.MonthSelect.IsNo22Selected = tempList[21];
                blackScreenInfo.MonthSelect.IsNo23Selected = tempList[22];
                blackScreenInfo.MonthSelect.IsNo24Selected = tempList[23];
                blackScreenInfo.MonthSelect.IsNo25Selected = tempList[24];
                blackScreenInfo.MonthSelect.IsNo26Selected = tempList[25];
                blackScreenInfo.MonthSelect.IsNo27Selected = tempList[26];
                blackScreenInfo.MonthSelect.IsNo28Selected = tempList[27];
                blackScreenInfo.MonthSelect.IsNo29Selected = tempList[28];
                blackScreenInfo.MonthSelect.IsNo30Selected = tempList[29];
                blackScreenInfo.MonthSelect.IsNo31Selected = tempList[30];
            }
        }
    }
}
