/*
 * Manages timed brightness adjustment. LoadData fetches the times-adjust solution from
 * BrightnessService, converts it with BrightConvert into DataList and selects the first row.
 * Confirm rejects lists with repeated SetTime values; otherwise it converts DataList back and
 * sends it, and on success ClosedAction receives whether any rows were sent. IsConfirmEnable is
 * set false when a load or send starts and back to true inside the service callback, so confirm
 * stays off while a request is outstanding. BrightnessValue holds whole numbers only.
 */
using brireria.Core.Device.Control.Brightness.Model;
using brireria.Core.Device.Model.Protocol;
using Brireria.Base.Log;
using Brireria.Bll.Device.Control;
using Brireria.UI.MonitorControl.DataConvert;
using Brireria.UI.MonitorControl.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.MonitorControl.ViewModel.ControlChildVM
{
    public class TimeBrightnessSetVM : TimeSetViewModelBase<IntelligentBrightnessAdjustInfo>
    {

        #region 属性

        /// <summary>
        /// Called only after a successful send, with true when DataList holds at least one row.
        /// </summary>
        public Action<bool> ClosedAction { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        private string _starTime = "28800";

        /// <summary>
        /// 亮度范围
        /// </summary>
        private double _brightnessValue = 50;

        /// <summary>
        /// Starts true. Loading and sending switch it off until their callback runs.
        /// </summary>
        private bool _isConfirmEnable = true;



        /// <summary>
        /// 开始时间
        /// </summary>
        public string StarTime
        {
            get
            {
                return _starTime;
            }
            set
            {
                _starTime = value;
                RaisePropertyChanged("StarTime");
            }
        }

        /// <summary>
        /// 亮度范围
        /// </summary>
        public double BrightnessValue
        {
            get
            {
                // Both the getter and the setter truncate toward zero, so 37.8 is stored and
                // returned as 37.
                return (int)_brightnessValue;
            }
            set
            {
                _brightnessValue = (int)value;
                RaisePropertyChanged("BrightnessValue");
            }
        }

        /// <summary>
        /// 是否允许点击确定按钮
        /// 加载或下发期间为false，结束后为true
        /// </summary>
        public bool IsConfirmEnable
        {
            get
            {
                return _isConfirmEnable;
            }
            set
            {
                SetProperty(ref _isConfirmEnable, value);
            }
        }
        #endregion

        #region 操作逻辑

        /// <summary>
        /// 加载数据
        /// </summary>
        public void LoadData()
        {
            try
            {
                //加载定时亮度信息
                LoadBrightnessAdjustInfo();
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("加载自动亮度列表失败" + ex.Message);
            }
        }

        #endregion

        #region 定时亮度数据加载/下发

        /// <summary>
        /// 加载定时亮度调节解决方案
        /// </summary>
        private void LoadBrightnessAdjustInfo()
        {
            // Disabled before the request so that confirm is off during the load. The callback
            // re-enables it whatever the outcome.
            IsConfirmEnable = false;
            BrightnessService.Instance.GetTimesAdjustSolution((result) =>
            {
                // UpdateBrightList separates a failed call from a successful one that returned no
                // solution.
                UpdateBrightList(result.IsSuccess, result.Data);
                IsConfirmEnable = true;
            });
        }

        /// <summary>
        /// 更新定时亮度调节解决方案
        /// </summary>
        /// <param name="isSuccess"></param>
        /// <param name="brightSolution"></param>
        private void UpdateBrightList(bool isSuccess, TimesBrightSolution brightSolution)
        {
            if (isSuccess && brightSolution!=null)
            {
                // Here UpdateListInfo runs before the first row is selected, which is the reverse
                // of the screen-state view model's order.
                DataList = BrightConvert.TimesBrightnessToUI(brightSolution);
                if (DataList?.Count > 0)
                {
                    UpdateListInfo();
                    DataSelectedItem = DataList[0];
                }
            }
            else
            {
                if (isSuccess)
                {
                    // A successful call with no solution replaces DataList with an empty
                    // collection and shows the times-brightness error. A failed call keeps the
                    // previous list.
                    DataList = new System.Collections.ObjectModel.ObservableCollection<IntelligentBrightnessAdjustInfo>();
                    Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_TimesBrightFail"), Common.Enum.ResultType.Error);
                }
                else
                {
                    Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_GetInfoFail"), Common.Enum.ResultType.Error);
                }
            }
        }


        /// <summary>
        /// 下发定时亮度调节解决方案
        /// </summary>
        private void SendBrightnessAdjustInfo()
        {
            IsConfirmEnable = false;
            //根据UI显示数据生成屏幕解决方案
            TimesBrightSolution brightSolution = BrightConvert.UIToTimesBrightness(base.DataList);
            // The solution is built from the current DataList, so any unsaved edits in the list
            // are what gets sent.
            BrightnessService.Instance.SetTimesAdjustSolution(brightSolution, (result) =>
            {
                if (result != null && result.IsSuccess)
                {
                    NLogHelper.LogInfo("下发定时亮度列表成功"); 
                    Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_TimeSetSuccess"), UI.Common.Enum.ResultType.Success);
                    // Close is requested only on success. An empty list yields false, so sending
                    // zero rows calls ClosedAction(false).
                    ClosedAction?.Invoke(DataList.Any());                
                }
                else
                {
                    Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_TimeSetFail"), UI.Common.Enum.ResultType.Error);
                }
                // Runs after both outcomes, so a failed send re-enables confirm for another try.
                IsConfirmEnable = true;
            });
        }
        #endregion

        #region 逻辑操作
        /// <summary>
        /// 获取初始化的时间
        /// </summary>
        /// <returns>添加的时间实体</returns>
        public override IntelligentBrightnessAdjustInfo GetInitItem()
        {
            IntelligentBrightnessAdjustInfo item = new IntelligentBrightnessAdjustInfo();
            item.SetTime = GetAddTime();
            item.ShowIcon = false;
            // A default brightness of 50 gives a TimedBrightStr of "50%". The string is built once
            // from the value set just above.
            item.BrightValue = 50;
            item.TimedBrightStr = item.BrightValue.ToString()+"%";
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

            // Only repeated times block sending. An empty or null list counts as having no repeats
            // and goes through.
            if (!IsExsitSameTime())
            {
                SendBrightnessAdjustInfo();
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

            // Same distinct-count check as the restart view model. For example, 3 rows at 10:00,
            // 10:00 and 12:00 give 2 distinct values, so the error is shown and true is returned.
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
                Common.View.ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource(RuleExsitResourceName), Common.Enum.ResultType.Error);
                return true;
            }

            return false;
        }


        #endregion
    }
}
