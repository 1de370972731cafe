/*
 * Update-check dialog centred on the main window. Once loaded, it either starts a fresh check
 * through CheckUpdateViewModel or shows a result passed in by the caller. Closing calls Close
 * directly, while confirming hands Close to the view model to call itself.
 */
using System.Windows;
using Brireria.Base.Log;
using Brireria.Bll.Model.CheckUpdate;
using Brireria.UI.Toolsmenu.ViewModel.Help.CheckUpdate;

namespace Brireria.UI.Toolsmenu.View.Help.CheckUpdate;

/// <summary>
/// CheckUpdateWindow.xaml 的交互逻辑
/// </summary>
public partial class CheckUpdateWindow : Window
{
    public CheckUpdateWindow(CheckUpdateResult? result)
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        Loaded += (s, e) =>
        {
            //设置窗体的上下位置 始终让因为太矮挡住的问题
            if (Owner != null)
            {
                // Places the window 242 above the owner's vertical middle but never above 50; e.g.
                // owner Top 100 and Height 300 give 100+150-242=8, so Top becomes 50.
                Top = Math.Max(Owner.Top + Owner.Height / 2 - 242, 50);
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            NLogHelper.LogInfo($"CheckUpdateWindow onloaded left {Left} ,top {Top}");
            if (DataContext is CheckUpdateViewModel model)
            {
                // A null result starts a new check, and a non-null one is shown as given.
                if (result == null)
                {
                    model.CheckUpdate();
                }
                else
                {
                    model.ShowUpdateResult(result);
                }
            }
        };
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void ConfirmButton_Click(object sender, RoutedEventArgs e)
    {
        if (DataContext is CheckUpdateViewModel vm)
        {
            vm.ConfirmButtonClick(Close);
        }
    }
}
