using System.IO;
using Brireria.Base.Log;
using Brireria.Base.Utils.Models;
using Config;
using Microsoft.Data.Sqlite;

namespace Brireria.Base.DB
{
    /// <summary>
    /// The program's SQLite database at CommonFolderHelper.DbPath. Each entity's table is created,
    /// and given the columns added since, by its DataAccessBase on first use.
    /// </summary>
    public class NvDbManager : NormalSingleton<NvDbManager>
    {
        /// <summary>
        /// True when the database file did not exist when this manager was first used, before
        /// anything opened (and so created) it, i.e. the first start of this version; data of an
        /// older version may then be migrated.
        /// </summary>
        public bool IsFirstInit { get; } = !File.Exists(CommonFolderHelper.DbPath);

        /// <summary>
        /// Creates the database file when it does not exist yet. Failures are logged.
        /// </summary>
        public void Upgrade()
        {
            try
            {
                using var connection = OpenConnection();
                NLogHelper.LogInfo(LogModuleType.Database, $"数据库已就绪 {CommonFolderHelper.DbPath}, IsFirstInit={IsFirstInit}");
            }
            catch (Exception e)
            {
                NLogHelper.LogError(LogModuleType.Database, "数据库Upgrade失败", e);
            }
        }

        /// <summary>
        /// Opens a connection to the database, creating the file if needed.
        /// </summary>
        internal SqliteConnection OpenConnection()
        {
            var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = CommonFolderHelper.DbPath }.ToString());
            connection.Open();
            return connection;
        }
    }
}
