using System;
using System.Diagnostics;
using System.Windows.Threading;
using Brireria.Base.Log;

namespace Main.UiMonitor;

/// <summary>
/// UI响应性监控器
/// 用于检测UI线程是否被长时间阻塞
/// </summary>
/// <remarks>
/// 构造函数
/// 工作原理：
///     1.使用 WPF Dispatcher 定时器，在 UI 主线程中定期执行检查逻辑（默认每 50 毫秒触发一次）
///     2.在每个定时器 Tick 事件中：
///         - 记录当前时间和上一次触发的时间；
///         - 计算两次触发之间的实际时间间隔；
///     3.若该间隔明显大于预期的检查间隔（例如大于设定阈值 _thresholdMs），则可判定 UI 线程发生了卡顿；
///
/// 检测逻辑
///     > 预期行为：由于定时器在 UI 线程中运行，且没有其他任务阻塞，两次 Tick 的间隔应接近设定的时间间隔
///     > 实际行为：当 UI 线程被其他操作（如同步调用、死循环、大量计算等）阻塞时，定时器无法按时触发；恢复后第一次触发发生时，实际时间间隔明显大于预期时间间隔
///     > 判断条件：实际时间间隔 ≥ _thresholdMs（例如 100ms）说明主线程被阻塞或运行缓慢
/// </remarks>
/// <event name="UiFreezeDetected">检测到UI线程阻塞时触发的事件。</event>
public class UiResponsivenessMonitor : IDisposable
{
    // 使用后台优先级的 Dispatcher 定时器
    private readonly DispatcherTimer _timer;

    // UI线程上次执行检查的时间戳
    private DateTime _lastTickTime;

    // 触发检测到UI线程阻塞时的事件委托，用于通知外部处理异常
    public event EventHandler<UiFreezeEventArgs>? UiFreezeDetected;
    
    // 线程安全锁
    private readonly object _lockObject = new object();

    // 监控器是否正在执行
    private bool _isRunning = false;

    // 监控器阈值(默认100毫秒)
    private readonly int _thresholdMs;

    // 检查间隔(默认50毫秒)
    private readonly int _checkIntervalMs;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="thresholdMs">判定为卡顿的阈值（毫秒）</param>
    /// <param name="checkIntervalMs">检查间隔（毫秒）</param>
    public UiResponsivenessMonitor(int thresholdMs = 100, int checkIntervalMs = 50)
    {
        _thresholdMs = thresholdMs;
        _checkIntervalMs = checkIntervalMs;
        // Background priority runs ticks only after higher-priority dispatcher work, so a busy UI
        // queue also delays ticks and can show up as a freeze. The timer is tied to the dispatcher
        // of the thread that creates it, so construct this on the UI thread.
        _timer = new DispatcherTimer(DispatcherPriority.Background)
        { Interval = TimeSpan.FromMilliseconds(checkIntervalMs) };
        _timer.Tick += OnTimerTick;
    }

    /// <summary>
    /// 启动监控
    /// </summary>
    public void Start()
    {
        lock (_lockObject)
        {
            if (!_isRunning)
            {
                // Resetting the baseline here keeps the first tick after a Stop/Start from
                // counting the stopped period as a freeze.
                _lastTickTime = DateTime.Now;
                _timer.Start();
                _isRunning = true;
            }
        }
    }

    /// <summary>
    /// 停止监控
    /// </summary>
    public void Stop()
    {
        lock (_lockObject)
        {
            if (_isRunning)
            {
                _timer.Stop();
                _isRunning = false;
            }
        }
    }

    /// <summary>
    /// 定时器事件处理：由 UI 线程周期性触发，用于检测 UI 线程是否发生阻塞（freeze）
    /// </summary>
    private void OnTimerTick(object? sender, EventArgs e)
    {
        try
        {
            DateTime now = DateTime.Now;
            // Measured from the previous tick, so the gap includes the normal interval. With the
            // defaults, a tick 130 ms after the last one reports 130 ms, not 80 ms. DateTime.Now
            // follows wall-clock changes, so a clock adjustment can produce a false or negative
            // gap.
            double elapsed = (now - _lastTickTime).TotalMilliseconds;

            // 如果两次 Tick 间隔超过阈值，说明 UI 线程出现延迟，触发冻结事件
            if (elapsed > _thresholdMs)
            {
                var args = new UiFreezeEventArgs
                {
                    FreezeDuration = TimeSpan.FromMilliseconds(elapsed),
                    DetectionTime = now,
                    ExpectedInterval = TimeSpan.FromMilliseconds(_checkIntervalMs),
                    StackTrace = new StackTrace(true) // 捕获当前调用堆栈（通常就是 UI 线程状态）
                };

                NLogHelper.LogDebug(LogModuleType.Main,
                    $"[UI FREEZE] UI thread blocked for {elapsed:F2}ms at {now:HH:mm:ss.fff}"
                );

                // 通知外部订阅者检测到 UI 线程阻塞事件
                UiFreezeDetected?.Invoke(this, args);
            }

            // 更新最后一次检查时间
            _lastTickTime = now;
        }
        catch (Exception ex)
        {
            // 防止监控器自身异常导致应用崩溃
            NLogHelper.LogError(LogModuleType.Main, "UI监控器异常", ex);
        }
    }

    public void Dispose()
    {
        Stop();
        // Unhooking drops the timer's reference to this monitor. The object can't be restarted
        // after Dispose.
        _timer.Tick -= OnTimerTick;
    }
}

/// <summary>
/// UI冻结事件参数
/// </summary>
public class UiFreezeEventArgs : EventArgs
{
    /// <summary>
    /// 冻结持续时间
    /// </summary>
    public TimeSpan FreezeDuration { get; set; }

    /// <summary>
    /// 检测时间
    /// </summary>
    public DateTime DetectionTime { get; set; }

    /// <summary>
    /// 预期间隔
    /// </summary>
    public TimeSpan ExpectedInterval { get; set; }

    /// <summary>
    /// 堆栈跟踪
    /// </summary>
    public StackTrace? StackTrace { get; set; }

    /// <summary>
    /// 获取描述信息
    /// </summary>
    public override string ToString()
    {
        return $"UI thread blocked for {FreezeDuration.TotalMilliseconds:F2}ms at {DetectionTime:HH:mm:ss.fff}\n {GetStackTraceString()}";
    }

    /// <summary>
    /// 获取堆栈跟踪字符串
    /// </summary>
    private string GetStackTraceString()
    {
        // Returns an empty string when there is no trace or frame info.
        if (StackTrace?.GetFrames() == null) return "";

        var sb = new System.Text.StringBuilder();
        foreach (var frame in StackTrace.GetFrames())
        {
            var method = frame.GetMethod();
            var file = frame.GetFileName();
            var line = frame.GetFileLineNumber();
            sb.AppendLine($"{method?.Name} in {file}:{line}");
        }
        return sb.ToString();
    }
}
