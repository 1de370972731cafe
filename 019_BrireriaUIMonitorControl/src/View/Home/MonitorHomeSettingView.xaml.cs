/*
 * Settings page that, once loaded, collects the card view models from SettingItemsPanel and
 * AboutPanel for MonitorHomeSettingViewModel. It then keeps the putAway toggle in step with the
 * window: UpdatePutAwayState estimates whether every card fits and sets the toggle to match, and
 * it reruns on main window and panel resizes. The programmatic flag is raised around each
 * automatic change so the Checked and Unchecked handlers can tell it apart from a user click. The
 * first user click sets the manual flag, which stops all later automatic updates.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Brireria.Base.FrameRouter.Attributes;
using Brireria.Base.Uitls.Models;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.MonitorControl.ViewModel.Home;
using WPF.UI.Toolkit.Controls.Buttons;

namespace Brireria.UI.MonitorControl.View.Home;

[InjectViewModel(typeof(MonitorHomeSettingViewModel))]
public partial class MonitorHomeSettingView : LifecyclePage {
    
    // 标记用户是否手动操作了放置面板状态
    private bool _isUserManuallyOperated;
    // 标记是否正在程序化更新状态
    private bool _isUpdatingProgrammatically;
    
    /// <summary>
    /// 构造函数
    /// </summary>
    public MonitorHomeSettingView() {
        InitializeComponent();
    }


    #region 初始化ViewModel用来获取页面实例的时机

    /// <summary>
    /// 重写加载方法
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected override void OnPage_Loaded(object sender, RoutedEventArgs e) {
        base.OnPage_Loaded(sender, e);

        // 合并查找ViewModel
        var viewModelList = new List<ViewModelBase>();
        // Only direct children with a ViewModelBase DataContext are collected.
        viewModelList.AddRange(FindAllChildViewModel(SettingItemsPanel));
        viewModelList.AddRange(FindAllChildViewModel(AboutPanel));
        if (DataContext is MonitorHomeSettingViewModel viewModel) {
            // 初始化ViewModel
            viewModel.InitializeAllViewModels(viewModelList);
        }

        // 给放置按钮添加事件
        if (putAway != null) {
            // Paired with the removal in OnPage_UnLoaded, so each load and unload cycle leaves a
            // single subscription.
            putAway.Checked += PutAway_Checked;
            putAway.Unchecked += PutAway_Unchecked;
        }

        // 添加窗体大小变化监听
        var mainWindow = Application.Current.MainWindow;
        if (mainWindow != null) {
            // The window's event holds a reference to this page, so this handler must be removed
            // on unload or the window keeps calling into the unloaded page.
            mainWindow.SizeChanged += MainWindow_SizeChanged;
        }

        // 进入时，更新状态
        UpdatePutAwayState();
    }

    /// <summary>
    /// 重写卸载方法
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected override void OnPage_UnLoaded(object sender, RoutedEventArgs e) {
        base.OnPage_UnLoaded(sender, e);

        // 移除事件监听
        if (putAway != null) {
            putAway.Checked -= PutAway_Checked;
            putAway.Unchecked -= PutAway_Unchecked;
        }

        // 移除窗体大小变化监听
        var mainWindow = Application.Current.MainWindow;
        if (mainWindow != null) {
            mainWindow.SizeChanged -= MainWindow_SizeChanged;
        }
    }


    /// <summary>
    /// 放置按钮checked事件处理
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PutAway_Checked(object sender, RoutedEventArgs e) {
        // 如果不是程序化更新，则标记为用户手动操作
        if (!_isUpdatingProgrammatically) {
            // The manual flag is never cleared, so after any user toggle the state stays as the
            // user set it.
            _isUserManuallyOperated = true;
        }
    }

    /// <summary>
    /// 放置按钮unchecked事件处理
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PutAway_Unchecked(object sender, RoutedEventArgs e) {
        // 如果不是程序化更新，则标记为用户手动操作
        if (!_isUpdatingProgrammatically) {
            _isUserManuallyOperated = true;
        }
    }

    /// <summary>
    /// 窗体大小变化事件处理
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e) {
        // 如果窗体大小发生变化，且用户未手动操作状态，重新计算并更新放置面板状态
        UpdatePutAwayState();
    }


    #endregion


    #region 共用方法

    /// <summary>
    /// 查找容器中的所有子视图的ViewModel
    /// </summary>
    /// <param name="parent">查找容器</param>
    private List<ViewModelBase> FindAllChildViewModel(FrameworkElement parent) {
        var list = new List<ViewModelBase>();

        // 查找所有容器中的SettingItemView控件列表
        var childrenCount = VisualTreeHelper.GetChildrenCount(parent);
        for (var i = 0; i < childrenCount; i++) {
            var child = VisualTreeHelper.GetChild(parent, i);
            // 获取容器dataContext中的内容
            if (child is FrameworkElement frameworkElement) {
                if (frameworkElement.DataContext is ViewModelBase viewModel) {
                    list.Add(viewModel);
                }
            }
        }

        return list;
    }


    /// <summary>
    /// 更新放置面板状态
    /// </summary>
    private void UpdatePutAwayState() {
        // 如果用户已经手动操作过，则不再自动设置
        if (_isUserManuallyOperated) {
            return;
        }

        // Without either element there is nothing to set or measure, so the call does nothing.
        if (putAway == null || SettingItemsPanel == null) {
            return;
        }

        // 获取主窗体的可用区域大小
        var mainWindow = Application.Current.MainWindow;
        if (mainWindow == null) {
            return;
        }

        // 获取窗体的实际大小
        var windowWidth = mainWindow.ActualWidth;
        // The estimate is compared against the whole window's rendered size, not the space left
        // for this page.
        var windowHeight = mainWindow.ActualHeight;

        // 判断内容是否可以全部显示
        var canDisplay = CanDisplayAllCards(windowWidth, windowHeight);

        // 设置标志位，表示这是程序化更新
        _isUpdatingProgrammatically = true;
        // Setting IsChecked raises Checked or Unchecked synchronously while the flag is still set.
        // The finally block clears the flag even if a handler throws, so later user clicks are
        // still recorded. The toggle ends up checked exactly when every card is estimated to fit.
        try {
            // 设置putAway按钮的状态
            putAway.IsChecked = canDisplay;
        }
        finally {
            // 重置标志位
            _isUpdatingProgrammatically = false;
        }
    }

    /// <summary>
    /// 判断内容是否可以全部放下
    /// </summary>
    /// <param name="windowWidth">窗体宽度</param>
    /// <param name="windowHeight">窗体高度</param>
    /// <returns>是否可以全部放下</returns>
    private bool CanDisplayAllCards(double windowWidth, double windowHeight) {
        // 如果窗体宽度小于1920，则不能放下所有卡片
        if (windowWidth < 1920) {
            // Any window narrower than 1920 counts as not fitting, whatever its height.
            return false;
        }

        // 获取设置面板中的卡片数量
        if (SettingItemsPanel == null) {
            return false;
        }

        // 统计实际存在的卡片数量（排除FrameworkElement以外的元素）
        int cardCount = 0;
        int childrenCount = VisualTreeHelper.GetChildrenCount(SettingItemsPanel);
        for (int i = 0; i < childrenCount; i++) {
            // Only FrameworkElement children count as cards.
            if (VisualTreeHelper.GetChild(SettingItemsPanel, i) is FrameworkElement) {
                cardCount++;
            }
        }

        // 获取UniformGrid的列数
        int columns = SettingItemsPanel.Columns;
        // A Columns value of 0 leaves the grid unfixed. This fallback is reached only when the
        // width is at least 1920, so it always yields 4.
        if (columns <= 0) {
            // 如果未设置列数，则根据窗体宽度确定列数
            columns = windowWidth < 601 ? 3 : 4;
        }

        // 计算实际需要的行数
        int rows = (int)Math.Ceiling((double)cardCount / columns);

        // 计算卡片总高度
        const double cardHeight = 110; // 估算每张卡片的高度（可以根据实际情况调整）
        // Example: 10 cards in 4 columns give ceil(2.5) = 3 rows and 330 units. Adding 225 and 95
        // gives 650, which fits a 1080-high window. With no cards, only the fixed 320 is compared.
        double totalCardHeight = rows * cardHeight;

        // 估算其他组件的高度
        const double titleHeight = 225; // 标题栏高度估算
        // These heights are fixed estimates, not measured sizes, so they must follow any change to
        // the card or header layout.
        const double aboutHeight = 95; // 关于卡片高度估算

        // 总预估高度
        double totalEstimatedHeight = totalCardHeight + titleHeight + aboutHeight;

        // 如果内容高度小于等于窗体高度，则可以全部放下
        return totalEstimatedHeight <= windowHeight;
    }

    #endregion

    // 固定列数的UniformGrid尺寸变化事件处理
    private void SettingItemsPanel_SizeChanged(object sender, SizeChangedEventArgs e) {
        if (sender is System.Windows.Controls.Primitives.UniformGrid uniformGrid) {
            // 根据面板宽度动态调整列数
            var columns = e.NewSize.Width < 601 ? 3 : 4;
            // Panels narrower than 601 get 3 columns; a 601-wide panel gets 4. The state is then
            // rechecked, because CanDisplayAllCards reads Columns to count rows.
            uniformGrid.Columns = columns;
            
            // 列数变化后，重新计算状态（如果用户未手动操作）
            UpdatePutAwayState();
        }
    }
}
