/*
 * Holds the web address settings; the UrlModel constructor creates WeatherUrlModel, so that
 * property is not null by default.
 */
namespace Brireria.Core.Program.Models.JsonModel.WeatherMedia.WeatherData;

public class UrlModel
{
    public UrlModel()
    {
        WeatherUrlModel = new WeatherUrlModel();
    }

    public WeatherUrlModel WeatherUrlModel { get; set; }
}

public class WeatherUrlModel
{
    /// <summary>
    /// 城市列表
    /// </summary>
    public string WeatherCityList { get; set; } = "https://weather-api.example/api/city/search";
}
