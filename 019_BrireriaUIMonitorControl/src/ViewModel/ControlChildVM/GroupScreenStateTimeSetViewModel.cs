/*
 * Edits a list of timed screen-state rows through TimeSetViewModelBase. On confirm it passes a
 * ScreenStatusSolution from ScreenStatusConvert.UIToScreen to ConfirmAction, then signals
 * CloseAction with true. A null or empty list instead sends null to ConfirmAction and false to
 * CloseAction, so the owner must handle a null solution. A repeated SetTime blocks confirmation
 * with an error, and then neither callback runs.
 */
using brireria.Core.Device.Control.ScreenStatus.Model;
using Brireria.Base.Utils.Helper;
using Brireria.UI.Common.View;
using Brireria.UI.MonitorControl.DataConvert;
using Brireria.UI.MonitorControl.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brireria.UI.MonitorControl.ViewModel.ControlChildVM
{
    public class GroupScreenStateTimeSetViewModel: TimeSetViewModelBase<BlackScreenInfo>
    {

        public Action<bool> CloseAction { get; set; }
        public Action<ScreenStatusSolution> ConfirmAction { get; set; }

        public override void ConfirmOpration(object obj)
        {

            if (DataList == null || DataList.Count == 0)
            {
                ConfirmAction?.Invoke(null);
                CloseAction?.Invoke(false);
                return;
            }
            // The duplicate check runs on a copy of DataList, while the converter receives
            // DataList itself.
            var items = DataList.ToList();
            // This IsExsitSameTime returns true when all times are distinct, the opposite sense of
            // the same-named methods in the restart and time-brightness view models.
            if (IsExsitSameTime(items))
            {
                var solution =ScreenStatusConvert.UIToScreen(DataList);
                ConfirmAction?.Invoke(solution);
                CloseAction?.Invoke(true);
               
            }
           
        }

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
            blackScreenInfo.EffectDateStr = blackScreenInfo.StartDate + "～" + blackScreenInfo.EndDate;
            blackScreenInfo.IsUsed = true;
            // Unlike restart rows, new rows here are also given BlackScreen.NomalScreen.
            blackScreenInfo.SetBlackScreenType(BlackScreen.NomalScreen);
            return blackScreenInfo;
        }

        /// <summary>
        /// 时段是否已经存在
        /// </summary>
        /// <returns></returns>
        private static bool IsExsitSameTime(List<BlackScreenInfo> blackScreenInfos)
        {
            // Three rows at 08:00, 08:00 and 20:00 give two distinct times, so the error shows and
            // false is returned.
            List<TimeSpan> timeSpans = new List<TimeSpan>();
            for (int i = 0; i < blackScreenInfos.Count; i++)
            {
                if (!timeSpans.Contains(blackScreenInfos[i].SetTime))
                {
                    timeSpans.Add(blackScreenInfos[i].SetTime);
                }
            }

            if (timeSpans.Count != blackScreenInfos.Count)
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource(RuleExsitResourceName), Common.Enum.ResultType.Error, 3);
                return false;
            }

            return true;
        }

    }
}
