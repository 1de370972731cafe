/*
 * Overlay grid that switches between hidden, loading and readback states according to LoadType.
 * While loading, it shows a stack of LoadingAnimationControl bars whose count is
 * LoadingAnimationSize. The stack is rebuilt on Loaded, when the size changes, and on each app
 * theme change, with colours re-read from the resource dictionary every time. The theme
 * subscription lasts only from Loaded to Unloaded, and a button click runs ReadBackCommand.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Config;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.Common.View;

public partial class LoadingView : Grid
{
    public static readonly DependencyProperty LoadingAnimationSizeProperty = DependencyProperty.Register(
        nameof(LoadingAnimationSize), typeof(int), typeof(LoadingView),
        new PropertyMetadata(2, OnLoadingAnimationSizeChanged));

    /// <summary>
    /// The default is Success, but WPF does not invoke the change callback for a default value. The
    /// panels therefore keep their markup visibility until LoadType is first set to a different
    /// value.
    /// </summary>
    public static readonly DependencyProperty LoadTypeProperty = DependencyProperty.Register(
        nameof(LoadType), typeof(LoadType), typeof(LoadingView),
        new PropertyMetadata(LoadType.Success, OnIsLoadingChanged));

    public static readonly DependencyProperty ReadBackCommandProperty = DependencyProperty.Register(
        nameof(ReadBackCommand), typeof(ICommand), typeof(LoadingView), new PropertyMetadata(null,
            OnReadBackCommandChanged));

    public LoadingView()
    {
        InitializeComponent();
        // 主题改变
        Loaded += (_, _) =>
        {
            // Removing the handler before adding it keeps a repeated Loaded event from attaching
            // the static-event handler twice.
            CommonAppConfig.AppThemeTypeChanged -= OnAppThemeTypeChanged;
            CommonAppConfig.AppThemeTypeChanged += OnAppThemeTypeChanged;
            UpdateLoadingAnimation(LoadingAnimationSize);
        };
        // Unsubscribing on Unloaded stops the static event from keeping a reference to this view
        // after it leaves the tree.
        Unloaded += (_, _) => CommonAppConfig.AppThemeTypeChanged -= OnAppThemeTypeChanged;
    }

    private void OnAppThemeTypeChanged(object sender, AppThemeType e)
    {
        UpdateLoadingAnimation(LoadingAnimationSize);
    }

    public int LoadingAnimationSize
    {
        get => (int)GetValue(LoadingAnimationSizeProperty);
        set => SetValue(LoadingAnimationSizeProperty, value);
    }

    private static void OnLoadingAnimationSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is LoadingView obj && e.NewValue is int loadingAnimationSize)
            // 更新 控件动画数量
            obj.UpdateLoadingAnimation(loadingAnimationSize);
    }

    /// <summary>
    /// Clears the stack first so that repeated calls replace the bars instead of adding to them.
    /// For example, a size of 3 gives a half-width first bar with no margin, then two full-width
    /// bars with an 18-unit top margin each. A size of 0 or less still produces the first bar.
    /// </summary>
    public void UpdateLoadingAnimation(int loadingAnimationSize)
    {
        loadingStackPanel.Children.Clear();
        // A missing background brush falls back to transparent; the colour lookup is used as
        // returned.
        var bgColor = ResourceDictionaryManager.GetResourceObj<SolidColorBrush>("LoadingAnimControlBg") ??
                      Brushes.Transparent;
        var controlLoadingBgColor =
            ResourceDictionaryManager.GetResourceObj<Color>("LoadingAnimControlLoadingBgColor");
        var firstControl = new LoadingAnimationControl
        {
            BgWidthPercent = 0.5f,
            BackgroundColor = bgColor,
            LoadingColor = controlLoadingBgColor
        };
        // 组合中添加背景第一个背景
        loadingStackPanel.Children.Add(firstControl);
        for (var i = 1; i < loadingAnimationSize; i++)
            // 添加带边距的动画组件
            loadingStackPanel.Children.Add(new LoadingAnimationControl
            {
                Margin = new Thickness(0, 18, 0, 0), BackgroundColor = bgColor,
                LoadingColor = controlLoadingBgColor
            });
    }


    public LoadType LoadType
    {
        get => (LoadType)GetValue(LoadTypeProperty);
        set => SetValue(LoadTypeProperty, value);
    }

    /// <summary>
    /// Success collapses the whole view, Loading shows it with the bar stack, and Error shows it
    /// with the readback panel instead.
    /// </summary>
    private static void OnIsLoadingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is LoadingView obj && e.NewValue is LoadType type)
        {
            // 设置该组件的显示状态  不Loading时  不显示
            obj.Visibility = type == LoadType.Success ? Visibility.Collapsed : Visibility.Visible;
            // 当Loading状态变为false时 将组合N藏
            obj.loadingStackPanel.Visibility = type == LoadType.Loading ? Visibility.Visible : Visibility.Collapsed;
            obj.readbackStackPanel.Visibility = type == LoadType.Error ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    public ICommand ReadBackCommand
    {
        get => (ICommand)GetValue(ReadBackCommandProperty);
        set => SetValue(ReadBackCommandProperty, value);
    }

    private static void OnReadBackCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    }

    #region 命令绑定

    private void TwoImageToggleButton_Click(object sender, RoutedEventArgs e)
    {
        // The command runs with a null parameter and does nothing when no command is bound.
        ReadBackCommand?.Execute(null);
    }

    #endregion
}
