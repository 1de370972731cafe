/*
 * Maps one city search result from short JSON keys. Setting Country, Province, ParentCity or City
 * rebuilds CityString, the text shown for the match. While JSON is read, CityString therefore
 * changes after each of these four keys and is complete only once all of them have been read.
 * CityCode, TimeZone and Type are stored without side effects.
 */
using Newtonsoft.Json;

namespace Brireria.Core.Program.Models.JsonModel.WeatherMedia;

public class WeatherCityMatchItem
{
    #region Properties

    private string _cityString;

    /// <summary>
    /// 用来获取显
    /// </summary>
    public string CityString
    {
        // Rewritten by GetCityString whenever one of the four location parts changes, so a value
        // set here directly does not last past the next such change.
        get { return _cityString; }
        set { _cityString = value; }
    }

    private string _cityCode;

    [JsonProperty("cid")]
    public string CityCode
    {
        get { return _cityCode; }
        set { _cityCode = value; }
    }

    private string _country;

    [JsonProperty("cnty")]
    public string Country
    {
        get { return _country; }
        set
        {
            _country = value;

            GetCityString();
        }
    }

    private string _province;

    [JsonProperty("admin_area")]
    public string Province
    {
        get { return _province; }
        set
        {
            _province = value;

            GetCityString();
        }
    }

    private string _parentCity;

    [JsonProperty("parent_city")]
    public string ParentCity
    {
        get { return _parentCity; }
        set
        {
            _parentCity = value;

            GetCityString();
        }
    }

    private string _city;

    [JsonProperty("location")]
    public string City
    {
        get { return _city; }
        set
        {
            _city = value;

            GetCityString();
        }
    }

    private string _timeZone;

    [JsonProperty("tz")]
    public string TimeZone
    {
        get { return _timeZone; }
        set { _timeZone = value; }
    }

    private string _type;

    [JsonProperty("type")]
    public string Type
    {
        get { return _type; }
        set { _type = value; }
    }

    #endregion

    /// <summary>
    /// 根据国家、省份、上级城市、城市拼接成显示文本
    /// </summary>
    private void GetCityString()
    {
        // Each non-empty part is followed by one space and null or empty parts are skipped; for
        // example Country "China", Province null, ParentCity "Beijing" and City "Beijing" give
        // "China Beijing Beijing ", which keeps a trailing space.
        string country = Country == null || Country == "" ? "" : Country + " ";
        string province = Province == null || Province == "" ? "" : Province + " ";
        string parentCity = ParentCity == null || ParentCity == "" ? "" : ParentCity + " ";
        string city = City == null || City == "" ? "" : City + " ";
        CityString = country + province + parentCity + city;
    }

}
