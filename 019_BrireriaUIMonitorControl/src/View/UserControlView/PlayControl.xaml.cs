/*
 * Forwards user actions in the play-control view to its PlayControlViewModel and keeps two numeric
 * inputs at their minimum values. Most handlers first check that DataContext is a
 * PlayControlViewModel and do nothing otherwise. Numeric inputs commit through
 * OnValueChangeCommand when they lose focus or when Enter is pressed. The slider commits the same
 * way when the mouse is released. Clicking the help image opens a modal help window sized to the
 * main window.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
using Brireria.UI.Common.Component.Controls;

namespace Brireria.UI.MonitorControl.View.UserControlView;

/// <summary>
/// PlayControl.xaml 的交互逻辑
/// </summary>
public partial class PlayControl 
{
    public PlayControl()
    {
        InitializeComponent();
        // These starting values, 60 and 1, are the same floors that BulletCheckBox_Checked
        // restores.
        this.TimeThreshold.Value = 60;
        this.PlayProgramNumber.Value = 1;
    }

    private void Hyperlink_RequestBase(object sender, RequestNavigateEventArgs e)
    {
        if (this.DataContext is PlayControlViewModel dataContext)
        {
            dataContext.LoadBaseInfo();
        }
    }
    private void Hyperlink_RequestSingle(object sender, RequestNavigateEventArgs e)
    {
        if (this.DataContext is PlayControlViewModel dataContext)
        {
            dataContext.LoadSingleInfo();
        }
    }

    private void Hyperlink_RetryMutiScreen(object sender, RequestNavigateEventArgs e)
    {
        if (this.DataContext is PlayControlViewModel dataContext)
        {
            dataContext.LoadMutiScreenInfo();
        }
    }
    /// <summary>
    /// The help window is owned by the main window and takes that window's current ActualWidth and
    /// ActualHeight. ShowDialog blocks this handler until the help window closes.
    /// </summary>
    private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        PlayControlHelp playControlHelp = new PlayControlHelp();
        playControlHelp.Owner = Application.Current.MainWindow;
        playControlHelp.ResizeMode = ResizeMode.CanResize;
        playControlHelp.Width = Application.Current.MainWindow.ActualWidth;
        playControlHelp.Height = Application.Current.MainWindow.ActualHeight;
        playControlHelp.ShowDialog();
    }
    private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (this.DataContext is PlayControlViewModel dataContext)
        {
            dataContext.OnChangeRotation(null);
        }
    }

    private void Hyperlink_RequestTextBox(object sender, RequestNavigateEventArgs e)
    {
        if (this.DataContext is PlayControlViewModel dataContext)
        {
            dataContext.OnLoadTextBox(null);
        }
    }
    private void Hyperlink_RequestVirtualConnection(object sender, RequestNavigateEventArgs e)
    {
        if (this.DataContext is PlayControlViewModel dataContext)
        {
            dataContext.OnLoadVirtualConnection(null);
        }
    }

    private void BulletCheckBox_Checked(object sender, RoutedEventArgs e)
    {
        // This only raises values that fell below the floors, for example 30 becomes 60 and 0
        // becomes 1. It does not call the view model itself.
        if (this.TimeThreshold.Value < 60)
        {
            this.TimeThreshold.Value = 60;
        }
        if (this.PlayProgramNumber.Value < 1)
        {
            this.PlayProgramNumber.Value = 1;
        }
    }

    private void Numer_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            // Enter reuses the lost-focus path so both commit the same way. Passing null arguments
            // is harmless because Numer_LostFocus never reads them.
            Numer_LostFocus(sender, null);
        }
    }
    private void Numer_LostFocus(object sender, RoutedEventArgs e)
    {
        // The sender check limits the commit to NumericControl inputs.
        if (this.DataContext is PlayControlViewModel dataContext && sender is NumericControl)
        {
            dataContext.OnValueChangeCommand(null);
        }
    }

    private void Slider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        if (this.DataContext is PlayControlViewModel dataContext && sender is Slider)
        {
            dataContext.OnValueChangeCommand(null);
        }
    }

    /// <summary>
    /// Unlike the handlers above, this uses a hard cast with no type check. Hovering over the image
    /// shows the offline button, and leaving it hides the button again.
    /// </summary>
    private void Image_MouseEnter(object sender, MouseEventArgs e)
    {
        ((PlayControlViewModel)this.DataContext).IsOffLineButtonVisible = true;
    }

    private void Image_MouseLeave(object sender, MouseEventArgs e)
    {
        ((PlayControlViewModel)this.DataContext).IsOffLineButtonVisible = false;
    }

    /// <summary>
    /// Runs the view model's offline delete-picture command with a null parameter.
    /// </summary>
    private void Image_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
    {
        ((PlayControlViewModel)this.DataContext).OfflineDeletePictureCmd.Execute(null);
    }
}
