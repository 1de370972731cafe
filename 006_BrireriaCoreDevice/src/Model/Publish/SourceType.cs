namespace brireria.Core.Device.Model.Publish
{
    /// <summary>
    /// Source.type values sent with a request.
    /// </summary>
    public static class SourceType
    {
        /// <summary>
        /// 设置类客户端（自有平台）
        /// </summary>
        public const int Set = 1;
    }

    /// <summary>
    /// Source.platform values, the same numbers as CommonEnum.PlatForm.
    /// </summary>
    public static class SourcePlatform
    {
        /// <summary>
        /// 移动端
        /// </summary>
        public const int Mobile = 1;
    }
}
