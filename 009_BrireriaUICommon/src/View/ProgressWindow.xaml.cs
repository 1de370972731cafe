/*
 * Window that shows a title, a text, an integer progress value and an optional cancel button, all
 * exposed as dependency properties for binding. The constructor makes the application's main
 * window the owner and copies that window's current size. SetOwner swaps in another owner and its
 * size. The cancel button only runs CancelCommand, while the close button runs CloseAction and
 * then closes the window.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Brireria.UI.Common.View;

/// <summary>
/// ProgressWindow.xaml 的交互逻辑
/// </summary>
public partial class ProgressWindow : Window
{
    #region 依赖属性

    public static readonly DependencyProperty WindowTitleProperty = DependencyProperty.Register(
        nameof(WindowTitle), typeof(string), typeof(ProgressWindow), new PropertyMetadata("Default Title"));

    public static readonly DependencyProperty StaticTextProperty = DependencyProperty.Register(
        nameof(StaticText), typeof(string), typeof(ProgressWindow), new PropertyMetadata("Default Text"));

    /// <summary>
    /// Stored as given; nothing here clamps it to a range.
    /// </summary>
    public static readonly DependencyProperty ProgressValueProperty = DependencyProperty.Register(
        nameof(ProgressValue), typeof(int), typeof(ProgressWindow), new PropertyMetadata(0));

    public static readonly DependencyProperty CancelCommandProperty = DependencyProperty.Register(
        nameof(CancelCommand), typeof(ICommand), typeof(ProgressWindow));

    public static readonly DependencyProperty IsCancelButtonVisibleProperty = DependencyProperty.Register(
        nameof(IsCancelButtonVisible), typeof(bool), typeof(ProgressWindow), new PropertyMetadata(true));

    #endregion

    /// <summary>
    ///     构造函数
    /// </summary>
    public ProgressWindow()
    {
        InitializeComponent();
        // Requires Application.Current.MainWindow to exist, because it is dereferenced here. The
        // size is copied once and does not follow later resizes of the main window.
        Owner = Application.Current.MainWindow;
        Width = Application.Current.MainWindow.ActualWidth;
        Height = Application.Current.MainWindow.ActualHeight;
    }

    /// <summary>
    ///     Owner窗口
    /// </summary>
    /// <param name="ownerWindow"></param>
    public void SetOwner(Window ownerWindow)
    {
        // A null argument is ignored, which keeps the main-window owner and size set by the
        // constructor.
        if (ownerWindow != null)
        {
            Owner = ownerWindow;
            Width = ownerWindow.ActualWidth;
            Height = ownerWindow.ActualHeight;
        }
    }


    /// <summary>
    ///     窗口标题
    /// </summary>
    public string WindowTitle
    {
        get => (string)GetValue(WindowTitleProperty);
        set => SetValue(WindowTitleProperty, value);
    }

    /// <summary>
    ///     静止的文本
    /// </summary>
    public string StaticText
    {
        get => (string)GetValue(StaticTextProperty);
        set => SetValue(StaticTextProperty, value);
    }

    /// <summary>
    ///     进度条
    /// </summary>
    public int ProgressValue
    {
        get => (int)GetValue(ProgressValueProperty);
        set => SetValue(ProgressValueProperty, value);
    }

    /// <summary>
    ///     进度条取消按钮是否可见
    /// </summary>
    public bool IsCancelButtonVisible
    {
        get => (bool)GetValue(IsCancelButtonVisibleProperty);
        set => SetValue(IsCancelButtonVisibleProperty, value);
    }

    /// <summary>
    ///     取消按钮命令
    /// </summary>
    public ICommand CancelCommand
    {
        get => (ICommand)GetValue(CancelCommandProperty);
        set => SetValue(CancelCommandProperty, value);
    }

    /// <summary>
    ///     透传按钮关闭界面事件
    /// </summary>
    public Action CloseAction { get; set; }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        // CloseAction runs before Close, so the caller's action sees the window still open.
        CloseAction?.Invoke();
        Close();
    }

    #region 命令绑定

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        // The window stays open here; any closing has to come from the command or from its caller.
        CancelCommand?.Execute(null);
    }

    #endregion
}
