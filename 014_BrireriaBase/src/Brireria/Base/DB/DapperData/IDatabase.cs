using System.Data;

namespace Brireria.Base.DB.DapperData
{
    /// <summary>
    /// An open database read table by table, such as the database of an older version.
    /// </summary>
    public interface IDatabase
    {
        IDbConnection Connection { get; }

        /// <summary>
        /// All rows of a table, one dynamic object a row with a member per column; null when the
        /// table does not exist or cannot be read.
        /// </summary>
        IEnumerable<dynamic> QueryTable(string tableName);
    }
}
