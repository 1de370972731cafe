namespace brireria.Core.Device.Control.VideoSource.Model
{
    /// <summary>
    /// 视频源支持的一个分辨率及其刷新率，如 {"fps":[50,60],"height":1080,"width":1920}
    /// </summary>
    public class Resolutions
    {
        public int[] Fps { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
    }
}
