/*
 * Deserialization target for a weather response: WeatherAboutCalrano holds an int code, a message
 * and one Weather record, and Weather holds the readings for one city. Every reading, including
 * numeric ones such as temperature, humidity, wind speed and the air quality index, is kept as a
 * string, so callers must parse it and handle empty or non-numeric text. Both classes are plain
 * objects whose setters store values without change notification.
 */
using Newtonsoft.Json;

namespace Brireria.Core.Program.Models.JsonModel.WeatherMedia
{
    public class WeatherAboutCalrano
    {
        private Weather _weather;

        [JsonProperty("weather")]
        public Weather Weather
        {
            get
            {
                return _weather;
            }
            set
            {
                this._weather = value;
            }
        }

        private string _message;

        [JsonProperty("message")]
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                this._message = value;
            }
        }

        private int _code;

        /// <summary>
        /// Code is an int on the wrapper, while Weather.Code below is a string; they are separate
        /// JSON fields at different levels.
        /// </summary>
        [JsonProperty("code")]
        public int Code
        {
            get
            {
                return _code;
            }
            set
            {
                this._code = value;
            }
        }

        public WeatherAboutCalrano()
        {
            // Assigns a fresh Weather so that Weather is non-null when the response has no
            // "weather" key; an explicit null in the JSON still replaces it.
            this.Weather = new Weather();
        }


    }

    public class Weather
    {
        private string _aqi;

        /// <summary>
        /// "aqi" and "airQuality" are read as two independent strings; nothing here derives one
        /// from the other.
        /// </summary>
        [JsonProperty("aqi")]
        public string Aqi
        {
            get
            {
                return _aqi;
            }
            set
            {
                this._aqi = value;
            }
        }

        private string _airQuality;

        [JsonProperty("airQuality")]
        public string AirQuality
        {
            get
            {
                return _airQuality;
            }
            set
            {
                this._airQuality = value;
            }
        }

        private string _cityCode;
        [JsonProperty("cityCode")]
        public string CityCode
        {
            get
            {
                return _cityCode;
            }
            set
            {
                this._cityCode = value;
            }
        }

        private string _country;
        [JsonProperty("country")]
        public string Country
        {
            get
            {
                return _country;
            }
            set
            {
                this._country = value;
            }
        }

        private string _weatherValue;
        /// <summary>
        /// The JSON key "weather" inside a Weather object maps to WeatherValue, because C# does not
        /// allow a member to share the name of its enclosing class.
        /// </summary>
        [JsonProperty("weather")]
        public string WeatherValue
        {
            get
            {
                return _weatherValue;
            }
            set
            {
                this._weatherValue = value;
            }
        }
        private string _code;
        [JsonProperty("code")]
        public string Code
        {
            get
            {
                return _code;
            }
            set
            {
                this._code = value;
            }
        }
        private string _temperature;
        /// <summary>
        /// The JSON key "temp" maps to Temperature, while the maximum and minimum readings below
        /// use "tempMax" and "tempMin".
        /// </summary>
        [JsonProperty("temp")]
        public string Temperature
        {
            get
            {
                return _temperature;
            }
            set
            {
                this._temperature = value;
            }
        }
        private string _humidity;
        [JsonProperty("humidity")]
        public string Humidity
        {
            get
            {
                return _humidity;
            }
            set
            {
                this._humidity = value;
            }
        }

        private string _windDirection;

        [JsonProperty("windDirection")]
        public string WindDirection
        {
            get
            {
                return _windDirection;
            }
            set
            {
                this._windDirection = value;
            }
        }
        private string _wind;
        [JsonProperty("wind")]
        public string Wind
        {
            get
            {
                return _wind;
            }
            set
            {
                this._wind = value;
            }
        }

        private string _windspeed;

        /// <summary>
        /// The key "windSpeed", with a capital S, maps to Windspeed; matching follows the
        /// attribute, not the property name.
        /// </summary>
        [JsonProperty("windSpeed")]
        public string Windspeed
        {
            get
            {
                return _windspeed;
            }
            set
            {
                this._windspeed = value;
            }
        }

        private string _maxTemp;
        [JsonProperty("tempMax")]
        public string MaxTemp
        {
            get
            {
                return _maxTemp;
            }
            set
            {
                this._maxTemp = value;
            }
        }

        private string _minTemp;
        [JsonProperty("tempMin")]
        public string MinTemp
        {
            get
            {
                return _minTemp;
            }
            set
            {
                this._minTemp = value;
            }
        }


    }
}
