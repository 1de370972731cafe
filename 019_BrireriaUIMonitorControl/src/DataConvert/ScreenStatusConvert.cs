/*
 * Converts screen on/off schedules between the device protocol model and editable BlackScreenInfo
 * rows. On the device side, a ScreenStatusSolution holds cron-based Conditions, each with an OPEN
 * or CLOSE action. ScreenToUI maps each action to a screen type, reads the first cron expression
 * through CornAnalysis and SetSelecteValue to recover the repeat pattern and selected days, and
 * reduces timestamps to dates. UIToScreen reverses this: it writes defaults back into empty row
 * dates, turns the localized forever text into a far-future end time, and produces one cron
 * expression per row through GetWeekStr or GetMonthStr. Unlike the reboot converter, it sets no
 * execution type.
 */
using brireria.Core.Device.Control.ScreenStatus.Model;
using Brireria.Base.Utils.Helper;
using Brireria.UI.MonitorControl.Models;
using System.Collections.ObjectModel;

namespace Brireria.UI.MonitorControl.DataConvert
{
    /// <summary>
    /// Stateless static helpers with no fields; the two directions share only the date format, the
    /// forever text and the action strings.
    /// </summary>
    internal class ScreenStatusConvert
    {
        /// <summary>
        /// 协议数据转界面展示数据
        /// </summary>
        /// <param name="screenSolution"></param>
        /// <returns></returns>
        internal static ObservableCollection<BlackScreenInfo> ScreenToUI(ScreenStatusSolution screenSolution)
        {
            // A new collection is returned in every path. A null solution, or a null or empty
            // Conditions list, yields an empty collection.
            ObservableCollection<BlackScreenInfo> blackScreenInfos = new ObservableCollection<BlackScreenInfo>();
            if (screenSolution != null)
            {
                if (screenSolution.Conditions?.Count > 0)
                {
                    for (int i = 0; i < screenSolution.Conditions.Count; i++)
                    {
                        BlackScreenInfo blackScreenInfo = new BlackScreenInfo();

                        // Only the exact, case-sensitive string "CLOSE" selects BlackScreen. Any
                        // other action, including null or "OPEN", becomes NomalScreen.
                        if (screenSolution.Conditions[i].Action == "CLOSE")
                        {
                            blackScreenInfo.SetBlackScreenType(BlackScreen.BlackScreen);
                        }
                        else
                        {
                            blackScreenInfo.SetBlackScreenType(BlackScreen.NomalScreen);
                        }

                        // The condition's Enable flag becomes the row's IsUsed state unchanged.
                        blackScreenInfo.IsUsed = screenSolution.Conditions[i].Enable;

                        // Only the first cron expression is used, here for the time of day and
                        // below for the repeat pattern. The Cron list must contain at least one
                        // entry.
                        blackScreenInfo.SetTime = CronExpressionGenerat.GetGetTimeSpan(screenSolution.Conditions[i].Cron[0]);

                        //corn表达式解析
                        CornAnalysis(screenSolution.Conditions[i].Cron[0], blackScreenInfo);

                        //设置开始结束时间的时间
                        if (screenSolution.Conditions[i].StartTime == null)
                        {
                            // A missing start time defaults to today's date in yyyy-MM-dd,
                            // matching what UIToScreen produces.
                            blackScreenInfo.StartDate = DateTime.Now.Date.ToString("yyyy-MM-dd");
                        }
                        else
                        {
                            // Takes the text before the first space, dropping the " 00:00:00" time
                            // that UIToScreen appends.
                            blackScreenInfo.StartDate = screenSolution.Conditions[i].StartTime.Split(' ')[0];
                        }

                        if (screenSolution.Conditions[i].EndTime == null)
                        {
                            // A missing end time is treated as permanent, using the same
                            // localized forever text that UIToScreen recognises.
                            blackScreenInfo.IsPermanent = true;
                            blackScreenInfo.EndDate = ResourceDictionaryManager.GetResource("Control_ForeverValid");
                        }
                        else if (screenSolution.Conditions[i].EndTime.Contains("4016"))
                        {
                            // An end time containing the substring "4016" is the far-future marker
                            // written for permanent rows, so it is shown as the forever text.
                            blackScreenInfo.IsPermanent = true;
                            blackScreenInfo.EndDate = ResourceDictionaryManager.GetResource("Control_ForeverValid");
                        }
                        else
                        {
                            blackScreenInfo.IsPermanent = false;
                            // A real end date keeps only its date part, discarding the " 23:59:59"
                            // suffix.
                            blackScreenInfo.EndDate = screenSolution.Conditions[i].EndTime.Split(' ')[0];
                        }
                        //设置生效时间

                        if (blackScreenInfo.IsPermanent)
                        {
                            // For display, start and end are joined with a full-width tilde;
                            // permanent rows end with the localized forever text.
                            blackScreenInfo.EffectDateStr = blackScreenInfo.StartDate + "～" + ResourceDictionaryManager.GetResource("Control_ForeverValid");
                        }
                        else
                        {
                            blackScreenInfo.EffectDateStr = blackScreenInfo.StartDate + "～" + blackScreenInfo.EndDate;
                        }

                        // Index is 1-based, so the first condition shows as 1.
                        blackScreenInfo.Index = i + 1;

                        blackScreenInfos.Add(blackScreenInfo);
                    }
                }
            }
            return blackScreenInfos;
        }

        /// <summary>
        /// 界面数据转协议数据
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        internal static ScreenStatusSolution UIToScreen(ObservableCollection<BlackScreenInfo> items)
        {
            // Only Conditions is filled, one per row in grid order; an empty collection produces
            // an empty list.
            ScreenStatusSolution screenStatusSolution = new ScreenStatusSolution();
            screenStatusSolution.Conditions = new List<Condition>();

            for (int i = 0; i < items.Count; i++)
            {
                Condition Condition = new Condition();
                // NomalScreen maps to OPEN and every other ScreenType maps to CLOSE, the inverse
                // of the action check in ScreenToUI.
                if (items[i].ScreenType == BlackScreen.NomalScreen)
                {
                    Condition.Action = "OPEN";
                }
                else
                {
                    Condition.Action = "CLOSE";
                }

                Condition.Enable = items[i].IsUsed;

                if (items[i].StartDate == null || items[i].StartDate == "")
                {
                    // The defaulted start date is stored back on the UI row, so converting changes
                    // the bound data as well as the result.
                    items[i].StartDate = DateTime.Now.Date.ToString("yyyy-MM-dd");
                }
                // A zero TimeSpan formats as 00:00:00, making StartTime "yyyy-MM-dd 00:00:00".
                Condition.StartTime = items[i].StartDate + " " + new TimeSpan(0, 0, 0).ToString();

                if (items[i].EndDate == null || items[i].EndDate == "")
                {
                    // An empty end date is stored back on the row as the forever text, which the
                    // next line maps to the far-future marker.
                    items[i].EndDate = ResourceDictionaryManager.GetResource("Control_ForeverValid");
                }

                // The match is against the current localized forever text. Any other EndDate gets
                // " 23:59:59" appended so the last day counts in full, so EndDate must be a bare
                // yyyy-MM-dd date.
                Condition.EndTime = items[i].EndDate == ResourceDictionaryManager.GetResource("Control_ForeverValid") ? "4016-06-06 23:59:59" : items[i].EndDate + " 23:59:59";

                // Each row adds one cron expression. The arguments after the operate time are the
                // day-of-month, month, day-of-week and year fields, in that order. A RepeatType
                // outside these four cases adds none.
                switch (items[i].RepeatType)
                {
                    case RepeatEnum.NoRepeat:
                        // The start date is parsed with the current culture, and a one-time run
                        // uses its day, month and year, with "?" for weekday.
                        var date = Convert.ToDateTime(items[i].StartDate);
                        Condition.Cron.Add(CronExpressionGenerat.GeneratCronExpression(items[i].OpreateTime, date.Day.ToString(), date.Month.ToString(), "?", date.Year.ToString()));
                        break;
                    case RepeatEnum.RepeatEveryDay:
                        // Daily runs use "*" for day, month and year and "?" for weekday.
                        Condition.Cron.Add(CronExpressionGenerat.GeneratCronExpression(items[i].OpreateTime, "*", "*", "?", "*"));
                        break;
                    case RepeatEnum.RepeatEveryWeek:
                        // Weekly runs leave day-of-month as "?" and list the checked weekdays, or
                        // "?" if none is checked.
                        Condition.Cron.Add(CronExpressionGenerat.GeneratCronExpression(items[i].OpreateTime, "?", "*", GetWeekStr(items[i]), "*"));
                        break;
                    case RepeatEnum.RepeatEveryMonth:
                        // Monthly runs list the chosen days of the month, or "?" if none is
                        // chosen, with weekday "?".
                        Condition.Cron.Add(CronExpressionGenerat.GeneratCronExpression(items[i].OpreateTime, GetMonthStr(items[i]), "*", "?", "*"));
                        break;
                }
                screenStatusSolution.Conditions.Add(Condition);
            }
            return screenStatusSolution;
        }

        /// <summary>
        /// Numbers the checked weekdays with Sunday as 1 through Saturday as 7, joined by commas,
        /// and trims the trailing comma. Friday and Saturday checked gives "6,7"; no checked day
        /// gives "?".
        /// </summary>
        private static string GetWeekStr(BlackScreenInfo bjInfo)
        {
            string str = "";
            str += bjInfo.WeekSelect.IsCheckedSun ? "1," : "";
            str += bjInfo.WeekSelect.IsCheckedMon ? "2," : "";
            str += bjInfo.WeekSelect.IsCheckedTue ? "3," : "";
            str += bjInfo.WeekSelect.IsCheckedWed ? "4," : "";
            str += bjInfo.WeekSelect.IsCheckedThu ? "5," : "";
            str += bjInfo.WeekSelect.IsCheckedFri ? "6," : "";
            str += bjInfo.WeekSelect.IsCheckedSat ? "7" : "";

            str = str.TrimEnd(',');

            if (str == "")
            {
                return "?";
            }

            return str;
        }

        /// <summary>
        /// Lists the selected days of the month, 1 to 31, in ascending order, separated by commas.
        /// Days 5 and 20 give "5,20," trimmed to "5,20"; no selection gives "?".
        /// </summary>
        private static string GetMonthStr(BlackScreenInfo bjInfo)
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
        /// corn表达式解析
        /// </summary>
        /// <param name="corn"></param>
        /// <param name="blackScreenInfo"></param>
        private static void CornAnalysis(string corn, BlackScreenInfo blackScreenInfo)
        {
            // The order matters: one-time is tested first, then daily, then weekly, and anything
            // left over is treated as monthly. An unrecognised expression therefore appears as a
            // monthly repeat.
            if (CronExpressionGenerat.IsOnce(corn))
            {
                blackScreenInfo.RepeatType = RepeatEnum.NoRepeat;
            }
            else
            {
                if (CronExpressionGenerat.IsEveryDay(corn))
                {
                    blackScreenInfo.RepeatType = RepeatEnum.RepeatEveryDay;
                }
                else
                {
                    //解析corn表达式里面的时间
                    bool[] tempList = [];
                    // tempList is passed by ref so the check helper can replace the empty array
                    // with parsed flags. If it is still empty, SetSelecteValue makes no change.
                    if (CronExpressionGenerat.IsWeekCheck(corn, ref tempList))
                    {
                        SetSelecteValue(blackScreenInfo, tempList);
                        blackScreenInfo.RepeatType = RepeatEnum.RepeatEveryWeek;
                    }
                    else
                    {
                        // IsMonthCheck's return value is not used; its array is applied and the
                        // row is marked monthly regardless.
                        CronExpressionGenerat.IsMonthCheck(corn, ref tempList);
                        SetSelecteValue(blackScreenInfo, tempList);
                        blackScreenInfo.RepeatType = RepeatEnum.RepeatEveryMonth;
                    }
                }
            }
        }

        /// <summary>
        /// 赋值设置界面集合
        /// </summary>
        /// <param name="blackScreenInfo">日程信息</param>
        /// <param name="tempList">Corn表达式解析后bool列表</param>
        private static void SetSelecteValue(BlackScreenInfo blackScreenInfo, bool[] tempList)
        {
            // A seven-element array fills the week checkboxes from Sunday at index 0, matching
            // GetWeekStr's numbering. A 31-element array fills days 1 to 31 from index 0. A null
            // array or any other length changes nothing.
            if (tempList != null)
            {
                switch (tempList.Length)
                {
                    case 7:
                        blackScreenInfo.WeekSelect.IsCheckedSun = tempList[0];
                        blackScreenInfo.WeekSelect.IsCheckedMon = tempList[1];
                        blackScreenInfo.WeekSelect.IsCheckedTue = tempList[2];
                        blackScreenInfo.WeekSelect.IsCheckedWed = tempList[3];
                        blackScreenInfo.WeekSelect.IsCheckedThu = tempList[4];
                        blackScreenInfo.WeekSelect.IsCheckedFri = tempList[5];
                        blackScreenInfo.WeekSelect.IsCheckedSat = tempList[6];
                        break;
                    case 31:
                        blackScreenInfo.MonthSelect.IsNo1Selected = tempList[0];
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
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
