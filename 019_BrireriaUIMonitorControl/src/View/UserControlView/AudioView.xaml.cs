/*
 * Sends an audio value to AudioViewVM.SetAudio when a numeric box loses focus or gets Enter, and
 * when a slider is released.
 */
using Brireria.Base.Log;
using Brireria.UI.Common.Component.Controls;
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Brireria.UI.MonitorControl.View.UserControlView
{
    /// <summary>
    /// AudioView.xaml 的交互逻辑
    /// </summary>
    public partial class AudioView :UserControl
    {
        public AudioView()
        {
            InitializeComponent();
        }

        private void Numer_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key==Key.Enter)
            {
                // Enter reuses the focus-loss path; passing null for the event args works because
                // that handler never reads them.
                Numer_LostFocus(sender,null);
            }
        }

        private void Numer_LostFocus(object sender, RoutedEventArgs e)
        {
            if(this.DataContext is AudioViewVM vm)
            {
                if(sender is NumericControl numer)
                {                  
                    vm.SetAudio((int)numer.Value);
                }
            }
        }
        private void Slider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.DataContext is AudioViewVM vm)
            {
                if (sender is Slider slider)
                {
                    // Fires on mouse release rather than on every value change, so a drag sends
                    // one value; the int cast truncates, for example 47.8 becomes 47. Keyboard
                    // changes to the slider do not reach this handler.
                    vm.SetAudio((int)slider.Value);
                }
            }
        }

      
    }
}
