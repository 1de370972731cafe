/*
 * Code-behind for the group page that sends brightness and volume to the selected devices through
 * its SelectedGroupPageViewModel. Each value commits in three ways: Enter in the number box,
 * leaving the box, and releasing the slider, and all three end in the same view-model call.
 */
using System.Windows;
using System.Windows.Input;
using Brireria.UI.Common.Component.Lifecycle;

namespace Brireria.UI.Device.View
{
    public partial class ScreenSelectedGroupPage : LifecyclePage
    {
        public ScreenSelectedGroupPage()
        {
            InitializeComponent();
        }
        
        private void Numer_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter reuses the lost-focus handler with null event args, which that handler never
            // reads, so typing and leaving commit alike.
            if (e.Key == Key.Enter)
            {
                Numer_LostFocus(sender,null);
            }
        }
        private void Numer_LostFocus(object sender, RoutedEventArgs e)
        {
            (DataContext as ViewModel.SelectedGroupPageViewModel).SetDeviceListBrightnessValue();
        }

        /// <summary>
        /// Committing on mouse release sends one update per drag instead of one per value step.
        /// </summary>
        private void Slider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            (DataContext as ViewModel.SelectedGroupPageViewModel).SetDeviceListBrightnessValue();
        }
        
        private void Numer_VolumePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Numer_VolumeLostFocus(sender,null);
            }
        }
        private void Numer_VolumeLostFocus(object sender, RoutedEventArgs e)
        {
            (DataContext as ViewModel.SelectedGroupPageViewModel).SetDeviceListVolumeValue();
        }

        private void Slider_VolumePreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            (DataContext as ViewModel.SelectedGroupPageViewModel).SetDeviceListVolumeValue();
        }

        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {

        }
    }
}
