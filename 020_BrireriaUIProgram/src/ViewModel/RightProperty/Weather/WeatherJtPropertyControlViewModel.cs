/*
 * Weather property panel view model that differs only by setting IsJt on construction.
 */
namespace Brireria.UI.Program.ViewModel.RightProperty.Weather
{
    public class WeatherJtPropertyControlViewModel:WeatherPropertyControlViewModel
    {
        public WeatherJtPropertyControlViewModel()
        {
            IsJt = true;
        }
    }
}
