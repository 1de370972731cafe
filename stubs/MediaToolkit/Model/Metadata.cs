// Stand-in for MediaToolkit.Model.Metadata: what ffmpeg reports about a media file.
namespace MediaToolkit.Model
{
    public class Metadata
    {
        public TimeSpan Duration { get; internal set; }

        /// <summary>
        /// Null when the file has no video stream.
        /// </summary>
        public Video VideoData { get; internal set; }

        public class Video
        {
            /// <summary>
            /// Frame size as ffmpeg prints it, e.g. "1920x1080".
            /// </summary>
            public string FrameSize { get; internal set; }
        }
    }
}
