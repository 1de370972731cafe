// Stand-in for MediaToolkit.Model.MediaFile: a media file path and the metadata that Engine.GetMetadata fills in.
namespace MediaToolkit.Model
{
    public class MediaFile
    {
        public string Filename { get; set; }

        public Metadata Metadata { get; internal set; }
    }
}
