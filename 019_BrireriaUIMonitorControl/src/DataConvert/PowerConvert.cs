/*
 * Translates power-scheduling settings between device-side condition objects and the UI's
 * timing-policy models, in both directions. The Analys methods read label, relay and function
 * conditions and take the first cron string of each. CornAnalysis and SetSelecteValue turn that
 * string into a repeat kind plus the selected weekdays or month days, and the start and end
 * timestamps are cut down to dates. The Convert methods go the other way, building each condition
 * through GetConditionForRelay or GetConditionForFun, which rebuild a cron string from the repeat
 * kind using GetWeekStr or GetMonthStr. An end time containing 4016 marks permanent validity on
 * both sides, so a permanent entry survives a round trip, and every method is static with no
 * shared state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Brireria.Core.Device.Control.Power.Model;
using Brireria.Base.Utils.Helper;
using Brireria.UI.MonitorControl.Models;


namespace Brireria.UI.MonitorControl.DataConvert
{
    /// <summary>
    /// 电源转换类
    /// </summary>
    public  class PowerConvert
    {
        #region   转换

        #region  解析转换

        /// <summary>
        /// 解析电源标签配置到前台标签配置项中
        /// </summary>
        /// <param name="LabelConfigs"></param>
        /// <returns></returns>
        internal static ObservableCollection<PowerLabelPolicyModel> AnalysPowerLabelConfig(List<PowerLabelCondition> LabelConfigs)
        {
            // Builds one label model per non-null label condition, keeping input order; each
            // label's own conditions become timing entries nested in that label's
            // PowerTimingPolicyList.
            ObservableCollection<PowerLabelPolicyModel> powerLabelPolicyList = new();
            foreach (var item in LabelConfigs)
            {
                if (item == null)
                {
                    continue;
                }
                PowerLabelPolicyModel pModel = new PowerLabelPolicyModel();
                pModel.Type = item.Type;
                pModel.Enable = item.Enable;
                foreach (var oneAction in item.Conditions)
                {
                    PowerTimingPolicyModel temp = new PowerTimingPolicyModel();
                    // Every timing entry under a label takes the label's Type as its PowerName,
                    // which GetConditionForFun later writes back as the condition Type when
                    // ConvertPowerLabel saves the label.
                    temp.PowerName = item.Type;
                    temp.IsUsed = oneAction.Enable;
                    // The parsed Flag is kept on the model, but GetConditionForFun issues a fresh
                    // Guid on save, so this value is not what gets written back.
                    temp.Flag = oneAction.Flag;
                    // Only the first cron string is read, both for the begin time and for the
                    // repeat kind that CornAnalysis sets two lines below; any further expressions
                    // on the condition are ignored.
                    temp.BeginTime = CronExpressionGenerat.GetGetTimeSpan(oneAction.Cron[0]);
                    // Action is copied unchanged into the command index, unlike relays, where the
                    // status is inverted.
                    temp.CommandTypeIndex = oneAction.Action;
                    CornAnalysis(oneAction.Cron[0], temp);
                    // Keeps only the text before the first space, so a timestamp shaped
                    // "yyyy-MM-dd HH:mm:ss" becomes "yyyy-MM-dd"; a value without a space is kept
                    // whole.
                    temp.StartDate = oneAction.StartTime.Split(' ')[0];
                    // The end date is pinned to the fixed permanent value, so on save
                    // GetConditionForFun's non-forever branch appends " 23:59:59" and rebuilds the
                    // same end timestamp; the effect text shows the localized forever-valid label
                    // instead of a date.
                    if (oneAction.EndTime.Contains("4016"))//永久有效
                    {
                        temp.IsPermanent = true;
                        temp.EndDate = "4016-06-06";
                        temp.EffectDate = temp.StartDate + "～" + ResourceDictionaryManager.GetResource("Control_ForeverValid");
                    }
                    else
                    {
                        temp.IsPermanent = false;
                        // A non-permanent end keeps just its date, and EffectDate joins start and
                        // end with a full-width tilde for display.
                        temp.EndDate = oneAction.EndTime.Split(' ')[0];
                        temp.EffectDate = temp.StartDate + "～" + temp.EndDate; ;
                    }
                    pModel.PowerTimingPolicyList.Add(temp);
                }
                powerLabelPolicyList.Add(pModel);
            }
            return powerLabelPolicyList;
        }

        /// <summary>
        /// 解析继电器配置到前台配置项中
        /// </summary>
        /// <param name="relayPolicyTask"></param>
        /// <returns></returns>
        internal static ObservableCollection<PowerTimingPolicyModel> AnalysRelayPower(List<ConditionForRelay> relayPolicyTask)
        {
            // Maps each non-null relay condition to one flat timing entry tagged as a relay, so
            // that ConvertRelayPower can later pick relay rows out of a mixed list by PowerType.
            ObservableCollection<PowerTimingPolicyModel> powerPolicyList = new ObservableCollection<PowerTimingPolicyModel>();
            foreach (var item in relayPolicyTask)
            {
                if (item == null)
                {
                    continue;
                }
                PowerTimingPolicyModel temp = new PowerTimingPolicyModel();
                temp.BeginTime = CronExpressionGenerat.GetGetTimeSpan(item.Cron[0]);
                temp.PowerName = item.Type;
                temp.PowerType = (int)E_PowerType.Relay;
                // Status 0 maps to command index 1 and any other status maps to 0.
                // GetConditionForRelay applies the reverse mapping, so Status 0 becomes index 1
                // and then Status 0 again, while a status such as 2 becomes index 0 and is saved
                // back as 1.
                temp.CommandTypeIndex = item.Status == 0 ? 1 : 0;
                CornAnalysis(item.Cron[0], temp);
                temp.StartDate = item.StartTime.Split(' ')[0];
                temp.IsUsed = item.Enable;
                // Uses the same permanence rule as label parsing: any end time containing 4016
                // counts as forever valid.
                if (item.EndTime.Contains("4016"))//永久有效
                {
                    temp.IsPermanent = true;
                    temp.EndDate = "4016-06-06";
                    temp.EffectDate = temp.StartDate + "～" + ResourceDictionaryManager.GetResource("Control_ForeverValid");
                }
                else
                {
                    temp.IsPermanent = false;
                    temp.EndDate = item.EndTime.Split(' ')[0];
                    temp.EffectDate = temp.StartDate + "～" + temp.EndDate;
                }
                powerPolicyList.Add(temp);
            }
            return powerPolicyList;
        }

        /// <summary>
        /// 解析功能电源
        /// </summary>
        /// <param name="funscdtList"></param>
        /// <returns></returns>
        internal static ObservableCollection<PowerTimingPolicyModel> AnalysFunPower(List<ConditionForFun> funscdtList)
        {
            // Works like AnalysRelayPower but for function power, and it also drops duplicates, so
            // the returned list can be shorter than the input.
            ObservableCollection<PowerTimingPolicyModel> powerPolicyList = new ObservableCollection<PowerTimingPolicyModel>();
            foreach (var item in funscdtList)
            {
                // Null entries are skipped, and so are entries whose Type equals the
                // current-language text of the Control_MFN_Grid_DefaultLabel_PTDY resource; the
                // comparison therefore depends on which resource dictionary is loaded.
                if (item == null || item.Type == ResourceDictionaryManager.GetResource("Control_MFN_Grid_DefaultLabel_PTDY"))
                {
                    continue;
                }
                PowerTimingPolicyModel temp = new PowerTimingPolicyModel();
                temp.BeginTime = CronExpressionGenerat.GetGetTimeSpan(item.Cron[0]);
                temp.PowerName = item.Type;
                temp.PowerType = (int)E_PowerType.Fun;
                // Action is copied unchanged into the command index, as in label parsing.
                temp.CommandTypeIndex = item.Action;
                CornAnalysis(item.Cron[0], temp);
                temp.StartDate = item.StartTime.Split(' ')[0];
                temp.IsUsed = item.Enable;
                if (item.EndTime.Contains("4016"))//永久有效
                {
                    temp.IsPermanent = true;
                    temp.EndDate = "4016-06-06";
                    temp.EffectDate = temp.StartDate + "～" + ResourceDictionaryManager.GetResource("Control_ForeverValid");
                }
                else
                {
                    temp.IsPermanent = false;
                    temp.EndDate = item.EndTime.Split(' ')[0];
                    temp.EffectDate = temp.StartDate + "～" + temp.EndDate;
                }
                // The entry is added only if no earlier one matches on name, type, start and end
                // time, repeat way and effect text, so the first occurrence wins and later matches
                // are discarded. The search is linear, so the cost grows with the square of the
                // list size.
                if (powerPolicyList.FirstOrDefault(one => one.PowerName == temp.PowerName && one.PowerType == temp.PowerType
                && one.StartTime == temp.StartTime && one.EndTime == temp.EndTime && one.RepeatWay == temp.RepeatWay
                && one.EffectDate == temp.EffectDate) == null)
                {
                    powerPolicyList.Add(temp);
                }
            }
            return powerPolicyList;
        }

        #endregion




        /// <summary>
        /// 转换电源标签到<see cref="Brireria.Core.Device.Control.Power.Model.PowerLabelConfigPolicy"/>
        /// </summary>
        /// <param name="powerLabelPolicyList"></param>
        /// <returns></returns>
        internal static PowerLabelConfigPolicy ConvertPowerLabel(ObservableCollection<PowerLabelPolicyModel> powerLabelPolicyList)
        {
            // Rebuilds the device label configuration from the UI models: one label condition per
            // model, in the same order, with each timing entry becoming one function-style
            // condition.
            PowerLabelConfigPolicy policy = new PowerLabelConfigPolicy();
            foreach (var item in powerLabelPolicyList)
            {
                PowerLabelCondition temp = new PowerLabelCondition();
                temp.Type = item.Type;
                temp.Enable = item.Enable;
                foreach (var one in item.PowerTimingPolicyList)
                {
                    // GetConditionForFun writes defaults into the entry's StartDate and EndDate
                    // when they are empty, so this conversion also changes the source models.
                    GetConditionForFun(one, out var excute);
                    temp.Conditions.Add(excute);
                }
                policy.LabelConfigs.Add(temp);
            }
            return policy;
        }

        /// <summary>
        /// 转换为继电器的条件
        /// </summary>
        /// <param name="PowerTimingPolicyList"></param>
        /// <returns></returns>
        internal static List<ConditionForRelay> ConvertRelayPower(ObservableCollection<PowerTimingPolicyModel> PowerTimingPolicyList)
        {
            // Only relay-typed entries are converted; function entries in the same collection are
            // skipped without notice.
            List<ConditionForRelay> RelayList = new List<ConditionForRelay>();
            foreach (var item in PowerTimingPolicyList)
            {
                if (item.PowerType == (int)E_PowerType.Relay)
                {
                    GetConditionForRelay(item, out var excute);
                    RelayList.Add(excute);
                }
            }
            return RelayList;
        }

        /// <summary>
        /// 转换为功能电源
        /// </summary>
        /// <param name="PowerTimingPolicyList">已选中的业务模块列表控件数据集合</param>
        /// <param name="powerTypeList">功能电源界面所有电源数据集合类型</param>
        /// <returns></returns>
        internal static List<FunPowerCondition> ConvertFunPower(ObservableCollection<PowerTimingPolicyModel> PowerTimingPolicyList, ObservableCollection<PowerButtonModel> powerTypeList)
        {
            // Produces one FunPowerCondition per distinct pair of PortIndex and ConnectIndex
            // across all policy entries, and each one holds a condition for every policy entry and
            // power mode on that link.
            List<FunPowerCondition> funPowerCondition = new List<FunPowerCondition>();
            foreach (PowerTimingPolicyModel item in PowerTimingPolicyList)
            {
                //确定电源类型并验证是否存在合法的电源模块
                var currentPower = powerTypeList.FirstOrDefault(one => one.PowerName == item.PowerName && one.DeviceType == item.PowerType);
                // An entry whose power cannot be matched by both name and device type, or whose
                // matched power has no modes, contributes nothing to the result.
                if (currentPower == null || currentPower.PowerModeList == null || currentPower.PowerModeList.Count < 1)
                {
                    continue;//没找到对应的电源
                }
                //对电源类型的电源模式进行分割
                List<List<OnePowerMode>> powerModelist = currentPower.PowerModeList.GroupBy(c => c.PortIndex).Select(group => group.ToList()).ToList();
                foreach (var one in powerModelist)
                {
                    //对同一端口号下的模块继续分割 通过链路号
                    List<List<OnePowerMode>> connectModelist = one.GroupBy(n => n.ConnectIndex).Select(group => group.ToList()).ToList();
                    //如果发现某个电源为连接表里端口号为-1，链路号为-1，表明此电源为单板电源 不用驱动
                    if (one != null && one.Count > 0 && PowerConvert.IsBoardPower(one[0]) == true)
                    {
                        // Only the first mode of a port group is tested; when it is on-board, the
                        // whole port group is skipped, including any other links under that port.
                        continue;
                    }
                    foreach (var con in connectModelist)
                    {
                        if (con != null && con.Count > 0)
                        {
                            // Existing groups are reused, so several policy entries on the same
                            // port and link pile into one FunPowerCondition. Example: two policy
                            // entries whose power has modes with PowerIndex 3 and 4 on port 1,
                            // link 0 give one group for (1, 0) holding four conditions.
                            FunPowerCondition fun = funPowerCondition.FirstOrDefault(one => one.PortIndex == con[0].PortIndex && one.ConnectIndex == con[0].ConnectIndex);
                            if (fun == null)
                            {
                                fun = new FunPowerCondition();
                                fun.PortIndex = con[0].PortIndex;
                                fun.ConnectIndex = con[0].ConnectIndex;
                                funPowerCondition.Add(fun);
                            }
                            foreach (var item1 in con)
                            {
                                // A fresh condition is built for every mode, so each one gets its
                                // own Guid Flag; conditions from the same policy entry differ only
                                // in PowerIndex and Flag.
                                GetConditionForFun(item, out var excute);
                                excute.PowerIndex = item1.PowerIndex;
                                fun.conditions.Add(excute);
                            }
                        }
                    }
                }
            }
            return funPowerCondition;
        }

        /// <summary>
        /// 得到继电器策略
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        static void GetConditionForRelay(PowerTimingPolicyModel item, out ConditionForRelay excute)
        {
            // Fills a relay condition from a UI timing entry: the validity window, an inverted
            // status, and one cron string for the repeat kind.
            excute = new ConditionForRelay();
            excute.Type = item.PowerName;
            excute.Enable = item.IsUsed;
            // This is the inverse of the mapping in AnalysRelayPower: index 0 gives status 1, and
            // any other index gives 0.
            excute.Status = item.CommandTypeIndex == 0 ? 1 : 0;
            //有效期
            if (item.StartDate == null || item.StartDate == "")
            {
                // An empty start date defaults to today and is written back into the model, so the
                // UI entry changes as a side effect.
                item.StartDate = DateTime.Now.Date.ToString("yyyy-MM-dd");
            }
            // The start is always midnight: TimeSpan(0,0,0) formats as "00:00:00", which yields
            // "date 00:00:00".
            excute.StartTime = item.StartDate + " " + new TimeSpan(0, 0, 0).ToString();
            if (item.EndDate == null || item.EndDate == "")
            {
                // An empty end date becomes the localized forever-valid text, which the next line
                // turns into the fixed permanent end timestamp. Any other end date gets 23:59:59
                // appended, so its last day is fully included.
                item.EndDate = ResourceDictionaryManager.GetResource("Control_ForeverValid");
            }
            excute.EndTime = item.EndDate == ResourceDictionaryManager.GetResource("Control_ForeverValid") ? "4016-06-06 23:59:59" : item.EndDate + " 23:59:59";

            // One cron string is added for each of the four known repeat kinds; any other value
            // leaves Cron empty.
            switch (item.RepeatType)
            {
                case RepeatEnum.NoRepeat:
                    // Convert.ToDateTime parses with the current culture and throws a
                    // FormatException when StartDate is not a date. The one-off cron pins the day,
                    // month and year of that date with "?" as the weekday, and it takes its time
                    // from StartTime, while the repeating cases below take BeginTime.
                    DateTime temp = Convert.ToDateTime(item.StartDate);
                    excute.Cron.Add(CronExpressionGenerat.GeneratCronExpression(item.StartTime, temp.Day.ToString(), temp.Month.ToString(), "?", temp.Year.ToString()));
                    break;
                case RepeatEnum.RepeatEveryDay:
                    // For a daily repeat, day and month are wildcards and the weekday field is
                    // "?".
                    excute.Cron.Add(CronExpressionGenerat.GeneratCronExpression(item.BeginTime, "*", "*", "?"));
                    break;
                case RepeatEnum.RepeatEveryWeek:
                    // For a weekly repeat, the day field is "?" and the weekday field lists the
                    // checked days from GetWeekStr.
                    excute.Cron.Add(CronExpressionGenerat.GeneratCronExpression(item.BeginTime, "?", "*", GetWeekStr(item)));
                    break;
                case RepeatEnum.RepeatEveryMonth:
                    // For a monthly repeat, the day field lists the selected days from GetMonthStr
                    // and the weekday field is "?".
                    excute.Cron.Add(CronExpressionGenerat.GeneratCronExpression(item.BeginTime, GetMonthStr(item), "*", "?"));
                    break;
                default:
                    break;
            }

            // A new Guid is issued on every conversion, so saving the same entry twice yields two
            // different flags.
            excute.Flag = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// 得到功能电源及标签配置策略
        /// </summary>
        /// <param name="item">已选中的业务模块列表控件数据</param>
        /// <returns></returns>
        static void GetConditionForFun(PowerTimingPolicyModel item, out ConditionForFun excute)
        {
            // Follows the same steps as GetConditionForRelay except that the command index is
            // copied straight into Action with no inversion; ConvertPowerLabel and ConvertFunPower
            // both rely on it.
            excute = new ConditionForFun();
            excute.Type = item.PowerName;
            excute.Enable = item.IsUsed;
            excute.Action = item.CommandTypeIndex;

            //有效期
            if (item.StartDate == null || item.StartDate == "")
            {
                // As in the relay version, the defaulted start date is stored back into the UI
                // model.
                item.StartDate = DateTime.Now.Date.ToString("yyyy-MM-dd");
            }
            excute.StartTime = item.StartDate + " " + new TimeSpan(0, 0, 0).ToString();
            if (item.EndDate == null || item.EndDate == "")
            {
                item.EndDate = ResourceDictionaryManager.GetResource("Control_ForeverValid");
            }
            // A permanent end and an end already pinned to the fixed date by parsing both produce
            // the same end timestamp here.
            excute.EndTime = item.EndDate == ResourceDictionaryManager.GetResource("Control_ForeverValid") ? "4016-06-06 23:59:59" : item.EndDate + " 23:59:59";

            switch (item.RepeatType)
            {
                case RepeatEnum.NoRepeat:
                    DateTime temp = Convert.ToDateTime(item.StartDate);
                    excute.Cron.Add(CronExpressionGenerat.GeneratCronExpression(item.StartTime, temp.Day.ToString(), temp.Month.ToString(), "?", temp.Year.ToString()));
                    break;
                case RepeatEnum.RepeatEveryDay:
                    excute.Cron.Add(CronExpressionGenerat.GeneratCronExpression(item.BeginTime, "*", "*", "?"));
                    break;
                case RepeatEnum.RepeatEveryWeek:
                    excute.Cron.Add(CronExpressionGenerat.GeneratCronExpression(item.BeginTime, "?", "*", GetWeekStr(item)));
                    break;
                case RepeatEnum.RepeatEveryMonth:
                    excute.Cron.Add(CronExpressionGenerat.GeneratCronExpression(item.BeginTime, GetMonthStr(item), "*", "?"));
                    break;
                default:
                    break;
            }

            excute.Flag = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// 星期和月校验
        /// </summary>
        /// <param name="corn"></param>       
        static void CornAnalysis(string corn, PowerTimingPolicyModel temp)
        {
            // tempList starts empty, so if a check method does not fill it, SetSelecteValue leaves
            // both selections unchanged.
            bool[] tempList = Array.Empty<bool>();
            // The checks run in order: once, then daily, then weekly. Anything matching none of
            // them is treated as monthly, and IsMonthCheck's result is ignored, so an unrecognised
            // expression still becomes a monthly entry.
            if (CronExpressionGenerat.IsOnce(corn))
            {
                temp.RepeatType = RepeatEnum.NoRepeat;
                return;
            }
            else if (CronExpressionGenerat.IsEveryDay(corn))
            {
                temp.RepeatType = RepeatEnum.RepeatEveryDay;
                return;
            }
            else if (CronExpressionGenerat.IsWeekCheck(corn, ref tempList))
            {
                // The weekday flags are filled from the array before the repeat kind is set.
                SetSelecteValue(temp, tempList);
                temp.RepeatType = RepeatEnum.RepeatEveryWeek;
                return;
            }
            else
            {
                CronExpressionGenerat.IsMonthCheck(corn, ref tempList);
                SetSelecteValue(temp, tempList);
                temp.RepeatType = RepeatEnum.RepeatEveryMonth;
            }
        }

        /// <summary>
        /// Chooses the target by array length: 7 entries are weekdays with Sunday at index 0, and
        /// 31 entries are days 1 to 31 at indexes 0 to 30. Any other length, including the empty
        /// array, changes nothing.
        /// </summary>
        static void SetSelecteValue(PowerTimingPolicyModel temp, bool[] tempList)
        {
            if (tempList != null)
            {
                switch (tempList.Length)
                {
                    case 7:
                        //从周日开始读取时间
                        temp.WeekSelect.IsCheckedSun = tempList[0];
                        temp.WeekSelect.IsCheckedMon = tempList[1];
                        temp.WeekSelect.IsCheckedTue = tempList[2];
                        temp.WeekSelect.IsCheckedWed = tempList[3];
                        temp.WeekSelect.IsCheckedThu = tempList[4];
                        temp.WeekSelect.IsCheckedFri = tempList[5];
                        temp.WeekSelect.IsCheckedSat = tempList[6];
                        break;
                    // Array index i maps to day i+1, so index 14 sets day 15.
                    case 31:
                        temp.MonthSelect.IsNo1Selected = tempList[0];
                        temp.MonthSelect.IsNo2Selected = tempList[1];
                        temp.MonthSelect.IsNo3Selected = tempList[2];
                        temp.MonthSelect.IsNo4Selected = tempList[3];
                        temp.MonthSelect.IsNo5Selected = tempList[4];
                        temp.MonthSelect.IsNo6Selected = tempList[5];
                        temp.MonthSelect.IsNo7Selected = tempList[6];
                        temp.MonthSelect.IsNo8Selected = tempList[7];
                        temp.MonthSelect.IsNo9Selected = tempList[8];
                        temp.MonthSelect.IsNo10Selected = tempList[9];
                        temp.MonthSelect.IsNo11Selected = tempList[10];
                        temp.MonthSelect.IsNo12Selected = tempList[11];
                        temp.MonthSelect.IsNo13Selected = tempList[12];
                        temp.MonthSelect.IsNo14Selected = tempList[13];
                        temp.MonthSelect.IsNo15Selected = tempList[14];
                        temp.MonthSelect.IsNo16Selected = tempList[15];
                        temp.MonthSelect.IsNo17Selected = tempList[16];
                        temp.MonthSelect.IsNo18Selected = tempList[17];
                        temp.MonthSelect.IsNo19Selected = tempList[18];
                        temp.MonthSelect.IsNo20Selected = tempList[19];
                        temp.MonthSelect.IsNo21Selected = tempList[20];
                        temp.MonthSelect.IsNo22Selected = tempList[21];
                        temp.MonthSelect.IsNo23Selected = tempList[22];
                        temp.MonthSelect.IsNo24Selected = tempList[23];
                        temp.MonthSelect.IsNo25Selected = tempList[24];
                        temp.MonthSelect.IsNo26Selected = tempList[25];
                        temp.MonthSelect.IsNo27Selected = tempList[26];
                        temp.MonthSelect.IsNo28Selected = tempList[27];
                        temp.MonthSelect.IsNo29Selected = tempList[28];
                        temp.MonthSelect.IsNo30Selected = tempList[29];
                        temp.MonthSelect.IsNo31Selected = tempList[30];
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the cron weekday list numbered Sunday = 1 through Saturday = 7. Example: with
        /// Monday and Wednesday checked it builds "2,4,", which the trim turns into "2,4".
        /// </summary>
        static string GetWeekStr(PowerTimingPolicyModel info)
        {
            string weekStr = "";
            //从周日开始读取时间

            weekStr += info.WeekSelect.IsCheckedSun ? "1," : "";
            weekStr += info.WeekSelect.IsCheckedMon ? "2," : "";
            weekStr += info.WeekSelect.IsCheckedTue ? "3," : "";
            weekStr += info.WeekSelect.IsCheckedWed ? "4," : "";
            weekStr += info.WeekSelect.IsCheckedThu ? "5," : "";
            weekStr += info.WeekSelect.IsCheckedFri ? "6," : "";
            weekStr += info.WeekSelect.IsCheckedSat ? "7" : "";
            weekStr = weekStr.TrimEnd(',');
            // With no day checked, the weekday field becomes "?" instead of an empty string.
            if (weekStr == "")
            {
                return "?";
            }
            else
            {
                return weekStr;
            }
        }

        /// <summary>
        /// Builds the day-of-month list in the same way: days 1 and 15 selected give "1,15", and no
        /// selection returns "?".
        /// </summary>
        static string GetMonthStr(PowerTimingPolicyModel info)
        {
            string monthStr = "";
            monthStr += info.MonthSelect.IsNo1Selected ? "1," : "";
            monthStr += info.MonthSelect.IsNo2Selected ? "2," : "";
            monthStr += info.MonthSelect.IsNo3Selected ? "3," : "";
            monthStr += info.MonthSelect.IsNo4Selected ? "4," : "";
            monthStr += info.MonthSelect.IsNo5Selected ? "5," : "";
            monthStr += info.MonthSelect.IsNo6Selected ? "6," : "";
            monthStr += info.MonthSelect.IsNo7Selected ? "7," : "";
            monthStr += info.MonthSelect.IsNo8Selected ? "8," : "";
            monthStr += info.MonthSelect.IsNo9Selected ? "9," : "";

            monthStr += info.MonthSelect.IsNo10Selected ? "10," : "";
            monthStr += info.MonthSelect.IsNo11Selected ? "11," : "";
            monthStr += info.MonthSelect.IsNo12Selected ? "12," : "";
            monthStr += info.MonthSelect.IsNo13Selected ? "13," : "";
            monthStr += info.MonthSelect.IsNo14Selected ? "14," : "";
            monthStr += info.MonthSelect.IsNo15Selected ? "15," : "";
            monthStr += info.MonthSelect.IsNo16Selected ? "16," : "";
            monthStr += info.MonthSelect.IsNo17Selected ? "17," : "";
            monthStr += info.MonthSelect.IsNo18Selected ? "18," : "";

            monthStr += info.MonthSelect.IsNo19Selected ? "19," : "";
            monthStr += info.MonthSelect.IsNo20Selected ? "20," : "";
            monthStr += info.MonthSelect.IsNo21Selected ? "21," : "";
            monthStr += info.MonthSelect.IsNo22Selected ? "22," : "";
            monthStr += info.MonthSelect.IsNo23Selected ? "23," : "";
            monthStr += info.MonthSelect.IsNo24Selected ? "24," : "";
            monthStr += info.MonthSelect.IsNo25Selected ? "25," : "";
            monthStr += info.MonthSelect.IsNo26Selected ? "26," : "";
            monthStr += info.MonthSelect.IsNo27Selected ? "27," : "";

            monthStr += info.MonthSelect.IsNo28Selected ? "28," : "";
            monthStr += info.MonthSelect.IsNo29Selected ? "29," : "";
            monthStr += info.MonthSelect.IsNo30Selected ? "30," : "";
            monthStr += info.MonthSelect.IsNo31Selected ? "31" : "";
            // Every day except 31 is appended with a trailing comma, so the last comma is removed
            // here.
            monthStr = monthStr.TrimEnd(',');
            if (monthStr == "")
            {
                return "?";
            }
            else
            {
                return monthStr;
            }
        }
        #endregion

        /// <summary>
        /// 是否是单板电源  portIndex==-1且connectIndex==-1（固定值表示此处为单板电源 不需要驱动）
        /// </summary>
        /// <param name="onePowerMode"></param>
        /// <returns></returns>
        public static bool IsBoardPower(OnePowerMode onePowerMode)
        {
            // The port and link indexes must equal the on-board values; the power index is not
            // considered.
            return ((onePowerMode.ConnectIndex == (int)E_PowerConnect.BoardPower) && (onePowerMode.PortIndex == (int)E_PowerPort.BoardPower));
        }

    }
}
