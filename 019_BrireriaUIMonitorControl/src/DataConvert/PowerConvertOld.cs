/*
 * Converts power timing policies in both directions between device-side schedule conditions and
 * the UI's PowerTimingPolicyModel rows, for relay and fun power types. On the read side,
 * AnalysRelayPower and AnalysFunPower group raw conditions by Flag so that each open/close pair
 * becomes one row, and CornAnalysis works out the repeat mode and day selections from the first
 * cron string. On the write side, ConvertRelayPower and ConvertFunPower split each row back into
 * an open and a close condition through GetConditionForRelay or GetConditionForFun, which build
 * cron strings from the repeat mode using GetWeekStr and GetMonthStr. The shared Flag is what lets
 * a written pair be regrouped into a single row when it is read back.
 */
using Brireria.Base.Utils.Helper;
using Brireria.Core.Device.Control.Power.Model;
using Brireria.UI.MonitorControl.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Brireria.UI.MonitorControl.DataConvert
{
    /// <summary>
    /// 电源转换
    /// </summary>
    public class PowerConvertOld
    {
        #region 设备

        /// <summary>
        /// Builds one relay row per distinct Flag. Every condition must carry at least one Cron
        /// entry and date strings, because Cron[0], Split and Contains are used without checks and
        /// would throw on an empty list or null. The first condition of each group supplies name,
        /// repeat mode, dates, enable state and flag.
        /// </summary>
        internal static ObservableCollection<PowerTimingPolicyModel> AnalysRelayPower(List<ConditionForRelay> relayPolicyTask)
        {
            // Grouping by Flag pairs the open and close conditions written for the same policy,
            // since both get the same Flag in GetConditionForRelay.
            var lista = relayPolicyTask.GroupBy(item => item.Flag).Select(group => group.ToList()).ToList();

            var relayPolicyList = new ObservableCollection<PowerTimingPolicyModel>();
            foreach (var one in lista)
            {
                // Begin and end times stay disabled unless the group holds a condition with the
                // matching status, so a group with only an open condition yields a row with no end
                // time.
                var temp = new PowerTimingPolicyModel();
                foreach (var two in one)
                {
                    // Relay uses Status 1 for open and 0 for close; any other status is ignored
                    // and sets no time.
                    if (two.Status == 1)
                    {
                        temp.IsEnableBeginTime = true;
                        temp.BeginTime = CronExpressionGenerat.GetGetTimeSpan(two.Cron[0]);
                    }
                    else if (two.Status == 0)
                    {
                        temp.IsEnableEndTime = true;
                        temp.EndTime = CronExpressionGenerat.GetGetTimeSpan(two.Cron[0]);
                    }
                }
                // Both conditions of a pair share Type and repeat settings, so reading them from
                // the first element of the group is enough.
                temp.PowerName = one[0].Type;
                temp.PowerType = (int)E_PowerType.Relay;

                // Fills RepeatType and the week or month selections on temp from the open or close
                // cron of the first condition.
                CornAnalysis(one[0].Cron[0], temp);

                // Keeps only the date part before the first space, dropping the "00:00:00" time
                // that GetConditionForRelay appends.
                temp.StartDate = one[0].StartTime.Split(' ')[0];

                temp.IsUsed = one[0].Enable;
                temp.Flag = one[0].Flag;

                // An end time containing "4016" is the permanent marker written by
                // GetConditionForRelay; the row then shows the start date followed by the
                // localized forever-valid text instead of a real end date.
                if (one[0].EndTime.Contains("4016"))
                {
                    temp.IsPermanent = true;
                    temp.EndDate = "4016-06-06";
                    temp.EffectDate = temp.StartDate + "～" + ResourceDictionaryManager.GetResource("Control_ForeverValid");
                }
                else
                {
                    // For a dated policy the displayed range is built as start date, a full-width
                    // tilde, then end date, with the time part removed.
                    temp.IsPermanent = false;
                    temp.EndDate = one[0].EndTime.Split(' ')[0];
                    temp.EffectDate = temp.StartDate + "～" + temp.EndDate;
                }
                relayPolicyList.Add(temp);
            }
            return relayPolicyList;
        }

        /// <summary>
        /// Same conversion as AnalysRelayPower for fun conditions, and also drops rows that
        /// duplicate an entry already present in powerTimingPolicyList or already added in this
        /// call. A row counts as a duplicate when name, start and end times, repeat way and effect
        /// date all match.
        /// </summary>
        internal static ObservableCollection<PowerTimingPolicyModel> AnalysFunPower(List<ConditionForFun> funscdtList, ObservableCollection<PowerTimingPolicyModel> powerTimingPolicyList)
        {
            // Conditions sharing a Flag form one policy, as for relays.
            var listb = funscdtList.GroupBy(item => item.Flag).Select(group => group.ToList()).ToList();

            var funPolicyList = new ObservableCollection<PowerTimingPolicyModel>();
            foreach (var two in listb)
            {
                var temp = new PowerTimingPolicyModel();
                foreach (var one in two)
                {
                    // Fun conditions encode direction the other way round from relays: Action 0 is
                    // open and Action 1 is close, matching GetConditionForFun.
                    if (one.Action == 0)
                    {
                        temp.IsEnableBeginTime = true;
                        temp.BeginTime = CronExpressionGenerat.GetGetTimeSpan(one.Cron[0]);
                    }
                    else if (one.Action == 1)
                    {
                        temp.IsEnableEndTime = true;
                        temp.EndTime = CronExpressionGenerat.GetGetTimeSpan(one.Cron[0]);
                    }
                }
                temp.PowerName = two[0].Type;
                temp.PowerType = (int)E_PowerType.Fun;

                CornAnalysis(two[0].Cron[0], temp);

                temp.StartDate = two[0].StartTime.Split(' ')[0];

                temp.IsUsed = two[0].Enable;
                temp.Flag = two[0].Flag;

                if (two[0].EndTime.Contains("4016"))
                {
                    temp.IsPermanent = true;
                    temp.EndDate = "4016-06-06";
                    temp.EffectDate = temp.StartDate + "～" + ResourceDictionaryManager.GetResource("Control_ForeverValid");
                }
                else
                {
                    temp.IsPermanent = false;
                    temp.EndDate = two[0].EndTime.Split(' ')[0];
                    temp.EffectDate = temp.StartDate + "～" + temp.EndDate;
                }

                // Compares against the caller's existing list without checking PowerType, so a row
                // of any type with the same name and schedule blocks this one.
                var tempSame = powerTimingPolicyList.FirstOrDefault(one => one.PowerName == temp.PowerName && one.StartTime == temp.StartTime
                && one.EndTime == temp.EndTime && one.RepeatWay == temp.RepeatWay && one.EffectDate == temp.EffectDate);

                // Also checks rows already built in this loop, because several Flag groups can
                // describe the same schedule; only the first survives.
                var oneSa = funPolicyList.FirstOrDefault(one => one.PowerName == temp.PowerName && one.PowerType == temp.PowerType && one.StartTime == temp.StartTime
                && one.EndTime == temp.EndTime && one.RepeatWay == temp.RepeatWay && one.EffectDate == temp.EffectDate);

                // Adds the row only when neither list has a match.
                if (tempSame == null && oneSa == null)
                {
                    funPolicyList.Add(temp);
                }
            }
            return funPolicyList;
        }

        /// <summary>
        /// Writes relay rows back as conditions. Rows of other power types are skipped, and each
        /// remaining row adds up to two conditions depending on which of its times are enabled; an
        /// empty input returns an empty list.
        /// </summary>
        internal static List<ConditionForRelay> ConvertRelayPower(ObservableCollection<PowerTimingPolicyModel> PowerTimingPolicyList)
        {
            List<ConditionForRelay> list = new List<ConditionForRelay>();
            foreach (var item in PowerTimingPolicyList)
            {
                if (item.PowerType == (int)E_PowerType.Relay)
                {
                    // Both conditions are always built, but only the enabled ones reach the
                    // result, so a row with both times disabled adds nothing.
                    GetConditionForRelay(item, out ConditionForRelay open, out ConditionForRelay close);

                    if (item.IsEnableBeginTime)
                    {
                        list.Add(open);
                    }
                    if (item.IsEnableEndTime)
                    {
                        list.Add(close);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Writes fun rows back as one FunPowerCondition per port and connect pair. A row needs a
        /// matching PowerButtonModel with the same name and a DeviceType equal to its PowerType;
        /// rows with no match or no power modes are dropped. Conditions of several rows that hit
        /// the same port and connect pair are merged into one entry.
        /// </summary>
        internal static List<FunPowerCondition> ConvertFunPower(ObservableCollection<PowerTimingPolicyModel> PowerTimingPolicyList, ObservableCollection<PowerButtonModel> powerTypeList)
        {
            List<FunPowerCondition> list = new List<FunPowerCondition>();
            foreach (var item in PowerTimingPolicyList)
            {
                // The lookup uses the first button that matches; later duplicates in powerTypeList
                // are never seen.
                var oneConfig = powerTypeList.FirstOrDefault(one => one.PowerName == item.PowerName && one.DeviceType == item.PowerType);
                if (oneConfig != null && oneConfig.PowerModeList != null && oneConfig.PowerModeList.Count >= 1)
                {
                    // Groups the button's power modes by PortIndex so that each port is handled
                    // separately.
                    var userSchemeDetaList = oneConfig.PowerModeList.GroupBy(c => c.PortIndex).Select(group => group.ToList()).ToList();
                    foreach (var sche in userSchemeDetaList)
                    {
                        // A port group is skipped as board power when its first mode is board
                        // power, so the other modes in that group are never checked one by one.
                        if (sche != null && sche.Count > 0 && !IsBoardPower(sche[0]))
                        {
                            // Within a port, modes are grouped again by ConnectIndex; each group
                            // maps to one FunPowerCondition.
                            var listsc = sche.GroupBy(n => n.ConnectIndex).Select(group => group.ToList()).ToList();

                            foreach (var con in listsc)
                            {
                                if (con != null && con.Count > 0)
                                {
                                    // Reuses an entry already created for this port and connect
                                    // pair, by an earlier row or an earlier group, so conditions
                                    // accumulate instead of producing duplicate entries.
                                    var funPowerCondition = list.FirstOrDefault(one => one.PortIndex == con[0].PortIndex && one.ConnectIndex == con[0].ConnectIndex);
                                    if (funPowerCondition == null)
                                    {
                                        funPowerCondition = new FunPowerCondition();
                                        funPowerCondition.PortIndex = con[0].PortIndex;
                                        funPowerCondition.ConnectIndex = con[0].ConnectIndex;
                                        list.Add(funPowerCondition);
                                    }
                                    foreach (var oneMode in con)
                                    {
                                        // A fresh open/close pair is built for each mode because
                                        // each gets its own PowerIndex; reusing one pair would let
                                        // the last mode overwrite the index in every added
                                        // condition.
                                        GetConditionForFun(item, out ConditionForFun open, out ConditionForFun close);
                                        // One mode enabled at both times adds two conditions with
                                        // the same PowerIndex; two modes on the same connect add
                                        // four.
                                        open.PowerIndex = close.PowerIndex = oneMode.PowerIndex;
                                        if (item.IsEnableBeginTime)
                                        {
                                            funPowerCondition.conditions.Add(open);
                                        }
                                        if (item.IsEnableEndTime)
                                        {
                                            funPowerCondition.conditions.Add(close);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Builds the open and close relay conditions for one row. It writes defaults back into
        /// item: an empty StartDate becomes today and an empty EndDate becomes the forever-valid
        /// text, so the row itself changes after the call.
        /// </summary>
        private static void GetConditionForRelay(PowerTimingPolicyModel item, out ConditionForRelay open, out ConditionForRelay close)
        {
            open = new ConditionForRelay();
            close = new ConditionForRelay();

            open.Type = close.Type = item.PowerName;
            open.Enable = close.Enable = item.IsUsed;
            open.Status = 1;
            close.Status = 0;

            // Filling in today's date is needed because the NoRepeat branch parses StartDate with
            // Convert.ToDateTime, which would fail on an empty string.
            if (item.StartDate == null || item.StartDate == "") { item.StartDate = DateTime.Now.Date.ToString("yyyy-MM-dd"); }
            // TimeSpan.Zero formats as "00:00:00", so the start time reads as the start date at
            // midnight.
            open.StartTime = close.StartTime = item.StartDate + " " + new TimeSpan(0, 0, 0).ToString();

            // The default must be set before the next line, which turns the forever-valid text
            // into the fixed permanent end string that AnalysRelayPower recognises by "4016".
            if (item.EndDate == null || item.EndDate == "") { item.EndDate = ResourceDictionaryManager.GetResource("Control_ForeverValid"); }
            // A dated end becomes that date at 23:59:59, so the last day is fully included.
            var endtime = item.EndDate == ResourceDictionaryManager.GetResource("Control_ForeverValid") ? "4016-06-06 23:59:59" : item.EndDate + " 23:59:59";
            open.EndTime = close.EndTime = endtime;

            // A RepeatType outside these four cases adds no cron string, leaving both Cron lists
            // empty; reading such conditions back would fail at Cron[0].
            switch (item.RepeatType)
            {
                // A one-off schedule pins day, month and year from StartDate, so it fires only on
                // that date.
                case RepeatEnum.NoRepeat:
                    var datetime = Convert.ToDateTime(item.StartDate);
                    open.Cron.Add(CronExpressionGenerat.GeneratCronExpression(item.StartTime, datetime.Day.ToString(), datetime.Month.ToString(), "?", datetime.Year.ToString()));
                    close.Cron.Add(CronExpressionGenerat.GeneratCronExpression(item.CloseTime, datetime.Day.ToString(), datetime.Month.ToString(), "?", datetime.Year.ToString()));
                    break;

                // Every day: wildcard day and month, with "?" in the unused day-of-week field.
                case RepeatEnum.RepeatEveryDay:
                    open.Cron.Add(CronExpressionGenerat.GeneratCronExpression(item.BeginTime, "*", "*", "?"));
                    close.Cron.Add(CronExpressionGenerat.GeneratCronExpression(item.EndTime, "*", "*", "?"));
                    break;

                // Weekly: "?" replaces day-of-month and the selected weekdays go last; with
                // nothing selected GetWeekStr also returns "?".
                case RepeatEnum.RepeatEveryWeek:
                    open.Cron.Add(CronExpressionGenerat.GeneratCronExpression(item.BeginTime, "?", "*", GetWeekStr(item)));
                    close.Cron.Add(CronExpressionGenerat.GeneratCronExpression(item.EndTime, "?", "*", GetWeekStr(item)));
                    break;

                // Monthly: the selected days of the month fill the day field and "?" fills the
                // day-of-week field.
                case RepeatEnum.RepeatEveryMonth:
                    open.Cron.Add(CronExpressionGenerat.GeneratCronExpression(item.BeginTime, GetMonthStr(item), "*", "?"));
                    close.Cron.Add(CronExpressionGenerat.GeneratCronExpression(item.EndTime, GetMonthStr(item), "*", "?"));
                    break;
            }

            // Both conditions get the row's Flag so they can be grouped back into one row.
            open.Flag = close.Flag = item.Flag;
        }

        /// <summary>
        /// Fun counterpart of GetConditionForRelay with the same defaults, side effects on item and
        /// cron rules; only the direction field and its values differ.
        /// </summary>
        private static void GetConditionForFun(PowerTimingPolicyModel item, out ConditionForFun open, out ConditionForFun close)
        {
            open = new ConditionForFun();
            close = new ConditionForFun();

            open.Type = close.Type = item.PowerName;
            open.Enable = close.Enable = item.IsUsed;
            // Action 0 marks open and 1 marks close, the encoding AnalysFunPower expects.
            open.Action = 0;
            close.Action = 1;

            // As for relays, StartDate and EndDate are written back into the row when empty.
            if (item.StartDate == null || item.StartDate == "") { item.StartDate = DateTime.Now.Date.ToString("yyyy-MM-dd"); }
            open.StartTime = close.StartTime = item.StartDate + " " + new TimeSpan(0, 0, 0).ToString();

            if (item.EndDate == null || item.EndDate == "") { item.EndDate = ResourceDictionaryManager.GetResource("Control_ForeverValid"); }
            var endtime = item.EndDate == ResourceDictionaryManager.GetResource("Control_ForeverValid") ? "4016-06-06 23:59:59" : item.EndDate + " 23:59:59";
            open.EndTime = close.EndTime = endtime;

            switch (item.RepeatType)
            {
                case RepeatEnum.NoRepeat:
                    var datetime = Convert.ToDateTime(item.StartDate);
                    open.Cron.Add(CronExpressionGenerat.GeneratCronExpression(item.StartTime, datetime.Day.ToString(), datetime.Month.ToString(), "?", datetime.Year.ToString()));
                    close.Cron.Add(CronExpressionGenerat.GeneratCronExpression(item.CloseTime, datetime.Day.ToString(), datetime.Month.ToString(), "?", datetime.Year.ToString()));
                    break;

                case RepeatEnum.RepeatEveryDay:
                    open.Cron.Add(CronExpressionGenerat.GeneratCronExpression(item.BeginTime, "*", "*", "?"));
                    close.Cron.Add(CronExpressionGenerat.GeneratCronExpression(item.EndTime, "*", "*", "?"));
                    break;

                case RepeatEnum.RepeatEveryWeek:
                    open.Cron.Add(CronExpressionGenerat.GeneratCronExpression(item.BeginTime, "?", "*", GetWeekStr(item)));
                    close.Cron.Add(CronExpressionGenerat.GeneratCronExpression(item.EndTime, "?", "*", GetWeekStr(item)));
                    break;

                case RepeatEnum.RepeatEveryMonth:
                    open.Cron.Add(CronExpressionGenerat.GeneratCronExpression(item.BeginTime, GetMonthStr(item), "*", "?"));
                    close.Cron.Add(CronExpressionGenerat.GeneratCronExpression(item.EndTime, GetMonthStr(item), "*", "?"));
                    break;
            }

            open.Flag = close.Flag = item.Flag;
        }

        /// <summary>
        /// Sets RepeatType from one cron string, testing in a fixed order: once, then every day,
        /// then weekly, and falling back to monthly. The week and month checks fill a bool array
        /// through ref, which SetSelecteValue copies onto the row.
        /// </summary>
        private static void CornAnalysis(string corn, PowerTimingPolicyModel temp)
        {
            // A once-only cron is classified first, so it never reaches the week or month checks.
            if (!CronExpressionGenerat.IsOnce(corn))
            {
                if (!CronExpressionGenerat.IsEveryDay(corn))
                {
                    bool[] tempList = Array.Empty<bool>();
                    // When the week check fails, the array is handed to the month check, which may
                    // refill it.
                    if (!CronExpressionGenerat.IsWeekCheck(corn, ref tempList))
                    {
                        // The month check's return value is ignored; any cron that is neither
                        // once, daily nor weekly is treated as monthly.
                        CronExpressionGenerat.IsMonthCheck(corn, ref tempList);
                        SetSelecteValue(temp, tempList);
                        temp.RepeatType = RepeatEnum.RepeatEveryMonth;
                    }
                    else
                    {
                        SetSelecteValue(temp, tempList);
                        temp.RepeatType = RepeatEnum.RepeatEveryWeek;
                    }
                }
                else
                {
                    temp.RepeatType = RepeatEnum.RepeatEveryDay;
                }
            }
            else
            {
                temp.RepeatType = RepeatEnum.NoRepeat;
            }
        }

        /// <summary>
        /// Copies a bool array onto the row's weekday or day-of-month selections, chosen by length.
        /// A null array or any length other than 7 or 31 leaves the row unchanged, including the
        /// empty array CornAnalysis starts with.
        /// </summary>
        private static void SetSelecteValue(PowerTimingPolicyModel temp, bool[] tempList)
        {
            if (tempList != null)
            {
                switch (tempList.Length)
                {
                    // Index 0 is Sunday and index 6 is Saturday, the same order GetWeekStr uses
                    // when numbering days 1 to 7.
                    case 7:
                        temp.WeekSelect.IsCheckedSun = (bool)tempList.GetValue(0);
                        temp.WeekSelect.IsCheckedMon = (bool)tempList.GetValue(1);
                        temp.WeekSelect.IsCheckedTue = (bool)tempList.GetValue(2);
                        temp.WeekSelect.IsCheckedWed = (bool)tempList.GetValue(3);
                        temp.WeekSelect.IsCheckedThu = (bool)tempList.GetValue(4);
                        temp.WeekSelect.IsCheckedFri = (bool)tempList.GetValue(5);
                        temp.WeekSelect.IsCheckedSat = (bool)tempList.GetValue(6);
                        break;

                    // Index 0 is day 1 and index 30 is day 31.
                    case 31:
                        temp.MonthSelect.IsNo1Selected = (bool)tempList.GetValue(0);
                        temp.MonthSelect.IsNo2Selected = (bool)tempList.GetValue(1);
                        temp.MonthSelect.IsNo3Selected = (bool)tempList.GetValue(2);
                        temp.MonthSelect.IsNo4Selected = (bool)tempList.GetValue(3);
                        temp.MonthSelect.IsNo5Selected = (bool)tempList.GetValue(4);
                        temp.MonthSelect.IsNo6Selected = (bool)tempList.GetValue(5);
                        temp.MonthSelect.IsNo7Selected = (bool)tempList.GetValue(6);
                        temp.MonthSelect.IsNo8Selected = (bool)tempList.GetValue(7);
                        temp.MonthSelect.IsNo9Selected = (bool)tempList.GetValue(8);
                        temp.MonthSelect.IsNo10Selected = (bool)tempList.GetValue(9);
                        temp.MonthSelect.IsNo11Selected = (bool)tempList.GetValue(10);
                        temp.MonthSelect.IsNo12Selected = (bool)tempList.GetValue(11);
                        temp.MonthSelect.IsNo13Selected = (bool)tempList.GetValue(12);
                        temp.MonthSelect.IsNo14Selected = (bool)tempList.GetValue(13);
                        temp.MonthSelect.IsNo15Selected = (bool)tempList.GetValue(14);
                        temp.MonthSelect.IsNo16Selected = (bool)tempList.GetValue(15);
                        temp.MonthSelect.IsNo17Selected = (bool)tempList.GetValue(16);
                        temp.MonthSelect.IsNo18Selected = (bool)tempList.GetValue(17);
                        temp.MonthSelect.IsNo19Selected = (bool)tempList.GetValue(18);
                        temp.MonthSelect.IsNo20Selected = (bool)tempList.GetValue(19);
                        temp.MonthSelect.IsNo21Selected = (bool)tempList.GetValue(20);
                        temp.MonthSelect.IsNo22Selected = (bool)tempList.GetValue(21);
                        temp.MonthSelect.IsNo23Selected = (bool)tempList.GetValue(22);
                        temp.MonthSelect.IsNo24Selected = (bool)tempList.GetValue(23);
                        temp.MonthSelect.IsNo25Selected = (bool)tempList.GetValue(24);
                        temp.MonthSelect.IsNo26Selected = (bool)tempList.GetValue(25);
                        temp.MonthSelect.IsNo27Selected = (bool)tempList.GetValue(26);
                        temp.MonthSelect.IsNo28Selected = (bool)tempList.GetValue(27);
                        temp.MonthSelect.IsNo29Selected = (bool)tempList.GetValue(28);
                        temp.MonthSelect.IsNo30Selected = (bool)tempList.GetValue(29);
                        temp.MonthSelect.IsNo31Selected = (bool)tempList.GetValue(30);
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the weekday list for a weekly cron, numbering Sunday 1 through Saturday 7. For
        /// example, Monday and Friday give "2,6," and then "2,6" after trimming; Saturday alone
        /// gives "7".
        /// </summary>
        private static string GetWeekStr(PowerTimingPolicyModel info)
        {
            var week = "";

            week += info.WeekSelect.IsCheckedSun ? "1," : "";
            week += info.WeekSelect.IsCheckedMon ? "2," : "";
            week += info.WeekSelect.IsCheckedTue ? "3," : "";
            week += info.WeekSelect.IsCheckedWed ? "4," : "";
            week += info.WeekSelect.IsCheckedThu ? "5," : "";
            week += info.WeekSelect.IsCheckedFri ? "6," : "";
            // Saturday is last, so it is appended without a trailing comma.
            week += info.WeekSelect.IsCheckedSat ? "7" : "";

            // Removes the trailing comma left by the last selected day before Saturday.
            week = week.TrimEnd(',');

            // With no day selected, "?" is returned, so the cron string still has a value in that
            // field.
            if (week == "")
            {
                return "?";
            }
            return week;
        }

        /// <summary>
        /// Builds the comma-separated day-of-month list for a monthly cron; for example, days 1 and
        /// 15 give "1,15," and then "1,15".
        /// </summary>
        private static string GetMonthStr(PowerTimingPolicyModel info)
        {
            var month = "";
            month += info.MonthSelect.IsNo1Selected ? "1," : "";
            month += info.MonthSelect.IsNo2Selected ? "2," : "";
            month += info.MonthSelect.IsNo3Selected ? "3," : "";
            month += info.MonthSelect.IsNo4Selected ? "4," : "";
            month += info.MonthSelect.IsNo5Selected ? "5," : "";
            month += info.MonthSelect.IsNo6Selected ? "6," : "";
            month += info.MonthSelect.IsNo7Selected ? "7," : "";
            month += info.MonthSelect.IsNo8Selected ? "8," : "";
            month += info.MonthSelect.IsNo9Selected ? "9," : "";
            month += info.MonthSelect.IsNo10Selected ? "10," : "";
            month += info.MonthSelect.IsNo11Selected ? "11," : "";
            month += info.MonthSelect.IsNo12Selected ? "12," : "";
            month += info.MonthSelect.IsNo13Selected ? "13," : "";
            month += info.MonthSelect.IsNo14Selected ? "14," : "";
            month += info.MonthSelect.IsNo15Selected ? "15," : "";
            month += info.MonthSelect.IsNo16Selected ? "16," : "";
            month += info.MonthSelect.IsNo17Selected ? "17," : "";
            month += info.MonthSelect.IsNo18Selected ? "18," : "";
            month += info.MonthSelect.IsNo19Selected ? "19," : "";
            month += info.MonthSelect.IsNo20Selected ? "20," : "";
            month += info.MonthSelect.IsNo21Selected ? "21," : "";
            month += info.MonthSelect.IsNo22Selected ? "22," : "";
            month += info.MonthSelect.IsNo23Selected ? "23," : "";
            month += info.MonthSelect.IsNo24Selected ? "24," : "";
            month += info.MonthSelect.IsNo25Selected ? "25," : "";
            month += info.MonthSelect.IsNo26Selected ? "26," : "";
            month += info.MonthSelect.IsNo27Selected ? "27," : "";
            month += info.MonthSelect.IsNo28Selected ? "28," : "";
            month += info.MonthSelect.IsNo29Selected ? "29," : "";
            month += info.MonthSelect.IsNo30Selected ? "30," : "";
            month += info.MonthSelect.IsNo31Selected ? "31" : "";

            // Trims the trailing comma; an empty selection returns "?", as in GetWeekStr.
            month = month.TrimEnd(',');
            if (month == "")
            {
                return "?";
            }

            return month;
        }

        #endregion 设备

        #region 板卡
        /// <summary>
        /// True only when both ConnectIndex and PortIndex equal their board-power enum values;
        /// ConvertFunPower uses it to skip such ports.
        /// </summary>
        public static bool IsBoardPower(OnePowerMode onePowerMode)
        {
            return onePowerMode.ConnectIndex == (int)E_PowerConnect.BoardPower && onePowerMode.PortIndex == (int)E_PowerPort.BoardPower;
        }
        #endregion
    }
}
