/*
 * Delays an action until no new one has been submitted for the given interval, then runs only the
 * latest one on the dispatcher of the thread that built the instance. Each Debounce call
 * overwrites the pending action and restarts one DispatcherTimer. Its tick stops the timer, runs
 * the action once and clears it. After Dispose the handler is detached, and Debounce throws
 * ObjectDisposedException.
 */
using System;
using System.Windows.Threading;

namespace Brireria.Base.Utils.Helper
{
    public sealed class DispatcherDebouncer : IDisposable
    {
        private readonly TimeSpan _delay;
        private Action? _pendingAction;
        private readonly DispatcherTimer _timer;
        private bool _disposed;

        public DispatcherDebouncer(TimeSpan delay)
        {
            _delay = delay;

            _timer = new DispatcherTimer(
                DispatcherPriority.Normal,
                Dispatcher.CurrentDispatcher)
            {
                Interval = delay,
                IsEnabled = false
            };

            _timer.Tick += OnTimerTick;
        }

        /// <summary>
        /// 提交新的操作，重置计时器
        /// </summary>
        public void Debounce(Action action)
        {
            if (_disposed)
                throw new ObjectDisposedException(nameof(DispatcherDebouncer));

            _pendingAction = action;

            // 关键：停止之前的计时器，重新开始
            _timer.Stop();
            _timer.Start();
        }

        private void OnTimerTick(object? sender, EventArgs e)
        {
            // Stopping here makes each burst run its action once instead of ticking again every
            // interval.
            _timer.Stop();
            _pendingAction?.Invoke();
            _pendingAction = null;
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            _timer.Stop();
            _timer.Tick -= OnTimerTick;
            _pendingAction = null;
        }
    }
}
