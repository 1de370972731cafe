/*
 * Collects hardware alarms and program media errors for the online, logged-in devices of the
 * current group and publishes them to the page view model. Whenever the device list or the app
 * language changes, each qualifying device gets its program list loaded by InitProgram, is
 * registered with the batch WebSocket service, and then gets subscriptions for media errors,
 * hardware monitor topics and play events. Hardware messages become MonitorInfo entries that
 * AddOrUpdate merges per device, while media errors become one ProgramAbnormalInfo per device and
 * are accepted only for the program currently selected for that device. The loading code and the
 * subscription callbacks share two dictionaries keyed by device serial number: the loaded program
 * list and the selected program.
 */
using Brireria.Base.Log;
using Brireria.Base.Network.WebSocket;
using Helper = Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Bll.Device.Monitor;
using Brireria.UI.MonitorControl.ViewModel.Group;
using Brireria.UI.MonitorControl.ViewModel.Group.SettingItem;
using BLL.Program;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.WebSocketChannel.Model;
using Brireria.Core.Device.WebSocketChannel.Model.Device;
using Brireria.Core.Device.WebSocketChannel.Model.Network;
using Brireria.Core.Device.WebSocketChannel.Model.Program;
using Brireria.Core.Device.WebSocketChannel.Model.Sending;
using Brireria.Core.Program.Models.Enums;
using Config;
using Brireria.UI.MonitorControl.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Brireria.UI.MonitorControl.ViewModel.Home.SettingItem
{
    /// <summary>
    /// Group setting item that shows screen-state errors. It supplies the base class with its
    /// device-list handling and its details page type, and owns all the subscription callbacks that
    /// feed BaseViewModel.
    /// </summary>
    public class ErrorInfoSettingItemGroupViewModel : AbsGroupSettingItemViewModel
    {
        /// <summary>
        /// Holds the collections and summary fields the page binds to. Code in this class reads and
        /// changes them in place through BaseViewModel, so a replaced instance is used from the
        /// next access on.
        /// </summary>
        private ErrorInfoViewModelBase _baseViewModel = new();

        /// <summary>
        /// 用来更新页面的viewmode
        /// </summary>
        public ErrorInfoViewModelBase BaseViewModel
        {
            get { return _baseViewModel; }
            set
            {
                // Setting the field and then raising the notice tells bindings that the whole
                // object was swapped, not just one of its members.
                _baseViewModel = value;
                RaisePropertyChanged(nameof(BaseViewModel));
            }
        }

        public Action VideoSourceChanged { get; set; }



        /// <summary>
        /// deviceSn -> ProgramMode
        /// 展示数据：是哪个节目。点删除按钮、编辑按钮是用的，删除的时候项目 id，选择的设备
        /// </summary>
        private Dictionary<string, ProgramMode> _selectedPrograms = new Dictionary<string, ProgramMode>();

        /// <summary>
        /// deviceSn -> List<ProgramMode>
        /// 最新数据
        /// 订阅 topic 的时候更新  brodcast 的时候清空
        /// </summary>
        private Dictionary<string, List<ProgramMode>> _programs = new();

        /// <summary>
        /// Devices accepted by the last OnUpdateDeviceModelList call, which adds only those whose
        /// status is OnlineLogged. LanguageChanged walks this list to load and subscribe again.
        /// </summary>
        private List<DeviceModel?> _deviceModelList = new();

        /// <summary>
        /// Used only in the InitProgram callback, around the clear and refill of a device's program
        /// list and the update of its selected program.
        /// </summary>
        private readonly object LockObj = new();
        public ErrorInfoSettingItemGroupViewModel()
        {
            // Removing the handler before adding it leaves at most one registration of this
            // instance's LanguageChanged on the shared event.
            CommonAppConfig.AppLanguageChanged -= LanguageChanged;
            CommonAppConfig.AppLanguageChanged += LanguageChanged;
        }

        /// <summary>
        /// Runs when the app language changes. Detail and type texts of media errors are looked up
        /// from resources when a message is parsed, so this handler resets the summaries and the
        /// selections and then, one device at a time, reloads programs and subscribes again. New
        /// messages then produce entries in the new language. Because the handler is async void,
        /// the caller that raises the event does not wait for this work.
        /// </summary>
        private async void LanguageChanged(object? sender, LanguageType e)
        {
            //语言切换后置空数据，重新订阅
            BaseViewModel.FirstAbnormal = null;
            BaseViewModel.SecondAbnormal = null;
            BaseViewModel.FirstMonitorInfo = null;
            BaseViewModel.IsShowThirdAbnormal = false;
            // While a device has no key in _selectedPrograms, the media_error handler drops its
            // messages. InitProgram below adds the key again.
            _selectedPrograms.Clear();
            foreach (var deviceModel in _deviceModelList)
            {
                // A device that is no longer OnlineLogged is skipped here, but it stays in
                // _deviceModelList.
                if (deviceModel.Status is DeviceStatus.OnlineLogged)
                {
                    // Programs are loaded and awaited before any subscription is made, so a
                    // selected program exists by the time media_error messages start arriving for
                    // this device.
                    await InitProgram(deviceModel);
                    await BatchDeviceWebSocketService.Instance.AddDeviceModel(deviceModel);
                    SupscribeMediaError(deviceModel);
                    InitDeviceSubscribes(deviceModel);
                    InitProgramSubscribes(deviceModel);
                }
            }
        }

        /// <summary>
        /// Removes one device's program errors and rebuilds the page summary from the errors of the
        /// remaining devices, flattened in collection order. For example, if device A is left with
        /// one error and device B with two, FirstAbnormal becomes A's error, SecondAbnormal becomes
        /// B's first error, and IsShowThirdAbnormal is set to true.
        /// </summary>
        public void ClearErrorInfo(DeviceModel deviceModel)
        {
            BaseViewModel.FirstAbnormal = null;
            BaseViewModel.SecondAbnormal = null;
            BaseViewModel.IsShowThirdAbnormal = false;

            // Only the first entry with this serial is removed. The media_error handler removes a
            // device's entry before it adds a new one, so it keeps one entry per serial.
            var info = BaseViewModel.ProgramAbnormalInfos.FirstOrDefault(x => x.Sn == deviceModel.Sn);
            if (info != null)
            {
                BaseViewModel.ProgramAbnormalInfos.Remove(info);
            }
            // A summary slot that has no entry stays null, because both slots were reset at the
            // start of this method.
            var list = BaseViewModel.ProgramAbnormalInfos.SelectMany(x => x.ProgramAbnormalModes).ToList();
            if (list.Count >= 1)
            {
                BaseViewModel.FirstAbnormal = list[0];
            }
            if (list.Count >= 2)
            {
                BaseViewModel.SecondAbnormal = list[1];
            }
            if (list.Count >= 3)
            {
                BaseViewModel.IsShowThirdAbnormal = true;
            }
        }

        /// <summary>
        /// Registers the hardware monitor topics for one device. Each callback decodes the payload
        /// as UTF-8 JSON into WSMessage of the topic's type and builds a MonitorInfo with a fixed
        /// WarnInfoType. It then hands that entry to AddOrUpdate, which keeps non-Normal entries
        /// and drops Normal ones. A null payload is ignored, so the current state stays on screen.
        /// </summary>
        public void InitDeviceSubscribes(DeviceModel deviceModel)
        {
            BatchDeviceWebSocketService.Instance.SubscribeForDevice(deviceModel.Sn, MessageTopic.monitor_fpga_status, true, (topic, sn, data) =>
            {
                // The delivered topic string is compared with the enum name, so the callback
                // ignores anything that arrives under another topic.
                if (topic == MessageTopic.monitor_fpga_status.ToString())
                {
                    var message = Helper.iJsonConvert.DeserializeObject<WSMessage<WSFpgaState>>(Encoding.UTF8.GetString(data.Span));
                    NLogHelper.LogDebug($"收到消息:{message}");
                    var tData = message.data;
                    if (tData != null)
                    {
                        NLogHelper.LogDebug($"收到消息:{tData}");
                        var monitorInfo = new MonitorInfo();
                        monitorInfo.WarnInfoType = WarnInfoEnum.FPGA_Load_Status_On_SendingCard;
                        // A true FPGA state gives Normal, which removes any existing FPGA alarm. A
                        // false state gives Warn, which adds the alarm or replaces the existing
                        // one.
                        monitorInfo.State = tData.State ? StateEnum.Normal : StateEnum.Warn;
                        monitorInfo.Value = string.Empty;
                        AddOrUpdate(deviceModel, monitorInfo);
                    }
                }
            });

            BatchDeviceWebSocketService.Instance.SubscribeForDevice(deviceModel.Sn, MessageTopic.monitor_memory_info, true, (topic, sn, data) =>
            {
                if (topic == MessageTopic.monitor_memory_info.ToString())
                {
                    try
                    {
                        // This decoded string is used only for the debug log. The message itself
                        // is decoded again from the span below.
                        var str = Encoding.UTF8.GetString(data.ToArray());
                        NLogHelper.LogDebug($"收到消息:{str}");
                        var message = Helper.iJsonConvert.DeserializeObject<WSMessage<WSMemoryInfo>>(Encoding.UTF8.GetString(data.Span));
                        NLogHelper.LogDebug($"收到消息:{message}");
                        var tData = message?.data;
                        if (tData != null)
                        {
                            // Usage is 100 minus the percentage of memory that is still available.
                            // For example, 500 available out of 10000 total gives 100 - 5 = 95.
                            var memoryUsage = 100 - (tData.MemoryUsage.AvailableMemory * 100 / tData.MemoryUsage.TotalMemory);
                            NLogHelper.LogDebug($"收到消息:{tData}");
                            var monitorInfo = new MonitorInfo();
                            monitorInfo.Value = $"{memoryUsage}";
                            monitorInfo.WarnInfoType = WarnInfoEnum.Memory;
                            monitorInfo.Unit = "%";
                            // The test is strictly greater than 95, so exactly 95 percent still
                            // counts as Normal and removes an existing memory alarm.
                            monitorInfo.State = memoryUsage > 95 ? StateEnum.Warn : StateEnum.Normal;
                            AddOrUpdate(deviceModel, monitorInfo);
                        }
                    }
                    catch (Exception e)
                    {
                        NLogHelper.LogError($"订阅主题monitor_memory_info异常", e);
                    }
                }
            });

            BatchDeviceWebSocketService.Instance.SubscribeForDevice(deviceModel.Sn, MessageTopic.monitor_cpu_temperature, true, (topic, sn, data) =>
            {
                if (topic == MessageTopic.monitor_cpu_temperature.ToString())
                {
                    var message = Helper.iJsonConvert.DeserializeObject<WSMessage<WsCpuTemperature>>(Encoding.UTF8.GetString(data.Span));
                    NLogHelper.LogDebug($"收到消息:{message}");
                    var tData = message?.data;
                    if (tData != null)
                    {
                        NLogHelper.LogDebug($"收到消息:monitor_cpu_temperature{Helper.iJsonConvert.SerializeObject(tData, Newtonsoft.Json.Formatting.Indented)}");
                        var monitorInfo = new MonitorInfo();
                        monitorInfo.Value = $"{tData.Value}";
                        monitorInfo.WarnInfoType = WarnInfoEnum.CPUChipTemp;
                        monitorInfo.Unit = "℃";
                        monitorInfo.State = StateEnum.Normal;
                        // The First and Last values of Range act as the lower and upper bounds.
                        // For example, with a range of 0 to 85, a value of 90 gives HightError, -5
                        // gives LowerError, and 60 stays Normal, which removes the alarm.
                        if (tData.Value > tData.Range.Last)
                        {
                            monitorInfo.State = StateEnum.HightError;
                        }
                        else if (tData.Value < tData.Range.First)
                        {
                            monitorInfo.State = StateEnum.LowerError;
                        }
                        AddOrUpdate(deviceModel, monitorInfo);
                    }


                }
            });
            // Board temperature uses the same payload type and the same bound checks as CPU
            // temperature, but it records a MainboardTemp entry, so the two alarms are kept apart
            // per device.
            BatchDeviceWebSocketService.Instance.SubscribeForDevice(deviceModel.Sn, MessageTopic.monitor_board_temperature, true, (topic, sn, data) =>
            {
                if (topic == MessageTopic.monitor_board_temperature.ToString())
                {
                    var message = Helper.iJsonConvert.DeserializeObject<WSMessage<WsCpuTemperature>>(Encoding.UTF8.GetString(data.ToArray()));
                    NLogHelper.LogDebug($"收到消息:{message}");
                    var tData = message?.data;
                    if (tData != null)
                    {
                        NLogHelper.LogDebug($"收到消息monitor_board_temperature:{Helper.iJsonConvert.SerializeObject(tData, Newtonsoft.Json.Formatting.Indented)}");
                        var monitorInfo = new MonitorInfo();
                        monitorInfo.Value = $"{tData.Value}";
                        monitorInfo.WarnInfoType = WarnInfoEnum.MainboardTemp;
                        monitorInfo.Unit = "℃";
                        monitorInfo.State = StateEnum.Normal;
                        if (tData.Value > tData.Range.Last)
                        {
                            monitorInfo.State = StateEnum.HightError;
                        }
                        else if (tData.Value < tData.Range.First)
                        {
                            monitorInfo.State = StateEnum.LowerError;
                        }
                        AddOrUpdate(deviceModel, monitorInfo);
                    }
                }
            });
            // Builds a list of the abnormal output ports, labelled from 1. If any port is
            // abnormal, one Warn entry carries that list. Otherwise a Normal entry clears the old
            // alarm. An empty port list does neither, so the alarm shown before stays.
            BatchDeviceWebSocketService.Instance.SubscribeForDevice(deviceModel.Sn, MessageTopic.devive_out_port_net, true, (topic, sn, data) =>
            {
                // The string starts as null. C# concatenation treats null as empty, so the first
                // += produces the first label.
                string str = null;
                if (topic == MessageTopic.devive_out_port_net.ToString())
                {
                    var message = Helper.iJsonConvert.DeserializeObject<WSMessage<List<PortInfo>>>(Encoding.UTF8.GetString(data.Span));
                    NLogHelper.LogDebug($"收到消息:{message}");
                    var tData = message?.data;
                    if (tData != null)
                    {
                        NLogHelper.LogDebug($"收到消息devive_out_port_net:{Helper.iJsonConvert.SerializeObject(tData, Newtonsoft.Json.Formatting.Indented)}");
                        if (tData.Count > 0)
                        {
                            foreach (var item in tData)
                            {
                                if (item.IsAbnormality)
                                {
                                    // Port indexes are zero-based, so the label adds 1. For
                                    // example, abnormal ports with Index 0 and 2 build "P1、P3、".
                                    str += $"P{item.Index + 1}";
                                    str += "、";
                                }
                            }
                            if (str != null && !string.IsNullOrWhiteSpace(str))
                            {
                                // Removes the separator appended after the last label, so "P1、P3、"
                                // becomes "P1、P3".
                                str = str.Substring(0, str.Length - 1);
                                var monitorInfo = new MonitorInfo();
                                monitorInfo.Value = str;
                                monitorInfo.WarnInfoType = Models.WarnInfoEnum.NetworkCableDisconnect;
                                monitorInfo.Unit = "";
                                monitorInfo.State = StateEnum.Warn;
                                AddOrUpdate(deviceModel, monitorInfo);
                            }
                            else
                            {
                                var monitorInfo = new MonitorInfo();
                                monitorInfo.WarnInfoType = Models.WarnInfoEnum.NetworkCableDisconnect;
                                monitorInfo.Unit = "";
                                monitorInfo.State = StateEnum.Normal;
                                AddOrUpdate(deviceModel, monitorInfo);
                            }
                        }
                    }
                }
            });
            BatchDeviceWebSocketService.Instance.SubscribeForDevice(deviceModel.Sn, MessageTopic.monitor_fan_speed, true, (topic, sn, data) =>
            {
                if (topic == MessageTopic.monitor_fan_speed.ToString())
                {
                    var message = Helper.iJsonConvert.DeserializeObject<WSMessage<WSFanSpeed>>(Encoding.UTF8.GetString(data.Span));
                    NLogHelper.LogDebug($"收到消息:{message}");
                    var tData = message?.data;
                    if (tData != null)
                    {
                        NLogHelper.LogDebug($"收到消息monitor_fan_speed:{Helper.iJsonConvert.SerializeObject(tData, Newtonsoft.Json.Formatting.Indented)}");
                        var monitorInfo = new MonitorInfo();
                        monitorInfo.Value = $"{tData.Value}";
                        monitorInfo.WarnInfoType = WarnInfoEnum.ChassisFan;
                        monitorInfo.Unit = "r/m";
                        // The device's own abnormality flag decides the state. The speed value is
                        // shown in r/m whether the state is Normal or Warn.
                        monitorInfo.State = tData.IsAbnormality ? StateEnum.Warn : StateEnum.Normal;
                        AddOrUpdate(deviceModel, monitorInfo);
                    }
                }
            });
        }

        /// <summary>
        /// Renumbers a device's remaining entries from 1 in their current collection order, so the
        /// numbers stay consecutive after a removal. For example, entries numbered 1, 2, 3 with the
        /// second removed become 1, 2. The entries are copied to a list first and then changed in
        /// place.
        /// </summary>
        private void SetMonitorIndex(MonitorDeviceInfo? currentMonitorDeviceInfo)
        {
            var first = 1;
            if (currentMonitorDeviceInfo != null)
            {
                currentMonitorDeviceInfo.MonitorInfos.ToList().ForEach(r =>
                {
                    r.Index = first++;
                });
            }
        }

        /// <summary>
        /// Follows play events for one device. A PlayType of 2 clears the device's selection and
        /// its errors. A PlayType of 0 or 1 matches the reported Id against the loaded programs and
        /// either reloads the programs or moves the selection. Any other PlayType is ignored.
        /// </summary>
        public void InitProgramSubscribes(DeviceModel deviceModel)
        {

            BatchDeviceWebSocketService.Instance.SubscribeForDevice(deviceModel.Sn, MessageTopic.play_event, false, async (topic, sn, data) =>
            {
                if (topic == MessageTopic.play_event.ToString())
                {
                    var message = Helper.iJsonConvert.DeserializeObject<WSMessage<WSPlayEvent>>(Encoding.UTF8.GetString(data.Span));
                    NLogHelper.LogDebug($"收到消息:{message}");
                    var tData = message?.data;
                    if (tData != null)
                    {
                        if (tData.PlayType == 2)
                        {
                            if (_selectedPrograms.ContainsKey(deviceModel.Sn))
                            {
                                // The key is kept and its value set to null, so the device stays
                                // known but has no selected program until a later event or
                                // InitProgram sets one. Errors are cleared only when the device
                                // already had a key.
                                _selectedPrograms[deviceModel.Sn] = null;
                                ClearErrorInfo(deviceModel);
                            }
                            return;
                        }
                        if (tData.PlayType == 0 || tData.PlayType == 1)
                        {
                            NLogHelper.LogDebug($"收到消息play_event:{Helper.iJsonConvert.SerializeObject(tData, Newtonsoft.Json.Formatting.Indented)}");

                            List<ProgramMode> programs;
                            // This is the same get-or-create step as in InitProgram. Both share
                            // one list object per serial, and InitProgram refills that object in
                            // place.
                            if (_programs.ContainsKey(deviceModel.Sn))
                            {
                                programs = _programs[deviceModel.Sn];
                            }
                            else
                            {
                                programs = new();
                                _programs.Add(deviceModel.Sn, programs);
                            }

                            // Looks up the playing program by Id among the programs loaded for
                            // this device.
                            var pp = programs.FirstOrDefault(r => r.Id == tData.Id);
                            // 没有对应的 节目了，说明 是UI那边修改了节目数据，没有通知（通付没有做）到示播
                            if (pp == null)
                            {
                                // 重新拉取一次节目信息
                                if (deviceModel.Status is DeviceStatus.OnlineLogged)
                                {
                                    // The device's program list is refreshed through the manager
                                    // only while the device is OnlineLogged, and the refresh is
                                    // awaited before the errors are cleared and InitProgram
                                    // reloads the list and the selection.
                                    await DeviceProgramManager.Instance.UpdateDeviceProgramList(deviceModel, null);
                                }
                                ClearErrorInfo(deviceModel);
                                await InitProgram(deviceModel);
                            }
                            else
                            {
                                // 判断选中的值是不是 pp
                                if (_selectedPrograms.ContainsKey(deviceModel.Sn))
                                {
                                    // The selection moves, and the shown errors are cleared, only
                                    // when the device already has a key and the matched program
                                    // differs from the current one. A device without a key gets no
                                    // selection from a play event.
                                    if (_selectedPrograms[deviceModel.Sn] != pp)
                                    {
                                        _selectedPrograms[deviceModel.Sn] = pp;
                                        // 状态改变，置空节目
                                        ClearErrorInfo(deviceModel);
                                    }
                                }
                            }
                        }
                    }
                }
            });

        }

        /// <summary>
        /// 通过接口获取所有节目信息后再，再通过socket获取节目异常信息
        /// </summary>
        /// <param name="deviceModel"></param>
        /// <returns></returns>
        public async Task<bool> InitProgram(DeviceModel? deviceModel)
        {
            // Dereferences deviceModel.Sn before any null test, so a device must be passed even
            // though the parameter type allows null.
            List<ProgramMode> programs;
            if (_programs.ContainsKey(deviceModel.Sn))
            {
                programs = _programs[deviceModel.Sn];
            }
            else
            {
                programs = new();
                _programs.Add(deviceModel.Sn, programs);
            }

            // Turns the callback-based manager call into an awaitable result. Each path that runs
            // ends the wait once with TrySetResult: true only on code 0 with a program list, false
            // on a serial mismatch, on a nonzero code or on a missing list.
            var tcs = new TaskCompletionSource<bool>();
            DeviceProgramManager.Instance.GetDeviceProgramList(result =>
            {
                if (deviceModel != null)
                {
                    // A result for another serial completes this call with false, and nothing in
                    // this device's lists changes.
                    if (result.Sn != deviceModel.Sn)
                    {
                        tcs.TrySetResult(false);
                        return;
                    }
                }
                if (result.Code == 0)
                {
                    // The clear, the refill and the selection update happen under LockObj, which
                    // keeps InitProgram callbacks from interleaving with each other. The
                    // subscription callbacks read these dictionaries without taking the lock.
                    lock (LockObj)
                    {
                        if (programs.Count > 0)
                        {
                            // The list is cleared in place rather than replaced, so the object
                            // stored in _programs for this serial stays the same one that the
                            // play_event handler reads.
                            programs.Clear();
                        }
                        var list = result?.Data?.programInfos;
                        // When result data has no program list, the list has already been cleared,
                        // the result is false and the selection is left unchanged.
                        if (list == null)
                        {
                            tcs.TrySetResult(false);
                            return;
                        }
                        foreach (var item in list)
                        {
                            var model = new ProgramMode();
                            if (item.programBaseInfo != null)
                            {
                                model.Duration = item.programBaseInfo.duration;
                                model.IsSchedule = item.programBaseInfo.isSchedule;
                            }
                            model.ProgramName = item.name;
                            // 统一 选中逻辑
                            model.IsSelected = item.statusCode == 1;
                            model.IsPlaying = item.statusCode == 1;
                            model.StatusCode = item.statusCode;
                            model.identifier = item.identifier;
                            model.Id = item.id;
                            programs.Add(model);
                        }
                        if (programs.Count > 0)
                        {
                            // Selection rule: the first playing program, or else the first
                            // program. For example, status codes 0, 1, 1 select the second
                            // program, and 0, 0 select the first. An empty list returns true and
                            // leaves the selection unchanged.
                            var playingModel = programs.FirstOrDefault(r => r.IsPlaying);
                            if (deviceModel != null)
                            {
                                // 如果没有播放的节目
                                if (playingModel == null)
                                {
                                    if (_selectedPrograms.ContainsKey(deviceModel.Sn))
                                    {
                                        _selectedPrograms[deviceModel.Sn] = programs[0];
                                    }
                                    else
                                    {
                                        _selectedPrograms.Add(deviceModel.Sn, programs[0]);
                                    }
                                }
                                else
                                {
                                    if (_selectedPrograms.ContainsKey(deviceModel.Sn))
                                    {
                                        _selectedPrograms[deviceModel.Sn] = playingModel;
                                    }
                                    else
                                    {
                                        _selectedPrograms.Add(deviceModel.Sn, playingModel);
                                    }
                                }
                            }
                        }
                        tcs.TrySetResult(true);
                    }
                }
                else
                {
                    tcs.TrySetResult(false);
                }
            }, deviceModel);

            // Callers wait here until the manager invokes the callback. The device was passed as
            // the second argument of that call.
            return await tcs.Task;
        }

        /// <summary>
        /// Handles media error reports for one device. A report is dropped when it is empty, when
        /// the device has no selection key, or when its first entry belongs to another program.
        /// Otherwise the device's ProgramAbnormalInfo is rebuilt from the report and the two
        /// summary slots are recomputed across all devices.
        /// </summary>
        private void SupscribeMediaError(DeviceModel deviceModel)
        {
            BatchDeviceWebSocketService.Instance.SubscribeForDevice(deviceModel.Sn, MessageTopic.media_error, true, (topic, sn, data) =>
            {
                if (topic == MessageTopic.media_error.ToString())
                {
                    var message = Helper.iJsonConvert.DeserializeObject<WSMessage<List<WSWidgetErrInfo>>>(Encoding.UTF8.GetString(data.Span));
                    NLogHelper.LogDebug($"收到消息:{message}");
                    var tData = message?.data;
                    if (tData != null)
                    {
                        NLogHelper.LogDebug($"收到消息media_error:{Helper.iJsonConvert.SerializeObject(tData, Newtonsoft.Json.Formatting.Indented)}");
                        if (tData.Count == 0)
                        {
                            NLogHelper.LogInfo("websocket 节目异常上报数据长度为0");
                            return;
                        }


                        if (_selectedPrograms.ContainsKey(deviceModel.Sn))
                        {
                            //播放的节目不是这个 直接不解析
                            if (_selectedPrograms[deviceModel.Sn]?.Id != tData[0].ProgramId)
                            {
                                return;
                            }
                        }
                        else
                        {
                            return;
                        }

                        // Errors are numbered from 1 in the order the report lists them.
                        var num = 0;
                        // ProgramAbnormals is one flat collection cleared on every accepted
                        // report, so it holds only the latest reporting device's errors.
                        // ProgramAbnormalInfos keeps one entry for each device.
                        BaseViewModel.ProgramAbnormals.Clear();
                        var info = BaseViewModel.ProgramAbnormalInfos.FirstOrDefault(x => x.Sn == deviceModel.Sn);
                        if (info != null)
                        {
                            BaseViewModel.ProgramAbnormalInfos.Remove(info);
                        }
                        var abInfo = new ProgramAbnormalInfo();
                        abInfo.DeviceName = deviceModel.AliasName;
                        abInfo.Sn = deviceModel.Sn;
                        if (_programs.ContainsKey(deviceModel.Sn))
                        {
                            // The program name is looked up by the first entry's ProgramId in this
                            // device's loaded list, and it stays null when that Id is not loaded.
                            var currProgram = _programs[deviceModel.Sn].FirstOrDefault(x => x.Id == tData.FirstOrDefault()?.ProgramId);
                            abInfo.ProgramName = currProgram?.ProgramName;
                        }
                        abInfo.Sn = deviceModel.Sn;
                        #region 多个设备数据处理
                        var exitsModel = BaseViewModel.ProgramAbnormalInfos.FirstOrDefault(x => x.Sn == deviceModel.Sn);
                        if (exitsModel != null)
                        {
                            BaseViewModel.ProgramAbnormalInfos.Remove(exitsModel);
                        }
                        if (!BaseViewModel.ProgramAbnormalInfos.Contains(abInfo))
                        {
                            // The info is added before its error list is filled. The loop below
                            // fills the same object, so the collection ends up holding the
                            // complete entry.
                            BaseViewModel.ProgramAbnormalInfos.Add(abInfo);
                        }
                        #endregion
                        foreach (var item in tData)
                        {
                            num++;
                            var mode = new ProgramAbnormalMode();
                            mode.Number = num;
                            mode.PageName = item.PageName;
                            // State and ErrorCode both receive the raw error code from the report.
                            mode.State = item.ErrorCode;
                            mode.ErrorCode = item.ErrorCode;
                            mode.PageId = item.PageId;
                            // Each mode goes into both collections before the switch sets its
                            // texts. The texts are filled on the same object afterwards.
                            BaseViewModel.ProgramAbnormals.Add(mode);
                            abInfo.ProgramAbnormalModes.Add(mode);
                            // Each code from 0 to 17 picks the detail resource key that carries
                            // the same number, plus a media type and a type label resource. For
                            // example, code 3 gives Monitor_Widget_ErrorInfo3 with STREAM_VIDEO.
                            // Codes outside 0 to 17 leave these three fields unset.
                            switch (item.ErrorCode)
                            {
                                case 0:
                                    mode.AbnormalDetailStr = Helper.ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo0");
                                    mode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.HDMI;
                                    mode.AbnormalTypeStr = Helper.ResourceDictionaryManager.GetResource("PlayList_Edit_HDMIIN");
                                    break;
                                case 1:
                                    mode.AbnormalDetailStr = Helper.ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo1");
                                    mode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.DATABASE;
                                    mode.AbnormalTypeStr = Helper.ResourceDictionaryManager.GetResource("PlayList_DataBase");
                                    break;
                                case 2:
                                    mode.AbnormalDetailStr = Helper.ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo2");
                                    mode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.DATABASE;
                                    mode.AbnormalTypeStr = Helper.ResourceDictionaryManager.GetResource("PlayList_DataBase");
                                    break;
                                case 3:
                                    mode.AbnormalDetailStr = Helper.ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo3");
                                    mode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.STREAM_VIDEO;
                                    mode.AbnormalTypeStr = Helper.ResourceDictionaryManager.GetResource("PlayList_Edit_STREAM_VIDEO");
                                    break;
                                case 4:
                                    mode.AbnormalDetailStr = Helper.ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo4");
                                    mode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.STREAM_VIDEO;
                                    mode.AbnormalTypeStr = Helper.ResourceDictionaryManager.GetResource("PlayList_Edit_STREAM_VIDEO");
                                    break;
                                case 5:
                                    mode.AbnormalDetailStr = Helper.ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo5");
                                    mode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.STREAM_VIDEO;
                                    mode.AbnormalTypeStr = Helper.ResourceDictionaryManager.GetResource("PlayList_Edit_STREAM_VIDEO");
                                    break;
                                case 6:
                                    mode.AbnormalDetailStr = Helper.ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo6");
                                    mode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.HTML;
                                    mode.AbnormalTypeStr = Helper.ResourceDictionaryManager.GetResource("PlayList_Edit_Html");
                                    break;
                                case 7:
                                    mode.AbnormalDetailStr = Helper.ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo7");
                                    mode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.HTML;
                                    mode.AbnormalTypeStr = Helper.ResourceDictionaryManager.GetResource("PlayList_Edit_Html");
                                    break;
                                case 8:
                                    mode.AbnormalDetailStr = Helper.ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo8");
                                    mode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.HTML;
                                    mode.AbnormalTypeStr = Helper.ResourceDictionaryManager.GetResource("PlayList_Edit_Html");
                                    break;
                                case 9:
                                    mode.AbnormalDetailStr = Helper.ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo9");
                                    mode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.SIMPLE_WEATHER;
                                    mode.AbnormalTypeStr = Helper.ResourceDictionaryManager.GetResource("PlayList_Edit_weather");
                                    break;
                                case 10:
                                    mode.AbnormalDetailStr = Helper.ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo10");
                                    mode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.SIMPLE_WEATHER;
                                    mode.AbnormalTypeStr = Helper.ResourceDictionaryManager.GetResource("PlayList_Edit_weather");
                                    break;
                                case 11:
                                    mode.AbnormalDetailStr = Helper.ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo11");
                                    mode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.RT_MEDIA;
                                    mode.AbnormalTypeStr = Helper.ResourceDictionaryManager.GetResource("PlayList_Edit_RT_MEDIA");
                                    break;
                                case 12:
                                    mode.AbnormalDetailStr = Helper.ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo12");
                                    mode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.DATABASE;
                                    mode.AbnormalTypeStr = Helper.ResourceDictionaryManager.GetResource("PlayList_DataBase");
                                    break;
                                case 13:
                                    mode.AbnormalDetailStr = Helper.ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo13");
                                    mode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.DATABASE;
                                    mode.AbnormalTypeStr = Helper.ResourceDictionaryManager.GetResource("PlayList_DataBase");
                                    break;
                                case 14:
                                    mode.AbnormalDetailStr = Helper.ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo14");
                                    mode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.STREAM_VIDEO;
                                    mode.AbnormalTypeStr = Helper.ResourceDictionaryManager.GetResource("PlayList_Edit_STREAM_VIDEO");
                                    break;
                                case 15:
                                    mode.AbnormalDetailStr = Helper.ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo15");
                                    mode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.HTML;
                                    mode.AbnormalTypeStr = Helper.ResourceDictionaryManager.GetResource("PlayList_Edit_Html");
                                    break;
                                case 16:
                                    mode.AbnormalDetailStr = Helper.ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo16");
                                    mode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.SIMPLE_RSS;
                                    mode.AbnormalTypeStr = Helper.ResourceDictionaryManager.GetResource("PlayList_Edit_RSS");
                                    break;
                                case 17:
                                    mode.AbnormalDetailStr = Helper.ResourceDictionaryManager.GetResource("Monitor_Widget_ErrorInfo17");
                                    mode.MediaType = Core.Program.Models.Enums.MediaTypeEnum.SIMPLE_RSS;
                                    mode.AbnormalTypeStr = Helper.ResourceDictionaryManager.GetResource("PlayList_Edit_RSS");
                                    break;
                            }
                        }
                        // The top two abnormal entries, and the flag for more, come from all
                        // devices together in list order. They are reset here before being
                        // rebuilt from the current list.
                        BaseViewModel.SecondAbnormal = null;
                        BaseViewModel.IsShowThirdAbnormal = false;
                        // The summary is built from every device's errors flattened in collection
                        // order. The device just reported is at the end, because it was removed
                        // and then added again above.
                        var abList = BaseViewModel.ProgramAbnormalInfos.SelectMany(x => x.ProgramAbnormalModes).ToList();
                        if (abList.Count >= 1)
                        {
                            BaseViewModel.FirstAbnormal = abList[0];
                        }
                        if (abList.Count >= 2)
                        {
                            BaseViewModel.SecondAbnormal = abList[1];
                        }
                        if (abList.Count >= 3)
                        {
                            BaseViewModel.IsShowThirdAbnormal = true;
                        }
                    }

                }
            });
        }

        /// <summary>
        /// 添加数据
        /// </summary>
        /// <param name="deviceModel"></param>
        /// <param name="info"></param>
        private void AddOrUpdate(DeviceModel deviceModel, MonitorInfo info)
        {
            #region 数据准备
            // A new MonitorDeviceInfo is created for an unknown device, but it reaches the page
            // collection only if it ends up with entries. A Normal message for an unknown device
            // therefore leaves nothing behind.
            var monitorDeviceInfo = BaseViewModel.MonitorDeviceInfos.FirstOrDefault(x => x.Sn == deviceModel.Sn);
            if (monitorDeviceInfo == null)
            {
                monitorDeviceInfo = new MonitorDeviceInfo();
                monitorDeviceInfo.Sn = deviceModel.Sn;
            }
            #endregion
            if (monitorDeviceInfo != null && deviceModel != null)
            {
                // The timestamp and the device name are refreshed on every message, including
                // Normal ones that change no entry.
                monitorDeviceInfo.CurrentDateTime = DateTime.Now;
                monitorDeviceInfo.DeviceName = deviceModel.AliasName;
                var index = 1;
                if (monitorDeviceInfo.MonitorInfos.Count > 0)
                {
                    // The next number is the highest existing Index plus one. For example, entries
                    // numbered 1 and 2 give a new entry the number 3.
                    index = monitorDeviceInfo.MonitorInfos.Max(r => r.Index) + 1;
                }
                var oldInfo = monitorDeviceInfo.MonitorInfos.FirstOrDefault(r => r.WarnInfoType == info.WarnInfoType);
                if (info.State != StateEnum.Normal)
                {
                    if (oldInfo == null)
                    {
                        info.Index = index;
                        if (!monitorDeviceInfo.MonitorInfos.Contains(info))
                        {
                            monitorDeviceInfo.MonitorInfos.Add(info);
                        }
                    }
                    else
                    {
                        // The replacement keeps the old number, but removing and adding moves it
                        // to the end of the collection. For example, [Memory 1, Fan 2] becomes
                        // [Fan 2, Memory 1] after a memory update.
                        info.Index = oldInfo.Index;
                        if (monitorDeviceInfo.MonitorInfos.Contains(oldInfo))
                        {
                            monitorDeviceInfo.MonitorInfos.Remove(oldInfo);
                        }
                        if (!monitorDeviceInfo.MonitorInfos.Contains(info))
                        {
                            monitorDeviceInfo.MonitorInfos.Add(info);
                        }
                    }
                }
                else
                {
                    if (oldInfo != null)
                    {
                        if (monitorDeviceInfo.MonitorInfos.Contains(oldInfo))
                        {
                            monitorDeviceInfo.MonitorInfos.Remove(oldInfo);
                        }
                        //设置序号
                        SetMonitorIndex(monitorDeviceInfo);
                    }
                }

                if (monitorDeviceInfo.MonitorInfos.Count > 0)
                {
                    if (!BaseViewModel.MonitorDeviceInfos.Contains(monitorDeviceInfo))
                    {
                        BaseViewModel.MonitorDeviceInfos.Add(monitorDeviceInfo);
                    }

                    // The summary shows the first entry of the device just updated, so it follows
                    // the most recent device that has alarms.
                    BaseViewModel.FirstMonitorInfo = monitorDeviceInfo.MonitorInfos.FirstOrDefault();
                }
                else
                {
                    if (BaseViewModel.MonitorDeviceInfos.Contains(monitorDeviceInfo))
                    {
                        BaseViewModel.MonitorDeviceInfos.Remove(monitorDeviceInfo);
                    }

                    // The summary moves to a remaining alarm, and is cleared when no device has any alarm left.
                    BaseViewModel.FirstMonitorInfo = BaseViewModel.MonitorDeviceInfos.SelectMany(x => x.MonitorInfos).FirstOrDefault();
                }
            }
        }

        #region 页面dispath

        /// <summary>
        /// Called by the base class with the new group's devices. Summary fields and the local
        /// selection state are reset first, and the bound collections are cleared through the UI
        /// dispatcher helper. Then each OnlineLogged device, in list order, is recorded, has its
        /// programs loaded and awaited, is registered, and is subscribed. _programs is not cleared
        /// here, and InitProgram refills any existing list for a serial.
        /// </summary>
        protected override async void OnUpdateDeviceModelList(List<DeviceModel?> deviceModelList)
        {
            //清空所有监控数据
            //首节点错误监控数据
            BaseViewModel.FirstAbnormal = null;
            BaseViewModel.SecondAbnormal = null;
            BaseViewModel.FirstMonitorInfo = null;
            BaseViewModel.IsShowThirdAbnormal = false;

            #region 数据更新
            _deviceModelList.Clear();
            // Clearing the selections means media_error reports are dropped for every device until
            // InitProgram selects a program for it again below.
            _selectedPrograms.Clear();
            #endregion

            //设备监控数据
            Helper.TaskAsyncHelper.ToUiDispatcher(() =>
            {
                BaseViewModel.MonitorDeviceInfos.Clear();
                BaseViewModel.ProgramAbnormalInfos.Clear();
            });

            if (deviceModelList != null && deviceModelList.Count > 0)
            {
                // 换分组
                foreach (var deviceModel in deviceModelList)
                {
                    // Devices in any other status are neither stored nor subscribed, so later
                    // language changes skip them too.
                    if (deviceModel.Status is DeviceStatus.OnlineLogged)
                    {
                        _deviceModelList.Add(deviceModel);
                        await InitProgram(deviceModel);
                        await BatchDeviceWebSocketService.Instance.AddDeviceModel(deviceModel);
                        SupscribeMediaError(deviceModel);

                        // Subscriptions follow the same order as in LanguageChanged: media errors,
                        // then hardware topics, then play events.
                        InitDeviceSubscribes(deviceModel);
                        InitProgramSubscribes(deviceModel);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Tells the base class which details page this item opens.
        /// </summary>
        protected override GroupMonitorHomeSettingDetailsViewType GetDetailsPageViewType()
        {
            return GroupMonitorHomeSettingDetailsViewType.GroupScreenState;
        }
    }
}
