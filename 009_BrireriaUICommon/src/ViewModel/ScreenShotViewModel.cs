/*
 * Base view model for screens that show device screenshots. It keeps a list of device models,
 * splits it into pages of nine, asks the batch screenshot service for the current page's images
 * and shows them in an observable collection, with an optional detail window. After each fetch it
 * connects each shown device's websocket and subscribes, under a per-instance tag, to
 * source-switch and play events; those events, and message-center device status changes, move
 * tiles between states and add or remove screenshot tasks. A derived class calls Clear, fills
 * _deviceModels, then UpdatePageInfo before OnGetScreenShot, and OnLoaded and OnUnLoad add and
 * remove the event handlers as a pair.
 */
using Base.MessageCenter;
using Brireria.Base.Network.WebSocket;
using Brireria.Base.Utils.Helper;
using Config;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Bll.Device;
using Brireria.Bll.Device.Monitor;
using Brireria.Bll.Model.Device;
using brireria.Core.Device.Model.Device;
using Brireria.Core.Device.WebSocketChannel.Model;
using Brireria.Core.Device.WebSocketChannel.Model.Program;
using Brireria.Core.Device.WebSocketChannel.Model.ScreenSource;
using Brireria.UI.Common.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Practices.Composite;

namespace Brireria.UI.Common.ViewModel
{
    /// <summary>
    /// 截图类viewmodel基类
    /// </summary>
    public abstract class ScreenShotViewModel : UiDeviceSelectedViewModel
    {
        /// <summary>
        /// The base constructor always receives false; isSingle is kept only in _isSingle and
        /// exposed through IsSingle.
        /// </summary>
        protected ScreenShotViewModel(bool isSingle) : base(false)
        {
            _isSingle = isSingle;
        }

        /// <summary>
        /// On a tree selection change, drops the websocket subscriptions for every device in
        /// _deviceModels under this instance's tag; the device list, pages and shown tiles are left
        /// as they are.
        /// </summary>
        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {
            var sns = new List<string>();
            foreach (var deviceModel in _deviceModels.Select(x => x.Sn))
            {
                sns.Add(deviceModel);
            }
            UnSubscribes(sns);
        }
        
        private readonly bool _isSingle;
        /// <summary>
        /// Set true in OnLoaded and false in OnUnLoad; OnGetScreenShot reads it after its await to
        /// decide whether to subscribe.
        /// </summary>
        protected bool IsOnLoaded;


        /// <summary>
        /// Passed as the tag on every SubscribeForDevice and UnSubscribeForDevice call, so the
        /// unsubscribe calls name the same tag the handlers were registered under.
        /// </summary>
        private readonly string _currentGuid = Guid.NewGuid().ToString();
        /// <summary>
        /// Captured at construction; OnLoaded compares it with the current app language to catch a
        /// change that happened while the screen was not loaded.
        /// </summary>
        private LanguageType _languageType = CommonAppConfig.AppCurrentLanguage;

        private DeviceModelScreenShotInfo? _screenShot;

        private bool _isNeedFlipPages;

        private ObservableCollection<DeviceModelScreenShotInfo> _screenShots = new ObservableCollection<DeviceModelScreenShotInfo>();
        protected readonly List<DeviceModel> _deviceModels = new List<DeviceModel>();
        /// <summary>
        /// _deviceModels cut into chunks of MaxScreenShotCount by UpdatePageInfo and indexed by
        /// _currentScreenShotPageIndex; OnGetScreenShot only ever requests one chunk.
        /// </summary>
        private readonly List<List<DeviceModel>> _screenShotPages = new List<List<DeviceModel>>();
        private const int MaxScreenShotCount = 9;


        private int _currentScreenShotPageIndex;
        private bool _isShowPrePage;
        private bool _isShowNextPage;

        /// <summary>
        /// At most one detail window per view model; the Closed handler sets this back to null so
        /// the next OpenScreenShotWindow creates a fresh one.
        /// </summary>
        private ScreenShotWindows? _screenShotWindows;

        public override void OnLoaded()
        {
            IsOnLoaded = true;
            base.OnLoaded();

            // The language handler and the device status subscription are added here and removed
            // in OnUnLoad, so each load must be matched by one unload.
            CommonAppConfig.AppLanguageChanged += LangChanged;
            MessageCenter.Instance.Subscribe("DeviceStatusChanged", DeviceModelChanged);
            // If the language changed since this value was last stored, the tile texts are
            // refreshed once right away.
            if (_languageType != CommonAppConfig.AppCurrentLanguage)
            {
                LangChanged(this, _languageType);
            }
        }

        public override void OnUnLoad()
        {
            base.OnUnLoad();
            NLogHelper.LogInfo(LogModuleType.UiControl,$"{GetHashCode()} OnUnLoad");
            IsOnLoaded = false;
            BatchGetScreenShotService.Instance.RestartProcessingLoop();
            // Unsubscribes by the serials of the tiles on screen rather than by _deviceModels,
            // matching the list that OnGetScreenShot subscribed.
            var sns = new List<string>();
            foreach (var deviceModel in ScreenShots.Select(x=>x.Sn))
            {
                sns.Add(deviceModel);
            }
            UnSubscribes(sns);
            MessageCenter.Instance.Unsubscribe("DeviceStatusChanged", DeviceModelChanged);
            CommonAppConfig.AppLanguageChanged -= LangChanged;
            // Closing the window fires its Closed handler, which clears _screenShotWindows.
            CloseScreenShotWindow();
        }

        /// <summary>
        /// 是否单次截图 |单屏幕详情 = true |tab = false
        /// </summary>
        public bool IsSingle => _isSingle;

        /// <summary>
        /// 当截图数据
        /// </summary>
        public DeviceModelScreenShotInfo? ScreenShot
        {
            get => _screenShot;
            set => SetProperty(ref _screenShot, value);
        }

        public ObservableCollection<DeviceModelScreenShotInfo> ScreenShots
        {
            get => _screenShots;
            set => SetProperty(ref _screenShots, value);
        }

        public bool IsNeedFlipPages
        {
            get => _isNeedFlipPages;
            set => SetProperty(ref _isNeedFlipPages, value);
        }

        /// <summary>
        /// Call before refilling _deviceModels and calling UpdatePageInfo, because UpdatePageInfo
        /// appends pages without emptying _screenShotPages first.
        /// </summary>
        protected void Clear()
        {
            _deviceModels.Clear();
            _screenShotPages.Clear();
        }
        /// <summary>
        /// Example: 20 devices give IsNeedFlipPages true and i = 0, 9, 18, so pages of 9, 9 and 2;
        /// the index is reset to 0, hiding Prev and showing Next. Exactly 9 devices make one page
        /// with no flipping, and 0 devices make no pages.
        /// </summary>
        protected void UpdatePageInfo()
        {
            _currentScreenShotPageIndex = 0;
            IsNeedFlipPages = _deviceModels.Count > MaxScreenShotCount;
            for (var i = 0; i < _deviceModels.Count; i += MaxScreenShotCount)
            {
                _screenShotPages.Add(_deviceModels.Skip(i).Take(MaxScreenShotCount).ToList());
            }

            UpdateShowPreOrNextPage();
        }

        /// <summary>
        /// Example with 3 pages: index 0 gives Prev false and Next true; index 2 gives Prev true
        /// and Next false, since 3 - 1 &gt; 2 is false.
        /// </summary>
        private void UpdateShowPreOrNextPage()
        {
            if (!IsNeedFlipPages)
            {
                IsShowPrePage = false;
                IsShowNextPage = false;
                return;
            }

            IsShowPrePage = _currentScreenShotPageIndex != 0;
            IsShowNextPage = _screenShotPages.Count - 1 > _currentScreenShotPageIndex;
        }


        /// <summary>
        /// 切换到上一页，主要是切换按钮显示状态
        /// </summary>
        public bool IsShowPrePage
        {
            get => _isShowPrePage;
            set => SetProperty(ref _isShowPrePage, value);
        }

        /// <summary>
        /// 切换到上一页，只是改变了需要截图的设备
        /// </summary>
        public ICommand PrePageCommand => new DelegateCommand<object>(res =>
        {
            // The index changes with no bounds check here; the flags are recomputed from it and
            // then the new page is fetched.
            _currentScreenShotPageIndex--;
            UpdateShowPreOrNextPage();
            OnGetScreenShot();
        }, arg => true);

        /// <summary>
        /// 切换到下一页，主要是切换按钮显示状态
        /// </summary>
        public bool IsShowNextPage
        {
            get => _isShowNextPage;
            set => SetProperty(ref _isShowNextPage, value);
        }

        /// <summary>
        /// 切换到下一页，只是改变了需要截图的设备
        /// </summary>
        public ICommand NextPageCommand => new DelegateCommand<object>(res =>
        {
            // Same steps as PrePageCommand in the other direction, with no upper bound check on
            // the index.
            _currentScreenShotPageIndex++;
            UpdateShowPreOrNextPage();
            OnGetScreenShot();
        }, arg => true);


        /// <summary>
        /// ScreenShot is replaced on every call, but a window is only created when none is open;
        /// the window binds to this view model, so an open window follows the new ScreenShot.
        /// </summary>
        public void OpenScreenShotWindow(DeviceModelScreenShotInfo deviceModelScreenShotInfo)
        {
            ScreenShot = deviceModelScreenShotInfo;
            if (_screenShotWindows != null)
                return;
            _screenShotWindows = new ScreenShotWindows
            {
                DataContext = this
            };
            _screenShotWindows.Closed += (s, e) => _screenShotWindows = null;
            _screenShotWindows.Show();
        }

        public void CloseScreenShotWindow()
        {
            _screenShotWindows?.Close();
        }

        /// <summary>
        /// async void, so callers cannot await it and exceptions are not returned to them; the
        /// steps before the first await run synchronously.
        /// </summary>
        public async void OnGetScreenShot()
        {
            NLogHelper.LogInfo(LogModuleType.UiControl, "开始截图");
            var currentPageDeviceModels = new List<DeviceModel>();
            // When the index has no page, for example before UpdatePageInfo has built any, an
            // empty device list is requested.
            if (_screenShotPages.Count > _currentScreenShotPageIndex)
                currentPageDeviceModels = _screenShotPages[_currentScreenShotPageIndex];
            var models = BatchGetScreenShotService.Instance.GetScreenShotInfos(currentPageDeviceModels);
            NLogHelper.LogInfo(LogModuleType.UiControl, $"截图返回 {models?.Count}");
            // The old tiles' serials are unsubscribed before the collection is cleared, since the
            // serials are read from ScreenShots; a null result still leaves the grid empty and
            // unsubscribed.
            CloseScreenShotWindow();
            UnSubscribes(ScreenShots.Select(x => x.Sn).ToList());
            ScreenShots.Clear();
            if (models != null)
            {
                ScreenShots.AddRange(models);
                // When paging is on, the grid is padded with UnDisplay placeholders up to nine. Every
                // page then keeps the same layout; for example, 4 devices on the last page get 5
                // blank tiles. On a single-page screen it is not padded.
                for (var i = models.Count; IsNeedFlipPages && i < MaxScreenShotCount; i++)
                {
                    ScreenShots.Add(new DeviceModelScreenShotInfo
                    {
                        ScreenShotState = ScreenShotState.UnDisplay
                    });
                }

                // Copies the tiles so ConnectWebSocket walks a fixed list rather than the live
                // bound collection.
                var deviceModelScreenShotInfos = ScreenShots.Select(x => x).ToList();

                await ConnectWebSocket(deviceModelScreenShotInfos);

                // The async call can resume after OnUnLoad. This check keeps an unloaded screen
                // from subscribing again.
                if (IsOnLoaded)
                {
                    // Registrations under this tag for the current serials are removed before new
                    // ones are added for the same tiles.
                    UnSubscribes(ScreenShots.Select(x => x.Sn).ToList());
                    Subscribes(ScreenShots.Select(x => x).ToList());
                }
            }

            NLogHelper.LogInfo(LogModuleType.UiControl, "完成截图");
        }

        /// <summary>
        /// Walks a copy of the collection; any exception from a tile's UpdateLanguage is logged and
        /// not rethrown, so later tiles in that pass are skipped.
        /// </summary>
        private void LangChanged(object? sender, LanguageType e)
        {
            try
            {
                _languageType = e;
                NLogHelper.LogInfo($"ScreenShotViewModel LangChanged {e}");
                foreach (var model in ScreenShots.ToList())
                {
                    model.UpdateLanguage();
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("多语言异常", ex);
            }
        }

        /// <summary>
        /// Devices are added to the websocket service one at a time, in tile order; placeholder
        /// tiles have no DeviceModel and are skipped.
        /// </summary>
        private async Task ConnectWebSocket(List<DeviceModelScreenShotInfo> deviceModelScreenShotInfos)
        {
            foreach (var point in deviceModelScreenShotInfos)
            {
                if (point.DeviceModel!=null)
                {
                    await BatchDeviceWebSocketService.Instance.AddDeviceModel(point.DeviceModel);
                }
            }
        }


        /// <summary>
        /// Tiles with a blank serial, such as the UnDisplay placeholders, get no handlers; each
        /// handler captures its own tile object and updates it directly.
        /// </summary>
        private void Subscribes(List<DeviceModelScreenShotInfo> deviceModelScreenShotInfos)
        {
            foreach (var deviceModelScreenShotInfo in deviceModelScreenShotInfos)
            {
                if (!String.IsNullOrWhiteSpace(deviceModelScreenShotInfo.Sn))
                {
                    NLogHelper.LogInfo(LogModuleType.UiControl, $"{deviceModelScreenShotInfo.Sn} Subscribes tag:{_currentGuid} {deviceModelScreenShotInfo.GetHashCode()}");
                    SubscribeSourceSwitch(deviceModelScreenShotInfo.Sn, deviceModelScreenShotInfo);
                    SubscribePlayChanged(deviceModelScreenShotInfo.Sn, deviceModelScreenShotInfo);
                }
            }
        }
        private void SubscribeSourceSwitch(string sn, DeviceModelScreenShotInfo deviceModelScreenShotInfo)
        {
            BatchDeviceWebSocketService.Instance.SubscribeForDevice(sn, MessageTopic.source_switch_step,
                false, (topic, resultSn, result) =>
                {
                    // The handler checks both the topic and the serial again and ignores anything
                    // for another topic or device; the payload is decoded as UTF-8 JSON.
                    if (topic == MessageTopic.source_switch_step.ToString() && resultSn.Equals(sn))
                    {
                        var message = iJsonConvert.DeserializeObject<WSMessage<WSSourceSwitchStep>>(System.Text
                            .Encoding.UTF8.GetString(result.Span));
                        // Only the AfterSwitch step with data acts; IsInternalSource is stored on
                        // the tile first because the play-event handler reads it.
                        if (message?.data != null && message.data.Step == SourceSwitchStep.AfterSwitch &&
                            message.data.Data != null)
                        {
                            deviceModelScreenShotInfo.IsInternalSource = message.data.Data.IsInternalSource;
                            CheckWSScreenSourceStateChange(message.data.Data, deviceModelScreenShotInfo);
                        }
                    }

                }, _currentGuid);
        }
        /// <summary>
        /// Internal source: a tile showing OutsideSource is reset to None, any other state is left
        /// for play events to update. External source: the screenshot task is removed and, after
        /// one second, the tile shows OutsideSource with the source name.
        /// </summary>
        private void CheckWSScreenSourceStateChange(WSScreenSourceStateChange data,
            DeviceModelScreenShotInfo deviceModelScreenShotInfo)
        {
            if (data.IsInternalSource)
            {
                if (ScreenShotState.OutsideSource == deviceModelScreenShotInfo.ScreenShotState)
                {
                    NLogHelper.LogInfo(LogModuleType.UiControl,
                        $"{deviceModelScreenShotInfo.Sn} SubscribeSourceSwitch {data.IsInternalSource} {data.Name} 外源切内源");
                    deviceModelScreenShotInfo.SetScreenShotState(ScreenShotState.None, null, "");
                }
                else
                {
                    NLogHelper.LogInfo(LogModuleType.UiControl,
                        $"{deviceModelScreenShotInfo.Sn} SubscribeSourceSwitch {data.IsInternalSource} {data.Name} 内源：根据屏幕状态更新;无需处理，SubscribePlayChanged 会触发");
                }
            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.UiControl,
                    $"{deviceModelScreenShotInfo.Sn} SubscribeSourceSwitch {data.IsInternalSource} {data.Name} 外源：直接更新界面显示");
                //如果存在外源的话，显示界面的截图任务必然存在，先暂时移除旧的截图任务
                BatchGetScreenShotService.Instance.RemoveGetScreenShotTask(deviceModelScreenShotInfo);
                Task.Delay(1000).ContinueWith(x =>
                {
                    deviceModelScreenShotInfo.SetScreenShotState(ScreenShotState.OutsideSource, null, data.Name);
                });
            }
        }
        /// <summary>
        /// Acts only while the tile's IsInternalSource is true, as set by the source-switch
        /// handler. Every accepted event is published with the tile's serial; PlayType 2 removes
        /// the task and resets the tile to None after one second, 0, 1 and 3 add a task, and any
        /// other value takes one manual screenshot.
        /// </summary>
        private void SubscribePlayChanged(string sn, DeviceModelScreenShotInfo deviceModelScreenShotInfo)
        {
            BatchDeviceWebSocketService.Instance.SubscribeForDevice(sn, MessageTopic.play_event,
                false, (topic, resultSn, result) =>
                {
                    if (topic == MessageTopic.play_event.ToString() && resultSn.Equals(sn))
                    {
                        var message = iJsonConvert.DeserializeObject<WSMessage<WSPlayEvent>>(System.Text.Encoding.UTF8
                            .GetString(result.Span));
                        if (message?.data != null && deviceModelScreenShotInfo.IsInternalSource)
                        {
                            message.data.Sn = deviceModelScreenShotInfo.Sn ?? "";
                            MessageCenter.Instance.Publish("DEVICE_PLAY_STATUS_CHANGED",
                                new MessageEventArgs("DEVICE_PLAY_STATUS_CHANGED",
                                    message.data)); //通知UI播放状态
                            if (message.data.PlayType == 2)
                            {
                                NLogHelper.LogInfo(LogModuleType.UiControl,
                                    $"{resultSn} SubscribePlayChanged {message.data.PlayType} 停止播放");

                                BatchGetScreenShotService.Instance.RemoveGetScreenShotTask(deviceModelScreenShotInfo);
                                Task.Delay(1000).ContinueWith(x =>
                                {
                                    deviceModelScreenShotInfo.SetScreenShotState(ScreenShotState.None, null,
                                        "");
                                });
                            }
                            else if (message.data.PlayType == 1 || message.data.PlayType == 3 || message.data.PlayType == 0)
                            {
                                NLogHelper.LogInfo(LogModuleType.UiControl,
                                    $"{resultSn} SubscribePlayChanged {message.data.PlayType} 播放或暂停后的恢复播放，开始截图 {deviceModelScreenShotInfo.GetHashCode()}");

                                // FirstOrDefault yields null when the serial is no longer in
                                // _deviceModels, for example after Clear, and that value is passed
                                // to AddGetScreenShotTask as is.
                                var deviceModel = _deviceModels.FirstOrDefault(x => x.Sn == sn);
                                BatchGetScreenShotService.Instance.AddGetScreenShotTask(deviceModel,deviceModelScreenShotInfo);
                            }
                            else
                            {
                                //手动排除，防止以上排除存在截图任务误判没有截图任务而重复截图
                                NLogHelper.LogInfo(LogModuleType.UiControl,
                                    $"{resultSn} SubscribePlayChanged {message.data.PlayType} 暂停，手动截图");
                                BatchGetScreenShotService.Instance.GetScreenShot(deviceModelScreenShotInfo);
                            }
                        }
                    }
                }, _currentGuid);
        }

        /// <summary>
        /// Removes both topics for each serial under this instance's tag; it is the counterpart of
        /// Subscribes.
        /// </summary>
        private void UnSubscribes(List<string> snList)
        {
            foreach (var sn in snList)
            {
                NLogHelper.LogInfo(LogModuleType.UiControl, sn + " Subscribes Un tag:" + _currentGuid);
                UnSubscribeSourceSwitchChanged(sn);
                UnSubscribePlayChanged(sn);
            }
        }

        private void UnSubscribeSourceSwitchChanged(string sn)
        {
            BatchDeviceWebSocketService.Instance.UnSubscribeForDevice(sn, MessageTopic.source_switch_step,
                _currentGuid);
        }

        private void UnSubscribePlayChanged(string sn)
        {
            BatchDeviceWebSocketService.Instance.UnSubscribeForDevice(sn, MessageTopic.play_event,
                _currentGuid);
        }

        /// <summary>
        /// Acts only for a DeviceModel payload whose serial matches a shown tile that has a
        /// DeviceModel and a different stored status. Offline and OnlineNotLogged remove the
        /// screenshot task and set Offline or LogOut; any other status adds a task again.
        /// </summary>
        private void DeviceModelChanged(object data, MessageEventArgs message)
        {
            var result = message.Data;
            if (result is DeviceModel device)
            {
                //这里监听发送变化
                var screenShotInfo = ScreenShots.FirstOrDefault(x => x.Sn == device.Sn);
                if (screenShotInfo != null && screenShotInfo.DeviceModel != null &&
                    screenShotInfo.DeviceStatus != device.Status)
                {
                    if (device.Status == DeviceStatus.Offline)
                    {
                        NLogHelper.LogInfo(LogModuleType.UiControl, device.Sn + " DeviceModelChanged 设备离线");
                        BatchGetScreenShotService.Instance.RemoveGetScreenShotTask(screenShotInfo);
                        screenShotInfo.SetScreenShotState(ScreenShotState.Offline, null, "");
                    }
                    else if (device.Status == DeviceStatus.OnlineNotLogged)
                    {
                        NLogHelper.LogInfo(LogModuleType.UiControl, device.Sn + " DeviceModelChanged 设备在线未登录");
                        BatchGetScreenShotService.Instance.RemoveGetScreenShotTask(screenShotInfo);
                        screenShotInfo.SetScreenShotState(ScreenShotState.LogOut, null, "");
                    }
                    else
                    {
                        NLogHelper.LogInfo(LogModuleType.UiControl, device.Sn + " DeviceModelChanged 设备在线已登录");
                        BatchGetScreenShotService.Instance.AddGetScreenShotTask(device, screenShotInfo);
                    }

                    // Storing the new status makes repeated messages with the same status do
                    // nothing.
                    screenShotInfo.DeviceStatus = device.Status;
                }
            }
        }
    }
}
