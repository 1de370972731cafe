using System.Data;
using System.Globalization;
using Brireria.Base.Log;
using Dapper;
using Microsoft.Data.Sqlite;

namespace Brireria.Base.DB.DapperData
{
    /// <summary>
    /// Opens SQLite database files other than the program's own.
    /// </summary>
    public class SqlBaseFixture
    {
        private static readonly SqlBaseFixture _instance = new SqlBaseFixture();

        public static SqlBaseFixture GetInstance() => _instance;

        /// <summary>
        /// Opens an existing database file for reading and writing; null when the file is missing
        /// or is not a database.
        /// </summary>
        public IDatabase GetSqliteDatabase(string path)
        {
            SqliteConnection connection = null;
            try
            {
                connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Mode = SqliteOpenMode.ReadWrite }.ToString());
                connection.Open();
                connection.ExecuteScalar<long>("SELECT count(*) FROM sqlite_master");
                return new SqliteDatabase(connection);
            }
            catch (Exception e)
            {
                NLogHelper.LogError(LogModuleType.Database, $"打开数据库失败 {path}", e);
                connection?.Dispose();
                return null;
            }
        }

        private class SqliteDatabase : IDatabase
        {
            public SqliteDatabase(IDbConnection connection)
            {
                Connection = connection;
            }

            public IDbConnection Connection { get; }

            public IEnumerable<dynamic> QueryTable(string tableName)
            {
                try
                {
                    if (Connection.ExecuteScalar<long>("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = @tableName", new { tableName }) == 0)
                    {
                        return null;
                    }
                    var rows = Connection.Query($"SELECT * FROM \"{tableName.Replace("\"", "\"\"")}\"").ToList();
                    // The converters read DATETIME columns as DateTime, the type the old version's data
                    // provider gave them.
                    var dateColumns = Connection.Query<string>("SELECT name FROM pragma_table_info(@tableName) WHERE upper(type) IN ('DATETIME', 'DATE', 'TIMESTAMP')", new { tableName }).ToList();
                    foreach (IDictionary<string, object> row in rows)
                    {
                        foreach (var column in dateColumns)
                        {
                            if (row[column] is string text && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var value))
                            {
                                row[column] = value;
                            }
                        }
                    }
                    return rows;
                }
                catch (Exception e)
                {
                    NLogHelper.LogError(LogModuleType.Database, $"读取表失败 {tableName}", e);
                    return null;
                }
            }
        }
    }
}
