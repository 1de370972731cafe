/*
 * Shows a full-size dialog over its owner, backed by a DialogSelectTypeViewModel created in the
 * constructor. Its size follows the owner's current size: either the main window at construction,
 * or a window passed later to SetOwner. A window-procedure hook answers every hit test as client
 * area. Activation toggles Topmost, so the dialog stays in front only while it is active. Closing
 * by any route, including a mouse-down on the grid, runs the view model's cancel callback unless
 * the view model reports a close action.
 */
#region using

using Brireria.UI.Device.ViewModel;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Brireria.UI.Common.ViewModel;

#endregion

namespace Brireria.UI.Common.View
{
    /// <summary>
    /// DialogSelectTypeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DialogSelectTypeWindow : MaskWindow
    {
        // 用于检测非客户区鼠标按键的常量
        private const int WM_NCHITTEST = 0x0084;
        private const int HTCLIENT = 0x0001;

        public DialogSelectTypeWindow()
        {
            InitializeComponent();
            DataContext = new DialogSelectTypeViewModel();
            Owner = Application.Current.MainWindow;
            // With no main window, Owner is null and the size falls back to 1920 by 1080;
            // otherwise the window copies the main window's rendered size, which is zero if that
            // window has not been laid out yet.
            Width = Application.Current.MainWindow == null ? 1920 : Application.Current.MainWindow.ActualWidth;
            Height = Application.Current.MainWindow == null ? 1080 : Application.Current.MainWindow.ActualHeight;
            //让提示窗能在属性窗的前面显示
            
            Activated += Dialog_Activated;
            Deactivated += Dialog_Deactivated;
        }

        /// <summary>
        /// 设置窗口的所有者和大小
        /// </summary>
        /// <param name="ownerWindow"></param>
        public void SetOwner(Window ownerWindow)
        {
            // A null owner is ignored, leaving the owner and size set by the constructor.
            if (ownerWindow != null)
            {
                Owner = ownerWindow;
                Width = ownerWindow.ActualWidth;
                Height = ownerWindow.ActualHeight;
            }
        }

        private void Dialog_Activated(object sender, EventArgs e)
        {
            Topmost = true;
        }

        private void Dialog_Deactivated(object sender, EventArgs e)
        {
            Topmost = false;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // 获取窗口句柄并添加钩子
            var source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                // The hook needs the window handle, which exists only from OnSourceInitialized on.
                source.AddHook(WndProc);
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // 捕获命中测试消息
            if (msg == WM_NCHITTEST)
            {
                handled = true; // 标记为已处理，防止窗口拖动
                return new IntPtr(HTCLIENT); // 返回HTCLIENT表示点击在客户区
            }

            // Returning zero with handled left false lets WPF process every other message
            // normally.
            return IntPtr.Zero;
        }

        private void GroupWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            DialogSelectTypeViewModel vm = this.DataContext as DialogSelectTypeViewModel;
            if (vm != null)
            {
                // The callback is skipped when the view model has a close action; Closing and
                // Closed both run this same check.
                if (!vm.HasCloseAction)
                {
                    vm.CancelCallback?.Invoke();
                }
            }
        }

        private void GroupWindow_Closed(object sender, EventArgs e)
        {
            DialogSelectTypeViewModel vm = this.DataContext as DialogSelectTypeViewModel;
            if (vm != null)
            {
                if (!vm.HasCloseAction)
                {
                    vm.CancelCallback?.Invoke();
                }
            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
