/*
 * Describes the weather city list: CityInfo wraps a "weatherList" array of CityItemInfo entries,
 * each with a language, country, province, city, town, code and type flag. CityItemInfo also keeps
 * two UI-only values, HasUpload and CityString, which have no JSON key. CityString is rebuilt from
 * the four place names each time Town is set. UnicodeToString is a static helper that turns a run
 * of six-character escape sequences into text.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using System.Collections.ObjectModel;
using System.Text;

namespace Brireria.Core.Program.Models.JsonModel.WeatherMedia
{
    public class CityInfo : ViewModelBase
    {
        public CityInfo()
        {
            // Starts with an empty list, so entries can be added before any JSON is loaded.
            CityListInfo = new ObservableCollection<CityItemInfo>();
        }


        private ObservableCollection<CityItemInfo> _cityListInfo;
        /// <summary>
        /// 城市列表信息
        /// </summary>
        [JsonProperty("weatherList")]
        public ObservableCollection<CityItemInfo> CityListInfo
        {
            get
            {
                return _cityListInfo;
            }
            set
            {
                SetProperty(ref _cityListInfo, value, true);
            }
        }
    }

    public class CityItemInfo : ViewModelBase
    {
        public CityItemInfo()
        {
        }
        
        /// <summary>
        /// 标记是否已上传
        /// </summary>
        private bool _hasUpload;
        /// <summary>
        /// Only records a flag; nothing in this class sets or reads it.
        /// </summary>
        public bool HasUpload
        {
            get { return _hasUpload; }
            set { SetProperty(ref _hasUpload, value, true); }
        }

        /// <summary>
        /// 显示在UI上文本
        /// </summary>
        private string _cityString;
        public string CityString
        {
            get { return _cityString; }
            set { SetProperty(ref _cityString, value, true); }
        }

        private string _lang;
        //语言
        [JsonProperty("lang")]
        public string Lang
        {
            get { return _lang; }
            set { SetProperty(ref _lang, value, true); }
        }

        private string _country;
        /// <summary>
        /// 国家
        /// </summary>
        [JsonProperty("country")]
        public string Country
        {
            get { return _country; }
            set { SetProperty(ref _country, value, true); }
        }

        private string _province;
        /// <summary>
        /// 省
        /// </summary>
        [JsonProperty("province")]
        public string Province
        {
            get { return _province; }
            set { SetProperty(ref _province, value, true); }
        }

        private string _city;
        /// <summary>
        /// 市
        /// </summary>
        [JsonProperty("city")]
        public string City
        {
            get { return _city; }
            set { SetProperty(ref _city, value, true); }
        }

        private string _town;
        [JsonProperty("town")]
        public string Town
        {
            get { return _town; }
            // CityString is rebuilt only when Town is set, so Country, Province and City must be
            // assigned first. With "A", "B", "C" and "D" it becomes "A B C D"; a null part adds
            // nothing but keeps its spaces. During deserialization, a "town" key that comes before
            // the others leaves those parts out.
            set { SetProperty(ref _town, value, true); CityString= Country+" "+Province+" "+City+" "+Town; }
        }

        private string _cityCode;
        [JsonProperty("code")]
        public string CityCode
        {
            get { return _cityCode; }
            set { SetProperty(ref _cityCode, value, true); }
        }

        /// <summary>
        /// TypeSource is a string here, while SelectedCityItem keeps an int of the same name, so
        /// callers must convert when they copy between the two.
        /// </summary>
        private string _typeSource;
        [JsonProperty("type")]
        /// <summary>
        /// 0:中国 1:外国
        /// </summary>
       public string TypeSource
        {
            get { return _typeSource; }
            set { SetProperty(ref _typeSource, value, true); }
        }

        public static string UnicodeToString(string srcText)
        {
            string dst = "";
            if (srcText != null)
            {
                string src = srcText;
                int len = srcText.Length / 6;
                for (int i = 0; i <= len - 1; i++)
                {
                    string str = "";
                    str = src.Substring(0, 6).Substring(2);
                    src = src.Substring(6);
                    // The first two hex digits go into bytes[1] and the last two into bytes[0],
                    // because Encoding.Unicode reads UTF-16 little-endian; a non-hex digit makes
                    // int.Parse throw FormatException.
                    byte[] bytes = new byte[2];
                    bytes[1] = byte.Parse(int.Parse(str.Substring(0, 2), System.Globalization.NumberStyles.HexNumber).ToString());
                    bytes[0] = byte.Parse(int.Parse(str.Substring(2, 2), System.Globalization.NumberStyles.HexNumber).ToString());
                    dst += Encoding.Unicode.GetString(bytes);
                }
            }
            return dst;
        }
    }
}
