/*
 * Settings page that, once loaded, gathers the view models of the cards in SettingItemsPanel and
 * AboutPanel and hands them to its own GroupMonitorHomeSettingViewModel through
 * InitializeAllViewModels. It also switches the card grid between three and four columns as the
 * panel is resized.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.Base.FrameRouter.Attributes;
using Brireria.Base.Uitls.Models;
using Brireria.UI.MonitorControl.ViewModel.Group;

namespace Brireria.UI.MonitorControl.View.Group;

[InjectViewModel(typeof(GroupMonitorHomeSettingViewModel))]
public partial class GroupMonitorHomeSettingView : LifecyclePage
{
    /// <summary>
    /// 构造函数
    /// </summary>
    public GroupMonitorHomeSettingView()
    {
        InitializeComponent();
    }


    #region 初始化ViewModel用来获取页面实例的时机

    /// <summary>
    /// 重写加载方法
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected override void OnPage_Loaded(object sender, RoutedEventArgs e)
    {
        base.OnPage_Loaded(sender, e);

        // 合并查找ViewModel
        var viewModelList = new List<ViewModelBase>();
        // Settings cards come first and about entries after them, so the list order follows the
        // order of these two calls.
        viewModelList.AddRange(FindAllChildViewModel(SettingItemsPanel));
        viewModelList.AddRange(FindAllChildViewModel(AboutPanel));
        // If DataContext is not this view model type, the collected list is dropped and no
        // initialization happens.
        if (DataContext is GroupMonitorHomeSettingViewModel viewModel)
        {
            // 初始化ViewModel
            viewModel.InitializeAllViewModels(viewModelList);
        }
    }


    /// <summary>
    /// 查找容器中的所有子视图的ViewModel
    /// </summary>
    /// <param name="parent">查找容器</param>
    private List<ViewModelBase> FindAllChildViewModel(FrameworkElement parent)
    {
        var list = new List<ViewModelBase>();

        // 查找所有容器中的SettingItemView控件列表
        var childrenCount = VisualTreeHelper.GetChildrenCount(parent);
        // Only direct visual children are inspected, not deeper descendants; children whose
        // DataContext is null or not a ViewModelBase are skipped, and an empty panel yields an
        // empty list.
        for (var i = 0; i < childrenCount; i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            // 获取容器dataContext中的内容
            if (child is FrameworkElement frameworkElement)
            {
                if (frameworkElement.DataContext is ViewModelBase viewModel)
                {
                    list.Add(viewModel);
                }
            }
        }

        return list;
    }

    #endregion

    // 固定列数的UniformGrid尺寸变化事件处理
    private void SettingItemsPanel_SizeChanged(object sender, SizeChangedEventArgs e) {
        if (sender is System.Windows.Controls.Primitives.UniformGrid uniformGrid) {
            // 根据面板宽度动态调整列数
            var columns = e.NewSize.Width < 600 ? 3 : 4;
            // Widths below 600 give 3 columns, so a 599-wide panel gets 3 and exactly 600 gets 4.
            uniformGrid.Columns = columns;
        }
    }
}
