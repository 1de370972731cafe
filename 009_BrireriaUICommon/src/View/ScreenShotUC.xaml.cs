/*
 * Code-behind for the screenshot view: three buttons share one popup that holds a slider for
 * volume, brightness or colour temperature. Each of those handlers sets the
 * SingleScreenShotViewModel's IsSetVolume and IsColorTemperature flags to select the mode, copies
 * the current value into the slider, sets the popup title and anchors the popup to the clicked
 * button. Releasing a slider then calls the view model's apply method. Other handlers publish
 * device selection through the message center, navigate to screen settings, start a manual
 * screenshot or open the screenshot window. Each handler does nothing when the sender or
 * DataContext is not the type it casts to.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.Component.Buttons;
using WPF.UI.Toolkit.Controls.Buttons;
using Brireria.UI.Common.Component.Lifecycle;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Common.ViewModel.Child;

namespace Brireria.UI.Common.View
{
    /// <summary>
    /// ScreenShotUC.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenShotUC : LifecycleUserControl
    {
        public ScreenShotUC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Volume mode sets IsSetVolume to true and IsColorTemperature to false. Unlike the other
        /// two modes, the slider is enabled even in adaptive mode.
        /// </summary>
        private void VolumeImageButton_Click(object sender, RoutedEventArgs e)
        {
            ImageButton button = sender as ImageButton;
            if (button != null)
            {
                SingleScreenShotViewModel viewModel = DataContext as SingleScreenShotViewModel;
                if (viewModel != null)
                {
                    viewModel.IsSetVolume = true;
                    viewModel.IsColorTemperature = false;
                    // The int cast drops any fractional part; for example, 37.9 becomes 37.
                    viewModel.SliderValue = (int)viewModel.AudioValue;
                    myImageSlider.IsEnabled = true;
                    // The icons are replaced only when the resource lookup returns an image;
                    // otherwise the slider keeps the icons the previously opened mode set.
                    var imageSource = ResourceDictionaryManager.GetResourceObj<ImageSource>("VolumeIconDrawingImage");
                    if (imageSource != null)
                    {
                        myImageSlider.DefaultLeftIcon = imageSource;
                    }
                    var minThumbImage = ResourceDictionaryManager.GetResourceObj<ImageSource>("MinVolumeIconDrawingImage");
                    if (minThumbImage != null)
                    {
                        myImageSlider.MinThumbImage = minThumbImage;
                    }
                    textBlock_ScreenShot.Text = ResourceDictionaryManager.GetResource("ScreenShotText_Volume");
                    toolTipPopup.PlacementTarget = button;
                    // The offset starts at -103 and moves 32 further left for each unsupported
                    // feature; with neither audio nor colour temperature supported it ends at
                    // -167.
                    double offsetX = -103;
                    if (!viewModel.IsSupportAudio) 
                    {
                        offsetX += -32;
                    }
                    if (!viewModel.IsSupportColorTemperature)
                    {
                        offsetX += -32;
                    }
                    toolTipPopup.HorizontalOffset = offsetX;
                    // PlacementTarget and HorizontalOffset are set before opening, so the popup
                    // appears beside the button just clicked.
                    toolTipPopup.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// Brightness mode clears both mode flags. The slider is disabled while the device is in
        /// adaptive mode.
        /// </summary>
        private void BrightnessImageButton_Click(object sender, RoutedEventArgs e)
        {
            ImageButton button = sender as ImageButton;
            if (button != null)
            {
                SingleScreenShotViewModel viewModel = DataContext as SingleScreenShotViewModel;
                if (viewModel != null)
                {
                    viewModel.IsSetVolume = false;
                    viewModel.IsColorTemperature = false;
                    viewModel.SliderValue = (int)viewModel.BrightnessValue;
                    myImageSlider.IsEnabled = !viewModel.IsAdaptiveMode;
                    var imageSource = ResourceDictionaryManager.GetResourceObj<ImageSource>("BrightnessIconDrawingImage");
                    if (imageSource != null)
                    {
                        myImageSlider.DefaultLeftIcon = imageSource;
                    }
                    var minThumbImage = ResourceDictionaryManager.GetResourceObj<ImageSource>("MinBrightnessIconDrawingImage");
                    if (minThumbImage != null)
                    {
                        myImageSlider.MinThumbImage = minThumbImage;
                    }
                    textBlock_ScreenShot.Text = ResourceDictionaryManager.GetResource("Control_Light");
                    toolTipPopup.PlacementTarget = button;
                    // Example: with audio unsupported and colour temperature supported, the offset
                    // becomes -138 - 32 = -170.
                    double offsetX = -138;
                    if (!viewModel.IsSupportAudio)
                    {
                        offsetX += -32;
                    }
                    if (!viewModel.IsSupportColorTemperature)
                    {
                        offsetX += -32;
                    }
                    toolTipPopup.HorizontalOffset = offsetX;
                    toolTipPopup.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// Colour temperature uses its own colorTemperatureSlider and the ColorTemperature property
        /// instead of SliderValue, so the icons on myImageSlider are left as they were.
        /// </summary>
        private void ColorTemperatureImageButton_Click(object sender, RoutedEventArgs e)
        {
            ImageButton button = sender as ImageButton;
            if (button != null)
            {
                SingleScreenShotViewModel viewModel = DataContext as SingleScreenShotViewModel;
                if (viewModel != null)
                {
                    viewModel.IsSetVolume = false;
                    viewModel.IsColorTemperature = true;
                    // Copies the stored value into the bound property, so the slider opens at the
                    // device's current setting.
                    viewModel.ColorTemperature = viewModel.ColorTemperatureValue;

                    colorTemperatureSlider.IsEnabled = !viewModel.IsAdaptiveMode;
  

                    textBlock_ScreenShot.Text = ResourceDictionaryManager.GetResource("Control_ColorTemperature");
                    toolTipPopup.PlacementTarget = button;
                    // The offset starts at -170; with both features unsupported it ends at -234.
                    double offsetX = -170;
                    if (!viewModel.IsSupportAudio)
                    {
                        offsetX += -32;
                    }
                    if (!viewModel.IsSupportColorTemperature)
                    {
                        offsetX += -32;
                    }
                    toolTipPopup.HorizontalOffset = offsetX;
                    toolTipPopup.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// This handler calls SetSliderValue only when the mouse is released, not for each
        /// intermediate value while the thumb is dragged.
        /// </summary>
        private void Slider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            SingleScreenShotViewModel viewModel = DataContext as SingleScreenShotViewModel;
            if (viewModel != null)
            {
                viewModel.SetSliderValue();
            }
        }

        /// <summary>
        /// Same release-time call for the colour-temperature slider, using
        /// SetColorTemperatureValue.
        /// </summary>
        private void ColorSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            SingleScreenShotViewModel viewModel = DataContext as SingleScreenShotViewModel;
            if (viewModel != null)
            {
                viewModel.SetColorTemperatureValue();
            }
        }

        /// <summary>
        /// Despite the handler's name, sender must be a Border whose DataContext is a
        /// DeviceModelScreenShotInfo; the device's Sn is published under "ScreenShotSelectDevice",
        /// which is used as both the topic and the event name.
        /// </summary>
        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Border border = sender as Border;
            if(border != null)
            {
                DeviceModelScreenShotInfo deviceModelScreenShotInfo = border.DataContext as DeviceModelScreenShotInfo;
                if (deviceModelScreenShotInfo != null)
                {
                    global::Base.MessageCenter.MessageCenter.Instance.Publish("ScreenShotSelectDevice", new global::Base.MessageCenter.MessageEventArgs("ScreenShotSelectDevice", deviceModelScreenShotInfo.Sn));
                }
            }
        }

        private void GoScreenControl_Click(object sender, RoutedEventArgs e)
        {
            // The ViewType entry tells the details page to open its screen-state section.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "ViewType", MonitorHomeSettingDetailsViewType.ScreenState}
            };
            // When the router is null nothing navigates, but the popup below is still closed.
            RouterManager.Instance.MonitorHomeSettingRouter?.NavigateTo(MonitorHomeSettingNavigationRouterName.MonitorHomeSettingDetails, parameters);

            toolTipPopup.IsOpen = false;
        }

        /// <summary>
        /// An async void handler, so WPF does not wait for it. A device in state None starts a
        /// manual screenshot; any other state sets ManualLocking for 300 ms and then resets it to
        /// None.
        /// </summary>
        private async void ImageButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ImageButton button = sender as ImageButton;
            if (button != null)
            {
                var dataContext = button.DataContext;
                DeviceModelScreenShotInfo deviceModelScreenShotInfo = dataContext as DeviceModelScreenShotInfo;
                if(deviceModelScreenShotInfo != null)
                {
                    //手动截图
                    if (deviceModelScreenShotInfo.ScreenShotState == ScreenShotState.None)
                    {
                        //手动截图
                        deviceModelScreenShotInfo.OnManualScreenShot();
                    }
                    else
                    {
                        deviceModelScreenShotInfo.ScreenShotProcessState = ScreenShotProcessState.ManualLocking;
                        // The handler returns to WPF at this await and later resumes on the UI
                        // thread's synchronization context, so the reset that follows runs on the
                        // UI thread.
                        await Task.Delay(300);
                        deviceModelScreenShotInfo.ScreenShotProcessState = ScreenShotProcessState.None;
                    }
                    
                }
                
            }
            e.Handled = true;
        }

        /// <summary>
        /// Here the control's DataContext must be a ScreenShotViewModel, not the
        /// SingleScreenShotViewModel the slider handlers expect; with any other DataContext the
        /// click does nothing.
        /// </summary>
        private void ImageButton_PreviewMouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            ImageButton button = sender as ImageButton;
            if (button != null)
            {
                var dataContext = button.DataContext;
                DeviceModelScreenShotInfo deviceModelScreenShotInfo = dataContext as DeviceModelScreenShotInfo;
                if (deviceModelScreenShotInfo != null)
                {
                    if (DataContext is ScreenShotViewModel viewModel)
                    {
                        viewModel.OpenScreenShotWindow(deviceModelScreenShotInfo);
                    }

                }
            }
        }
    }
}
