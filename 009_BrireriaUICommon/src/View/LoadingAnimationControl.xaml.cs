/*
 * Draws a loading bar that slides horizontally across a background strip in an endless loop. The
 * animation starts when the control is loaded and restarts whenever the duration or any size
 * property changes. Size changes also resize LoadingBorder and set BgBorder to a fraction of the
 * control's actual width. Each restart detaches the listener and animation from the old
 * TranslateTransform before installing a new one. A listener on the transform's X value hides the
 * bar once it reaches the background's right edge.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Brireria.UI.Common.View;

/// <summary>
/// Control.xaml 的交互逻辑
/// </summary>
public partial class LoadingAnimationControl : UserControl
{
    public static readonly DependencyProperty BackgroundColorProperty = DependencyProperty.Register(
        "BackgroundColor",
        typeof(Brush),
        typeof(LoadingAnimationControl),
        new PropertyMetadata(Brushes.Transparent));

    public static readonly DependencyProperty LoadingColorProperty = DependencyProperty.Register(
        "LoadingColor", typeof(Color), typeof(LoadingAnimationControl), new PropertyMetadata(Colors.White));

    public static readonly DependencyProperty AnimationDurationProperty = DependencyProperty.Register(
        "AnimationDuration", typeof(double), typeof(LoadingAnimationControl), new PropertyMetadata(2.0,
            OnAnimationDurationChanged));

    public static readonly DependencyProperty LoadingHeightProperty = DependencyProperty.Register(
        "LoadingHeight", typeof(double), typeof(LoadingAnimationControl), new PropertyMetadata(20.0,
            OnSizeChanged));

    public static readonly DependencyProperty LoadingWidthProperty = DependencyProperty.Register(
        "LoadingWidth", typeof(double), typeof(LoadingAnimationControl), new PropertyMetadata(160d, OnSizeChanged));

    /// <summary>
    /// Fraction of the control's ActualWidth given to BgBorder, where the default 1 means full
    /// width; the CLR setter clamps it, so 1.5 becomes 1 and -0.2 becomes 0.
    /// </summary>
    public static readonly DependencyProperty BgWidthPercentProperty = DependencyProperty.Register(
        "BgWidthPercent", typeof(float), typeof(LoadingAnimationControl), new PropertyMetadata(1f,
            OnSizeChanged));

    /// <summary>
    ///     Control的构造函数
    /// </summary>
    public LoadingAnimationControl()
    {
        InitializeComponent();
        // The animation starts on Loaded because its end point uses ActualWidth, which WPF leaves
        // at 0 until layout has run.
        Loaded += OnLoaded;
    }

    /// <summary>
    ///     背景色的依赖属性
    /// </summary>
    public Brush BackgroundColor
    {
        get => (Brush)GetValue(BackgroundColorProperty);
        set => SetValue(BackgroundColorProperty, value);
    }

    /// <summary>
    ///     QC逸过色的依赖属性
    /// </summary>
    public Color LoadingColor
    {
        get => (Color)GetValue(LoadingColorProperty);
        set => SetValue(LoadingColorProperty, value);
    }

    /// <summary>
    ///     动画时长的依赖属性
    /// </summary>
    public double AnimationDuration
    {
        get => (double)GetValue(AnimationDurationProperty);
        set => SetValue(AnimationDurationProperty, value);
    }

    /// <summary>
    ///     逸过高度的依赖属性
    /// </summary>
    public double LoadingHeight
    {
        get => (double)GetValue(LoadingHeightProperty);
        set => SetValue(LoadingHeightProperty, value);
    }

    /// <summary>
    ///     逸过宽度的依赖属性
    /// </summary>
    public double LoadingWidth
    {
        get => (double)GetValue(LoadingWidthProperty);
        set => SetValue(LoadingWidthProperty, value);
    }

    /// <summary>
    ///     背景宽度的依赖属性
    /// </summary>
    public float BgWidthPercent
    {
        get => (float)GetValue(BgWidthPercentProperty);
        set => SetValue(BgWidthPercentProperty, Math.Min(1f, Math.Max(0f, value)));
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        StartLoadingAnimation();
    }

    /// <summary>
    ///     开始F活动动画
    /// </summary>
    private void StartLoadingAnimation()
    {
        // 设置控件大小
        LoadingBorder.Width = LoadingWidth;
        LoadingBorder.Height = LoadingHeight;
        // The animation's end point is fixed when it is created. For example, with LoadingWidth
        // 160 and ActualWidth 400, X runs from -80 to 560 over AnimationDuration seconds, then
        // jumps back to -80.
        var animation = new DoubleAnimation
        {
            From = -LoadingWidth / 2, // 从左边开始
            To = ActualWidth + LoadingWidth, // 动画结束为背景的宽度
            Duration = TimeSpan.FromSeconds(AnimationDuration), // 动画时间
            RepeatBehavior = RepeatBehavior.Forever // 动画永久重复
        };

        // 设置动画应用于LoadingBorder
        if (LoadingBorder.RenderTransform is TranslateTransform oldTransform)
        {
            // The listener is removed and the animation cleared on the replaced transform, so the
            // old transform no longer drives OnTranslateXChanged alongside the new one.
            DependencyPropertyDescriptor
                .FromProperty(TranslateTransform.XProperty, typeof(TranslateTransform))
                .RemoveValueChanged(oldTransform, OnTranslateXChanged);
            oldTransform.BeginAnimation(TranslateTransform.XProperty, null);
        }

        var translateTransform = new TranslateTransform();
        LoadingBorder.RenderTransform = translateTransform;

        // 监听 X 属性的变化
        DependencyPropertyDescriptor
            .FromProperty(TranslateTransform.XProperty, typeof(TranslateTransform))
            .AddValueChanged(translateTransform, OnTranslateXChanged);

        // Each change of X produced by this animation reaches OnTranslateXChanged through the
        // listener registered just above.
        translateTransform.BeginAnimation(TranslateTransform.XProperty, animation);
    }

    /// <summary>
    ///     监听动画变化来设置逸过图的可见件
    /// </summary>
    private void OnTranslateXChanged(object? sender, EventArgs e)
    {
        if (sender is TranslateTransform transform)
        {
            // 获取当前X值
            var currentX = transform.X;

            // 通过监听X值来判断动画是否在 背景图 渲染
            LoadingBorder.Visibility = currentX >= BgBorder.Width - LoadingWidth / 2
                ? Visibility.Hidden
                : Visibility.Visible;
        }
    }

    /// <summary>
    ///     动画时长变化事件
    /// </summary>
    private static void OnAnimationDurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // This can fire before Loaded, for example when the value is set in markup; the end point
        // then uses ActualWidth as it is at that moment.
        if (d is LoadingAnimationControl control) control.StartLoadingAnimation();
    }

    /// <summary>
    ///     逸过大小及背景大小变化事件
    /// </summary>
    private static void OnSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is LoadingAnimationControl control)
        {
            control.LoadingBorder.Width = control.LoadingWidth;
            control.LoadingBorder.Height = control.LoadingHeight;
            // The background width is derived from the current ActualWidth, so ActualWidth 400
            // with BgWidthPercent 0.5 gives 200.
            control.BgBorder.Width = control.ActualWidth * control.BgWidthPercent;
            control.StartLoadingAnimation();
        }
    }

    /// <summary>
    ///     重写渲染改变事件
    /// </summary>
    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        base.OnRenderSizeChanged(sizeInfo);
        // Only the background is resized here; the running animation keeps the end point computed
        // at its last start.
        BgBorder.Width = ActualWidth * BgWidthPercent;
    }
}
