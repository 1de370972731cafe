/*
 * Dialog that downloads an update and lets the user install it, creating its own
 * DownloadUpdateViewModel from the download details and the window's Close. Loading runs the view
 * model's Loaded command, and Retry calls DownloadFile again. Confirm disables its button and runs
 * InstallAppAndReboot through a 400 ms debouncer.
 */
using System.Windows;
using System.Windows.Controls;
using Brireria.Base.Utils.Helper;
using Brireria.UI.Toolsmenu.ViewModel.Help.CheckUpdate;

namespace Brireria.UI.Toolsmenu.View.Help.CheckUpdate;

/// <summary>
/// DownloadUpdateWindow.xaml 的交互逻辑
/// </summary>
public partial class DownloadUpdateWindow : Window
{
    /// <summary>
    /// One debouncer instance, with a 400 ms window, serves every Confirm click of this window.
    /// </summary>
    private readonly ActionDebouncer<object?> _cnfirmDebouncer =
        new ActionDebouncer<object?>(TimeSpan.FromMilliseconds(400), null);

    public DownloadUpdateWindow(string url, string versionName, long fileSize)
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        DataContext = new DownloadUpdateViewModel(url, versionName, fileSize, Close);
        Loaded += (s, e) =>
        {
            ((DownloadUpdateViewModel)DataContext).Loaded.Execute(null);
        };
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }


    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    /// <summary>
    /// 下载完成之后，确认并安装应用
    /// </summary>
    private void ConfirmButton_Click(object sender, RoutedEventArgs e)
    {
        // The button is disabled at once. It is re-enabled when InstallAppAndReboot calls back, or
        // straight away when there is no view model to act on.
        ConfirmButton.IsEnabled = false;
        if (DataContext is DownloadUpdateViewModel vm)
        {
            _cnfirmDebouncer.Debounce((req, callback) =>
            {
                vm.InstallAppAndReboot(() =>
                {
                    // Goes through the dispatcher so the button is touched on the UI thread
                    // whatever thread reports completion; the debouncer's callback follows.
                    Application.Current.Dispatcher.Invoke(() => { ConfirmButton.IsEnabled = true; });
                    callback();
                });
            }, null, false);
        }
        else
        {
            ConfirmButton.IsEnabled = true;
        }
    }

    private void RetryButton_OnClick(object sender, RoutedEventArgs e)
    {
        if (DataContext is DownloadUpdateViewModel vm)
        {
            vm.DownloadFile();
        }
    }
}
