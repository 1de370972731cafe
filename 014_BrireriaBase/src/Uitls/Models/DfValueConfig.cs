/*
 * Plain data holders: one lists weather source readings, the other holds the default list sort
 * settings, with each entry naming an item, a column and a sort direction.
 */
using Brireria.Base.Uitls.Enums;

namespace Brireria.Base.Uitls.Models;

/// <summary>
/// 独立显示天气源预天气源
/// </summary>
public class SrcValueOfWeather
{
    /// <summary>
    /// The constructors create the lists, so a new instance has no null list until one is assigned.
    /// </summary>
    public SrcValueOfWeather() { WSrcValueList = new(); }
    public List<SrcValueOfWeatherItem> WSrcValueList { get; set; }
}

/// <summary>
/// 独立显示预天气到的天气源
/// </summary>
public class SrcValueOfWeatherItem
{
  public  WeatherSourceEnum WeatherSource { get; set; }
    public string? SrcTemperature { get; set; }
    public string? SrcCurtempe { get; set; }
}


/// <summary>
/// 写入到配置文件中的默认列表排序配置
/// </summary>
public class DfValueConfigFile
{
    public DfValueConfigFile() { SortConfigs = new(); }
    public List<SortConfigItem> SortConfigs { get; set; }
}

public class SortConfigItem
{
    public SortConfigItemNameEnum ItemName { get; set; }

    public SortColumnTypeEnum ColumnName { get; set; }

    public SortEnum SortWay { get; set; }
}
