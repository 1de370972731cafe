/*
 * Manages the timed screen-state list. LoadData fetches the timing screen state from
 * ScreenStatusService, converts it with ScreenStatusConvert into DataList, selects the first row
 * and calls UpdateListInfo. Confirm converts DataList back into a ScreenStatusSolution and sends
 * it. It then invokes CloseAction with true right after starting the send, without waiting for the
 * service result. Here IsExsitSameTime returns true when every time is distinct. New rows default
 * to the normal screen state.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using brireria.Core.Device.Control.ScreenStatus.Model;
using brireria.Core.Device.Model.Protocol;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device.Control;
using Brireria.UI.Common.Enum;
using Brireria.UI.MonitorControl.DataConvert;
using Brireria.UI.MonitorControl.Models;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.ViewModel.ControlChildVM
{
    public class ScreenStateTimeSetVM : TimeSetViewModelBase<BlackScreenInfo>
    {

        #region 属性

        public Action<bool> CloseAction;

        /// <summary>
        /// 时间修改的数据集
        /// </summary>
        private ICommand _timeChangeCommand;
        /// <summary>
        /// Created on first access and then cached. Its can-execute delegate always returns true,
        /// so the command is never disabled.
        /// </summary>
        public ICommand TimeChangeCommand => _timeChangeCommand ?? (_timeChangeCommand = new DelegateCommand<object>(TimeChange, (obj) => { return true; }));

        #endregion

        #region 构造
        public ScreenStateTimeSetVM()
        {
            
        }
        #endregion

        #region 操作逻辑


        /// <summary>
        /// 加载数据
        /// </summary>
        public void LoadData()
        {
            // Only exceptions raised while starting the request are caught and logged here.
            // Service failures come back through the callback.
            try
            {
                //加载定时屏幕信息
                LoadScreenAdjustInfo();

            }
            catch (Exception ex)
            {
                NLogHelper.LogError($"加载定时屏幕列表失败{ex.Message}");
            }
        }

        #endregion

        #region 定时屏幕数据加载/下发

        /// <summary>
        /// 加载定时屏幕调节解决方案
        /// </summary>
        private void LoadScreenAdjustInfo()
        {
            ScreenStatusService.Instance.GetTimingScreenState((result) =>
            {
                // A null result, a failed result and a success with missing data all go to the
                // error path.
                if (result != null && result.IsSuccess && result.Data != null)
                {
                    
                    //根据屏幕解决方案，更新显示列表
                    UpdateScreenList(true, result.Data);
                }
                else
                {
                    UpdateScreenList(false, null);
                }
            });
        }

        /// <summary>
        /// 更新屏幕列表
        /// </summary>
        /// <param name="isSuccess"></param>
        /// <param name="screenSolution"></param>
        private void UpdateScreenList(bool isSuccess, ScreenStatusSolution screenSolution)
        {
            if (isSuccess)
            {
                // DataList is replaced. UpdateListInfo is called only when the converted list has
                // rows, after the first row has been selected.
                DataList = ScreenStatusConvert.ScreenToUI(screenSolution);
               
                
                if (DataList?.Count > 0)
                {
                    DataSelectedItem = DataList[0];
                    UpdateListInfo();
                }
            }
            else
            {
                // On failure the existing list stays in place and only the error message is shown.
                Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_GetInfoFail"), UI.Common.Enum.ResultType.Error);
            }
        }

        /// <summary>
        /// 下发屏幕调节解决方案
        /// </summary>
        private void SendScreenAdjustInfo()
        {
            //根据UI显示数据生成屏幕解决方案
            ScreenStatusSolution screenSolution = ScreenStatusConvert.UIToScreen(DataList);

            // The callback only shows the outcome. Closing is decided in ConfirmOpration, not
            // here.
            ScreenStatusService.Instance.SetTimingScreenState(screenSolution, (result) =>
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

        #region 时间数据检测处理
        /// <summary>
        /// Shows the duplicate-time error when the given time is already used by a row other than
        /// the selected one; nothing is returned. The selected row is skipped by reference
        /// comparison, and a non-TimeSpan argument does nothing. For example, with rows at 08:00
        /// and 09:00, the 08:00 row selected and time 09:00, the error is shown.
        /// </summary>
        private void TimeSame(object obj)
        {
            if (obj is TimeSpan time)
            {
                bool hasEqual = false;
                foreach (var item in DataList)
                {
                    if (item != DataSelectedItem && item.SetTime == time)
                    {
                        hasEqual = true;
                        break;
                    }
                }

                if (hasEqual)
                {
                    Common.View.ResultBox.Instance.ShowResult(
                        ResourceDictionaryManager.GetResource(RuleExsitResourceName),
                        UI.Common.Enum.ResultType.Error);
                }
            }
        }

        /// <summary>
        /// 时间修改
        /// </summary>
        /// <param name="obj">传进来的参数</param>
        private void TimeChange(object obj)
        {

        }
        #endregion

        #region 逻辑操作
        /// <summary>
        /// 确认操作
        /// </summary>
        /// <param name="obj"></param>
        public override void ConfirmOpration(object obj)
        {
            //判断列表内是否有相同的时间
            if (DataList?.Count == 0)
            {
                // An empty list is sent as it is and close is requested. A null DataList matches
                // neither branch, so nothing is sent and nothing closes.
                SendScreenAdjustInfo();
                //检测是否要关闭
                CloseAction?.Invoke(true);
            }
            // When rows are present, sending and closing happen only if IsExsitSameTime reports
            // every time distinct. On a repeat, that method has already shown the error and
            // nothing is sent.
            if (DataList?.Count > 0 && IsExsitSameTime())
            {
                SendScreenAdjustInfo();
                // Invoked immediately after the send starts, so close is requested whether the
                // later result succeeds or fails.
                CloseAction?.Invoke(true);
            }
        }

        /// <summary>
        /// 获取初始化的时间
        /// </summary>
        /// <returns>添加的时间实体</returns>
        public override BlackScreenInfo GetInitItem()
        {
            BlackScreenInfo item = new BlackScreenInfo();
            item.SetTime = GetAddTime();
            item.ShowIcon = false;
            item.RepeatType = RepeatEnum.NoRepeat;
            item.StartDate = DateTime.Now.ToString(DateTimeFormat);
            item.EndDate = DateTime.Now.ToString(DateTimeFormat);
            item.EffectDateStr = item.StartDate + "～" + item.EndDate;
            item.IsUsed = true;
            // The only difference from the restart view model's default entry is this call, which
            // marks the new row as a normal-screen entry.
            item.SetBlackScreenType(BlackScreen.NomalScreen);
            return item;
        }
        #endregion

        #region 工具类

        /// <summary>
        /// Returns true when every SetTime is distinct. Returns false when the list is null, empty
        /// or has a repeat, and only the repeat case shows the error. For example, 08:00 and 09:00
        /// give 2 distinct values out of 2 rows, so the result is true.
        /// </summary>
        private bool IsExsitSameTime()
        {
            if (DataList == null || DataList.Count == 0)
            {
                return false;
            }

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
                return false;
            }
            return true;
        }
        #endregion
    }
}
