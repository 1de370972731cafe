/*
 * Edits the schedule that switches input sources at set times. LoadData stores the protocol
 * version and source list, copies each source into HDMIList, then reads the device schedule
 * through the V1 HDMI-config call or the video-policy call. ImputSourceConvert turns the reply
 * into BlackScreenInfo rows in DataList and the first row is selected; a failed read shows an
 * error box. ConfirmOpration validates the rows, converts them back and sends them with the
 * matching set call, reporting through OnCloseWindowAction on success.
 */
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Control.VideoSource.Model;
using brireria.Core.Device.Model.Protocol;
using Brireria.Bll.Device.Control;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.MonitorControl.DataConvert;
using Brireria.UI.MonitorControl.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Brireria.UI.MonitorControl.ViewModel.ControlChildVM
{
    public class InputSourceTimeSetVM : TimeSetViewModelBase<BlackScreenInfo>
    {
        private ObservableCollection<InputTimeTempData> _hdmiList = new ObservableCollection<InputTimeTempData>();
        /// <summary>
        /// Holds the last successful V1 reply; SendScreenAdjustInfoV1 converts the rows against it,
        /// so a V1 load has to run before a V1 send.
        /// </summary>
        private VideoSourceConfigData _tempData;
        private ObservableCollection<InputSourceModel> _sourceList;
       /// <summary>
       /// Set in LoadData and read again in ConfirmOpration to pick the send call.
       /// </summary>
       public InputSourceVersion _version;
        public ObservableCollection<InputTimeTempData> HDMIList
        {
            get { return _hdmiList; }
            set { SetProperty(ref _hdmiList, value); }
        }
        public void LoadData(InputSourceVersion version,ObservableCollection<InputSourceModel> sourceList)
        {
            // Any exception while loading is logged and swallowed, so HDMIList may be left partly
            // filled.
            try
            {
                _version = version;
                _sourceList = sourceList;
                ConvertTempData();
                if (version == InputSourceVersion.V1)//2-24版本控制协议
                {
                    LoadSourceInfoV1();
                }
                else//基于协议v2.51版本设置的
                {
                    LoadSourceInfo();
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError($"加载视频源列表失败{ex.Message}");
            }

        }
        private void ConvertTempData()
        {
            // Clearing first means a second LoadData does not duplicate entries. Entries keep the
            // order and index of _sourceList, and each one starts selected when its source is
            // checked.
            HDMIList.Clear();
            for (int i = 0; i < _sourceList.Count; i++)
            {
                InputTimeTempData inputInfo = new InputTimeTempData();
                inputInfo.index = _sourceList[i].Index;
                inputInfo.InputName = _sourceList[i].SourceName;
                inputInfo.IsSelected = _sourceList[i].IsChecked;
                HDMIList.Add(inputInfo);
            }
        }
        private void LoadSourceInfo()
        {
            VideoSourceService.Instance.GetVideoPolicy((result) =>//基于协议v2.51版本的
            {
                if (result is not null && result.IsSuccess)
                {
                    // A successful reply with no data counts as an empty condition set, not as a
                    // failure.
                    UpdateListV2(true, result.Data ?? new VideoConditions());
                    return;
                }
                else
                {
                    UpdateListV2(false, null);
                }
            });
        }
        private void LoadSourceInfoV1()
        {
            VideoSourceService.Instance.GetHDMIConfig((result) =>//2-24版本控制协议
            {
                if (result is not null && result.IsSuccess)
                {
                    UpdateListV1(true, result.Data ?? new VideoSourceConfigData());
                    return;
                }
                else
                {
                    UpdateListV1(false, null);
                }
            });
        }
        private void UpdateListV1(bool isSuccess, VideoSourceConfigData data)
        {
            if (isSuccess)
            {
                _tempData = data;
                // V1 rows keep the order the converter returns, without the sorting and
                // renumbering that the V2 path applies.
                DataList = ImputSourceConvert.ScreenToUI(data, HDMIList.ToList());
                if (DataList?.Count > 0)
                {
                    DataSelectedItem = DataList[0];
                }
            }
            else
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_GetInfoFail"), ResultType.Error);
            }
        }
        private void UpdateListV2(bool isSuccess, VideoConditions data)
        {
            if (isSuccess)
            {
                // V2 rows are sorted by time and renumbered before the first one is selected.
                this.UpdateListInfo(ImputSourceConvert.ScreenToUI(data, HDMIList.ToList()));
                if (DataList?.Count > 0)
                {
                    DataSelectedItem = DataList[0];
                }
            }
            else
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_GetInfoFail"), ResultType.Error);
            }
        }
        private void SendScreenAdjustInfo()//发送屏幕设置
        {
            var reslt = ImputSourceConvert.UIToScreen(DataList);
            VideoSourceService.Instance.SetVideoPolicy(reslt, result =>
            {
                if (result is not null && result.IsSuccess)
                {
                    NLogHelper.LogInfo($"SendScreenAdjustInfo successful");
                    // The close callback gets true when at least one rule was sent and false when
                    // the list was empty.
                    OnCloseWindowAction?.Invoke(DataList.Count > 0);
                    return;
                }
                else
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_TimeSetFail"), ResultType.Error);
                }
            });
        }
        private void SendScreenAdjustInfoV1()//发送屏幕设置
        {
            var reslt = ImputSourceConvert.UIToScreen(DataList,_tempData);
            VideoSourceService.Instance.SetHDMIConfig(reslt, (result) =>//2-24版本控制协议
            {
                if (result is not null && result.IsSuccess)
                {
                    NLogHelper.LogInfo($"SendScreenAdjustInfoV1 successful");
                    OnCloseWindowAction?.Invoke(DataList.Count > 0);
                    return;
                }
                else
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_TimeSetFail"), ResultType.Error);
                }
            });
        }
        public Action<bool> OnCloseWindowAction { get; set; }
        private void UpdateListInfo(ObservableCollection<BlackScreenInfo> timeInfoList)
        {
            DataList = SortList(timeInfoList);
        }

        /// <summary>
        /// Builds a new collection ordered by SetTime and numbers the rows from 1. Example: 10:00
        /// and 08:30 become 08:30 as Index 1 and 10:00 as Index 2. The rows are the same objects,
        /// so their Index values change in place.
        /// </summary>
        private ObservableCollection<BlackScreenInfo> SortList(ObservableCollection<BlackScreenInfo> timeInfoList)
        {
            timeInfoList = new ObservableCollection<BlackScreenInfo>(timeInfoList.OrderBy(x => x.SetTime));
            for (int i = 0; i < timeInfoList.Count; i++)
            {
                timeInfoList[i].Index = i + 1;
            }
            return timeInfoList;
        }
        /// <summary>
        /// An empty list passes. Otherwise the distinct times are sorted, and the list fails if two
        /// neighbours are less than a minute apart or if duplicates existed. Example: 08:00 and
        /// 08:00:30 fail on the gap, and 08:00 twice fails on the count.
        /// </summary>
        private bool VaildTime()
        {
            if (DataList == null || DataList.Count == 0) return true;
            List<TimeSpan> list = new List<TimeSpan>();
            for (int i = 0; i < DataList?.Count; i++)
            {
                if (list.Contains(DataList[i].SetTime) == false)
                    list.Add(DataList[i].SetTime);
            }
            list.Sort();
            for (int i = 0; i < list.Count; i++)
            {
                // Stops at the last element so list[i + 1] stays in range.
                if (i == list.Count - 1)
                    break;
                if (list[i + 1] - list[i] < TimeSpan.FromMinutes(1))
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource(RuleExsitResourceName), ResultType.Error);
                    return false;
                }
            }
            // Fewer distinct times than rows means two rules share a time.
            if (list.Count != DataList.Count)
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource(RuleExsitResourceName), ResultType.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Defaults for a new rule: the time from GetAddTime, the first HDMIList entry as source,
        /// no repeat, today as start and end date, and enabled. HDMIList must hold at least one
        /// entry, because index 0 is read directly.
        /// </summary>
        public override BlackScreenInfo GetInitItem()
        {
            BlackScreenInfo info = new BlackScreenInfo();
            info.SetTime = GetAddTime();
            info.ShowIcon = false;
            info.SelectedHDMI = HDMIList[0];
            info.RepeatType = RepeatEnum.NoRepeat;
            info.StartDate = DateTime.Now.ToString(DateTimeFormat);
            info.EndDate = DateTime.Now.ToString(DateTimeFormat);
            // The date-range text joins the start and end dates with a full-width tilde.
            info.EffectDateStr = info.StartDate + "～" + info.EndDate;
            info.IsUsed = true;
            return info;
        }
        /// <summary>
        /// Nothing is sent when validation fails, because VaildTime has already shown the error.
        /// </summary>
        public override void ConfirmOpration(object obj)
        {
            if (!VaildTime())
                return;
            if (_version == InputSourceVersion.V1)
            {
                SendScreenAdjustInfoV1();//2-24版本控制协议
            }
            else
            {
                SendScreenAdjustInfo();//基于协议v2.51版本的
            }
        }
    }
}
