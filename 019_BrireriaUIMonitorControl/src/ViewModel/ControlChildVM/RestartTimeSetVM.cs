/*
 * Manages the scheduled-restart list. LoadData asks RebootService for the current reboot solution,
 * converts it with ScheduledRestartConvert into DataList and selects the first row. On confirm,
 * the list is checked for repeated SetTime values. Only when no time repeats is it converted back
 * into RebootData and sent through SetRebootSolution. Both service calls report their outcome
 * through callbacks that show a localized ResultBox message, and GetInitItem builds the default
 * entry for an added time.
 */
using brireria.Core.Device.Control.Reboot.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device.Control;
using Brireria.UI.MonitorControl.DataConvert;
using Brireria.UI.MonitorControl.Models;
using brireria.Core.Device.Model.Protocol;

namespace Brireria.UI.MonitorControl.ViewModel.ControlChildVM
{

    public class RestartTimeSetVM : TimeSetViewModelBase<BlackScreenInfo>
    {
        /// <summary>
        /// 加载数据
        /// </summary>
        public void LoadData()
        {
            // Only exceptions thrown while starting the request are caught and logged here. Errors
            // the service reports arrive in the callback and are handled by UpdateList.
            try
            {
                //加载重启解决方案
                LoadRestartInfo();

            }
            catch (Exception ex)
            {
                NLogHelper.LogError("加载重启列表失败"+ex.Message);
            }
        }

        #region 定时重启数据加载/下发

        /// <summary>
        /// 加载定时重启的解决方案
        /// </summary>
        private void LoadRestartInfo()
        {
            RebootService.Instance.GetRebootSolution((result) =>
            {
                // A null result, a failed result and a success without data all take the failure
                // path, so UpdateList never gets null data with isSuccess true.
                if (result != null && result.IsSuccess && result.Data != null)
                {
                   UpdateList(true, result.Data);
                }
                else
                {
                    UpdateList(false, null);
                }
            });
        }

        /// <summary>
        /// 加载重启列表
        /// </summary>
        /// <param name="isSuccess"></param>
        /// <param name="data"></param>
        private void UpdateList(bool isSuccess, RebootData data)
        {
            if (isSuccess)
            {
                // The converted list replaces DataList entirely. The first row is selected only
                // when the list has at least one entry, so an empty solution leaves
                // DataSelectedItem as it was.
                DataList = ScheduledRestartConvert.ScreenToUI(data);
                if (DataList?.Count > 0)
                {
                    DataSelectedItem = DataList[0];
                }
            }
            else
            {
                // On failure the current DataList is kept and only an error message is shown.
                Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_GetInfoFail"), UI.Common.Enum.ResultType.Error);
            }
        }



        /// <summary>
        /// 下发定时重启的解决方案
        /// </summary>
        private void SendScreenAdjustInfo()
        {
            //根据UI显示数据生成屏幕解决方案
            RebootData screenSolution = ScheduledRestartConvert.UIToScreen(DataList);
            // The callback only reports the outcome. The list is not reloaded after a successful
            // send.
            RebootService.Instance.SetRebootSolution(screenSolution, (result) =>
            {
                if (result != null && result.IsSuccess)
                {
                    Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_TimeSetSuccess"), UI.Common.Enum.ResultType.Success);
                }
                else
                {
                    Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_TimeSetFail"), UI.Common.Enum.ResultType.Error);
                }
            });
        }

        #endregion

        #region 逻辑操作
        /// <summary>
        /// 获取初始化的时间
        /// </summary>
        /// <returns>添加的时间实体</returns>
        public override BlackScreenInfo GetInitItem()
        {
            BlackScreenInfo item = new BlackScreenInfo();
            
            // Start and end are both today's date in DateTimeFormat, so a new entry's effective
            // range is a single day. EffectDateStr joins the two with a full-width tilde, so a
            // date X gives "X～X".
            item.SetTime = GetAddTime();
            item.ShowIcon = false;
            item.RepeatType = RepeatEnum.NoRepeat;
            item.StartDate= DateTime.Now.ToString(DateTimeFormat);
            item.EndDate = DateTime.Now.ToString(DateTimeFormat);
            item.EffectDateStr = item.StartDate + "～" + item.EndDate;
            item.IsUsed = true;
            return item;
        }

        /// <summary>
        /// 确认操作
        /// </summary>
        /// <param name="obj"></param>
        public override void ConfirmOpration(object obj)
        {

            // Only repeated times block sending. An empty or null DataList counts as having no
            // repeats and is still sent.
            if (!IsExsitSameTime())
            {
                SendScreenAdjustInfo();
            }
        }


        /// <summary>
        /// 判断是否存在相同时间
        /// </summary>
        private bool IsExsitSameTime()
        {
            if (DataList == null || DataList.Count == 0)
            {
                return false;
            }

            // Collects the distinct SetTime values; fewer distinct values than rows means some
            // time repeats. For example, 08:00, 08:00 and 09:00 give 2 distinct values against 3
            // rows, so the error is shown and true is returned.
            var sameTimeList = new List<TimeSpan>();

            for (int i = 0; i < DataList?.Count; i++)
            {
                if (!sameTimeList.Contains(DataList[i].SetTime))
                {
                    sameTimeList.Add(DataList[i].SetTime);
                }
            }

            if (sameTimeList.Count != DataList.Count)
            {
                Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource(RuleExsitResourceName), UI.Common.Enum.ResultType.Error);
                return true;
            }

            return false;
        }


        #endregion
    }
}
