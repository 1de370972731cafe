namespace parameter
{
    /// <summary>
    /// 预览播放器(VPlayerCore)的节目路径参数
    /// </summary>
    public class PlayCoreJsonPath
    {
        /// <summary>
        /// planlist.json 路径
        /// </summary>
        public string PlanlistPath { get; set; }

        /// <summary>
        /// 媒体文件夹
        /// </summary>
        public List<string> MediaPath { get; set; }
    }
}
