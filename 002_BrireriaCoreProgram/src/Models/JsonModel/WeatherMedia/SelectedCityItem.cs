/*
 * Holds one chosen city for the UI: display text, city name, code and an int TypeSource. Every
 * setter goes through SetProperty, and no member has a JSON attribute.
 */
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Program.Models.JsonModel.WeatherMedia
{
    public class SelectedCityItem : ViewModelBase
    {
        public SelectedCityItem()
        {
        }

        private string _cityString;
        /// <summary>
        /// 显示在UI上文本
        /// </summary>
        public string CityString
        {
            get { return _cityString; }
            set { SetProperty(ref _cityString, value, true); }
        }

        private string _city;
        /// <summary>
        /// 城市
        /// </summary>
        public string City
        {
            get { return _city; }
            set { SetProperty(ref _city, value, true); }
        }

        private string _cityCode;
        public string CityCode
        {
            get { return _cityCode; }
            set { SetProperty(ref _cityCode, value, true); }
        }

        /// <summary>
        /// TypeSource is an int here, while CityItemInfo.TypeSource is a string such as "0", so the
        /// value must be converted when copying between them.
        /// </summary>
        private int _typeSource;
        /// <summary>
        /// 0:中国 1:外国
        /// </summary>
        public int TypeSource
        {
            get { return _typeSource; }
            set { SetProperty(ref _typeSource, value, true); }
        }
    }
}
