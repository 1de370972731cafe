namespace brireria.Core.Device.Control.VideoSource.Model
{
    /// <summary>
    /// Picture and audio conditions read and written as one set, so a set call sends every field.
    /// </summary>
    public class VideoConditions
    {
        /// <summary>
        /// 亮度的水平中心值，范围可查询
        /// </summary>
        public int Brightness { get; set; }
        /// <summary>
        /// 色调左右移动值 范围可查询
        /// </summary>
        public int Tone { get; set; }
        /// <summary>
        /// 保留位
        /// </summary>
        public int Hue { get; set; }
        /// <summary>
        /// 饱和度级别 范围可查询
        /// </summary>
        public int Saturation { get; set; }
        /// <summary>
        /// 对比度级别 范围可查询
        /// </summary>
        public int Contrast { get; set; }
        /// <summary>
        /// 음량	범위아래에 참조 범위 참조   volume
        /// </summary>
        public int AudioVol { get; set; }
        /// <summary>
        /// 검측범위는 아래를 참조 取值范围
        /// </summary>
        public bool MenuSwitch { get; set; }
        /// <summary>
        /// Bool flag sent with the other conditions.
        /// </summary>
        public bool DefaultPowerEnable { get; set; }
        /// <summary>
        /// 视频源切换策略是否启用及其定时条件
        /// </summary>
        public bool Enable { get; set; }
        public List<VideoCondition> conditions { get; set; }
    }
}
