/*
 * Edits APN settings in a fixed-size window that matches the main window and is closed by its
 * button. Each LostFocus handler reads the sending WatermarkTextBox and sets one error flag on the
 * ApnInfoViewModel in DataContext. A handler does nothing if either cast fails.
 */
using Brireria.UI.Common.Component.Textboxs;
using Brireria.UI.MonitorControl.ViewModel.FourG;
using System.Windows;

namespace Brireria.UI.MonitorControl.View.FourG
{
    /// <summary>
    /// ApnInfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ApnInfoWindow : Window
    {
        public ApnInfoWindow()
        {
            InitializeComponent();

            Owner = Application.Current.MainWindow;
            ResizeMode = ResizeMode.NoResize;
            // Requires Application.Current.MainWindow to be set, because its rendered size becomes
            // this window's fixed size.
            Width = Application.Current.MainWindow.ActualWidth;
            Height = Application.Current.MainWindow.ActualHeight;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CarrierNameTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            WatermarkTextBox view = sender as WatermarkTextBox;
            if (view!=null)
            {
                ApnInfoViewModel apnInfoVM=DataContext as ApnInfoViewModel;
                if (apnInfoVM!=null)
                {
                    // Any non-empty carrier name clears the flag.
                    apnInfoVM.IsShowCarrierNameError = view.Text.Length < 1 ;
                }
            }
        }
        private void WatermarkTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            WatermarkTextBox view = sender as WatermarkTextBox;
            if (view != null)
            {
                ApnInfoViewModel apnInfoVM = DataContext as ApnInfoViewModel;
                if (apnInfoVM != null)
                {
                    // The APN error is set both for empty text and for text that Apns.Contains
                    // reports as present.
                    apnInfoVM.IsShowApnError = view.Text.Length < 1 || apnInfoVM.Apns.Contains(view.Text);
                }
            }
        }

        private void NumbiricTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            WatermarkTextBox view = sender as WatermarkTextBox;
            if (view != null)
            {
                ApnInfoViewModel apnInfoVM = DataContext as ApnInfoViewModel;
                if (apnInfoVM != null)
                {
                    // Only the length is checked: "46" is flagged, while "460" or any longer text
                    // clears the flag. Digits are not verified here.
                    apnInfoVM.IsShowMccError = view.Text.Length<3 ; 
                }
            }
        }

        private void NumbiricTextBox_LostFocus_1(object sender, RoutedEventArgs e)
        {
            WatermarkTextBox view = sender as WatermarkTextBox;
            if (view != null)
            {
                ApnInfoViewModel apnInfoVM = DataContext as ApnInfoViewModel;
                if (apnInfoVM != null)
                {
                    // Two or more characters clear the Mnc flag, so "1" is flagged and "01" is
                    // not.
                    apnInfoVM.IsShowMncError = view.Text.Length<2;
                }
            }
        }
    }
}
