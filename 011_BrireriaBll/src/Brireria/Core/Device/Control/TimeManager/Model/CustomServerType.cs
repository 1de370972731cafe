namespace Brireria.Core.Device.Control.TimeManager.Model
{
    /// <summary>
    /// 自定义服务器来源，写入 CustomServerModel.type
    /// </summary>
    public static class CustomServerType
    {
        /// <summary>
        /// 来自数据库的自定义服务器
        /// </summary>
        public const int Database = 1;
    }
}
