/*
 * Runs actions one at a time. Debounce records the newest action and parameter as pending, and
 * ExecuteAction starts it only when no action is running. The running action receives a
 * continuation that it must invoke when done. The continuation waits the configured delay, frees
 * the running slot and starts whatever became pending in the meantime, so intermediate requests
 * are replaced by the latest one.
 */
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using System;

namespace Brireria.Base.Utils.Helper;

public sealed class ActionDebouncer<P> : IDisposable
{
    /// <summary>
    /// Upper bound on how long a started action may hold the running slot without calling its
    /// continuation.
    /// </summary>
    private readonly TimeSpan _timeout = TimeSpan.FromSeconds(15);

    /// <summary>
    /// 更新时间
    /// </summary>
    private DateTime _lastExecuteTime = DateTime.UtcNow;

    public ActionDebouncer(TimeSpan delay, P p = default)
    {
        _delay = delay;
        _lastParam = p;
    }

    private readonly TimeSpan _delay;
    private Action<P, Action> _pendingAction;

    private P _pendingActionParam;
    private P _lastParam;
    private Action<P, Action> _executeAction;
    private int _executeVersion;
    private bool _disposed;

    public void Debounce(Action<P, Action> action, P p = default, bool isCheckParametersEquals = true)
    {
        if (_disposed)
        {
            NLogHelper.LogError("ActionDebouncer Disposed");
            return;
        }

        if (isCheckParametersEquals)
        {
            // A parameter equal to the last accepted one is dropped, even when nothing is running.
            // The constructor seeds this value, so with an int parameter left at its default, a
            // first Debounce(action, 0) is ignored.
            if (EqualityComparer<P>.Default.Equals(_lastParam, p))
            {
                NLogHelper.LogInfo("ActionDebouncer param sample");
                return;
            }
        }

        _lastParam = p;
        _pendingAction = action;
        _pendingActionParam = p;
        ExecuteAction();
    }

    private void ExecuteAction()
    {
        if (_executeAction != null)
        {
            //自动释放超时占用的时间
            if (DateTime.UtcNow.Subtract(_lastExecuteTime).TotalMilliseconds >= _timeout.TotalMilliseconds)
            {
                // After 15 s the slot is treated as free; this is checked only when ExecuteAction
                // is next entered.
                _executeAction = null;
            }
        }

        if (_executeAction != null || _pendingAction == null) return;

        _lastExecuteTime = DateTime.UtcNow;
        // The version lets a late continuation from a timed-out action see that a newer run owns
        // the slot, so it does not clear that run's slot.
        int version = ++_executeVersion;
        //取出内容，清空下一次请求等待请求即可
        _executeAction = _pendingAction;
        P p = _pendingActionParam;
        _pendingAction = null;

        Action continueExecuteAction = new(async void () =>
        {
            try
            {
                if (_delay.TotalMilliseconds > 0) await Task.Delay(_delay);
            }
            catch (Exception ex)
            {
                NLogHelper.LogError($"TaskDebouncer ExecuteAction", ex);
            }

            if (version == _executeVersion) _executeAction = null;

            if (_pendingAction != null)
            {
                ExecuteAction();
            }
        });

        _executeAction?.Invoke(p, continueExecuteAction);
    }

    public void Dispose()
    {
        if (_disposed) return;
        _disposed = true;
        _pendingAction = null;
        _executeAction = null;
    }

    /// <summary>
    /// 取消
    /// </summary>
    public void Clear()
    {
        _pendingAction = null;
        _executeAction = null;
    }
}
