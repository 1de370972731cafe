/*
 * Bindable JSON model for a text string and its formatting. TextAttributes is typed object, so
 * deserialization keeps whatever JSON shape arrives instead of mapping it to a class.
 */
using Brireria.Base.Uitls.Models;
using Newtonsoft.Json;

namespace Brireria.Core.Program.Models.JsonModel.DigitalClockMedia;

internal class SolidText : ViewModelBase
{
    private string _text;
    private object _textAttributes;

    [JsonProperty("text")]
    public string Text
    {
        set => SetProperty(ref _text, value, true);
        get => _text;
    }

    [JsonProperty("textAttributes")]
    public object TextAttributes
    {
        set => SetProperty(ref _textAttributes, value, true);
        get => _textAttributes;
    }
}
