namespace Brireria.Bll.DataMigration
{
    /// <summary>
    /// 数据迁移服务
    /// 旧版本的数据迁移至新版本
    /// </summary>
    class DataMigrationService
    {
        /// <summary>
        /// Holds no state or behaviour yet; constructing it does nothing.
        /// </summary>
        public DataMigrationService()
        {

        }
    }
}
