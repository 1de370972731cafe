/*
 * Forwards user input on the program list to MonitorHomeProgramViewModel: a click on an item,
 * focus loss or Enter on the element that triggers the search, and scrolling to the bottom. Each
 * handler does nothing when DataContext is another type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Brireria.Core.Program.Model.Data;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.MonitorControl.ViewModel.Home;

namespace Brireria.UI.MonitorControl.View.Home;

/// <summary>
/// MonitorHomeProgramView.xaml 的交互逻辑
/// </summary>
public partial class MonitorHomeProgramView : LifecycleUserControl {
    public MonitorHomeProgramView() {
        InitializeComponent();
    }


    #region 事件

    private void OverBorder_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
        // 获取点击的边框控件
        if (sender is FrameworkElement element) {
            // The clicked element carries its PlayListData in Tag; elements whose Tag is missing
            // or of another type are ignored.
            if (element.Tag is PlayListData data) {
                // 获取当前数据上下文
                if (DataContext is MonitorHomeProgramViewModel viewModel) {
                    viewModel.OnProgramClick(data);
                }
            }
        }
    }

    private void UIElement_OnLostFocus(object sender, RoutedEventArgs e) {
        if (DataContext is MonitorHomeProgramViewModel viewModel) {
            viewModel.OnSearchAction();
        }
    }

    /// <summary>
    /// Only Enter triggers the search; every other key is ignored.
    /// </summary>
    private void UIElement_OnKeyUp(object sender, KeyEventArgs e) {
        if (e.Key == Key.Enter) {
            if (DataContext is MonitorHomeProgramViewModel viewModel) {
                viewModel.OnSearchAction();
            }
        }
    }

    private void ContentView_ScrollChanged(object sender, ScrollChangedEventArgs e) {
        if (sender is ScrollViewer scroll) {
            // The view counts as scrolled to the bottom when offset plus viewport is within 1 of
            // the extent; for example offset 400, viewport 300 and extent 700.5 differ by 0.5, so
            // more items load.
            if (Math.Abs(scroll.VerticalOffset + scroll.ViewportHeight - scroll.ExtentHeight) < 1) {
                if (DataContext is MonitorHomeProgramViewModel viewModel) {
                    viewModel.LoadMoreItems();
                }
            }
        }
    }

    #endregion
}
