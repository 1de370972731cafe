/*
 * Handles the LED screen configuration page's input and passes it to the injected view model. Port
 * clicks and arrow keys go to the view model, the screen grid keeps a fixed aspect ratio, and the
 * port list is refreshed when the app theme changes. A held arrow key acts once at once. After 500
 * ms it switches to a 100 ms repeat until the key is released. The two timers and _pressedKey are
 * the shared state among the key handlers. The theme subscription is added on Loaded and removed
 * on Unloaded.
 */
using System;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Config;
using Brireria.Base.FrameRouter.Attributes;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.MonitorControl.Models;
using Brireria.UI.MonitorControl.ViewModel.LEDScreen;

namespace Brireria.UI.MonitorControl.View.LEDScreen
{
    /// <summary>
    /// LEDScreenConfigView.xaml 的交互逻辑
    /// </summary>
    // 只允许高级权限用户访问
    [RequiresAuth(typeof(HighLoginAuthAction))]
    [InjectViewModel(typeof(LEDScreenConfigViewMode))]
    public partial class LEDScreenConfigView : LifecyclePage
    {
        /// <summary>
        /// Both timers are created and wired here but not started; only page_PreviewKeyDown starts
        /// the cycle.
        /// </summary>
        public LEDScreenConfigView() : base()
        {
            InitializeComponent();
            // 初始化延迟计时器
            _initialDelayTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
            _initialDelayTimer.Tick += InitialDelayTimer_Tick;
            // 初始化重复计时器
            _repeatTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
            _repeatTimer.Tick += RepeatTimer_Tick;
            // Loaded can fire again when the page re-enters the visual tree, so removing the
            // handler before adding it keeps exactly one subscription.
            Loaded += (s, e) =>
            {
                CommonAppConfig.AppThemeTypeChanged -= OnAppThemeTypeChanged;
                CommonAppConfig.AppThemeTypeChanged += OnAppThemeTypeChanged;
                PortItemsControl?.Items?.Refresh();
            };
            // Unsubscribing here stops the page from reacting to theme changes while it is out of
            // the tree.
            Unloaded += (s, e) => CommonAppConfig.AppThemeTypeChanged -= OnAppThemeTypeChanged;
        }

        /// <summary>
        /// Refreshing the items view regenerates the port items so they are rebuilt under the new
        /// theme.
        /// </summary>
        private void OnAppThemeTypeChanged(object sender, AppThemeType e)
        {
            PortItemsControl?.Items?.Refresh();
        }

        // 初始化延迟计时器
        private DispatcherTimer _initialDelayTimer;
        // 重复计时器
        private DispatcherTimer _repeatTimer;
        // 是否处于初始延迟状态
        private bool _isInitialDelay = true;
        // 当前按下的上下左右键
        private System.Windows.Input.Key _pressedKey = Key.None;

        // 屏幕比例，宽高比为7:5
        private const double AspectRatio = 7.0 / 5.0;

        // 画布尺寸改变
        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Height follows width only, e.g. an ActualWidth of 700 gives a Height of 700 / 1.4 =
            // 500.
            if (sender is Grid grid)
            {
                grid.Height = grid.ActualWidth / AspectRatio;
            }
        }

        // 主串口点击事件
        private void MasterPort_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The clicked Border's DataContext is the port item from the template; a click whose
            // sender or page DataContext doesn't match is ignored.
            var port = (sender as Border)?.DataContext as PortUIMode;
            var vm = DataContext as LEDScreenConfigViewMode;
            if (port == null || vm == null)
            {
                return;
            }
            // Only the master-port path sets IsClickPort; the second argument true marks the port
            // as master.
            vm.MainViewMode.IsClickPort = true;
            vm.PortSelectedUpdate(port, true);
        }

        // 副串口点击事件
        private void SlavePort_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same lookup as the master handler, but it passes false for the slave port and leaves
            // IsClickPort alone.
            var port = (sender as Border)?.DataContext as PortUIMode;
            var vm = DataContext as LEDScreenConfigViewMode;
            vm.PortSelectedUpdate(port, false);
        }

        // 选中第三项时显示空白提示
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 2 is the third entry; the label and the control are always shown or hidden
            // together.
            if (displayControl.SelectedIndex == 2)
            {
                testlable.Visibility = test.Visibility = Visibility.Visible;
            }
            else
            {
                testlable.Visibility = test.Visibility = Visibility.Collapsed;
            }
        }

        // 按键抬起
        private void LifecyclePage_KeyUp(object sender, KeyEventArgs e)
        {
            // 当按键抬起并且重复计时器运行时停止计时器
            if (e.Key == _pressedKey && _repeatTimer.IsEnabled)
            {
                // This stops only the repeat timer; page_PreviewKeyUp is the handler that also
                // stops the delay timer and clears _pressedKey.
                _repeatTimer.Stop();
            }
            // Every key-up is marked handled here, arrow or not.
            e.Handled = true;
        }

        // 提示图标悬浮事件
        private void tipImg_MouseEnter(object sender, MouseEventArgs e)
        {
            // The popup opened on hover is closed by Button_Click or by pressing the tip icon.
            popupTest.IsOpen = true;
        }

        /// <summary>
        /// Shared by the first key press and by every repeat tick; nothing happens unless the
        /// DataContext is the expected view model.
        /// </summary>
        private void Operate(Key key)
        {
            var vm = DataContext as LEDScreenConfigViewMode;
            if (vm == null)
            {
                return;
            }
            vm.MainViewMode.SetBlankWithKey(key);
        }

        // 提示图标点击关闭
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            popupTest.IsOpen = false;
        }

        // 提示图标点击关闭
        private void tipImg_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            popupTest.IsOpen = false;

        }

        /// <summary>
        /// The preview phase lets the page take arrow keys before the focused element sees them,
        /// and other keys pass through untouched. A key-down acts only if it is a new key or no
        /// timer is running. The operating system's auto-repeat key-downs for a held key are
        /// therefore ignored, and the timers set the pace. Holding Right gives Operate at 0 ms, the
        /// repeat timer starts at 500 ms, then Operate runs at about 600, 700 ms and so on.
        /// Pressing Left while Right is held restarts the cycle for Left.
        /// </summary>
        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Up && e.Key != Key.Left && e.Key != Key.Right && e.Key != Key.Down)
            {
                return;
            }

            if (e.Key != _pressedKey || (!_initialDelayTimer.IsEnabled && !_repeatTimer.IsEnabled))
            {
                _pressedKey = e.Key;
                // 开始初始延迟状态时执行操作
                _isInitialDelay = true;
                // 执行操作
                Operate(_pressedKey);
                // 重新启动初始计时器
                _initialDelayTimer.Start();
                // 如果重复计时器已在运行，先停止
                _repeatTimer.Stop();
            }
            // Only arrow keys reach here, so only they are marked handled.
            e.Handled = true;
        }

        /// <summary>
        /// 重复计时延迟回调
        /// </summary>
        private void RepeatTimer_Tick(object sender, EventArgs e)
        {
            // Repeats whichever arrow key is currently tracked.
            Operate(_pressedKey);
        }

        // 按键抬起
        private void page_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Up && e.Key != Key.Left && e.Key != Key.Right && e.Key != Key.Down)
            {
                return;
            }
            // 停止计时器
            if (e.Key == _pressedKey)
            {
                // Releasing a key that is no longer tracked, such as the first key after switching
                // to a second, leaves the second key's timers running.
                _initialDelayTimer.Stop();
                _repeatTimer.Stop();
                _pressedKey = Key.None;
            }
        }

        // 初始延迟计时回调
        private void InitialDelayTimer_Tick(object sender, EventArgs e)
        {
            // 停止初始计时器
            _initialDelayTimer.Stop();
            // The delay timer is one-shot: it stops itself and hands over to the repeat timer.
            _isInitialDelay = false;
            // 启动重复计时器
            _repeatTimer.Start();
        }
    }
}
