/*
 * Bindable integer x/y offset pair serialized under the short JSON keys x and y.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using System;

namespace Brireria.Core.Program.Models.JsonModel.RichText;

[Serializable]
public class OffsetAttributes : ViewModelBase
{
    /// <summary>
    /// X轴偏移
    /// </summary>
    private int _xOffset;
    /// <summary>
    /// Both offsets start at zero, and each change goes through SetProperty like the other
    /// view-model properties.
    /// </summary>
    [JsonProperty("x")]
    public int XOffset
    {
        get=> _xOffset;
        set=> SetProperty(ref _xOffset, value);
    }
    
    /// <summary>
    /// Y轴偏移
    /// </summary>
    private int _yOffset;
    [JsonProperty("y")]
    public int YOffset
    {
        get=> _yOffset;
        set=> SetProperty(ref _yOffset, value);
    }
}
