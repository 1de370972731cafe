/*
 * Plain serializable holder for a text-sync flag and a duration; unlike its neighbours, it does
 * not derive from ViewModelBase.
 */
using Newtonsoft.Json;

namespace Brireria.Core.Program.Models.JsonModel.RichText;

[Serializable]
public class BackgroundMusic
{
    private bool _isTextSync;
    [JsonProperty("isTextSync")]
    public bool IsTextSync
    {
        get=> _isTextSync;
        set=> _isTextSync = value;
    }

    private long _duration;
    [JsonProperty("duration")]
    public long Duration
    {
        get=> _duration;
        set=> _duration = value;
    }
}
