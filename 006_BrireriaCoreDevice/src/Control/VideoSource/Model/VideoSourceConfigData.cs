namespace brireria.Core.Device.Control.VideoSource.Model
{
    /// <summary>
    /// Values 0 and 1 match the 0/1 source codes in the VideoSourceConfigData summary.
    /// </summary>
    public enum VideoSourceType
    {
        Source_Inside = 0,
        /// <summary>
        /// videoSource below is an expression-bodied property, so it always reports Source_Inside
        /// whatever value was sent or received.
        /// </summary>
        HDMI1 = 1,
    }

    /// <summary>
    /// 视频源接入参数数据[屏蔽IN3HDMI视频]
    /// </summary>
    public class VideoSourceConfigData
    {   
        /// <summary>
        /// HDMI闲时策略：模块类型、来源、调节方式、所选视频源、缩放与偏移，以及定时条件
        /// </summary>
        public string Type { get; set; }
        public brireria.Core.Device.Control.CommonModel.Source Source { get; set; }
        public int AdjustMode { get; set; }
        public int VideoSource { get; set; }
        public bool IsScale { get; set; }
        public int OffsetX { get; set; }
        public int OffsetY { get; set; }
        public List<Condition> Conditions { get; set; }

        /// <summary>
        /// 视频源取值(0-终端节目源,1-HDMI视频) 1B
        /// </summary>
        public VideoSourceType videoSource => VideoSourceType.Source_Inside;

        /// <summary>
        /// 视频音量输出
        /// 2B  音量数值(0~100)
        /// 默认80
        /// </summary>
        public short videoAudioLevel;

        /// <summary>
        /// 视频画面缩放模式
        /// 0-保持比例 
        /// 1-拉伸
        /// 默认0  1B
        /// </summary>
        public byte videoRatio;
    }
}
