/*
 * Implements the code-behind for the application's borderless main window: its own minimize,
 * close, maximize/restore and edge-resize controls, plus screen fitting and restoring from the
 * taskbar. Maximizing is emulated by sizing the window to the monitor's work area. The bounds
 * saved before that are restored later, and the visibility of btnmax and btnReset records which of
 * the two states the window is in. On load, the window is shrunk to fit small or highly scaled
 * screens, then the main router and the view model are initialized, and both are torn down again
 * on unload. A native message hook installed once the window handle exists catches restore,
 * activation and font-change messages, so the window can be brought back to the front and
 * installed fonts refreshed.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Base.MessageCenter;
using Brireria.Base.Log;
using Brireria.Base.TrackingPoint;
using Brireria.Base.TrackingPoint.Helper;
using Brireria.Base.TrackingPoint.Models.Enums;
using Brireria.Base.Utils.Helper;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.Component.Buttons;
using Brireria.UI.Common.Component.Menus;
using Brireria.UI.Common.Component.Windows;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Device.ViewModel;
using Brireria.UI.Program;

namespace Main
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : FocusWindow
    {

        /// <summary>
        /// Native user32 imports. Together, ReleaseCapture and SendMessage hand an edge drag over
        /// to the system's own resize loop in DragResize.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool ReleaseCapture();
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// 获取窗口信息
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="pwi"></param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        private static extern bool GetWindowInfo(IntPtr hwnd, ref WINDOWINFO pwi);

        /// <summary>
        /// The client and window rectangles come back in screen pixels. GetTitleBarHeight subtracts
        /// one height from the other.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool GetClientRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out Point lpPoint);

        /// <summary>
        /// 获取窗口句柄
        /// </summary>
        /// <param name="lpClassName"></param>
        /// <param name="lpWindowName"></param>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Mirrors the Win32 RECT layout of four ints, so it can be filled directly by
        /// GetWindowRect, GetClientRect and GetWindowInfo. Width and Height are derived from the
        /// edges and are not stored.
        /// </summary>
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            public int Width => Right - Left;
            public int Height => Bottom - Top;
        }
        public struct Point
        {
            public int X;
            public int Y;
        }

        /// <summary>
        /// Sequential mirror of the Win32 WINDOWINFO structure. cbSize must hold the struct's
        /// marshalled size before GetWindowInfo is called, as MaximizeToWorkingArea does.
        /// </summary>
        public struct WINDOWINFO
        {
            public uint cbSize;
            public RECT rcWindow;
            public RECT rcClient;
            public uint dwStyle;
            public uint dwExStyle;
            public uint dwWindowStatus;
            public uint cxWindowBorders;
            public uint cyWindowBorders;
            public Int16 atomWindowType;
            public Int16 wCreatorVersion;
        }


        // 记录窗口处理前的状态
        private double _lastMinimumWidth = 1366;
        /// <summary>
        /// Together with the width above, these hold the window's bounds from just before the
        /// emulated maximize. The 1366x768 at (100,100) defaults are what a restore uses if it runs
        /// before any maximize has saved real values.
        /// </summary>
        private double _lastMinimumHeight = 768;
        private double _lastMinimumLeft = 100;
        private double _lastMinimumTop = 100;

        /// <summary>
        /// The same instance is set as DataContext. Handlers below re-read DataContext with a type
        /// check instead of using this field.
        /// </summary>
        private readonly MainWindowViewModel _viewModel;

        public MainWindow()
        {
            InitializeComponent();
            _viewModel = new MainWindowViewModel();
            DataContext = _viewModel;
        }

        private void BtnMin_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing stops here when the user declines the upgrade warning. Only after that check
            // are the processes sharing this process's name handed to ProcessHelper, and then the
            // window closes.
            if (!CheckCanClose()) return;
            ProcessHelper.KillAllProcess(Process.GetCurrentProcess().ProcessName, true);
            Close();
        }

        /// <summary>
        /// Returns true at once when no device is upgrading. Otherwise it shows a modal notice
        /// whose confirm and cancel callbacks set the captured flag. ShowDialog blocks, so the flag
        /// is final by the time it is returned. If neither callback runs, or the dialog has no
        /// DialogBoxViewModel, the result stays false.
        /// </summary>
        private bool CheckCanClose()
        {
            if (!Brireria.Bll.Device.Maintenance.UpgradeService.Instance.HasUpgradingDevices) return true;
            var canClose = false;
            var dialogWindow = new DialogWindow(true);
            var viewModel = dialogWindow.DataContext as DialogBoxViewModel;
            if (viewModel != null)
            {
                viewModel.SetDialogType(DialogType.Notice, "");
                viewModel.TipsVisibility = Visibility.Visible;
                viewModel.ContentTip = ResourceDictionaryManager.GetResource("MainWindow_CloseConfirmTip");
                viewModel.Content = ResourceDictionaryManager.GetResource("MainWindow_CloseConfirmTitle");
                viewModel.ConfirmCallback = () => { canClose = true; };
                viewModel.CancelCallback = () => { canClose = false; };
                dialogWindow.ShowDialog();
            }
            return canClose;
        }

        /// <summary>
        /// Toggles between the emulated maximized state and the normal state. A visible btnmax
        /// means the window is currently normal: its bounds are saved and it is stretched to the
        /// work area. Otherwise the saved bounds are put back. The buttons are swapped in both
        /// branches, because DragResize reads btnmax to tell the states apart.
        /// </summary>
        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            if (this.btnmax.Visibility != Visibility.Visible)
            {
                this.btnmax.Visibility = Visibility.Visible;
                this.btnReset.Visibility = Visibility.Collapsed;
                // WindowState is set to Normal before the saved bounds are applied, so
                // Left/Top/Width/Height are not overridden by a system maximized state.
                this.WindowState = System.Windows.WindowState.Normal;
                this.Left = _lastMinimumLeft;
                this.Top = _lastMinimumTop;
                this.Width = _lastMinimumWidth;
                this.Height = _lastMinimumHeight;
            }
            else
            {
                _lastMinimumWidth = this.Width;
                _lastMinimumHeight = this.Height;
                _lastMinimumLeft = this.Left;
                _lastMinimumTop = this.Top;
                MaximizeToWorkingArea();
                this.btnmax.Visibility = Visibility.Collapsed;
                this.btnReset.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 顶层窗口移动 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is valid only while the left button is down. The check keeps right or
            // middle presses on the title area from calling it.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove(); //移动窗体
            }
        }

        /// <summary>
        /// Disabling the toolbar and close button together keeps the user from starting another
        /// action or closing the window while disabled.
        /// </summary>
        public void UpdateEnabledByUpgradeState(bool isEnabled)
        {
            toolBar.IsEnabled = isEnabled;
            closebtn.IsEnabled = isEnabled;
        }


        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Minimizing this window pulls every other visible application window down with it.
            // Restoring does not bring them back here.
            Brireria.Base.Log.NLogHelper.LogDebug(LogModuleType.UI, $"窗口状态改变:{GetHashCode()}=>{WindowState}");
            //当窗口状态改变时,回调
            if (WindowState == WindowState.Minimized)
            {
                MinimizeAllWindows();
            }
        }

        private void MinimizeAllWindows()
        {
            // Skips this window itself, windows already minimized and hidden windows, so only
            // visible, non-minimized ones are changed.
            foreach (Window window in Application.Current.Windows)
            {
                // 排除当前窗口
                if (window != this && window.WindowState != WindowState.Minimized && window.IsVisible)
                {
                    Brireria.Base.Log.NLogHelper.LogDebug(LogModuleType.UI, $"窗口状态改变 MinimizeAllWindows:{window.GetHashCode()}=>{window.WindowState}=>Minimized");
                    window.WindowState = WindowState.Minimized;
                }
            }
        }
        /// <summary>
        /// 动态改变窗口拖动大小的鼠标样式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // Chooses the resize cursor from a 5 DIP band along each edge. The corners are tested
            // first, so they win over the straight edges. Example: in an 800-wide window, a point
            // at (797, 3) meets the top-right test and gets SizeNESW, while (400, 3) falls through
            // to the top/bottom band and gets SizeNS.
            System.Windows.Point position = e.GetPosition(this);
            if (position.X <= 5 && position.Y <= 5) //左上角
            {
                Cursor = System.Windows.Input.Cursors.SizeNWSE;
            }
            else if (position.X >= (this.ActualWidth - 5) && position.Y <= 5) //右上角
            {
                Cursor = System.Windows.Input.Cursors.SizeNESW;
            }
            else if (position.X <= 5 && position.Y >= (this.ActualHeight - 5)) //左下角
            {
                Cursor = System.Windows.Input.Cursors.SizeNESW;
            }
            else if (position.X >= (this.ActualWidth - 5)
                && position.Y >= (this.ActualHeight - 5)) //右下角
            {
                Cursor = System.Windows.Input.Cursors.SizeNWSE;
            }
            else if (position.X <= 5 || position.X >= (this.ActualWidth - 5)) //左右边框
            {
                Cursor = System.Windows.Input.Cursors.SizeWE;
            }
            else if (position.Y <= 5 || position.Y >= (this.ActualHeight - 5)) //上下边框
            {
                Cursor = System.Windows.Input.Cursors.SizeNS;
            }
            else
            {
                Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }


        /// <summary>
        /// Starts a system-driven resize from the given edge. It does nothing while the emulated
        /// maximize is active (btnmax hidden) or while the window is really maximized, so a
        /// sized-to-screen window cannot be dragged out of shape.
        /// </summary>
        private void DragResize(WindowResizeDirection direction)
        {
            if (btnmax.Visibility != Visibility.Visible)
            {

                return;
            }

            if (this.WindowState != WindowState.Maximized)
            {

                IntPtr lMsg = new WindowInteropHelper(this).Handle;
                // Mouse capture is released first, because WPF holds it from the button press and
                // the system resize loop needs the mouse.
                ReleaseCapture();
                // 61440 is 0xF000, the SC_SIZE system command. The direction's integer value is
                // added to it to choose the edge, and the window then resizes as if its native
                // border had been dragged.
                SendMessage(lMsg, WM_SYSCOMMAND, (61440 + ((int)direction)), IntPtr.Zero);
            }
        }

        /// <summary>
        /// Each border handler below reacts only to the left button and maps its border element to
        /// one WindowResizeDirection value.
        /// </summary>
        private void Border_MouseTopButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragResize(WindowResizeDirection.Top);
            }
        }

        private void Border_MouseBottomButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragResize(WindowResizeDirection.Bottom);
            }
        }

        private void Border_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragResize(WindowResizeDirection.Right);
            }
        }

        private void Border_MouseLeftTopButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragResize(WindowResizeDirection.TopLeft);
            }
        }

        private void Border_MouseRightTopButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragResize(WindowResizeDirection.TopRight);
            }
        }

        private void Border_MouseLeftBottomButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragResize(WindowResizeDirection.BottomLeft);
            }
        }

        private void Border_MouseRightBottomButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragResize(WindowResizeDirection.BottomRight);
            }
        }
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragResize(WindowResizeDirection.Left);
            }
        }


        /// <summary>
        /// 将窗口最大化到屏幕工作区（考虑缩放和任务栏）
        /// </summary>
        public void MaximizeToWorkingArea()
        {
            // Emulates maximize by sizing the window to the work area of the monitor it is on,
            // which leaves the taskbar uncovered. The work area is in physical pixels, so every
            // value is divided by the DPI scale to get WPF units.
            var window = Window.GetWindow(this);
            // 获取窗口所在的屏幕 
            // 使用WindowInteropHelper获取窗口句柄并获取当前屏幕
            var helper = new WindowInteropHelper(window);
            IntPtr hwnd = helper.Handle;
            // Screen.FromHandle picks the monitor holding the largest part of the window, so on
            // multi-monitor setups the window fills the monitor it is mostly on.
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(hwnd);
            // 屏幕坐标（物理像素）
            var workingArea = screen.WorkingArea;

            // 获取窗口的 DPI 缩放比例
            var source = PresentationSource.FromVisual(window);
            // 96 DPI means a scale of 1. It stays in effect if the window has no composition
            // target yet, and the work area is then used unscaled.
            double dpiX = 96, dpiY = 96; // 默认 DPI

            if (source?.CompositionTarget != null)
            {
                dpiX = 96.0 * source.CompositionTarget.TransformToDevice.M11; // 水平缩放
                dpiY = 96.0 * source.CompositionTarget.TransformToDevice.M22; // 垂直缩放
            }

            // Worked example at 150% scaling: M11 = 1.5 gives dpiX = 144, so the divisor is 1.5. A
            // 1920x1040 work area with zero side borders gives Width = 1920 / 1.5 = 1280, and
            // Height is (1040 - cyWindowBorders - title-bar height) / 1.5.
            WINDOWINFO pwi;
            pwi = new WINDOWINFO();
            pwi.cbSize = (uint)Marshal.SizeOf(typeof(WINDOWINFO));
            GetWindowInfo(hwnd, ref pwi);
            // 计算左右边框总宽度
            var borderHorizontal = (int)pwi.cxWindowBorders * 2; // 左右各一个边框

            // 计算上下边框总高度
            int borderVertical = (int)pwi.cyWindowBorders + GetTitleBarHeight(hwnd);

            // 计算工作区的宽度和高度（物理像素）
            window.Left = workingArea.Left / (dpiX / 96.0);
            window.Top = workingArea.Top / (dpiY / 96.0);
            // 设置窗口宽度和高度（调整为实际大小）
            //窗口边框宽度
            window.Width = Math.Max(100, (workingArea.Width - borderHorizontal) / (dpiX / 96.0));
            // The non-client sizes are subtracted before scaling, because they are also in
            // physical pixels. Math.Max keeps both dimensions at 100 or more even if the
            // subtraction leaves little or nothing.
            window.Height = Math.Max(100, (workingArea.Height - borderVertical) / (dpiY / 96.0));
        }


        /// <summary>
        /// 获取窗口标题栏高度
        /// </summary>
        /// <param name="hwnd"></param>
        /// <returns></returns>
        private int GetTitleBarHeight(IntPtr hwnd)
        {
            // Returns the whole vertical non-client height, meaning the window rectangle height
            // minus the client rectangle height, which includes any top and bottom frame as well
            // as a caption. The API return values are not checked.
            RECT ClientRect;
            GetClientRect(hwnd, out ClientRect);
            RECT WindowRect;
            GetWindowRect(hwnd, out WindowRect);
            return WindowRect.Height - ClientRect.Height;
        }

        /// <summary>
        /// 设置窗口最大化到当前工作区域（考虑缩放）
        /// </summary>
        private void MaximizeToWorkingAreaSafe()
        {
            // Fits the window inside the current monitor's work area with a margin and centres it
            // there. It also raises MinWidth and MinHeight to the fitted size, so the user cannot
            // shrink it below that afterwards. Any exception is logged, and the window keeps
            // whatever bounds it had reached.
            try
            {
                // 使用WindowInteropHelper获取窗口句柄并获取当前屏幕 
                WindowInteropHelper helper = new WindowInteropHelper(this);
                System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(helper.Handle);
                // 获取工作区（设备无关坐标）
                System.Drawing.Rectangle workingArea = screen.WorkingArea;

                // 获取真实的DPI缩放比例（兼容.NET 8）
                PresentationSource source = PresentationSource.FromVisual(this);
                double dpiX = 96, dpiY = 96;

                if (source?.CompositionTarget != null)
                {
                    dpiX = 96.0 * source.CompositionTarget.TransformToDevice.M11; // 水平缩放
                    dpiY = 96.0 * source.CompositionTarget.TransformToDevice.M22; // 垂直缩放
                }

                // 计算工作区尺寸（考虑DPI缩放）
                double scaledWidth = workingArea.Width / (dpiX / 96.0);
                // Each dimension uses its own axis scale. Left and top are scaled too, so the
                // result is in the same WPF units as Left/Top.
                double scaledHeight = workingArea.Height / (dpiY / 96.0);
                double scaledLeft = workingArea.Left / (dpiX / 96.0);
                double scaledTop = workingArea.Top / (dpiY / 96.0);

                // 设置小幅余量以避免遮挡
                double maxWidth = Math.Min(scaledWidth * 0.98, scaledWidth - 30);
                // The smaller of a 2% margin and a 30 DIP margin is used. Example: a 1280-wide
                // area gives min(1254.4, 1250) = 1250. A 693.33-high area gives min(679.47,
                // 663.33) = 663.33.
                double maxHeight = Math.Min(scaledHeight * 0.98, scaledHeight - 30);

                // 设置安全的最小尺寸
                double targetWidth = Math.Max(800, maxWidth);
                // Floors of 800x600. On a work area narrower than 800 or lower than 600, the
                // target is larger than the area.
                double targetHeight = Math.Max(600, maxHeight);

                // 设置位置
                double offsetX = (scaledWidth - targetWidth) / 2;
                // Half the leftover space on each side centres the window. With the numbers above,
                // both offsets are 15. When the target exceeds the area, the offset turns negative
                // and the window overhangs both edges equally.
                double offsetY = (scaledHeight - targetHeight) / 2;

                this.Left = scaledLeft + offsetX;
                this.Top = scaledTop + offsetY;
                // The minimums are set before Width and Height. Both get the same values, so the
                // assignment that follows is not clamped upward.
                this.MinWidth = targetWidth;
                this.MinHeight = targetHeight;

                // 设置窗口尺寸
                this.Width = targetWidth;
                this.Height = targetHeight;
            }
            catch (Exception ex)
            {
                NLogHelper.LogError(LogModuleType.UI, "MaximizeToWorkingAreaSafe 异常", ex);
            }
        }
        #region MainWindow 子控件操作
        /// <summary>
        /// 主界面帮助菜单按下事件（触发帮助操作）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UIElement_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A preview handler, so the help action fires on any press inside the help menu
            // element before its children handle the press.
            if (this.DataContext is MainWindowViewModel viewModel)
            {
                viewModel.OnHelpAction();
            }
        }

        /// <summary>
        /// 主界面帮助菜单“关于ViPlex”点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TopMenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            // Records the About-us tracking point before the dialog opens. The property builder is
            // passed as a lambda, so building the properties is left to the tracking manager.
            TrackingPointManager.Instance.TryTrackSettings(SettingsOperationType.AboutUs,
                 () => TrackingPointBuilder.BuildAboutUsProperties());
            var aboutWindow = new AboutWindowNew();
            aboutWindow.ShowDialog();
        }

        private void MainWindow_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Every mouse press anywhere in the window tunnels through here first and publishes
            // the "CloseCanvasRightMenu" message with no payload. Any subscriber showing a canvas
            // context menu can then dismiss it.
            MessageCenter.Instance.Publish(this, new MessageEventArgs("CloseCanvasRightMenu", null));
        }

        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // A double click on the title area toggles emulated maximize/restore through the same
            // path as the button.
            if (e.ClickCount == 2)
            {
                BtnReset_Click(sender, e);
            }
        }
        #endregion

        private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The window is fitted to the screen before the router and view model are started. The
            // main router is bound to frameMainPage before viewModel.OnLoaded, so navigation is
            // ready when the view model starts.
            AdjustWindowSizeToScreen();

            // Initialize the main content Frame with the router service
            RouterManager.Instance.InitMainRouter(frameMainPage);

            if (this.DataContext is MainWindowViewModel viewModel)
            {
                viewModel.OnLoaded();
            }
        }

        /// <summary>
        /// 适配屏幕大小
        /// </summary>
        private void AdjustWindowSizeToScreen()
        {
            // Shrinks the window only when the monitor is narrower than 1366 DIPs after scaling.
            // Example: 1920 physical pixels at 150% is 1280 DIPs, so MaximizeToWorkingAreaSafe
            // runs, while at 100% it is 1920 DIPs and nothing changes. Only the width is tested.
            try
            {
                // 获取当前窗口句柄并获取当前屏幕 
                var windowInteropHelper = new WindowInteropHelper(this);
                var screenHandle = windowInteropHelper.Handle;
                // Without a handle the monitor cannot be found. The method requeues itself at
                // Loaded priority and returns, and it keeps retrying each time it finds no handle.
                if (screenHandle == IntPtr.Zero)
                {
                    // 如果窗口句柄不存在，延迟执行
                    this.Dispatcher.BeginInvoke(new Action(AdjustWindowSizeToScreen),
                        System.Windows.Threading.DispatcherPriority.Loaded);
                    return;
                }
                System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(screenHandle);
                // 获取工作区（设备无关坐标）
                Rectangle workingArea = screen.WorkingArea;


                // 获取真实的DPI缩放比例（兼容.NET 8）
                PresentationSource source = PresentationSource.FromVisual(this);
                double dpiX = 96;

                if (source?.CompositionTarget != null)
                {
                    dpiX = 96.0 * source.CompositionTarget.TransformToDevice.M11; // 水平缩放
                }
                // 计算工作区尺寸（考虑DPI缩放）
                double scaledWidth = workingArea.Width / (dpiX / 96.0);

                //计算1360*768分辨率下的尺寸
                if (scaledWidth < 1366)
                {
                    // Exceptions from the screen lookup or the resize are caught below and logged,
                    // so loading continues with the window's existing size.
                    MaximizeToWorkingAreaSafe();
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError(LogModuleType.UI, "AdjustWindowSizeToScreen 异常", ex);
            }
        }

        private void MainWindow_OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Teardown runs in the reverse order of MainWindow_OnLoaded: the router is released
            // before the view model unloads.
            RouterManager.Instance.ResetMainRouter();

            if (this.DataContext is MainWindowViewModel viewModel)
            {
                viewModel.OnUnLoad();
            }
        }


        #region 窗口系统消息处理

        // Windows系统消息常量
        private const int WM_SYSCOMMAND = 0x0112;
        /// <summary>
        /// Standard Win32 message and system-command values read by WndProc. SC_RESTORE and
        /// SC_MINIMIZE are compared after the low four bits of wParam are masked off.
        /// </summary>
        private const int WM_ACTIVATE = 0x0006;
        private const int WM_NCACTIVATE = 0x0086;
        private const int SC_RESTORE = 0xF120;
        private const int SC_MINIMIZE = 0xF020;
        private const int WM_FONTCHANGE = 0x001D; // 字体更改消息

        /// <summary>
        /// 重写窗口源初始化事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // The HwndSource exists from this point on, so this is the earliest place the message
            // hook can be attached. PresentationSource.FromVisual returns the HwndSource for a
            // top-level Window, and the null-conditional call skips hooking if it does not.
            base.OnSourceInitialized(e);

            // 获取窗口句柄并添加消息钩子
            var window = PresentationSource.FromVisual(this) as HwndSource;
            window?.AddHook(WndProc);
        }

        // 用于跟踪激活事件的防抖状态
        private bool _isHandlingActivation = false;

         /// <summary>
        /// Windows消息处理函数
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // The hook only watches messages and never marks any of them handled, so WPF and
            // Windows still process every message normally. The _isHandlingActivation flag above
            // keeps the activation cases from starting a restore while another restore is being
            // set up.
            switch (msg)
            {
                case WM_SYSCOMMAND:
                    // 处理系统命令
                    int command = wParam.ToInt32() & 0xFFF0;
                    // The low four bits of a WM_SYSCOMMAND wParam are used by the system, which is
                    // why the command is masked with 0xFFF0 before comparing. A restore request,
                    // such as a taskbar click on the minimized window, runs the custom restore
                    // path as well.
                    if (command == SC_RESTORE)
                    {
                        HandleTaskbarClick("WM_SYSCOMMAND_RESTORE");
                        // 不拦截系统消息，让Windows正常处理
                        handled = false;
                    }
                    else if (command == SC_MINIMIZE)
                    {
                        // 不拦截系统消息，让Windows正常处理
                        handled = false;
                    }
                    break;

                case WM_ACTIVATE:
                    // 应用程序激活/失活 - 检查是否是从任务栏激活
                    int activationType = wParam.ToInt32() & 0xFFFF;
                    // The low word of WM_ACTIVATE is 0 for deactivation, 1 for activation by other
                    // means and 2 for activation by mouse click. Deactivation clears the guard
                    // flag, so the next activation can restore the window.
                    if (activationType == 0) // WA_INACTIVE
                    {
                        // 重置防抖状态
                        _isHandlingActivation = false;
                    }
                    else if (activationType == 1 || activationType == 2) // WA_ACTIVE or WA_CLICKACTIVE
                    {
                        // Only an activation that arrives while the window is still minimized is
                        // treated as a taskbar click.
                        if (WindowState == WindowState.Minimized && !_isHandlingActivation)
                        {
                            HandleTaskbarClick("WM_ACTIVATE");
                        }
                    }
                    break;

                case WM_NCACTIVATE:
                    // 非客户区激活 - 参数wParam表示激活状态
                    if (wParam != IntPtr.Zero && WindowState == WindowState.Minimized && !_isHandlingActivation)
                    {
                        // A non-zero wParam means the title area is being drawn as active.
                        // Combined with the minimized check, this gives a third route for the same
                        // restore.
                        HandleTaskbarClick("WM_NCACTIVATE");
                    }
                    break;
                case WM_FONTCHANGE:
                    // 字体库更改消息 - 刷新所有字体源
                    _ = Task.Run(async () =>
                    {
                        // The font refresh runs on a thread-pool task that is not awaited. The
                        // message loop is not blocked, the result is discarded and nothing
                        // observes an exception from the refresh.
                        var result = await Brireria.Core.Program.Helper.CustomFontManager.Instance.RefreshInstalledFonts();
                    });
                    break;
                default:
                    // Unlisted messages return zero without touching handled, which leaves them to
                    // the normal window procedure.
                    return IntPtr.Zero;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// 处理任务栏图标点击事件
        /// </summary>
        private void HandleTaskbarClick(string messageSource)
        {
            // Re-entry guard: while one call is running, further calls return at once.
            if (_isHandlingActivation)
            {
                return;
            }

            // HandleApplicationActivation only queues its work, so the finally block clears the
            // flag before the queued restore runs. The guard covers the logging and queuing step,
            // not the restore itself.
            _isHandlingActivation = true;

            try
            {
                Brireria.Base.Log.NLogHelper.LogDebug(Brireria.Base.Log.LogModuleType.UI,
                    $"检测到任务栏图标点击({messageSource}),恢复窗口,窗口状态:{WindowState}=>Normal\nVisibility:{Visibility} Top:{Top} Left:{Left} Width:{ActualWidth} Height:{ActualHeight}");

                // 使用简化的激活处理
                HandleApplicationActivation();
            }
            finally
            {
                _isHandlingActivation = false;
            }
        }

        /// <summary>
        /// 处理应用程序激活状态变化
        /// </summary>
        private void HandleApplicationActivation()
        {
            // 使用 Normal 优先级异步执行
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The queued restore runs in order: make visible, leave the minimized state, Show,
                // Activate. Setting Topmost to true and then false lifts the window to the top of
                // the z-order without leaving it always-on-top. Exceptions are logged and not
                // rethrown to the dispatcher.
                try
                {
                    // 确保窗口可见
                    if (Visibility != Visibility.Visible)
                    {
                        Visibility = Visibility.Visible;
                    }

                    // 如果窗口被最小化，恢复窗口
                    if (WindowState == WindowState.Minimized)
                    {
                        // Setting Normal here also raises StateChanged. That handler only acts on
                        // Minimized, so the other application windows stay as they are.
                        WindowState = WindowState.Normal;
                    }

                    // 确保窗口显示
                    Show();

                    // 激活窗口到前台
                    Activate();

                    // 强制窗口到前台（备用方案）
                    Topmost = true;
                    Topmost = false;

                    // 确保窗口完全可见
                    BringIntoView();
                }
                catch (Exception ex)
                {
                    NLogHelper.LogError(LogModuleType.UI, "HandleApplicationActivation 异常", ex);
                }
            }), System.Windows.Threading.DispatcherPriority.Normal);
        }
        #endregion
    }
}
