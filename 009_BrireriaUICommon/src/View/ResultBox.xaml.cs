/*
 * Popup that shows a short message with an icon and colours matched to a result type, and hides
 * itself after a set number of seconds through a DispatcherTimer. Callers share it through the
 * lazily created Instance. ShowResult moves the work onto the application dispatcher. ShowMessage
 * then places the popup near the top of the owner or main window, sets text, icon and brushes,
 * opens it and starts the timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Brireria.Base.Utils.Helper;
using Brireria.UI.Common.Enum;

namespace Brireria.UI.Common.View;

public partial class ResultBox : UserControl
{
    #region 变量定义

    private readonly DispatcherTimer _timer;
    /// <summary>
    /// These brushes are static and shared by all instances. They are filled only in the Instance
    /// getter on the path where no instance existed yet, so brushes changed later in resources are
    /// not picked up.
    /// </summary>
    private static SolidColorBrush? SuccessBorderColor;
    private static SolidColorBrush? WarnBorderColor;
    private static SolidColorBrush? ErrorBorderColor;
    private static SolidColorBrush? SuccessBackColor;
    private static SolidColorBrush? WarnBackColor;
    private static SolidColorBrush? ErrorBackColor;

    #endregion

    #region 单例的使用

    private static readonly object InstanceLock = new();
    private static ResultBox? _instance;

    public static ResultBox Instance
    {
        get
        {
            // Fast path: once an instance exists, the getter returns it without taking the lock or
            // reloading brushes.
            if (_instance != null) return _instance;
            lock (InstanceLock)
            {
                if (_instance == null)
                {
                    _instance = new ResultBox();
                }

                // 获取成功场景
                SuccessBorderColor =
                    ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("SuccessBorderColor");
                WarnBorderColor = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("WarnBorderColor");
                ErrorBorderColor =
                    ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("ErrorBorderColor");
                SuccessBackColor =
                    ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("SuccessBackColor");
                WarnBackColor = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("WarnBackColor");
                ErrorBackColor = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("ErrorBackColor");
            }

            return _instance;
        }
    }

    public ResultBox()
    {
        InitializeComponent();

        _timer = new DispatcherTimer();
        // Each Tick closes the popup and stops the timer, so one show produces one hide.
        _timer.Tick += (s, e) => { Hide(); };
    }

    #endregion

    #region 自动隐藏

    /// <summary>
    ///     消息盒子隐藏
    /// </summary>
    private void Hide()
    {
        pop.IsOpen = false;
        _timer.Stop();
    }

    #endregion

    /// <summary>
    ///     显示结果
    /// </summary>
    /// <param name="tip">提示内容</param>
    /// <param name="result">结果类型</param>
    /// <param name="second">显示秒数</param>
    public void ShowResult(string tip, ResultType result, int second = 3, Window ownerWindow = null)
    {
        // Dispatcher.Invoke blocks the calling thread until ShowMessage has finished on the UI
        // thread.
        if (Application.Current.Dispatcher.CheckAccess()) // 如果是主线程
        {
            ShowMessage(tip, result, second, ownerWindow);
        }
        else
        {
            Application.Current.Dispatcher.Invoke(() => { ShowMessage(tip, result, second, ownerWindow); });
        }
    }

    /// <summary>
    ///     处理消息逻辑
    /// </summary>
    private void ShowMessage(string tip, ResultType result, int second, Window ownerWindow = null)
    {
        // With a null or empty tip nothing changes; an already open popup keeps its text and its
        // countdown.
        if (string.IsNullOrEmpty(tip))
        {
            return;
        }

        // 置中且为主窗口时设置设置置中偏移量
        pop.PlacementTarget = ownerWindow ?? Application.Current.MainWindow;
        if (ownerWindow == null)
        {
            pop.Placement = System.Windows.Controls.Primitives.PlacementMode.Center;
            // Center placement puts the popup's centre at the window's centre, and this offset
            // moves it up to 140 units below the top. For example, a height of 800 gives an offset
            // of 260. Without a main window, the height 1366 is used, giving 543.
            var offset = (Application.Current.MainWindow?.ActualHeight ?? 1366) / 2 - 140;
            pop.VerticalOffset = -offset;
        }
        else
        {
            pop.Placement = System.Windows.Controls.Primitives.PlacementMode.Center;
            // The same idea for an explicit owner: the popup's centre ends up 40 units below the
            // owner's top edge.
            pop.VerticalOffset = -ownerWindow.ActualHeight / 2 + 40;
        }

        // 设置提示文本
        SetText(tip);
        // 根据状态不同设置不同颜色
        switch (result)
        {
            // A ResultType outside these cases keeps whatever icon and brushes the previous
            // message set.
            case ResultType.Success:
                Image.Source =
                    ResourceDictionaryManager.GetResourceObj<ImageSource>("Common_DrawingSuccessImage");
                ResultTip.Background = SuccessBackColor;
                ResultTip.BorderBrush = SuccessBorderColor;
                break;
            case ResultType.Warning:
                Image.Source = ResourceDictionaryManager.GetResourceObj<ImageSource>("Common_DrawingWarnImage");
                ResultTip.Background = WarnBackColor;
                ResultTip.BorderBrush = WarnBorderColor;
                break;
            case ResultType.Error:
                Image.Source = ResourceDictionaryManager.GetResourceObj<ImageSource>("Common_DrawingErrorImage");
                ResultTip.Background = ErrorBackColor;
                ResultTip.BorderBrush = ErrorBorderColor;
                break;
            // Wait has its own icon but reuses the warning brushes.
            case ResultType.Wait:
                Image.Source = ResourceDictionaryManager.GetResourceObj<ImageSource>("Common_DrawingWaitImage");
                ResultTip.Background = WarnBackColor;
                ResultTip.BorderBrush = WarnBorderColor;
                break;
        }

        pop.IsOpen = true;
        // 显示结果提示的时间
        _timer.Interval = TimeSpan.FromSeconds(second);
        _timer.Start();
    }

    private void SetText(string textString)
    {
        // ShowMessage already runs on the UI thread, and Invoke from that thread runs the
        // assignment directly.
        Application.Current.Dispatcher.Invoke(() => { txtMessage.Text = textString; });
    }
}
