/*
 * A window that takes the application's main window as owner and copies its size, and closes from
 * its close button or a mouse press on its grid. Each search-box text change is passed to a single
 * debouncer, whose action runs the SelectProgramViewModel's SearchTextChanged on a thread-pool
 * task.
 */
using Brireria.UI.Common;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Program.ViewModel.Component;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.Program.View.Component
{
    /// <summary>
    /// SelectProgramWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SelectProgramWindow : MaskWindow
    {
        /// <summary>
        /// One debouncer instance serves every text change so that successive keystrokes share it.
        /// It is built with a zero delay.
        /// </summary>
        readonly ActionDebouncer<object> _searchTextChangedDebouncer = new(TimeSpan.Zero, null);

        public SelectProgramWindow()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            // Width and Height copy the main window's rendered ActualWidth and ActualHeight at
            // construction time.
            Width = Application.Current.MainWindow.ActualWidth;
            Height = Application.Current.MainWindow.ActualHeight;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void WatermarkTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            object mainVm = this.DataContext;

            // Text changes are ignored while DataContext is not a SelectProgramViewModel.
            if (mainVm is SelectProgramViewModel vm)
            {
                _searchTextChangedDebouncer.Debounce((_, resquestBack) =>
                {
                    // The search runs off the UI thread. The debouncer's callback is invoked only
                    // after SearchTextChanged returns, and it is skipped if that call throws.
                    Task.Run(() =>
                    {
                        vm.SearchTextChanged();
                        resquestBack?.Invoke();
                    });

                }, null, false);
            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
