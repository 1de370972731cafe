namespace brireria.Core.Device.Control.Brightness.Model
{
    /// <summary>
    /// 条件类型
    /// </summary>
    public enum ConditionType
    {
        /// <summary>
        /// 定义时亮度
        /// </summary>
        TYPE_TIMING = 1,

        /// <summary>
        /// 自动亮度
        /// </summary>
        TYPE_AUTO = 2,
    }
}
