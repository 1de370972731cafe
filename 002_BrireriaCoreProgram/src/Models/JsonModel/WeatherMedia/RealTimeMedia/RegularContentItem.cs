/*
 * Bindable JSON model for one entry of a real-time weather display, holding a key, a type code, a
 * unit, a compensation value, a display bit and templates.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Program.Models.JsonModel.WeatherMedia.RealTimeMedia;
public class RegularContentItem:ViewModelBase
{
    private string _key;
    private int _type;
    private string _unit;
    private double _compensation;
    private List<string> _templates;
    private string _displayBit;

    /// <summary>
    /// Leaves all fields at their defaults, for deserializers and object initializers.
    /// </summary>
    public RegularContentItem()
    {
        
    }
    
    /// <summary>
    /// Assigns through the property setters, so each value except Templates raises a change notice.
    /// The tempStyle argument becomes DisplayBit, and templates defaults to null.
    /// </summary>
    public RegularContentItem(string key, int type, string unit, double compensation, List<string> templates = null, string tempStyle=null)
    {
        Key = key;
        Type = type;
        Unit = unit;
        Compensation = compensation;
        Templates = templates;
        DisplayBit = tempStyle;
    }

    /// <summary>
    /// 获取或设置 Key
    /// </summary>
    [JsonProperty("key")]
    public string Key
    {
        get => _key;
        set => SetProperty(ref _key, value, true);
    }

    /// <summary>
    /// 获取或设置 Type
    /// </summary>
    [JsonProperty("type")]
    public int Type
    {
        get => _type;
        set => SetProperty(ref _type, value, true);
    }

    /// <summary>
    /// 获取或设置 Unit
    /// </summary>
    [JsonProperty("unit")]
    public string Unit
    {
        get => _unit;
        set => SetProperty(ref _unit, value, true);
    }

    /// <summary>
    /// 获取或设置 Compensation
    /// </summary>
    [JsonProperty("compensation")]
    public double Compensation
    {
        get => _compensation;
        set => SetProperty(ref _compensation, value, true);
    }

    /// <summary>
    /// 获取或设置 Templates
    /// </summary>
    public List<string> Templates
    {
        get => _templates;
        // A plain assignment that bypasses SetProperty, so bindings are not told when Templates is
        // replaced. Unlike the other properties, it also has no JsonProperty name.
        set => _templates = value;
    }

    /// <summary>
    /// 获取或设置 DisplayBit
    /// </summary>
    [JsonProperty("displayBit")]
    public string DisplayBit
    {
        get => _displayBit;
        set => SetProperty(ref _displayBit, value, true);
    }
}
