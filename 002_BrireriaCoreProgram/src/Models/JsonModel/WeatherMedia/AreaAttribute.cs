/*
 * Holds a location selection (country, province, city, city code and county) for UI binding and
 * JSON, and reports location changes through one callback. The constructor subscribes the object
 * to its own PropertyChanged event. The handler calls PropertyChangedAction when Country,
 * Province, City or CityCode changes, which relies on SetProperty raising PropertyChanged with
 * those names. Changes to County, or to any other property, are ignored by the handler. The
 * finalizer detaches the handler and clears the callback.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using System;

namespace Brireria.Core.Program.Models.JsonModel.WeatherMedia
{
    [Serializable]
    public class AreaAttribute : ViewModelBase
    {
        /// <summary>
        /// A public field excluded from JSON; the owner assigns one parameterless callback here,
        /// and while it is null, changes are not reported.
        /// </summary>
        [JsonIgnore]
        public Action PropertyChangedAction;

        /// <summary>
        /// All five location strings start as empty strings, not null.
        /// </summary>
        private string _country = "";
        /// <summary>
        /// 国家
        /// </summary>
        [JsonProperty("country")]
        public string Country
        {
            get
            {
                return _country;
            }
            set
            {
                SetProperty(ref _country, value, true);
            }
        }

        private string _province = "";
        /// <summary>
        /// 省
        /// </summary>
        [JsonProperty("province")]
        public string Province
        {
            get
            {
                return _province;
            }
            set
            {
                SetProperty(ref _province, value, true);
            }
        }

        private string _city = "";
        /// <summary>
        /// 城市
        /// </summary>
        [JsonProperty("city")]
        public string City
        {
            get
            {
                return _city;
            }
            set
            {
                SetProperty(ref _city, value, true);
            }
        }

        private string _cityCode = "";
        /// <summary>
        /// 城市Code
        /// </summary>
        [JsonProperty("cityCode")]
        public string CityCode
        {
            get
            {
                return _cityCode;
            }
            set
            {
                SetProperty(ref _cityCode, value, true);
            }
        }

        /// <summary>
        /// County goes through SetProperty like the other fields, but it is the one location value
        /// the handler below does not forward.
        /// </summary>
        private string _county = "";
        /// <summary>
        /// 区域
        /// </summary>
        [JsonProperty("county")]
        public string County
        {
            get
            {
                return _county;
            }
            set
            {
                SetProperty(ref _county, value, true);
            }
        }

        public AreaAttribute()
        {
            PropertyChanged += AreaAttribute_PropertyChanged;
        }

        ~AreaAttribute()
        {
            PropertyChanged -= AreaAttribute_PropertyChanged;
            if (PropertyChangedAction != null)
            {
                PropertyChangedAction = null;
            }
        }

        private void AreaAttribute_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // nameof keeps these cases in step with property renames; setting City raises
                // "City" and reaches the callback, while setting County falls through to the
                // default case.
                case nameof(Country):
                case nameof(Province):
                case nameof(City):
                case nameof(CityCode):
                    if (PropertyChangedAction != null)
                    {
                        PropertyChangedAction();
                    }
                    break;
                default:
                    break;
            }
        }

        private void InitialAreaValue()
        {
        }

    }
}
