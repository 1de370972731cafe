/*
 * Manages a list of restart times through TimeSetViewModelBase. On confirm it converts the list
 * with ScheduledRestartConvert.UIToScreen into RebootData for ConfirmAction. New rows default to
 * no repeat, with today as both start and end date, shown as the two dates joined by a full-width
 * tilde, and are marked used. Confirmation is blocked with an error message when two rows share a
 * SetTime. No close callback is raised.
 */
using brireria.Core.Device.Control.Reboot.Model;
using Brireria.Base.Utils.Helper;
using Brireria.UI.Common.View;
using Brireria.UI.MonitorControl.DataConvert;
using Brireria.UI.MonitorControl.Models;
using Brireria.UI.MonitorControl.View.UserControlView.ControlChildView;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brireria.UI.MonitorControl.ViewModel.ControlChildVM
{
    public class GroupRestartTimeSetViewModel: TimeSetViewModelBase<BlackScreenInfo>
    {
      
        public Action<RebootData> ConfirmAction { get; set; }

        public override BlackScreenInfo GetInitItem()
        {
            var blackScreenInfo = new BlackScreenInfo()
            {
                SetTime = GetAddTime(),
                ShowIcon = false,
                RepeatType = RepeatEnum.NoRepeat,
                StartDate = DateTime.Now.ToString(DateTimeFormat),
                EndDate = DateTime.Now.ToString(DateTimeFormat)
            };
            // EffectDateStr is built after the initializer because it reads StartDate and EndDate
            // from the new object.
            blackScreenInfo.EffectDateStr = blackScreenInfo.StartDate + "～" + blackScreenInfo.EndDate;
            blackScreenInfo.IsUsed = true;
           
            return blackScreenInfo;
        }

        public override void ConfirmOpration(object obj)
        {

            // An empty list passes the duplicate check, so the converter is still called and
            // ConfirmAction still fires.
            if (!IsExsitSameTime())
            {
                var items = ScheduledRestartConvert.UIToScreen(DataList);
                ConfirmAction?.Invoke(items);
              
            }
        }

        private bool IsExsitSameTime()
        {

            if (DataList == null || DataList.Count == 0)
            {
                return false;
            }
            // Gathers the distinct SetTime values and compares their count with the row count. For
            // example, 08:00, 12:00, 08:00 gives 2 distinct times against 3 rows, so the error
            // shows and true is returned.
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
    }
}
