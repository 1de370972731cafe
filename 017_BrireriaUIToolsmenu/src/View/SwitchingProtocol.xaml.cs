/*
 * Protocol dialog code-behind that closes, drags by its border, and keeps the confirm button
 * disabled while neither of its two checkboxes is ticked. The checkbox state is read from the view
 * model cast from the DataContext at construction.
 */
using System.Windows;
using System.Windows.Input;
using Brireria.UI.Toolsmenu.ViewModel;

namespace  Brireria.UI.Toolsmenu.View;

public partial class SwitchingProtocol
{
    private SysLogSettingViewModel currentViewModel;
    public SwitchingProtocol()
    {
        InitializeComponent();
        currentViewModel = DataContext as SysLogSettingViewModel;
        // The protocol model reads the device's current protocol once the window is shown.
        Loaded += (_, _) => (DataContext as SwitchingProtocolViewModel)?.Loaded.Execute(this);
    }

    /// <summary>
    /// 关闭窗口
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CloseWindow(object sender, RoutedEventArgs e)
    {
        Close();
    }

    /// <summary>
    /// DragMove is called only while the left button is down, because WPF's DragMove requires it to
    /// be pressed.
    /// </summary>
    private void Border_MouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.LeftButton == MouseButtonState.Pressed)
        {
            DragMove();
        }
    }

    /// <summary>
    /// Checked and Unchecked apply the same rule: the button is enabled when IsAndroidChecked or
    /// IsKernalChecked is true, and disabled only when both are false.
    /// </summary>
    private void CheckBox_Checked(object sender, RoutedEventArgs e)
    {
        if (!currentViewModel.IsAndroidChecked && !currentViewModel.IsKernalChecked)
        {
            ConfirmButton.IsEnabled = false;
        }
        else
        {
            ConfirmButton.IsEnabled = true;
        }
    }
    private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
        if (!currentViewModel.IsAndroidChecked && !currentViewModel.IsKernalChecked)
        {
            ConfirmButton.IsEnabled = false;
        }
        else
        {
            ConfirmButton.IsEnabled = true;
        }
    }
}
