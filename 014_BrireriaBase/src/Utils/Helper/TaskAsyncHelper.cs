/*
 * Runs work off the WPF UI thread and hands results back to the application dispatcher. RunAsync
 * and Run are thin wrappers that funnel into RunWithParam. RunWithParam throttles all callers
 * through one shared semaphore, runs the function, then posts the callback through ToUiDispatcher.
 * RunWithParamSync separately turns a callback-style API into a Task, with optional cancellation
 * through RegisterSafe.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Brireria.Base.Log;

namespace Brireria.Base.Utils.Helper;

public static class TaskAsyncHelper
{
    public delegate TResult AsyncFunctionWithParam<out TResult, in TParam>(TParam param);
    public delegate TResult AsyncFunction<out TResult>();
    /// <summary>
    /// Shared by every RunWithParam call: at most 150 functions run at once, and the rest wait
    /// asynchronously for a slot.
    /// </summary>
    private static readonly SemaphoreSlim ConcurrencySemaphore = new(150);
    public static void ToUiDispatcher(Action action, bool async = false, DispatcherPriority priority = DispatcherPriority.Normal)
    {
        // The async path queues the action and returns without waiting. The blocking path runs
        // inline when already on the dispatcher thread and otherwise waits on Invoke, which is not
        // given the priority argument.
        if (async)
        {
            Application.Current.Dispatcher.InvokeAsync(action, priority);
        }
        else if(Application.Current.Dispatcher.CheckAccess())
        {
            action();
        }
        else
        {
            Application.Current.Dispatcher.Invoke(action);
        }
    }
    
    // 简单的异步方法，不带返回值
    public static void RunAsync(Action action, Action mainCallback = null,
        CancellationTokenSource cancellationTokenSource = null)
    {
        // The wrapped action returns a dummy true, and the callback is always posted
        // asynchronously at Normal priority.
        Run<bool>(() =>
        {
            action();
            return true;
        }, 
        mainCallback == null ? null : (t => mainCallback()), true, DispatcherPriority.Normal, cancellationTokenSource);
    }
    
    // 带返回值的异步方法
    public static void Run<TResult>(AsyncFunction<TResult> asyncFunction, Action<TResult> mainCallback = null,
        bool async = false, DispatcherPriority priority = DispatcherPriority.Normal,
        CancellationTokenSource cancellationTokenSource = null)
    {
        RunWithParam<TResult, bool>(_ => asyncFunction(), true, mainCallback, async, priority, cancellationTokenSource);
    }

    // 带输入参数和返回值的异步方法
    public static void RunWithParam<TResult, TParam>(AsyncFunctionWithParam<TResult, TParam> asyncFunction, TParam param = default,
        Action<TResult> mainCallback = null, bool async = false, DispatcherPriority priority = DispatcherPriority.Normal,
        CancellationTokenSource cancellationTokenSource = null)
    {
        async Task Cx()
        {
            TResult result = default;
            
            try
            {
                await ConcurrencySemaphore.WaitAsync(cancellationTokenSource?.Token ?? CancellationToken.None);
                try
                {
                    // On the UI context the function is pushed to the thread pool. From any other
                    // context it runs on the current thread, so when a slot is free it can finish
                    // before RunWithParam returns. The token only keeps Task.Run from starting;
                    // the function itself never sees it.
                    if (SynchronizationContext.Current is DispatcherSynchronizationContext)
                    {
                        result = await Task.Run(() => asyncFunction(param), cancellationTokenSource?.Token ?? CancellationToken.None)
                            .ConfigureAwait(false);
                    }
                    else
                    {
                        NLogHelper.LogInfo("TaskAsyncHelper.RunWithParam BackgroundThread");
                        result = asyncFunction(param);
                    }
                }
                finally
                {
                    // Releasing before the callback frees the slot while the dispatcher is
                    // pending. A cancelled WaitAsync throws before this try, so no slot is
                    // released that was never taken.
                    ConcurrencySemaphore.Release();
                }

                if (mainCallback != null)
                {
                    // ConfigureAwait(false) can leave execution on a pool thread, so the callback
                    // is marshalled back here.
                    ToUiDispatcher(() => mainCallback(result), async, priority);
                }
            }
            catch (Exception ex) when (ex is not OperationCanceledException and not InvalidOperationException)
            {
                // OperationCanceledException and InvalidOperationException are not caught; they
                // end up on the discarded task and are not logged.
                NLogHelper.LogError(LogModuleType.Exception ,"TaskAsyncHelper.RunWithParam GeneralError", ex);
            }
        }
        _ = Cx();
    }
    /// <summary>
    /// 同步异步转换
    /// </summary>
    public static Task<TResult> RunWithParamSync<TResult>(
        Action<Action<TResult>> asyncFunction,CancellationToken? cancellationToken = null)
    {
        var tcs = new TaskCompletionSource<TResult>();
        var cts = new CancellationTokenSource();
        // If the token is already cancelled, Register runs this at once and the task is cancelled
        // before asyncFunction is called; asyncFunction still runs, and its later result is
        // dropped by TrySetResult.
        var registration = cancellationToken?.RegisterSafe(() =>
        {
            if (tcs.TrySetCanceled(cancellationToken.Value))
            {
                NLogHelper.LogInfo(LogModuleType.WpfHandler, "RunWithParamSync canceled by external token");
            }
            cts.Dispose();
        });
        
        try
        {
            asyncFunction(res =>
            {
                try
                {
                    // The TrySet methods let the first of result, cancellation or exception
                    // complete the task and make the later ones no-ops.
                    if (tcs.TrySetResult(res))
                    {
                        NLogHelper.LogInfo(LogModuleType.WpfHandler, $"RunWithParamSync callback received: {res}");
                    }
                }
                finally
                {
                    registration?.Dispose();
                    cts.Dispose();
                }
            });
        }
        catch (Exception ex)
        {
            // Only exceptions thrown synchronously while asyncFunction is called fault the task.
            tcs.TrySetException(ex);
            registration?.Dispose();
            cts.Dispose();
        }
        return tcs.Task;
    }
    
    // 辅助方法：安全注册取消回调，处理CTS已释放情况
    private static CancellationTokenRegistration RegisterSafe(this CancellationToken token, Action callback)
    {
        try
        {
            return token.Register(() =>
            {
                try
                {
                    callback();
                }
                catch (ObjectDisposedException)
                {
                    // 取消回调时CTS已被释放，忽略
                }
            });
        }
        catch (ObjectDisposedException)
        {
            // 注册取消回调时CTS已被释放，这里忽略掉禁用联动
            return default;
        }
    }
}
