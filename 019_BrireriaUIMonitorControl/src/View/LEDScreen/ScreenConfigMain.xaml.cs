/*
 * Code-behind for the screen layout editor. On Loaded it takes the main view model from the parent
 * page's LEDScreenConfigViewMode and gives it the canvas, ruler panels, scale transform and mouse
 * handlers. It also hooks the window's message loop to catch left-button releases anywhere in the
 * window. Zoom in, zoom out, fit ("extend") and 1:1 all write the same ScaleTransform, clamp it to
 * 0.25 to 4 where they compute a scale, update the percentage text, and call SetScale to resize
 * the ruler headers. The ruler scroll viewers follow the main scroll viewer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using Config;
using Brireria.UI.MonitorControl.ViewModel.LEDScreen;

namespace Brireria.UI.MonitorControl.View.LEDScreen;

/// <summary>
/// ScreenConfigMain.xaml 的交互逻辑
/// </summary>
public partial class ScreenConfigMain : UserControl
{
    /// <summary>
    /// Assigned in the Loaded handler from the parent view model's MainViewMode; the mouse, undo
    /// and blank handlers dereference it directly.
    /// </summary>
    public ScreenConfigMainViewMode VM { get; set; }

    // 最小缩放比例
    private const double MinScale = 0.25;

    // 最大缩放比例
    private const double MaxScale = 4;

    // 缩放因子
    private const double ZoomFactor = 1.1; // 每次缩放10%
    // 默认画布边距
    private const int defaultWidth = 26;

    public ScreenConfigMain()
    {
        InitializeComponent();
    }

    // 控件加载
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        // A hook on the hosting window's HwndSource sees raw window messages, so a left-button
        // release is caught even where mainScroll_MouseUp would not fire.
        _hwndSource = PresentationSource.FromVisual(this) as HwndSource;
        _hwndSource?.AddHook(WndProc);

        // When the DataContext is not the page view model, VM stays unassigned and nothing is
        // wired.
        var vm = DataContext as LEDScreenConfigViewMode;
        if (vm == null)
        {
            return;
        }
        VM = vm.MainViewMode;
        // 将界面控件关联到LED屏幕视图模型
        VM.StackLeft = leftStackPanel;
        VM.StackTop = topStackPanel;
        VM.CurCanvas = screenCanvas;
        // Remove-then-add keeps a single subscription if Loaded fires more than once.
        VM.CurCanvas.MouseMove -= VM.Canvas_MouseMove;
        VM.CurCanvas.MouseMove += VM.Canvas_MouseMove;
        VM.CurCanvas.MouseLeave -= VM.Canvas_MouseLeave;
        VM.CurCanvas.MouseLeave += VM.Canvas_MouseLeave;
        // The position cache is built over screenCanvas and refreshed on every canvas size change
        // through CurCanvas_SizeChanged.
        VM.PositionCache = new ControlPositionCache(screenCanvas);
        VM.CurCanvas.SizeChanged -= CurCanvas_SizeChanged;
        VM.CurCanvas.SizeChanged += CurCanvas_SizeChanged;
        VM.MainScaleTransform = scaleTransform;
        // After a row or column change, the view fits the canvas with the zoom capped at 100% and
        // resizes the rulers.
        VM.ColRowChangedAction = (val) =>
        {
            Extend(val, true);
            SetScale();
        };
    }

    private void CurCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Cached control positions go stale when the canvas resizes, so all of them are
        // recomputed.
        VM.PositionCache.UpdateAllPositions();
    }

    // 控件卸载
    private void UserControl_Unloaded(object sender, RoutedEventArgs e)
    {
        if (_hwndSource != null)
        {
            // Removing the hook stops window messages from reaching this control after it unloads.
            _hwndSource.RemoveHook(WndProc);
        }
    }

    // 滚动时联动
    private void mainScroll_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        // The top ruler follows horizontal scrolling and the left ruler follows vertical
        // scrolling, so the labels stay aligned with the canvas.
        topScroll.ScrollToHorizontalOffset(e.HorizontalOffset);
        leftScroll.ScrollToVerticalOffset(e.VerticalOffset);
    }

    // 禁止滚动
    private void leftScroll_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // Swallowing the wheel on the left ruler means it moves only with the main scroll viewer.
        e.Handled = true;
    }

    // 鼠标按下
    private void mainScroll_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // IsMouseDown is cleared either by mainScroll_MouseUp or by the window hook on any
        // left-button release.
        VM.IsMouseDown = true;
    }

    // 鼠标离开
    private void mainScroll_MouseLeave(object sender, MouseEventArgs e)
    {

    }

    // 鼠标抬起
    private void mainScroll_MouseUp(object sender, MouseButtonEventArgs e)
    {
        VM.IsMouseDown = false;
    }

    private HwndSource _hwndSource;
    /// <summary>
    /// Win32 message id for a left mouse button release.
    /// </summary>
    private const int WM_LBUTTONUP = 0x0202;
    private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        // On each left-button release in the window, the view model finishes the drag-related undo
        // step and clears the pressed flag. Port load is recalculated only when screen
        // configuration is supported. handled is left false, so WPF still processes the message
        // normally.
        if (msg == WM_LBUTTONUP)
        {
            // 处理鼠标左键抬起
            VM.UndoMouseUp();
            VM.IsMouseDown = false;
            if (VM.IsSupportScreenConfig)
            {
                VM.SetPortLoadPercent();
            }
        }
        return IntPtr.Zero;
    }

    // 放大
    private void ZoomInButton_Click(object sender, RoutedEventArgs e)
    {
        // Each step multiplies by 1.1 and rounds to two decimals before clamping, e.g. 1.0 becomes
        // 1.1, then 1.21, then 1.331 rounds to 1.33 and the text shows 133%.
        scaleTransform.ScaleX *= ZoomFactor;
        scaleTransform.ScaleY *= ZoomFactor;
        scaleTransform.ScaleX = Math.Round(scaleTransform.ScaleX, 2);
        scaleTransform.ScaleY = Math.Round(scaleTransform.ScaleY, 2);
        if (scaleTransform.ScaleX < MinScale)
        {
            scaleTransform.ScaleX = MinScale;
            scaleTransform.ScaleY = MinScale;
        }
        if (scaleTransform.ScaleX > MaxScale)
        {
            scaleTransform.ScaleX = MaxScale;
            scaleTransform.ScaleY = MaxScale;
        }
        perTxt.Text = $"{Math.Round((scaleTransform.ScaleX * 100), 2)}%";
        SetScale();
    }

    // 缩小
    private void ZoomOutButton_Click(object sender, RoutedEventArgs e)
    {
        // Dividing is rounded the same way, e.g. 1.0 becomes 0.91. From 0.26 the result 0.236
        // rounds to 0.24 and is then raised to the 0.25 minimum.
        scaleTransform.ScaleX /= ZoomFactor;
        scaleTransform.ScaleY /= ZoomFactor;
        scaleTransform.ScaleX = Math.Round(scaleTransform.ScaleX, 2);
        scaleTransform.ScaleY = Math.Round(scaleTransform.ScaleY, 2);
        if (scaleTransform.ScaleX < MinScale)
        {
            scaleTransform.ScaleX = MinScale;
            scaleTransform.ScaleY = MinScale;
        }
        if (scaleTransform.ScaleX > MaxScale)
        {
            scaleTransform.ScaleX = MaxScale;
            scaleTransform.ScaleY = MaxScale;
        }
        perTxt.Text = $"{Math.Round((scaleTransform.ScaleX * 100), 2)}%";
        SetScale();
    }

    // 1:1
    private void One2OneBtn_Click(object sender, RoutedEventArgs e)
    {
        // A fixed 1:1 scale needs no clamping; the rulers are resized before the text is updated.
        scaleTransform.ScaleX = 1;
        scaleTransform.ScaleY = 1;
        SetScale();
        perTxt.Text = $"100%";
    }

    // 设置标尺尺寸
    private void SetScale()
    {
        // 设置左侧编号画布
        foreach (var item in leftStackPanel.Children)
        {
            if (item is LeftHeadControl con)
            {
                // Headers have a base size of 80 units scaled by the zoom; both loops use ScaleY,
                // which every setter here keeps equal to ScaleX.
                con.Height = 80 * scaleTransform.ScaleY;
            }
        }
        // 设置顶部编号画布
        foreach (var item in topStackPanel.Children)
        {
            if (item is TopHeadControl con)
            {
                con.Width = 80 * scaleTransform.ScaleY;
            }
        }
    }

    // 延伸
    private void ExtendButton_Click(object sender, RoutedEventArgs e)
    {
        // Called with the defaults this is a plain fit, with no upper limit and no cap at 1.
        Extend();
    }

    // 延伸最大化
    private void Extend(double val = 0, bool isRowChanged = false)
    {
        // Available space is the grid minus fixed margins. For example, a 1000 x 700 grid with a
        // 1974 x 1000 canvas gives scaleX = 992 / 2000 = 0.496 and scaleY = 652 / 1026 ≈ 0.635, so
        // 0.496 is used.
        int scrollWidth = (int)mainGrid.ActualWidth - 8;
        int scrollHigh = (int)mainGrid.ActualHeight - 40 - 8;
        double scaleX = scrollWidth / (double)(VM.CanvasWidth + defaultWidth);
        double scaleY = scrollHigh / (double)(VM.CanvasHeight + defaultWidth);
        double scale = scaleX > scaleY ? scaleY : scaleX; // 取较小的缩放比例以保持比例
        scale = Math.Round(scale, 3);
        scaleTransform.ScaleX = scale;
        scaleTransform.ScaleY = scale;
        // 限制缩放范围
        if (scaleTransform.ScaleX < MinScale)
        {
            scaleTransform.ScaleX = MinScale;
            scaleTransform.ScaleY = MinScale;
        }
        if (scaleTransform.ScaleX > MaxScale)
        {
            scaleTransform.ScaleX = MaxScale;
            scaleTransform.ScaleY = MaxScale;
        }
        // A nonzero val acts as an upper limit: it replaces the fitted scale only when the fitted
        // scale is larger, and it is applied after the 0.25 to 4 clamp.
        if (Math.Abs(val) > 1e-9 && scaleTransform.ScaleX - val > 1e-9)
        {
            scaleTransform.ScaleX = val;
            scaleTransform.ScaleY = val;
        }
        if (isRowChanged && scaleTransform.ScaleX > 1)
        {
            // 调整行列时，不可比1大
            scaleTransform.ScaleX = 1;
            scaleTransform.ScaleY = 1;
        }
        // The percentage text is rounded to two decimals, so a scale of 0.496 shows as 49.6%.
        perTxt.Text = $"{Math.Round((scaleTransform.ScaleX * 100), 2)}%";
        SetScale();
    }

    /// <summary>
    /// 撤回
    /// </summary>
    private void Undo_Click(object sender, RoutedEventArgs e)
    {
        VM.Undo();
    }

    /// <summary>
    /// 恢复
    /// </summary>
    private void Redo_Click(object sender, RoutedEventArgs e)
    {
        VM.Redo();
    }

    private void CheckBox_Checked(object sender, RoutedEventArgs e)
    {
        // Keyboard focus moves from the check box to the canvas before blank mode is turned on.
        screenCanvas.Focus();
        VM.SetBlank(true);
    }

    private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
        // Focus moves to the canvas the same way before blank mode is turned off.
        screenCanvas.Focus();
        VM.SetBlank(false);
    }

    // 界面空白
    private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // This flips IsBlank directly rather than going through SetBlank.
        VM.IsBlank = !VM.IsBlank;
    }


    // 打开或关闭重置确认弹窗
    private void resetBtn_Click(object sender, RoutedEventArgs e)
    {
        // 查找 Popup 控件
        Popup popup = this.FindName("mediunpopup") as Popup;

        // FindName returns null when no element with that name is in the namescope, in which case
        // the click does nothing.
        if (popup != null)
        {
            // 切换弹窗状态
            popup.IsOpen = !popup.IsOpen;
        }
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        // 查找 Popup 控件
        Popup popup = this.FindName("mediunpopup") as Popup;
        // Closes the same named popup that resetBtn_Click toggles.
        if (popup != null)
        {
            // 关闭弹窗
            popup.IsOpen = false;
        }
    }
}
