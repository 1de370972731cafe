/*
 * Plain JSON shapes for weather city file listings and upload or match results.
 * WeatherCityFileInfo lists per-language files, each with a version and URL, under "data".
 * UploadWeatherCityResult carries only a "status_code", and WeatherCityMatchListInfo pairs a
 * "status_code" with a "list" of match items. These snake_case keys differ from the camelCase ones
 * used elsewhere, so each attribute must match the JSON exactly, and lists created in the
 * constructors stay empty when their key is missing.
 */
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace Brireria.Core.Program.Models.JsonModel.WeatherMedia
{
    public class WeatherCityFileInfo
    {
        public WeatherCityFileInfo()
        {
            WeatherCityFileList = new ObservableCollection<WeatherCityFileItem>();
        }
        private ObservableCollection<WeatherCityFileItem> _weatherCityFileList;

        [JsonProperty("data")]
        public ObservableCollection<WeatherCityFileItem> WeatherCityFileList
        {
            get
            {
                return _weatherCityFileList;
            }
            set
            {
                _weatherCityFileList = value;
            }
        }
    }

    /// <summary>
    /// Describes one file per language; Version and URL are kept as strings, and nothing here
    /// compares versions or checks the URL.
    /// </summary>
    public class WeatherCityFileItem
    {
        public WeatherCityFileItem()
        {

        }

        private string _language;

        [JsonProperty("lang")]
        public string Language
        {
            get
            {
                return _language;
            }
            set
            {
                this._language = value;
            }
        }

        private string _version;

        [JsonProperty("version")]
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        private string _url;

        [JsonProperty("url")]
        public string URL
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
            }
        }
    }

    /// <summary>
    /// Only the status code is mapped; any other field in the JSON is ignored by Newtonsoft.Json's
    /// default settings.
    /// </summary>
    public class UploadWeatherCityResult
    {
        public UploadWeatherCityResult()
        {

        }

        private int _statusCode;

        [JsonProperty("status_code")]
        public int StatusCode
        {
            get
            {
                return _statusCode;
            }
            set
            {
                _statusCode = value;
            }
        }

    }

    public class WeatherCityMatchListInfo
    {
        public WeatherCityMatchListInfo()
        {
            WeatherCityMatchList = new ObservableCollection<WeatherCityMatchItem>();
        }

        /// <summary>
        /// StatusCode stays 0 when "status_code" is absent from the JSON.
        /// </summary>
        private int _statusCode;
        [JsonProperty("status_code")]
        public int StatusCode
        {
            get
            {
                return _statusCode;
            }
            set
            {
                _statusCode = value;
            }
        }

        private ObservableCollection<WeatherCityMatchItem> _weatherCityMatchList;

        [JsonProperty("list")]
        public ObservableCollection<WeatherCityMatchItem> WeatherCityMatchList
        {
            get
            {
                return _weatherCityMatchList;
            }
            set
            {
                _weatherCityMatchList = value;
            }
        }
    }

}
