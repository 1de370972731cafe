/*
 * Newtonsoft.Json data shape for a weather city: the 'cityNewCode' and 'area' keys map to plain
 * properties that raise no change notification.
 */
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel.WeatherMedia;
using Brireria.UI.Program.Helper;
using System.CodeDom;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Brireria.UI.Program.ViewModel.RightProperty.Weather
{
    public class CityProperty
    {
        /// <summary>
        /// Stored exactly as deserialized, with no validation.
        /// </summary>
        private string cityNewCode;
        [Newtonsoft.Json.JsonProperty("cityNewCode")]
        public string CityNewCode
        {
            set
            {
                cityNewCode = value;
            }
            get
            {
                return cityNewCode;
            }
        }

        private AreaAttribute _areaAttribute;
        [Newtonsoft.Json.JsonProperty("area")]
        public AreaAttribute AreaAttribute
        {
            set
            {
                _areaAttribute = value;
            }
            get
            {
                return _areaAttribute;
            }
        }
        /// <summary>
        /// Shape of a city lookup response with 'status_code' and a 'list' of matches. When a key
        /// is missing, CityList stays null and StatusCode 0.
        /// </summary>
        public class WeatherCityResponse
        {
            [Newtonsoft.Json.JsonProperty("status_code")]
            public int StatusCode { get; set; }

            [Newtonsoft.Json.JsonProperty("list")]
            public List<WeatherCityMatchItem> CityList { get; set; }
        }
    }
}
