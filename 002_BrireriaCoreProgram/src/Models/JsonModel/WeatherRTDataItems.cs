/*
 * Builds fresh default lists of environment data items for two kinds of display: a five-entry
 * weather list and a nine-entry real-time sensor list. Each call creates new items, so callers can
 * edit or bind the returned ObservableCollection without affecting later defaults. Every item
 * starts selected. Display names come from ResourceDictionaryManager by key, except for the PM2.5,
 * PM10 and CO2 entries, which use literal names.
 */
using Brireria.Base.Utils.Helper;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Brireria.Core.Program.Models.JsonModel
{
    public static class WeatherRTdataItems
    {
        /// <summary>
        /// Returns the five weather items "$w", "$t", "$b", "$c" and "$h" in that order;
        /// isJtProgram swaps in a different wind entry.
        /// </summary>
        public static ObservableCollection<WeatherMedia.RealTimeMedia.EnvironmentDataItem> SetWeatherDefault(bool isJtProgram = false)
        {
            // Items with IsListUnit false carry a fixed UnitStr, while list items offer a UnitList
            // where UnitIndex 0 picks the first unit, so both temperature entries default to "℃",
            // and both set IsUniformUnits.
            ObservableCollection<WeatherMedia.RealTimeMedia.EnvironmentDataItem> items = new ObservableCollection<WeatherMedia.RealTimeMedia.EnvironmentDataItem>()
                {
                    new WeatherMedia.RealTimeMedia.EnvironmentDataItem() { Key = "$w", IsSelected = true, Name = ResourceDictionaryManager.GetResource("PlayList_Edit_weather", "天气"), IsListUnit = false ,UnitStr=""},
                    new WeatherMedia.RealTimeMedia.EnvironmentDataItem() { Key = "$t", IsSelected = true, Name =ResourceDictionaryManager.GetResource("UC_Temp","温度"), IsListUnit=true, UnitList=new List<string>(){"℃","°(C)","℉","°(F)"}, UnitIndex=0 ,IsUniformUnits=true},
                    new WeatherMedia.RealTimeMedia.EnvironmentDataItem() { Key = "$b", IsSelected = true, Name = ResourceDictionaryManager.GetResource("PLMWeather_WindPower2","风力"), IsListUnit =false , UnitStr="" }, 
                    new WeatherMedia.RealTimeMedia.EnvironmentDataItem() { Key = "$c", IsSelected = true, Name = ResourceDictionaryManager.GetResource("PLMWeather_CurTemperature2", "当前温度"), IsListUnit = true, UnitList = new List<string>() { "℃", "°(C)", "℉", "°(F)" }, UnitIndex = 0, IsUniformUnits = true }, 
                    new WeatherMedia.RealTimeMedia.EnvironmentDataItem() { Key = "$h", IsSelected = true, Name = ResourceDictionaryManager.GetResource("PLMWeather_Humidity2", "湿度"), IsListUnit = false, UnitStr = "%", UnitIndex=0 }, 
                };
            // The replacement targets index 2, which must stay the "$b" wind entry; reordering the
            // initializer would make this overwrite a different item.
            if (isJtProgram) 
            { 
                // For this variant, wind power becomes a list-unit item with two choices, a
                // localized unit and "m/s", defaulting to the first.
                items[2] = new WeatherMedia.RealTimeMedia.EnvironmentDataItem() { Key = "$b", IsSelected = true, Name = ResourceDictionaryManager.GetResource("PLMWeather_WindPower2", "风力"), IsListUnit = true, UnitList = new List<string>() { ResourceDictionaryManager.GetResource("WIND_POWER_UNIT", "级"), "m/s" }, UnitIndex = 0 };
            }
            return items;
        }

        /// <summary>
        /// Returns nine items keyed "$n", "$t", "$AH", "$AP", "$WS", "$WD", "$PM2.5", "$PM10" and
        /// "$CO2", in that order.
        /// </summary>
        public static ObservableCollection<WeatherMedia.RealTimeMedia.EnvironmentDataItem> SetRTDefault()
        {
            // Only the temperature entry enables IsShowCompensation and IsShowDisplayBit, and
            // unlike the weather list it leaves IsUniformUnits unset. Pressure offers six units
            // and wind speed three, each defaulting to index 0, which gives "kPa" and "km/h".
            ObservableCollection<WeatherMedia.RealTimeMedia.EnvironmentDataItem> weather = new ObservableCollection<WeatherMedia.RealTimeMedia.EnvironmentDataItem>()
                        {
                            new WeatherMedia.RealTimeMedia.EnvironmentDataItem() { Key = "$n", IsSelected = true, Name = ResourceDictionaryManager.GetResource("UC_Noise", "噪声"), IsListUnit = false,UnitStr="dB" },
                            new WeatherMedia.RealTimeMedia.EnvironmentDataItem() { Key = "$t", IsSelected = true, Name = ResourceDictionaryManager.GetResource("UC_Temp","温度"), IsListUnit=true, UnitList=new List<string>(){"℃","°(C)","℉","°(F)"}, UnitIndex=0 ,IsShowCompensation=true,IsShowDisplayBit=true},
                            new WeatherMedia.RealTimeMedia.EnvironmentDataItem() { Key = "$AH", IsSelected = true, Name = ResourceDictionaryManager.GetResource("UC_RH", "气湿"), IsListUnit = false,UnitStr="%RH" },
                            new WeatherMedia.RealTimeMedia.EnvironmentDataItem() { Key = "$AP", IsSelected = true, Name = ResourceDictionaryManager.GetResource("UC_AP", "气压"), IsListUnit = true, UnitList=new List<string>(){"kPa","bar","atm","mmHg","Torr","kgf/c㎡" } , UnitIndex=0  },
                            new WeatherMedia.RealTimeMedia.EnvironmentDataItem() { Key = "$WS", IsSelected = true, Name = ResourceDictionaryManager.GetResource("UC_WS", "风速"), IsListUnit = true, UnitList=new List<string>(){"km/h","m/s","级" } , UnitIndex=0 },
                            new WeatherMedia.RealTimeMedia.EnvironmentDataItem() { Key = "$WD", IsSelected = true, Name = ResourceDictionaryManager.GetResource("UC_WD", "风向"), IsListUnit =false,UnitStr=""},
                            new WeatherMedia.RealTimeMedia.EnvironmentDataItem() { Key = "$PM2.5", IsSelected = true, Name = "PM2.5", IsListUnit = false, UnitStr="ug/m³"},
                            new WeatherMedia.RealTimeMedia.EnvironmentDataItem() { Key = "$PM10", IsSelected = true, Name = "PM10", IsListUnit = false, UnitStr="ug/m³"},
                            new WeatherMedia.RealTimeMedia.EnvironmentDataItem() { Key = "$CO2", IsSelected = true, Name = "CO2", IsListUnit = false, UnitStr="ppm"},
                        };

            return weather;
        }
    }
}
