namespace brireria.Core.Device.Control.VideoSource.Model
{
    /// <summary>
    /// HDMI闲时策略的定时条件：Source 为信号源序号，Cron 为一条 cron 表达式
    /// </summary>
    public class Condition
    {
        public bool Enable { get; set; }
        public int Source { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string Cron { get; set; }
    }

    /// <summary>
    /// 视频源切换策略的定时条件：Source 为信号源序号，Corn 为一条 cron 表达式
    /// </summary>
    public class VideoCondition
    {
        public bool Enable { get; set; }
        public int Source { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string Corn { get; set; }
    }
}
