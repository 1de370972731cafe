/*
 * A full-size dialog for adding or editing a virtual device, depending on whether a device model
 * is passed in. The model reaches the view model only once the window has loaded, and confirmation
 * is decided by the view model.
 */
using brireria.Core.Device.Model.Device;
using Brireria.UI.Device.ViewModel.Demo;
using System;
using System.Windows;
using Brireria.Base.Utils.Helper;
using System.Windows.Controls;

namespace Brireria.UI.Device.View.Demo
{
    /// <summary>
    /// AddVirtualDeviceWindow.xaml 的互動邏輯
    /// </summary>
    public partial class AddVirtualDeviceWindow : Window
    {
        private DeviceModel _deviceModel;

        public Action OnConfirmAction;

        /// <summary>
        /// A null model means adding a new device; a non-null one means editing that device.
        /// </summary>
        public AddVirtualDeviceWindow(DeviceModel deviceModel = null)
        {
            InitializeComponent();
            _deviceModel = deviceModel;

            // Matching the main window's current size makes the dialog cover it completely.
            Owner = Application.Current.MainWindow;
            Width = Application.Current.MainWindow.ActualWidth;
            Height = Application.Current.MainWindow.ActualHeight;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The model is handed over here rather than in the constructor, after DataContext from the
        /// markup is available; an edit also gets the localized edit title.
        /// </summary>
        private void FrameworkElement_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is AddVirtualDeviceViewModel viewModel)
            {
                viewModel.SetDeviceModel(_deviceModel);
            }

            if (_deviceModel != null)
            {
                this.Title = ResourceDictionaryManager.GetResource("Demo_Edit_Device");
            }
        }

        /// <summary>
        /// If OnConfirm returns false, the window stays open and the caller's callback is not run.
        /// </summary>
        private void ConfirmButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is AddVirtualDeviceViewModel viewModel)
            {
                if (viewModel.OnConfirm())
                {
                    OnConfirmAction?.Invoke();
                    this.Close();
                }
            }
        }
    }
}
