/*
 * Edits a list of timed brightness rows through TimeSetViewModelBase. On confirm it converts them
 * with BrightConvert.UIToTimesBrightness into a TimesBrightSolution for ConfirmAction, then
 * signals CloseAction with true. New rows start at brightness 50, shown as "50%", with no repeat
 * and today as both start and end date. Rows sharing a SetTime block the confirm with an error
 * message. StarTime, BrightnessValue and IsConfirmEnable are bindable properties that start from
 * the fixed field values at the end of the class.
 */
using brireria.Core.Device.Control.Brightness.Model;
using Brireria.Base.Utils.Helper;
using Brireria.UI.Common.View;
using Brireria.UI.MonitorControl.DataConvert;
using Brireria.UI.MonitorControl.Models;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Brireria.UI.MonitorControl.ViewModel.ControlChildVM
{
    public class GroupTimeBrightnessSetViewModel : TimeSetViewModelBase<IntelligentBrightnessAdjustInfo>
    {
        public Action<bool> CloseAction { get; set; }

        public Action<TimesBrightSolution> ConfirmAction { get; set; }

        public override IntelligentBrightnessAdjustInfo GetInitItem()
        {

            var info = new IntelligentBrightnessAdjustInfo()
            {
                SetTime = GetAddTime(),
                ShowIcon = false,
                BrightValue = 50,
            };
            // TimedBrightStr is built from BrightValue, so a default row shows "50%".
            info.TimedBrightStr = info.BrightValue.ToString() + "%";
            info.RepeatType = RepeatEnum.NoRepeat;
            info.StartDate = DateTime.Now.ToString(DateTimeFormat);
            info.EndDate = DateTime.Now.ToString(DateTimeFormat);
            // The date range text joins the two dates with a full-width tilde, matching the other
            // time-set view models.
            info.EffectDateStr = info.StartDate +"～"+info.EndDate;
            info.IsUsed = true;

            return info;
        }

        public string StarTime
        {
            get
            {
                return _starTime;
            }
            set
            {
                SetProperty(ref _starTime, value, true, "StarTime");
            }
        }
        /// <summary>
        /// Both the getter and the setter cast to int, so fractions are truncated toward zero:
        /// setting 49.9 stores 49 and reads back 49.0.
        /// </summary>
        public double BrightnessValue
        {
            get
            {
                return (int)_brightnessValue;
            }
            set
            {
                SetProperty(ref _brightnessValue, (int)value, true, "BrightnessValue");
            }
        }

        public bool IsConfirmEnable
        {
            get
            {
                return _isConfirmEnable;
            }
            set
            {
                SetProperty(ref _isConfirmEnable, value, true, "IsConfirmEnable");
            }
        }

        public override void ConfirmOpration(object obj)
        {
            // An empty list passes the duplicate check, so a solution is still built from it and
            // both callbacks run.
            if (!IsExsitSameTime())
            {
                var solution = BrightConvert.UIToTimesBrightness(DataList);
                ConfirmAction?.Invoke(solution);
                CloseAction?.Invoke(true);
            }
        }

        private bool IsExsitSameTime()
        {

            if (DataList == null || DataList.Count == 0)
            {
                return false;
            }
            // Counts distinct SetTime values; if there are fewer than there are rows, some time
            // repeats. For example, 06:00, 06:00 gives 1 distinct time against 2 rows, so the
            // error shows and true is returned.
            List<TimeSpan> timeSpans = new List<TimeSpan>();
            for (int i = 0; i < DataList?.Count; i++)
            {
                if (!timeSpans.Contains(DataList[i].SetTime))
                {
                    timeSpans.Add(DataList[i].SetTime);
                }
            }

            if (timeSpans.Count != DataList.Count)
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource(RuleExsitResourceName), Common.Enum.ResultType.Error, 3);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 写死的值，只为了数据设置成默认值
        /// </summary>
        private string _starTime = "28800";
        /// <summary>
        /// Starts at 50, the same brightness that GetInitItem gives new rows.
        /// </summary>
        private double _brightnessValue = 50;
        /// <summary>
        /// Starts true, so the confirm state is enabled until something sets it otherwise.
        /// </summary>
        private bool _isConfirmEnable = true;
    }
}
