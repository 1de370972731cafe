/*
 * View-model for one device's screenshot entry, holding its name, image, tooltip and two states,
 * with change notification through SetProperty. SetScreenShotState sets the displayed state and
 * tooltip and, for screenshot states that come with bytes, decodes them into a BitmapImage on the
 * UI dispatcher. OnManualScreenShot moves ScreenShotProcessState through Processing to Success or
 * Failed. Entering Failed starts a 3-second timer that resets the state to None if it is still
 * Failed; leaving Failed or finalizing cancels that timer.
 */
using System;
using brireria.Core.Device.Model.Device;

using Image = System.Windows.Media.Imaging.BitmapImage;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using System.Threading.Tasks;
using System.IO;
using System.Windows.Media.Imaging;
using Brireria.Base.Log;
using System.Threading;
using System.Windows;

namespace Brireria.Bll.Device
{
    public class DeviceModelScreenShotInfo : ViewModelBase
    {
        public DeviceModelScreenShotInfo()
        {
            // The constructor runs before any property is assigned, so Sn is still null here; the
            // hash code is what tells instances apart in this log.
            NLogHelper.LogDebug(LogModuleType.ScreenShotInfo, $"{Sn} Create DeviceModelScreenShotInfo {GetHashCode()}");
        }

        ~DeviceModelScreenShotInfo()
        {
            StopMonitoringFailedState();
        }

        /// <summary>
        /// Source for the pending 3-second reset; it is null when no Failed timer is running.
        /// </summary>
        private CancellationTokenSource _failedStateCts;

        public bool IsInternalSource { get; set; } = true;
        public string Sn { get; set; }
        public DeviceStatus DeviceStatus { get; set; }
        public DeviceModel DeviceModel { get; set; }

        private string _name;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        private Image _image;

        public Image Image
        {
            get => _image;
            set => SetProperty(ref _image, value);
        }

        private string _screenShotToolTip = string.Empty;

        public string ScreenShotToolTip
        {
            get => _screenShotToolTip;
            set => SetProperty(ref _screenShotToolTip, value);
        }

        private ScreenShotState _screenShotState = ScreenShotState.None;

        public ScreenShotState ScreenShotState
        {
            get => _screenShotState;
            set => SetProperty(ref _screenShotState, value);
        }

        private ScreenShotProcessState _screenShotProcessState = ScreenShotProcessState.None;

        public ScreenShotProcessState ScreenShotProcessState
        {
            get => _screenShotProcessState;
            // Only transitions start or stop the timer: setting Failed again does not restart the
            // 3 seconds, and an unchanged value does nothing because SetProperty returns false.
            set
            {
                var last = _screenShotProcessState;
                if (SetProperty(ref _screenShotProcessState, value))
                {
                    if (value == ScreenShotProcessState.Failed && last != ScreenShotProcessState.Failed)
                    {
                        StartMonitoringFailedState();
                    }
                    else if (last == ScreenShotProcessState.Failed && value != ScreenShotProcessState.Failed)
                    {
                        StopMonitoringFailedState();
                    }
                }
            }
        }

        // 监控失败状态的方法
        private void StartMonitoringFailedState()
        {
            // Cancels any earlier timer so that only one reset is ever pending.
            StopMonitoringFailedState(); // 确保清除之前的任务

            // 创建一个新的取消令牌
            _failedStateCts = new CancellationTokenSource();
            var token = _failedStateCts.Token;

            // 启动一个延迟任务
            Task.Delay(3000, token).ContinueWith(t =>
            {
                if (token.IsCancellationRequested)
                {
                    return; // 任务被取消，不进行后续操作
                }

                // 如果依然是失败状态，执行相应逻辑
                CheckScreenShotProcessState();
            }, TaskScheduler.Default);
        }

        private void CheckScreenShotProcessState()
        {
            // The state is checked on the pool thread and again on the UI thread, since it may
            // change while the dispatcher call waits; without an Application the check runs
            // inline.
            if (ScreenShotProcessState == ScreenShotProcessState.Failed)
            {
                if (Application.Current is not null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (ScreenShotProcessState == ScreenShotProcessState.Failed)
                        {
                            OnFailedStateDurationExceeded();
                        }
                    });
                }
                else
                {
                    if (ScreenShotProcessState == ScreenShotProcessState.Failed)
                    {
                        OnFailedStateDurationExceeded();
                    }
                }
            }
        }

        private void StopMonitoringFailedState()
        {
            // Cancel comes before Dispose so that the pending delay stops before its source is
            // released.
            _failedStateCts?.Cancel();
            _failedStateCts?.Dispose();
            _failedStateCts = null;
        }

        private void OnFailedStateDurationExceeded()
        {
            NLogHelper.LogDebug(LogModuleType.ScreenShotInfo, Sn + " ScreenShotProcessState has been in Failed state for 3 seconds");
            // Going through the setter sees a Failed-to-None transition, which cancels and
            // disposes this timer's own source.
            ScreenShotProcessState = ScreenShotProcessState.None;
        }

        private DateTime? _screenShotTime;

        public DateTime? ScreenShotTime
        {
            get => _screenShotTime;
            set => SetProperty(ref _screenShotTime, value);
        }

        public void SetScreenShotState(ScreenShotState screenShotState, byte[] source = null, string outsideSourceName = "")
        {
            ScreenShotState = screenShotState;
            // OutsideSource shows the given name; other states show their text, or an empty string
            // when they have none.
            ScreenShotToolTip = screenShotState == ScreenShotState.OutsideSource
                ? outsideSourceName
                : screenShotState.ConvertToText() ?? string.Empty;
            
            // Without new bytes the previous Image is kept, but ScreenShotTime is cleared.
            if (screenShotState.IsScreenShot() && source != null)
            {
                SetImage(source);
            }
            else
            {
                ScreenShotTime = null;
            }
        }
        public void UpdateLanguage()
        {
            ScreenShotToolTip = ScreenShotState.ConvertToText() ?? ScreenShotToolTip;
        }
        /// <summary>
        /// 设置图片
        /// </summary>
        /// <param name="source"></param>
        public void SetImage(byte[] source)
        {
            TaskAsyncHelper.ToUiDispatcher(() =>
            {
                ScreenShotTime = DateTime.Now;
                var image = new Image();
                using (var ms = new MemoryStream(source))
                {
                    image.BeginInit();
                    // OnLoad reads the whole stream during EndInit, so the image stays valid after
                    // the using block disposes the MemoryStream.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = ms;
                    image.EndInit();
                    // 将新创建的BitmapImage赋值给Image属性
                    Image = image;
                }
            }, false, System.Windows.Threading.DispatcherPriority.Normal);
        }

        public async Task OnManualScreenShot()
        {
            ScreenShotProcessState = ScreenShotProcessState.Processing;
            var (isCanceled ,isSuccess)= await BatchGetScreenShotService.Instance.GetScreenShot(this);
            NLogHelper.LogInfo(LogModuleType.ScreenShotInfo, $"{Sn} OnManualScreenShot isCanceled:{isCanceled} isSuccess:{isSuccess}");
            // A cancelled request leaves the state at Processing.
            if (isCanceled)
            {
                return;
            }
            if (isSuccess)
            {
                ScreenShotProcessState = ScreenShotProcessState.Success;
            }
            else
            {
                ScreenShotProcessState = ScreenShotProcessState.Failed;
            }
        }
    }
}
