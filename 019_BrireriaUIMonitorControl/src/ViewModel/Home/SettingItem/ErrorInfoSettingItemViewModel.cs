/*
 * Tracks the current device's hardware health and the playback errors of its selected program, and
 * keeps the bound collections in BaseViewModel up to date. When the device becomes OnlineLogged,
 * or the app language changes, every shown error is cleared. The program list is then loaded
 * through DeviceProgramManager, and WebSocket handlers are registered for media errors, hardware
 * monitor topics and play events. Hardware handlers turn each message into a MonitorInfo keyed by
 * WarnInfoType and pass it to AddOrUpdate, which keeps only readings that are not Normal. The
 * media-error handler rebuilds the error list for BaseViewModel.SelectProgrom. The play-event
 * handler changes that selection and clears errors.
 */
using BLL.Program;
using Config;
using brireria.Core.Device.Model.Device;
using Brireria.Base.Log;
using Brireria.Base.Network.WebSocket;
using Brireria.Base.Utils;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Bll.Device.Monitor;
using Brireria.Core.Device.WebSocketChannel.Model;
using Brireria.Core.Device.WebSocketChannel.Model.Device;
using Brireria.Core.Device.WebSocketChannel.Model.Network;
using Brireria.Core.Device.WebSocketChannel.Model.Program;
using Brireria.Core.Device.WebSocketChannel.Model.Sending;
using Brireria.UI.MonitorControl.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Brireria.UI.MonitorControl.ViewModel.Home.SettingItem
{
    /// <summary>
    /// Hardware state lives in CurrentMonitorDeviceInfo and program state in Programs and
    /// BaseViewModel. CurrnetDeviceModel supplies the Sn and AliasName used to match and label
    /// both.
    /// </summary>
    public class ErrorInfoSettingItemViewModel : AbsSettingViewModel
    {
        /// <summary>
        /// Only the result callback inside InitProgram takes this lock, around clearing and
        /// refilling Programs and choosing the selected program.
        /// </summary>
        private readonly object LockObj = new object();
        /// <summary>
        /// Replacing the whole object raises a change notification by name, so bindings to its
        /// collections and its first and second error entries follow the new instance.
        /// </summary>
        private ErrorInfoViewModelBase _baseViewModel = new ErrorInfoViewModelBase();
        public ErrorInfoViewModelBase BaseViewModel
        {
            get { return _baseViewModel; }
            set { _baseViewModel = value; RaisePropertyChanged("BaseViewModel"); }
        }

        /// <summary>
        /// The single monitor record for the current device, changed in place by AddOrUpdate. Each
        /// reset swaps in a fresh instance, which drops old readings. The new instance joins
        /// BaseViewModel.MonitorDeviceInfos only when its first reading that is not Normal arrives.
        /// </summary>
        private MonitorDeviceInfo _currentMonitorDeviceInfo = new MonitorDeviceInfo();
        public MonitorDeviceInfo CurrentMonitorDeviceInfo
        {
            get { return _currentMonitorDeviceInfo; }
            set { SetProperty(ref _currentMonitorDeviceInfo, value ); }
        }



        /// <summary>
        /// InitProgram assigns a new collection here before each load, so the setter's notification
        /// makes the view rebind to the empty list while the load runs.
        /// </summary>
        private ObservableCollection<ProgramMode> _programs = new ObservableCollection<ProgramMode>();
        /// <summary>
        /// 节目列表
        /// </summary>
        public ObservableCollection<ProgramMode> Programs
        {
            get { return _programs; }
            set { _programs = value; RaisePropertyChanged("Programs"); }
        }

        /// <summary>
        /// 切换视频源
        /// </summary>
        public Action VideoSourceChanged { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ErrorInfoSettingItemViewModel()
        {
            // Removing the handler before adding it keeps repeated construction paths from
            // attaching LanguageChanged twice to this static event.
            CommonAppConfig.AppLanguageChanged -= LanguageChanged; CommonAppConfig.AppLanguageChanged += LanguageChanged;
        }

        /// <summary>
        /// Program error text is looked up from ResourceDictionaryManager when a media_error
        /// message is handled. Clearing everything here therefore removes entries shown in the old
        /// language. Unlike OnUpdateDeviceModel, this runs the reload and resubscribe steps without
        /// checking device status.
        /// </summary>
        private async void LanguageChanged(object sender, LanguageType e)
        {
            BaseViewModel.FirstAbnormal = null; BaseViewModel.SecondAbnormal = null;
            BaseViewModel.FirstMonitorInfo = null; BaseViewModel.IsShowThirdAbnormal = false;
            CurrentMonitorDeviceInfo = new MonitorDeviceInfo();
            // The bound ObservableCollections are cleared on the UI dispatcher, while the scalar
            // properties above are set on the calling thread.
            TaskAsyncHelper.ToUiDispatcher(() => { BaseViewModel.MonitorDeviceInfos.Clear(); BaseViewModel.ProgramAbnormalInfos.Clear(); BaseViewModel.ProgramAbnormals.Clear(); });
            // Awaited so that Programs and SelectProgrom exist before the handlers below can
            // receive messages. If no device is set, InitProgram returns false at once, but the
            // subscriptions are still registered.
            await InitProgram();
            SupscribeMediaError();
            InitDeviceSubscribes();
            InitProgramSubscribes();
        }

        /// <summary>
        /// 设备发生变化
        /// </summary>
        /// <param name="deviceModel"></param>
        protected override async void OnUpdateDeviceModel(DeviceModel deviceModel)
        {
            // Same reset as in LanguageChanged: errors, the first monitor reading and the monitor
            // record are dropped before the new device's data is known.
            BaseViewModel.FirstAbnormal = null; BaseViewModel.SecondAbnormal = null;
            BaseViewModel.FirstMonitorInfo = null; BaseViewModel.IsShowThirdAbnormal = false;
            CurrentMonitorDeviceInfo = new MonitorDeviceInfo();
            TaskAsyncHelper.ToUiDispatcher(() =>
            {
                BaseViewModel.MonitorDeviceInfos.Clear();
                BaseViewModel.ProgramAbnormalInfos.Clear();
                BaseViewModel.ProgramAbnormals.Clear();
            });

            // Any other status leaves the view in its cleared state with no program list and no
            // new subscriptions.
            if (deviceModel.Status == DeviceStatus.OnlineLogged)
            {
                await InitProgram();
                SupscribeMediaError();
                InitDeviceSubscribes();
                InitProgramSubscribes();
            }
        }
        /// <summary>
        /// 初始化节目播放订阅
        /// </summary>
        public void InitProgramSubscribes()
        {

            // Handles play_event messages. This subscription passes false where every monitor and
            // media topic passes true.
            DeviceWebSocketService.Instance.Subscribe(
                MessageTopic.play_event,
                false,
                async (string topic, string sn, ReadOnlyMemory<byte> data) =>
                {
                    // The handler only acts when the delivered topic text equals the enum name.
                    // Anything else is ignored.
                    if (topic == MessageTopic.play_event.ToString())
                    {
                        var jsonStr = Encoding.UTF8.GetString(data.Span);
                        var message = iJsonConvert.DeserializeObject<WSMessage<WSPlayEvent>>(jsonStr);
                        NLogHelper.LogDebug($"收到消息:{message}");
                        WSPlayEvent tData = message?.data;
                        if (tData != null)
                        {
                            NLogHelper.LogDebug($"收到消息play_event:{iJsonConvert.SerializeObject(tData)}");
                            // PlayType 2 clears the selection and all program errors. PlayType 0
                            // or 1 selects the program with the event's Id. Any other PlayType
                            // changes nothing.
                            if (tData.PlayType == 2)
                            {
                                BaseViewModel.SelectProgrom = null;
                                ClearErrorInfo();
                                return;
                            }
                            if (tData.PlayType == 0 || tData.PlayType == 1)
                            {
                                // Every IsSelected flag is cleared first. The matched program's
                                // flag is not set back to true in this handler.
                                foreach (var program in Programs)
                                {
                                    program.IsSelected = false;
                                }
                                ProgramMode Program = Programs.FirstOrDefault(r => r.Id == tData.Id);
                                // An Id missing from Programs triggers a device program list
                                // refresh when the device is logged in, and then a reload.
                                // InitProgram then selects the playing program or the first one.
                                if (Program == null)
                                {
                                    if (CurrnetDeviceModel != null && CurrnetDeviceModel.Status == DeviceStatus.OnlineLogged)
                                        await NormalSingleton<DeviceProgramManager>.Instance.UpdateDeviceProgramList(CurrnetDeviceModel, default);
                                    ClearErrorInfo();
                                    await InitProgram();
                                }
                                else if (BaseViewModel.SelectProgrom?.Id != Program.Id)
                                {
                                    // Errors are cleared only when the selection actually changes.
                                    // A repeated event for the already selected Id keeps the
                                    // current error list.
                                    BaseViewModel.SelectProgrom = Program;
                                    ClearErrorInfo();
                                }
                            }
                        }

                    }
                }
            );

        }
        /// <summary>
        /// 清空报错信息
        /// </summary>
        public void ClearErrorInfo()
        {
            // Resets only program error state. Hardware readings in CurrentMonitorDeviceInfo are
            // left untouched. This runs on the caller's thread, unlike the dispatched clears in
            // the reset paths.
            BaseViewModel.ProgramAbnormals.Clear();
            BaseViewModel.ProgramAbnormalInfos.Clear();
            BaseViewModel.FirstAbnormal = null;
            BaseViewModel.SecondAbnormal = null;
            BaseViewModel.IsShowThirdAbnormal = false;
        }

        /// <summary>
        /// 初始化设备状态订阅
        /// </summary>
        public void InitDeviceSubscribes()
        {
            // Each monitor topic below builds one MonitorInfo with its own WarnInfoType and passes
            // it to AddOrUpdate. Since entries are keyed by type, a later message of the same type
            // replaces or removes the earlier one.
            DeviceWebSocketService.Instance.Subscribe(
            MessageTopic.monitor_fpga_status,true,
             (string topic, string sn, ReadOnlyMemory<byte> data) =>
             {
                 if (topic == MessageTopic.monitor_fpga_status.ToString())
                 {
                     var jsonStr = Encoding.UTF8.GetString(data.Span);
                     var message = iJsonConvert.DeserializeObject<WSMessage<WSFpgaState>>(jsonStr);
                     NLogHelper.LogDebug($"收到消息:{message}");
                     WSFpgaState fpgaState = message.data;
                     if (fpgaState != null)
                     {
                         NLogHelper.LogDebug($"收到消息:{fpgaState}");
                         MonitorInfo info = new MonitorInfo(); info.WarnInfoType = WarnInfoEnum.FPGA_Load_Status_On_SendingCard;
                         // A true FPGA state counts as Normal, which removes any earlier warning.
                         // False produces a Warn entry with an empty value.
                         info.State = fpgaState.State ? StateEnum.Normal : StateEnum.Warn; info.Value = string.Empty;
                         AddOrUpdate(info);
                     }

                 }
             }
            );

            DeviceWebSocketService.Instance.Subscribe(
          MessageTopic.monitor_memory_info, true,
              (string topic, string sn, ReadOnlyMemory<byte> data) =>
           {
               if (topic == MessageTopic.monitor_memory_info.ToString())
               {
                   // Decoding, computing and updating are wrapped here so that a bad memory
                   // message is logged and not raised from the callback.
                   try
                   {
                       string jsonString = Encoding.UTF8.GetString(data.ToArray());
                       NLogHelper.LogDebug($"收到消息:{jsonString}");
                       var message = iJsonConvert.DeserializeObject<WSMessage<WSMemoryInfo>>(jsonString);
                       NLogHelper.LogDebug($"收到消息:{message?.ToString()}");
                       WSMemoryInfo memoryInfo = message?.data;
                       if (memoryInfo != null)
                       {
                           NLogHelper.LogDebug($"收到消息:{memoryInfo}");
                           // Usage is the percentage not available. Example: TotalMemory 8000 and
                           // AvailableMemory 2000 give 100 - (200000 / 8000) = 75, which is
                           // Normal. Only values above 95 become Warn.
                           double memoryUsage = 100 - ((memoryInfo.MemoryUsage.AvailableMemory * 100) / memoryInfo.MemoryUsage.TotalMemory);
                           MonitorInfo info = new MonitorInfo();
                           info.Value = $"{memoryUsage}"; info.WarnInfoType = WarnInfoEnum.Memory; info.Unit = "%";
                           info.State = memoryUsage <= 95 ? StateEnum.Normal : StateEnum.Warn;
                           AddOrUpdate(info);
                       }

                   }
                   catch (Exception ex)
                   {
                       NLogHelper.LogError($"订阅主题monitor_memory_info异常", ex);
                   }

               }
           }
      );
            DeviceWebSocketService.Instance.Subscribe(
         MessageTopic.monitor_cpu_temperature, true,
         (string topic, string sn, ReadOnlyMemory<byte> data) =>
         {
             if (topic == MessageTopic.monitor_cpu_temperature.ToString())
             {
                 var jsonStr = Encoding.UTF8.GetString(data.Span);
                 var message = iJsonConvert.DeserializeObject<WSMessage<WsCpuTemperature>>(jsonStr);
                 NLogHelper.LogDebug($"收到消息:{message}");
                 WsCpuTemperature temperature = message?.data;
                 if (temperature != null)
                 {
                     NLogHelper.LogDebug($"收到消息:monitor_cpu_temperature{iJsonConvert.SerializeObject(temperature)}");
                     MonitorInfo info = new MonitorInfo(); info.Value = $"{temperature.Value}"; info.WarnInfoType = WarnInfoEnum.CPUChipTemp;
                     info.Unit = "℃"; info.State = StateEnum.Normal;
                     // Range.First and Range.Last act as the lower and upper bounds, and both are
                     // inclusive of Normal. Example: with a range of 0 to 85, a value of 90 gives
                     // HightError, -5 gives LowerError, and 85 stays Normal.
                     if (temperature.Value > temperature.Range.Last)
                     {
                         info.State = StateEnum.HightError;
                     }
                     else if (temperature.Value < temperature.Range.First)
                     {
                         info.State = StateEnum.LowerError;
                     }
                     AddOrUpdate(info);
                 }

             }
         }
         );
            DeviceWebSocketService.Instance.Subscribe(
        MessageTopic.monitor_board_temperature, true,
        (string topic, string sn, ReadOnlyMemory<byte> data) =>
        {
            if (topic == MessageTopic.monitor_board_temperature.ToString())
            {
                var jsonStr = Encoding.UTF8.GetString(data.ToArray());
                // Board temperature reuses the WsCpuTemperature payload and the same bound check,
                // but reports under MainboardTemp so it keeps its own entry.
                var message = iJsonConvert.DeserializeObject<WSMessage<WsCpuTemperature>>(jsonStr);
                NLogHelper.LogDebug($"收到消息:{message}");
                WsCpuTemperature temperature = message?.data;
                if (temperature != null)
                {
                    NLogHelper.LogDebug($"收到消息monitor_board_temperature:{iJsonConvert.SerializeObject(temperature)}");
                    MonitorInfo info = new MonitorInfo(); info.Value = $"{temperature.Value}"; info.WarnInfoType = WarnInfoEnum.MainboardTemp;
                    info.Unit = "℃"; info.State = StateEnum.Normal;
                    if (temperature.Value > temperature.Range.Last)
                    {
                        info.State = StateEnum.HightError;
                    }
                    else if (temperature.Value < temperature.Range.First)
                    {
                        info.State = StateEnum.LowerError;
                    }
                    AddOrUpdate(info);
                }

            }
        }
     );

            DeviceWebSocketService.Instance.Subscribe(
        MessageTopic.devive_out_port_net, true,
       (string topic, string sn, ReadOnlyMemory<byte> data) =>
   {
       // Collects the labels of abnormal ports. It stays null when no port is abnormal.
       string value = null;
       if (topic == MessageTopic.devive_out_port_net.ToString())
       {
           var jsonStr = Encoding.UTF8.GetString(data.Span);
           var message = iJsonConvert.DeserializeObject<WSMessage<List<PortInfo>>>(jsonStr);
           NLogHelper.LogDebug($"收到消息:{message}");
           List<PortInfo> portInfos = message?.data;
           if (portInfos != null)
           {
               NLogHelper.LogDebug($"收到消息devive_out_port_net:{iJsonConvert.SerializeObject(portInfos)}");
               // An empty port list sends nothing to AddOrUpdate, so an existing cable warning
               // stays in place.
               if (portInfos.Count > 0)
               {
                   // Port Index is shown one-based, and each label is followed by a separator
                   // character.
                   foreach (var portInfo in portInfos)
                   { if (portInfo.IsAbnormality) { value += $"P{portInfo.Index + 1}"; value += "、"; } }
                   if (value != null && !string.IsNullOrWhiteSpace(value))
                   {
                       // Drops the trailing separator. Example: abnormal ports with Index 0 and 2
                       // build "P1、P3、", which becomes "P1、P3".
                       value = value.Substring(0, value.Length - 1);
                       MonitorInfo info = new MonitorInfo();
                       info.Value = value; info.WarnInfoType = WarnInfoEnum.NetworkCableDisconnect;
                       info.Unit = ""; info.State = StateEnum.Warn; AddOrUpdate(info);
                   }
                   else
                   {
                       // When every port is normal, a Normal reading is sent so AddOrUpdate
                       // removes any earlier NetworkCableDisconnect entry.
                       MonitorInfo info = new MonitorInfo(); info.WarnInfoType = WarnInfoEnum.NetworkCableDisconnect;
                       info.Unit = ""; info.State = StateEnum.Normal; AddOrUpdate(info);
                   }
               }
           }
       }
   }
);
            DeviceWebSocketService.Instance.Subscribe(
              MessageTopic.monitor_fan_speed, true,
              (string topic, string sn, ReadOnlyMemory<byte> data) =>
          {
              if (topic == MessageTopic.monitor_fan_speed.ToString())
              {
                  var jsonStr = Encoding.UTF8.GetString(data.Span);
                  var message = iJsonConvert.DeserializeObject<WSMessage<WSFanSpeed>>(jsonStr);
                  NLogHelper.LogDebug($"收到消息:{message}");
                  WSFanSpeed fanSpeed = message?.data;
                  if (fanSpeed != null)
                  {
                      NLogHelper.LogDebug($"收到消息monitor_fan_speed:{iJsonConvert.SerializeObject(fanSpeed)}");
                      MonitorInfo info = new MonitorInfo();
                      info.Value = $"{fanSpeed.Value}"; info.WarnInfoType = WarnInfoEnum.ChassisFan;
                      // The speed is shown as the value in r/m. The state comes only from the
                      // device's IsAbnormality flag, not from a threshold here.
                      info.Unit = "r/m"; info.State = fanSpeed.IsAbnormality ? StateEnum.Warn : StateEnum.Normal;
                      AddOrUpdate(info);
                  }
              }
          }
);
        }
        /// <summary>
        /// 设置设备指标
        /// </summary>
        private void SetMonitorIndex()
        {
            // Renumbers the remaining readings from 1 in collection order. Example: indices 1, 2,
            // 3 with the second removed become 1, 2.
            int first = 1;
            // ToList copies only the list. The MonitorInfo objects themselves are renumbered.
            CurrentMonitorDeviceInfo?.MonitorInfos.ToList().ForEach(r => r.Index = first++);
        }
        /// <summary>
        /// 获取节目列表
        /// </summary>
        /// <returns></returns>
        public async Task<bool> InitProgram()
        {
            // Returns false with no device, leaving Programs and the selection untouched.
            if (CurrnetDeviceModel == null)
                return false;

            Programs = new ObservableCollection<ProgramMode>();
            // Bridges the callback-based GetDeviceProgramList into an awaitable result. The result
            // is true only when Code is 0 and program data is present.
            var tcs = new TaskCompletionSource<bool>();
            NormalSingleton<DeviceProgramManager>.Instance.GetDeviceProgramList(
                (result) =>
                {
                    // A response whose Sn differs from the current device, for example after a
                    // device switch during the request, completes with false and is not applied.
                    if (CurrnetDeviceModel != null && result.Sn != CurrnetDeviceModel.Sn)
                    {
                        tcs.TrySetResult(false);
                        return;
                    }
                    if (result.Code == 0)
                    {
                        lock (LockObj)
                        {
                            if (Programs.Count > 0)
                                Programs.Clear();
                            var programInfos = result?.Data?.programInfos;
                            // Missing program data completes with false and leaves Programs empty,
                            // since it was already cleared.
                            if (programInfos == null)
                            {
                                tcs.TrySetResult(false);
                                return;
                            }
                            foreach (var programInfo in programInfos)
                            {

                                ProgramMode programMode = new ProgramMode();
                                // Duration and IsSchedule stay at their defaults when the base
                                // info is absent.
                                if (programInfo.programBaseInfo != null)
                                {
                                    programMode.Duration = programInfo.programBaseInfo.duration;
                                    programMode.IsSchedule = programInfo.programBaseInfo.isSchedule;
                                }
                                programMode.ProgramName = programInfo.name;
                                // statusCode 1 marks a program as both playing and selected.
                                programMode.IsSelected = programInfo.statusCode == 1;
                                programMode.IsPlaying = programInfo.statusCode == 1;
                                programMode.StatusCode = programInfo.statusCode;
                                programMode.identifier = programInfo.identifier;
                                programMode.Id = programInfo.id;
                                Programs.Add(programMode);
                            }
                            // The selection prefers the playing program, otherwise the first one.
                            // Example: three programs with only the second at statusCode 1 select
                            // the second; with none at 1, the first is selected. An empty list
                            // leaves the selection unchanged.
                            if (Programs.Count > 0)
                            {
                                var selectPro = Programs.FirstOrDefault(r => r.IsPlaying);
                                if (selectPro == null)
                                    BaseViewModel.SelectProgrom = Programs[0];
                                else
                                    BaseViewModel.SelectProgrom = selectPro;
                            }
                        }
                        tcs.TrySetResult(true);
                    }
                    else
                    {
                        tcs.SetResult(false);
                    }
                },
                CurrnetDeviceModel,
                null
            );
            // The caller resumes only once the callback sets a result.
            return await tcs.Task;

        }
        /// <summary>
        /// 订阅媒体组件错误
        /// </summary>
        private void SupscribeMediaError()
        {
            // Handles media_error messages: each one replaces the shown error list for the
            // selected program.
            DeviceWebSocketService.Instance.Subscribe(
       MessageTopic.media_error, true,
       (string topic, string sn, ReadOnlyMemory<byte> data) =>
{
    if (topic == MessageTopic.media_error.ToString())
    {
        var jsonStr = Encoding.UTF8.GetString(data.Span);
        var message = iJsonConvert.DeserializeObject<WSMessage<List<WSWidgetErrInfo>>>(jsonStr);
        NLogHelper.LogDebug($"收到消息:{message}");
        List<WSWidgetErrInfo> tData = message?.data;
        if (tData != null)
        {
            NLogHelper.LogDebug($"收到消息media_error:{iJsonConvert.SerializeObject(tData)}");
            // An empty report is logged and ignored, so errors already shown stay visible.
            if (tData.Count == 0)
            {
                NLogHelper.LogInfo($"websocket 节目异常上报数据长度为0");
                return;
            }
            // Reports are only shown when a program is selected and the first entry's ProgramId
            // matches it. The remaining entries are not checked against the selection.
            if (BaseViewModel.SelectProgrom == null)
            {
                return;
            }
            if (BaseViewModel.SelectProgrom.Id != tData[0].ProgramId)
            {
                return;
            }
            int index = 0;
            // Previous errors are cleared so that each message fully replaces the list and is
            // never merged with it.
            BaseViewModel.ProgramAbnormals.Clear();
            BaseViewModel.ProgramAbnormalInfos.Clear();
            // The program name comes from Programs by the first entry's ProgramId. It is null if
            // the program is not in the loaded list.
            ProgramMode programMode = Programs.FirstOrDefault(x => x.Id == tData.FirstOrDefault()?.ProgramId);
            ProgramAbnormalInfo programAbnormalInfo = new ProgramAbnormalInfo();
            programAbnormalInfo.ProgramName = programMode?.ProgramName;
            if (CurrnetDeviceModel != null)
            {
                programAbnormalInfo.DeviceName = CurrnetDeviceModel.AliasName;
            }

            foreach (var wSWidgetErrInfo in tData)
            {
                // Errors are numbered from 1 in message order.
                index += 1;
                ProgramAbnormalMode programAbnormalMode = new ProgramAbnormalMode();
                programAbnormalMode.Number = index; programAbnormalMode.PageName = wSWidgetErrInfo.PageName;
                // ErrorCode is stored both as State and as ErrorCode.
                programAbnormalMode.State = wSWidgetErrInfo.ErrorCode; programAbnormalMode.ErrorCode = wSWidgetErrInfo.ErrorCode;
                programAbnormalMode.PageId = wSWidgetErrInfo.PageId;
                BaseViewModel.ProgramAbnormals.Add(programAbnormalMode);
                programAbnormalInfo.ProgramAbnormalModes.Add(programAbnormalMode);
                // Maps ErrorCode to a detail text under Monitor_Widget_ErrorInfo plus the code, a
                // media type and a type label. Codes 1, 2, 12 and 13 are DATABASE. Codes 3, 4, 5
                // and 14 are STREAM_VIDEO. Codes 6, 7, 8 and 15 are HTML. Codes 9 and 10 are
                // weather, 16 and 17 are RSS. A code outside 0 to 17 is still listed, but these
                // fields are left unset.
                switch (wSWidgetErrInfo.ErrorCode)
                {
                    case 0:
                        programAbnormalMode.AbnormalDetailStr = ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo0"); programAbnormalMode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.HDMI; programAbnormalMode.AbnormalTypeStr = ResourceDictionaryManager.GetResource("PlayList_Edit_HDMIIN");
                        break;
                    case 1:
                        programAbnormalMode.AbnormalDetailStr = ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo1"); programAbnormalMode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.DATABASE; programAbnormalMode.AbnormalTypeStr = ResourceDictionaryManager.GetResource("PlayList_DataBase");
                        break;
                    case 2:
                        programAbnormalMode.AbnormalDetailStr = ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo2"); programAbnormalMode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.DATABASE; programAbnormalMode.AbnormalTypeStr = ResourceDictionaryManager.GetResource("PlayList_DataBase");
                        break;
                    case 3:
                        programAbnormalMode.AbnormalDetailStr = ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo3"); programAbnormalMode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.STREAM_VIDEO; programAbnormalMode.AbnormalTypeStr = ResourceDictionaryManager.GetResource("PlayList_Edit_STREAM_VIDEO");
                        break;
                    case 4:
                        programAbnormalMode.AbnormalDetailStr = ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo4"); programAbnormalMode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.STREAM_VIDEO; programAbnormalMode.AbnormalTypeStr = ResourceDictionaryManager.GetResource("PlayList_Edit_STREAM_VIDEO");
                        break;
                    case 5:
                        programAbnormalMode.AbnormalDetailStr = ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo5"); programAbnormalMode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.STREAM_VIDEO; programAbnormalMode.AbnormalTypeStr = ResourceDictionaryManager.GetResource("PlayList_Edit_STREAM_VIDEO");
                        break;
                    case 6:
                        programAbnormalMode.AbnormalDetailStr = ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo6"); programAbnormalMode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.HTML; programAbnormalMode.AbnormalTypeStr = ResourceDictionaryManager.GetResource("PlayList_Edit_Html");
                        break;
                    case 7:
                        programAbnormalMode.AbnormalDetailStr = ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo7"); programAbnormalMode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.HTML; programAbnormalMode.AbnormalTypeStr = ResourceDictionaryManager.GetResource("PlayList_Edit_Html");
                        break;
                    case 8:
                        programAbnormalMode.AbnormalDetailStr = ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo8"); programAbnormalMode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.HTML; programAbnormalMode.AbnormalTypeStr = ResourceDictionaryManager.GetResource("PlayList_Edit_Html");
                        break;
                    case 9:
                        programAbnormalMode.AbnormalDetailStr = ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo9"); programAbnormalMode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.SIMPLE_WEATHER; programAbnormalMode.AbnormalTypeStr = ResourceDictionaryManager.GetResource("PlayList_Edit_weather");
                        break;
                    case 10:
                        programAbnormalMode.AbnormalDetailStr = ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo10"); programAbnormalMode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.SIMPLE_WEATHER; programAbnormalMode.AbnormalTypeStr = ResourceDictionaryManager.GetResource("PlayList_Edit_weather");
                        break;
                    case 11:
                        programAbnormalMode.AbnormalDetailStr = ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo11"); programAbnormalMode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.RT_MEDIA; programAbnormalMode.AbnormalTypeStr = ResourceDictionaryManager.GetResource("PlayList_Edit_RT_MEDIA");
                        break;
                    case 12:
                        programAbnormalMode.AbnormalDetailStr = ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo12"); programAbnormalMode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.DATABASE; programAbnormalMode.AbnormalTypeStr = ResourceDictionaryManager.GetResource("PlayList_DataBase");
                        break;
                    case 13:
                        programAbnormalMode.AbnormalDetailStr = ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo13"); programAbnormalMode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.DATABASE; programAbnormalMode.AbnormalTypeStr = ResourceDictionaryManager.GetResource("PlayList_DataBase");
                        break;
                    case 14:
                        programAbnormalMode.AbnormalDetailStr = ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo14"); programAbnormalMode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.STREAM_VIDEO; programAbnormalMode.AbnormalTypeStr = ResourceDictionaryManager.GetResource("PlayList_Edit_STREAM_VIDEO");
                        break;
                    case 15:
                        programAbnormalMode.AbnormalDetailStr = ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo15"); programAbnormalMode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.HTML; programAbnormalMode.AbnormalTypeStr = ResourceDictionaryManager.GetResource("PlayList_Edit_Html");
                        break;
                    case 16:
                        programAbnormalMode.AbnormalDetailStr = ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo16"); programAbnormalMode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.SIMPLE_RSS; programAbnormalMode.AbnormalTypeStr = ResourceDictionaryManager.GetResource("PlayList_Edit_RSS");
                        break;
                    case 17:
                        programAbnormalMode.AbnormalDetailStr = ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo17"); programAbnormalMode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.SIMPLE_RSS; programAbnormalMode.AbnormalTypeStr = ResourceDictionaryManager.GetResource("PlayList_Edit_RSS");
                        break;
                }
            }
            if (programAbnormalInfo.ProgramAbnormalModes.Count > 0)
            {
                BaseViewModel.ProgramAbnormalInfos.Add(programAbnormalInfo);
            }
            // Exposes up to two errors directly plus a flag for more. Example: three errors set
            // FirstAbnormal to entry 1, SecondAbnormal to entry 2 and IsShowThirdAbnormal to true.
            if (BaseViewModel.ProgramAbnormals.Count >= 1)
            {
                BaseViewModel.FirstAbnormal = BaseViewModel.ProgramAbnormals[0];
            }
            if (BaseViewModel.ProgramAbnormals.Count >= 2)
            {
                BaseViewModel.SecondAbnormal = BaseViewModel.ProgramAbnormals[1];
            }
            if (BaseViewModel.ProgramAbnormals.Count >= 3)
            {
                BaseViewModel.IsShowThirdAbnormal = true;
            }
        }

    }
       });
        }
        /// <summary>
        /// 添加或者更新
        /// </summary>
        /// <param name="info"></param>
        private void AddOrUpdate(MonitorInfo info)
        {
            // Does nothing until both a monitor record and a device are set. After a reset, the
            // record is a fresh empty instance.
            if (CurrentMonitorDeviceInfo != null && CurrnetDeviceModel != null)
            {
                // The timestamp and device name are refreshed on every reading, including Normal
                // ones.
                CurrentMonitorDeviceInfo.CurrentDateTime = DateTime.Now;
                CurrentMonitorDeviceInfo.DeviceName = CurrnetDeviceModel.AliasName;
                int index = 1;
                if (CurrentMonitorDeviceInfo.MonitorInfos.Count > 0)
                {
                    // A new entry gets one past the highest index in use. Example: with indices 1
                    // and 3, the next is 4.
                    index = CurrentMonitorDeviceInfo.MonitorInfos.Max(r => r.Index) + 1;
                }
                MonitorInfo monitorInfo = CurrentMonitorDeviceInfo.MonitorInfos.FirstOrDefault(r => r.WarnInfoType == info.WarnInfoType);

                // A reading that is not Normal is added, or replaces the entry of the same
                // WarnInfoType. A Normal reading only removes an existing entry, and the rest are
                // then renumbered.
                if (info.State != StateEnum.Normal)
                {
                    if (monitorInfo == null)
                    {
                        info.Index = index;
                        CurrentMonitorDeviceInfo.MonitorInfos.Add(info);
                    }

                    else
                    {
                        // A replacement keeps the old index. Because Remove and then Add moves it
                        // to the end of the collection, its position changes while its number
                        // stays the same.
                        info.Index = monitorInfo.Index;
                        CurrentMonitorDeviceInfo.MonitorInfos.Remove(monitorInfo);
                        CurrentMonitorDeviceInfo.MonitorInfos.Add(info);
                    }
                }
                else if (monitorInfo != null)
                {
                    CurrentMonitorDeviceInfo.MonitorInfos.Remove(monitorInfo);
                    SetMonitorIndex();
                }

                // FirstMonitorInfo follows collection order, not Index, so a just-replaced entry
                // moves behind the others.
                BaseViewModel.FirstMonitorInfo = CurrentMonitorDeviceInfo.MonitorInfos.FirstOrDefault();
                if (BaseViewModel.FirstMonitorInfo == null)
                {
                    // When no reading that is not Normal remains, the record is removed from
                    // display entirely.
                    BaseViewModel.MonitorDeviceInfos.Clear();
                    return;
                }
                // Contains prevents adding the same record twice. After a reset, the fresh
                // instance is added on its first warning.
                if (!BaseViewModel.MonitorDeviceInfos.Contains(CurrentMonitorDeviceInfo))
                {
                    
                    BaseViewModel.MonitorDeviceInfos.Add(CurrentMonitorDeviceInfo);
                }
            }
        }
    }
}
