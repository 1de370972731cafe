/*
 * Passes edits from the group screen state view to the GroupScreenStateViewModel held in
 * DataContext. Brightness and color temperature are sent when a slider's mouse button is released
 * or a numeric box loses focus. Other numeric boxes and sliders only signal a change through
 * OnValueChangeCommand. Auto-screen check box clicks are intercepted, and the view model's
 * commands decide the outcome.
 */
using Brireria.Base.FrameRouter.Attributes;
using Brireria.Base.Log;
using Brireria.UI.Common.Component.Controls;
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.View.UserControlView
{
    /// <summary>
    /// GroupScreenStateView.xaml 的交互逻辑
    /// </summary>
    [InjectViewModel(typeof(GroupScreenStateViewModel))]
    public partial class GroupScreenStateView : UserControl
    {
        public GroupScreenStateView()
        {

            InitializeComponent();
        }


        /// <summary>
        /// Enter does not commit the brightness directly; it only moves focus from the box to
        /// briSlider.
        /// </summary>
        private void BriNumer_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                briSlider.Focus();
            }
        }

        private void BriSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The int cast truncates the slider value, so 42.9 becomes 42, whereas the color
            // temperature slider rounds.
            briSlider.Focus();
            ((GroupScreenStateViewModel)this.DataContext).SetBrightnessValue((int)briSlider.Value);
        }

        private void BriNumer_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is GroupScreenStateViewModel viewModel &&
                sender is NumericControl numerator)
            {
                viewModel.SetBrightnessValue((int)numerator.Value);
            }

        }

        private void ColorSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.DataContext is GroupScreenStateViewModel viewModel &&
                sender is Slider numerator)
            {
                // Math.Round with zero digits rounds halves to even, so 42.5 gives 42 and 43.5
                // gives 44 before the cast.
                viewModel.SetColorTemperatureValue((int)Math.Round(numerator.Value, 0));
            }
            // Focus moves to the slider even when the view model or sender check fails.
            ColorTemperatureSlider.Focus();
        }

        private void ScreenRadioButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled first stops the check box from toggling itself, so
            // IsChecked below still holds the state from before the click.
            e.Handled = true;
            if (this.DataContext is GroupScreenStateViewModel viewModel &&
                sender is CheckBox rdb)
            {
                try
                {
                    // A checked box runs SelectedAutoScreenState and an unchecked one runs
                    // AutoScreenSetCommand.
                    if (rdb.IsChecked == true)
                        viewModel.SelectedAutoScreenState.Execute(null);
                    else
                        viewModel.AutoScreenSetCommand.Execute(null);
                }
                catch (Exception ex)
                {
                    // Exceptions from either command are logged with their stack trace and
                    // swallowed.
                    NLogHelper.LogError(ex.Message + ex.StackTrace);
                }
            }
        }
        private void Numer_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter reuses the lost-focus path and passes null event args, which that handler
                // never reads.
                Numer_LostFocus(sender, null);
            }
        }
        private void Numer_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is GroupScreenStateViewModel viewModel &&
                sender is NumericControl numerator)
            {
                // Only the sender's type is checked; no value is read from the control or passed
                // on.
                viewModel.OnValueChangeCommand(null);
            }
        }
        private void Slider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {

            if (this.DataContext is GroupScreenStateViewModel viewModel &&
                     sender is Slider numerator)
            {
                viewModel.OnValueChangeCommand(null);
            }

        }

    }
}
