/*
 * Stores one JSON-serialized layout entry: a type number, horizontal and vertical alignment
 * strings and a proportion. Every setter raises change notification through SetProperty.
 * DefaultValueHandling.Include writes each key even when it holds its default, so a zero type,
 * zero proportion or null alignment still appears in the output.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Program.Models.JsonModel.WeatherMedia.RealTimeMedia;

public class LayoutStyleItem : ViewModelBase
{
    public LayoutStyleItem()
    {
    }

    /// <summary>
    /// Goes through the property setters, so each assignment raises its own change notification.
    /// </summary>
    public LayoutStyleItem(int type, string horizontalAlignment, string verticalAlignment, int proportion)
    {
        Type = type;
        HorizontalAlignment = horizontalAlignment;
        VerticalAlignment = verticalAlignment;
        Proportion = proportion;
    }
    private int _type;
    [JsonProperty("type", DefaultValueHandling = DefaultValueHandling.Include)]
    public int Type
    {
        get { return _type; }
        set { SetProperty(ref _type, value); }
    }
    private string _horizontalAlignment;
    [JsonProperty("horizontalAlignment", DefaultValueHandling = DefaultValueHandling.Include)]
    public string HorizontalAlignment
    {
        get { return _horizontalAlignment; }
        set { SetProperty(ref _horizontalAlignment, value); }
    }
    private string _verticalAlignment;
    [JsonProperty("verticalAlignment", DefaultValueHandling = DefaultValueHandling.Include)]
    public string VerticalAlignment
    {
        get { return _verticalAlignment; }
        set { SetProperty(ref _verticalAlignment, value); }
    }
    private int _proportion;
    [JsonProperty("proportion", DefaultValueHandling = DefaultValueHandling.Include)]
    public int Proportion
    {
        get { return _proportion; }
        set { SetProperty(ref _proportion, value); }
    }
}
