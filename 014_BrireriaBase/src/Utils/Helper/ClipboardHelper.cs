/*
 * Puts text on the WPF clipboard from any thread by marshalling to the application dispatcher,
 * either queued with an optional callback or blocking until done. Both entry points first reject
 * null, empty or over-long text. They then call SetTextInternal on the UI thread, which retries
 * only while the clipboard reports being busy, up to three attempts 100 ms apart. Failures are
 * logged and reported as false.
 */
using System;
using System.Threading;
using System.Windows;
using Brireria.Base.Log;

namespace Brireria.Base.Utils.Helper
{
    /// <summary>
    /// 剪贴板操作帮助类，优化了剪贴板占用问题
    /// </summary>
    public class ClipboardHelper
    {
        // 最大文本长度（1MB）
        private const int MaxTextLength = 1_000_000;

        // 最大重试次数
        private const int MaxRetries = 3;

        // 重试间隔（毫秒）
        private const int RetryDelay = 100;

        /// <summary>
        /// 异步设置剪贴板文本内容
        /// </summary>
        /// <param name="text">待写入的文本内容</param>
        /// <param name="callback">操作完成后的回调</param>
        public static void SetTextToClipboardAsync(string text, Action<bool> callback = null)
        {
            // 参数验证
            if (!ValidateText(text))
            {
                // Invalid text reports false at once, on the calling thread.
                callback?.Invoke(false);
                return;
            }

            try
            {
                // 确保在UI线程执行（WPF必须）
                System.Windows.Application.Current.Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        // The callback runs on the UI thread, after the write and its retries have
                        // finished.
                        bool success = SetTextInternal(text);
                        callback?.Invoke(success);
                    }));
            }
            catch (Exception ex)
            {
                // This catch only sees failures while queuing; an exception thrown later inside
                // the queued delegate is not caught here.
                HandleClipboardException(ex);
                callback?.Invoke(false);
            }
        }

        /// <summary>
        /// 同步设置剪贴板文本内容
        /// </summary>
        /// <param name="text">待写入的文本内容</param>
        /// <returns>操作是否成功</returns>
        public static bool SetTextToClipboard(string text)
        {
            // 参数验证
            if (!ValidateText(text))
            {
                return false;
            }

            try
            {
                // 确保在UI线程执行
                return System.Windows.Application.Current.Dispatcher.Invoke(() => { return SetTextInternal(text); });
            }
            catch (Exception ex)
            {
                HandleClipboardException(ex);
                return false;
            }
        }

        /// <summary>
        /// 验证文本内容是否有效
        /// </summary>
        private static bool ValidateText(string text)
        {
            // 检查是否为空
            if (string.IsNullOrEmpty(text))
            {
                NLogHelper.LogDebug("剪贴板内容为空，跳过操作。");
                return false;
            }

            // 检查文本长度
            if (text.Length > MaxTextLength)
            {
                // The limit counts UTF-16 characters, so text of 1,000,001 characters fails.
                NLogHelper.LogError($"剪贴板内容过长: {text.Length} 字符，超出限制。");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 内部剪贴板设置逻辑（带重试机制）
        /// </summary>
        private static bool SetTextInternal(string text)
        {
            // 重试机制，应对剪贴板被其他程序占用的情况
            for (int i = 0; i < MaxRetries; i++)
            {
                try
                {
                    // Only the busy-clipboard HRESULT in the filter below triggers a retry; any
                    // other exception leaves the loop and reaches the caller's catch.
                    Clipboard.SetText(text);
                    return true; // 操作成功
                }
                catch (Exception ex) when (ex.HResult == unchecked((int)0x800401D0))
                {
                    // COMException（剪贴板被占用）
                    if (i == MaxRetries - 1)
                    {
                        // 最后一次重试失败
                        NLogHelper.LogError($"剪贴板操作失败，已重试{MaxRetries}次。", ex);
                        // On the third busy result no sleep happens, so attempts run at roughly 0,
                        // 100 and 200 ms.
                        return false;
                    }

                    NLogHelper.LogDebug($"剪贴板被占用，第{i + 1}次重试...");
                    // This sleep blocks the UI thread, since the method runs through the
                    // dispatcher.
                    Thread.Sleep(RetryDelay);
                }
            }

            // Reached only if MaxRetries were 0; with 3, every pass either returns or sleeps.
            return false;
        }

        /// <summary>
        /// 处理剪贴板异常
        /// </summary>
        private static void HandleClipboardException(Exception ex)
        {
            NLogHelper.LogError("剪贴板操作失败。", ex);
        }
    }
}
