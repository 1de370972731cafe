/*
 * Code-behind for the weather property panel, which forwards user edits to its view model. Slider
 * moves are truncated to whole numbers, and clicks and combo box selection changes both run the
 * view model's DataChangedCommand. On load, the panel hands its disList control to the view model
 * and may fill DisplayItems with a default list.
 */
using Brireria.Core.Program.Models;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.UI.Common;
using Brireria.UI.Common.Component.Controls;
using Brireria.UI.Program.ViewModel;
using Brireria.UI.Program.ViewModel.RightProperty;
using Brireria.UI.Program.ViewModel.RightProperty.Weather;

using System;
using System.Windows;
using System.Windows.Controls;


namespace Brireria.UI.Program.View.RightProperty
{
    /// <summary>
    /// WeatherPropertyControl.xaml 的交互逻辑
    /// </summary>
    public partial class WeatherPropertyControl : UserControl
    {
        public WeatherPropertyControl()
        {
            InitializeComponent();
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The sender is used instead of a named slider, so one handler can serve several
            // sliders. A sender that is not a Slider is ignored.
            var thisSlider = sender as Slider;
            if (thisSlider == null)
            {
                return;
            }
            thisSlider.Value = (int)thisSlider.Value;
        }

        private void playStatic_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens when DataContext is not a WeatherPropertyControlViewModel. Otherwise
            // the command runs with a null parameter.
            if ((this.DataContext as WeatherPropertyControlViewModel) != null)
            {
                (this.DataContext as WeatherPropertyControlViewModel).DataChangedCommand.Execute(null);
            }
        }

        private void ComboBoxControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((this.DataContext as WeatherPropertyControlViewModel) != null)
            {
                (this.DataContext as WeatherPropertyControlViewModel).DataChangedCommand.Execute(null);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF can raise Loaded again when the panel re-enters the visual tree, so every step
            // below has to tolerate repeats.
            var vm = this.DataContext as WeatherPropertyControlViewModel;

            if (vm is null)
            {
                return;
            }

            if (vm.MediaInfo is not null)
            {
                vm.DisListControl = this.disList;
            }
            // The view model keeps a reference to this panel's disList element whether or not
            // MediaInfo is set.
            vm.DisListControl = this.disList;

            //只有编辑节目时存在mediaInfo，且没有DisplayItems数据
            if (vm.MediaInfo is not null && vm.DisplayItems is null)
            {
                vm.DisplayItems = null;
                // The default list is built for the weather media type, and IsJt decides its
                // content.
                vm.DisplayItems = WeatherRTdataItems.SetWeatherDefault(vm.IsJt);
            }
        }
    }
}
