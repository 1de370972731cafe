/*
 * Plain deserialization targets for a location list file shaped as a tree: the root holds
 * countries, each country its provinces, each province its cities and each city its towns. The
 * JSON keys are singular ("Country", "Province", "City", "Town"), but each one maps to a list.
 * Every level that has children creates an empty list in its constructor, so a key missing from
 * the JSON leaves an empty list rather than null, while an explicit null still replaces it. None
 * of these classes derives from ViewModelBase, so their setters only store values.
 */
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace Brireria.Core.Program.Models.JsonModel.WeatherMedia
{
    public class AreaFileInfo
    {
        public AreaFileInfo()
        {
            CountryList = new ObservableCollection<Country>();
        }

        private ObservableCollection<Country> _countryList;

        [JsonProperty("Country")]
        public ObservableCollection<Country> CountryList
        {
            get
            {
                return _countryList;
            }
            set
            {
                this._countryList = value;
            }
        }


    }

    /// <summary>
    /// Alongside its name, a country gives DefaultProvince and DefaultCity as plain strings;
    /// nothing here checks that they name entries in ProvinceList.
    /// </summary>
    public class Country
    {
        public Country()
        {
            ProvinceList = new ObservableCollection<Province>();
        }

        private string _name;

        [JsonProperty("Name")]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                this._name = value;
            }
        }

        private string _defaultProvince;

        [JsonProperty("DefaultProvince")]
        public string DefaultProvince
        {
            get
            {
                return _defaultProvince;
            }
            set
            {
                this._defaultProvince = value;
            }
        }

        private string _defaultCity;

        [JsonProperty("DefaultCity")]
        public string DefaultCity
        {
            get
            {
                return _defaultCity;
            }
            set
            {
                this._defaultCity = value;
            }
        }

        private ObservableCollection<Province> _provinceList;

        [JsonProperty("Province")]
        public ObservableCollection<Province> ProvinceList
        {
            get
            {
                return _provinceList;
            }
            set
            {
                this._provinceList = value;
            }
        }

    }
    public class Province
    {
        public Province()
        {
            CityList = new ObservableCollection<City>();
        }

        private string _name;
        [JsonProperty("Name")]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                this._name = value;
            }
        }

        private ObservableCollection<City> _cityList;

        [JsonProperty("City")]
        public ObservableCollection<City> CityList
        {
            get
            {
                return _cityList;
            }
            set
            {
                this._cityList = value;
            }
        }
    }
    /// <summary>
    /// A city carries two separate string codes, ChinaCode and WeatherCode, kept exactly as read
    /// from the JSON; the towns below it have only a name and ChinaCode.
    /// </summary>
    public class City
    {
        public City()
        {
            TownList = new ObservableCollection<Town>();
        }
        private string _name;
        [JsonProperty("Name")]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                this._name = value;
            }
        }

        private string _chinaCode;

        [JsonProperty("ChinaCode")]
        public string ChinaCode
        {
            get
            {
                return _chinaCode;
            }
            set
            {
                this._chinaCode = value;
            }
        }

        private string _weatherCode;
        [JsonProperty("WeatherCode")]
        public string WeatherCode
        {
            get
            {
                return _weatherCode;
            }
            set
            {
                this._weatherCode = value;
            }
        }

        private ObservableCollection<Town> _townList;
        [JsonProperty("Town")]
        public ObservableCollection<Town> TownList
        {
            get
            {
                return _townList;
            }
            set
            {
                this._townList = value;
            }
        }
    }
    /// <summary>
    /// Town is the leaf of the tree: it has no child list and no constructor, so its fields stay
    /// null until set.
    /// </summary>
    public class Town
    {
        private string _name;

        [JsonProperty("Name")]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                this._name = value;
            }
        }

        private string _chinaCode;

        [JsonProperty("ChinaCode")]
        public string ChinaCode
        {
            get
            {
                return _chinaCode;
            }
            set
            {
                this._chinaCode = value;
            }
        }
    }
}
