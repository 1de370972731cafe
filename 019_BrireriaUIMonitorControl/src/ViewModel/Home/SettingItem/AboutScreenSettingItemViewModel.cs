/*
 * Backs the "about screen" settings card. When a logged-in device model arrives, it copies the
 * device's serial, IP and resolution, subscribes to USB-disk mount and remount websocket topics,
 * and starts callback-based queries through PlayControlService for storage, running time, CPU,
 * memory and ambient brightness. Each callback fills its own bindable property. Running time is
 * kept live locally: the device-reported seconds become a base, and a one-second DispatcherTimer
 * adds the wall-clock time since the reply arrived. Disk used and total values drive a derived
 * Percent, and two commands copy the serial or IP to the clipboard.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using brireria.Core.Device.Model.Device;
using Brireria.Base.Log;
using Brireria.Base.Network.WebSocket;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device.Control;
using Brireria.Bll.Device.Monitor;
using brireria.Core.Device.Control.PlayControl.Model;
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.WebSocketChannel.Model;
using Brireria.Core.Device.WebSocketChannel.Model.Device;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using System;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Brireria.UI.MonitorControl.ViewModel.Home.SettingItem;

public class AboutScreenSettingItemViewModel : AbsSettingItemViewModel
{
    public DeviceModel Device { get; set; }

    /// <summary>
    /// 已使用的磁盘容量
    /// </summary>
    private double _usedDiskCapacity;
    /// <summary>
    /// Each set recomputes Percent from used/total, rounded to two decimals before scaling: used 30
    /// and total 120 give 0.25, so Percent is 25.
    /// </summary>
    public double UsedDiskCapacity
    {
        get => _usedDiskCapacity;
        set
        {
            _usedDiskCapacity = value;
            Percent = Math.Round(_usedDiskCapacity / _totalDiskCapacity, 2) * 100;
            RaisePropertyChanged();
        }
    }
    
    /// <summary>
    /// 磁盘总容量
    /// </summary>
    private double _totalDiskCapacity = 1;
    /// <summary>
    /// The backing field starts at 1, so any used value set before real storage data arrives is
    /// divided by 1 rather than 0.
    /// </summary>
    public double TotalDiskCapacity
    {
        get => _totalDiskCapacity;
        set
        {
            _totalDiskCapacity = value;
            Percent = Math.Round(_usedDiskCapacity / _totalDiskCapacity, 2) * 100;
            RaisePropertyChanged();
        }
    }

    private double _percent;
    public double Percent
    {
        get => _percent;
        set
        {
            _percent = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Local time at which the device's running time was received; default means no reply has been
    /// handled yet, and the timer tick then leaves RunTimeSeconds alone.
    /// </summary>
    private DateTime _startTime;
    private DispatcherTimer _updateDispatcherTimer;
    private long _runTimeSeconds;
    public long RunTimeSeconds
    {
        get => _runTimeSeconds;
        set
        {
            _runTimeSeconds = value;
            RaisePropertyChanged();
        }
    }
    private int? _CPUUsage;
    public int? CPUUsage
    {
        get => _CPUUsage;
        set
        {
            _CPUUsage = value;
            RaisePropertyChanged();
        }
    }

    private double? _memoryUsage;
    public double? MemoryUsage
    {
        get => _memoryUsage;
        set
        {
            _memoryUsage = value;
            RaisePropertyChanged();
        }
    }

    private double? _environmentBrightness;
    public double? EnvironmentBrightness
    {
        get => _environmentBrightness;
        set
        {
            _environmentBrightness = value;
            RaisePropertyChanged();
        }
    }

    private string _sn;
    public string Sn
    {
        get => _sn;
        set
        {
            _sn = value;
            RaisePropertyChanged();
        }
    }

    private string _ip;
    public string Ip
    {
        get => _ip;
        set
        {
            _ip = value;
            RaisePropertyChanged();
        }
    }

    private string _resolution;
    public string Resolution
    {
        get => _resolution;
        set
        {
            _resolution = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// The timer is only created here; it is started in the running-info callback, once seconds and
    /// _startTime hold the device's base.
    /// </summary>
    public AboutScreenSettingItemViewModel()
    {
        _updateDispatcherTimer = new();
        _updateDispatcherTimer.Interval = TimeSpan.FromSeconds(1);
        _updateDispatcherTimer.Tick += (s, e) =>
        {
            if (seconds > 0)
            {
                if (_startTime != default)
                {
                    // Example: the device reported 3600 s and the tick fires 5 s after the reply,
                    // so RunTimeSeconds becomes 3605.
                    RunTimeSeconds = seconds + (long)(DateTime.Now - _startTime).TotalSeconds;
                }
            }
        };
    }

    protected override MonitorHomeSettingDetailsViewType GetDetailsPageViewType()
    {
        return MonitorHomeSettingDetailsViewType.AboutScreen;
    }

    /// <summary>
    /// Only a device in OnlineLogged state is handled. The timer is stopped first so it does not
    /// keep counting from the previous device's base while the new query is pending.
    /// </summary>
    protected override void OnUpdateDeviceModel(DeviceModel deviceModel)
    {
        if (deviceModel != null && deviceModel.Status == DeviceStatus.OnlineLogged)
        {
            _updateDispatcherTimer.Stop();
            // Makes the next udisk mount message be ignored, since GetStorageInfo below already
            // reloads storage for this device.
            isDeviceChangedStorage = true;
            Device = deviceModel;
            Sn = Device.Sn;
            Ip = Device.IpAddress;
            // Produces text such as "1920*1080".
            Resolution = Device.Width.ToString() + "*" + Device.Height.ToString();
            InitPermanentSubscribes();
            GetStorageInfo();
            PlayControlService.Instance.GetDeviceInfo(result =>
            {
                if (result != null && result.IsSuccess)
                {
                    if (result.Data is { RunningInfo: not null })
                    {
                        // RunningTime is in milliseconds and integer division drops the remainder:
                        // 90500 becomes 90.
                        seconds = result.Data.RunningInfo.RunningTime / 1000;
                    }
                    if (result.Data is not { RunningInfo: not null })
                    {
                        // Without running info, the display shows 0 and the timer stays stopped.
                        RunTimeSeconds = 0;
                    }
                    else
                    {
                        _startTime = DateTime.Now;
                        NLogHelper.LogDebug($"获取设备运行信息成功");
                        _updateDispatcherTimer.Start();
                    }
                    
                }
            });
            // These queries are independent, and each callback sets only its own property, so
            // their completion order does not matter.
            GetCPUUsage();
            GetMemoryInfo();
            GetEnvironmentBrightnessInfo();
        }
    }
    /// <summary>
    /// On failure or missing data the property is set to null rather than keeping the previous
    /// device's value.
    /// </summary>
    private void GetEnvironmentBrightnessInfo()
    {
        PlayControlService.Instance.GetEnvironmentBrightness(result =>
        {
            if (result != null
                && result.IsSuccess
                && result.Data != null)
            {
                NLogHelper.LogDebug($"获取环境亮度信息成功");
                EnvironmentBrightness = result.Data.Value;
            }
            else
            {
                EnvironmentBrightness = null;
                NLogHelper.LogDebug($"获取环境亮度信息失败");
            }
        });
    }
    private void GetMemoryInfo()
    {
        PlayControlService.Instance.GetMemoryInfo(result =>
        {
            if (result != null
                && result.IsSuccess
                && result.Data != null)
            {
                NLogHelper.LogDebug($"获取内存信息成功");
                MemoryUsage = result.Data.Value;
            }
            else
            {
                MemoryUsage = null;
                NLogHelper.LogDebug($"获取内存信息失败");
            }
        });
    }
    
    /// <summary>
    /// Values above 100 are clamped to 100 (130 shows as 100). A successful reply with no Data
    /// makes the comparison false and yields null.
    /// </summary>
    private void GetCPUUsage()
    {
        PlayControlService.Instance.GetCPUUsage(result =>
        {
            if (result != null
                && result.IsSuccess)
            {
                NLogHelper.LogDebug($"获取设备CPU信息成功");
                CPUUsage = result.Data?.Value > 100 ? 100 : result.Data?.Value;
            }
            else
            {
                CPUUsage = null;
                NLogHelper.LogDebug($"获取设备CPU信息失败");
            }
        });
    }
    
    /// <summary>
    /// On success the backing fields are zeroed without notification, then each storage item is
    /// added through the property setters, so Percent is recomputed per item. For example, items of
    /// 64 and 32 with 16 and 32 available give total 96, used 48 and Percent 50. On failure the
    /// earlier values stay.
    /// </summary>
    private void GetStorageInfo()
    {
        PlayControlService.Instance.GetStorageInfo(result =>
        {
            if (result != null
                && result.IsSuccess
                && result.Data != null)
            {
                _totalDiskCapacity = 0;
                _usedDiskCapacity = 0;
                NLogHelper.LogDebug($"获取存储信息成功");
                foreach (var item in result.Data.StorageInfos)
                {
                    TotalDiskCapacity += (double)item.DiskTotalSize;
                    // Summed as total size minus available size for each storage item.
                    UsedDiskCapacity += (double)item.DiskTotalSize - item.DiskAvailableSize;
                }
            }
        });
    }

    /// <summary>
    /// A new command object is built on every read, and it is always executable.
    /// </summary>
    public ICommand CopySnCommand => new DelegateCommand<object>(OnCopySnCommand, arg => true);

    /// <summary>
    /// The clipboard call is made through the application dispatcher so it runs on the UI thread;
    /// an empty serial is not copied.
    /// </summary>
    private void OnCopySnCommand(object obj)
    {
        try
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (!string.IsNullOrEmpty(Sn))
                {
                    Clipboard.SetText(Sn);
                }
            });
        }
        catch (Exception e)
        {
            NLogHelper.LogError("复制到剪贴板失败" + e.ToString());
        }
        finally
        {
            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ScreenCtl_CopyClipboard"), ResultType.Success);
            NLogHelper.LogError("复制到剪贴板");
        }
    }

    public ICommand CopyIpCommand => new DelegateCommand<object>(OnCopyIpCommand, arg => true);

    /// <summary>
    /// Same flow as OnCopySnCommand, applied to the IP text.
    /// </summary>
    private void OnCopyIpCommand(object obj)
    {
        try
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (!string.IsNullOrEmpty(Ip))
                {
                    Clipboard.SetText(Ip);
                }
            });
        }
        catch (Exception e)
        {
            NLogHelper.LogError("复制到剪贴板失败" + e.ToString());
        }
        finally
        {
            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ScreenCtl_CopyClipboard"), ResultType.Success);
            NLogHelper.LogError("复制到剪贴板");
        }
    }

    /// <summary>
    /// True from a device switch until the first udisk mount message, which it consumes and clears.
    /// </summary>
    private bool isDeviceChangedStorage = false;
    /// <summary>
    /// Device running time in whole seconds at the moment _startTime was taken; zero means the tick
    /// does not update.
    /// </summary>
    private long seconds = 0;

    /// <summary>
    /// The mount handler skips one message after a device switch. Otherwise it decodes the UTF-8
    /// JSON payload and adds the disk's sizes to the totals at once. It then requests full storage
    /// info, whose reply zeroes and rebuilds both totals from the device. The remount handler only
    /// logs and then refreshes.
    /// </summary>
    private void InitPermanentSubscribes()
    {
        DeviceWebSocketService.Instance.Subscribe(MessageTopic.monitor_udisk_mount, true, (topic, sn, data) =>
        {
            // The handler compares the topic text, so messages for other topics are ignored.
            if (topic == MessageTopic.monitor_udisk_mount.ToString())
            {
                if (isDeviceChangedStorage)
                {
                    isDeviceChangedStorage = false;
                    return;
                }
                var str = Encoding.UTF8.GetString(data.Span);
                NLogHelper.LogDebug($"收到消息:{str}");
                var result = iJsonConvert.DeserializeObject<WSMessage<WSUdiskMount>>(str);
                NLogHelper.LogDebug($"收到消息:{result}");
                if (result?.data != null)
                {
                    // Example: TotalSize 32 and FreeSize 8 add 32 to the total and 24 to the used
                    // capacity.
                    TotalDiskCapacity += result.data.TotalSize;
                    UsedDiskCapacity += result.data.TotalSize - result.data.FreeSize;
                }

                GetStorageInfo();
            }
        });
        DeviceWebSocketService.Instance.Subscribe(MessageTopic.monitor_udisk_remount, true, (topic, sn, data) =>
        {
            if (topic == MessageTopic.monitor_udisk_remount.ToString())
            {
                var str = Encoding.UTF8.GetString(data.Span);
                var result = iJsonConvert.DeserializeObject<WSMessage<WSUdiskRemount>>(str);
                NLogHelper.LogDebug($"收到消息:{result}");
                if (result?.data != null)
                {
                    NLogHelper.LogDebug($"收到消息monitor_udisk_remount:" + iJsonConvert.SerializeObject(result.data,1));
                }
                GetStorageInfo();
            }
        });
    }
}
