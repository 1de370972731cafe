using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Reflection;
using Brireria.Base.DB.DAL.DBModels;
using Brireria.Base.Log;
using Dapper;
using Microsoft.Data.Sqlite;
using static Brireria.Base.DB.DAL.DapperData.ExpressionToSql;

namespace Brireria.Base.DB.DAL.DapperData
{
    /// <summary>
    /// Reads and writes the rows of one entity class in the program's database. The table is
    /// named after the class and has a column per public property; the [Key] properties form the
    /// primary key. Failures are logged and reported as null, false or 0.
    /// </summary>
    public class DataAccessBase<T> where T : DBBaseEntity
    {
        private static readonly string Table = Quote(typeof(T).Name);

        /// <summary>
        /// The stored properties. A property that hides a base one of the same name is stored
        /// once, as the most derived.
        /// </summary>
        private static readonly PropertyInfo[] Columns = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && SqlType(p.PropertyType) != null)
            .GroupBy(p => p.Name)
            .Select(g => g.Aggregate((a, b) => a.DeclaringType.IsSubclassOf(b.DeclaringType) ? a : b))
            .ToArray();

        private static readonly PropertyInfo[] Keys = Columns.Where(p => p.IsDefined(typeof(KeyAttribute))).ToArray();

        private static readonly object _tableLock = new object();

        /// <summary>
        /// The database file whose table is known to match the entity.
        /// </summary>
        private static string _tableReadyFor;

        /// <summary>
        /// The transaction of RunInTransaction on this thread, which every call on the thread joins.
        /// </summary>
        [ThreadStatic]
        private static SqliteTransaction _transaction;

        /// <summary>
        /// All rows; null when they cannot be read.
        /// </summary>
        public IEnumerable<T> Entities => Execute("查询", null, (c, t) => c.Query<T>($"SELECT * FROM {Table}", transaction: t).ToList());

        /// <summary>
        /// The rows that match the predicate; null when they cannot be read.
        /// </summary>
        public IEnumerable<T> Select(Expression<Func<T, bool>> predicate)
        {
            return Execute("查询", null, (c, t) =>
            {
                var parameters = new DynamicParameters();
                return c.Query<T>($"SELECT * FROM {Table} WHERE {Where(predicate, parameters)}", parameters, t).ToList();
            });
        }

        /// <summary>
        /// The row whose (first) key equals key, or null.
        /// </summary>
        public T SelectByPrimaryKey(object key)
        {
            return Execute("查询", null, (c, t) => c.QueryFirstOrDefault<T>($"SELECT * FROM {Table} WHERE {Quote(Keys[0].Name)} = @key", new { key = ToDbValue(key) }, t));
        }

        public int Count(Expression<Func<T, bool>> predicate)
        {
            return Execute("计数", 0, (c, t) =>
            {
                var parameters = new DynamicParameters();
                return c.ExecuteScalar<int>($"SELECT count(*) FROM {Table} WHERE {Where(predicate, parameters)}", parameters, t);
            });
        }

        /// <summary>
        /// Returns the entity written, or null when the insert failed (e.g. its key exists).
        /// </summary>
        public T Insert(T entity)
        {
            return Execute("插入", null, (c, t) =>
            {
                c.Execute($"INSERT INTO {Table} ({string.Join(", ", Columns.Select(p => Quote(p.Name)))}) VALUES ({string.Join(", ", Columns.Select(p => "@" + p.Name))})", Parameters(entity, Columns), t);
                return entity;
            });
        }

        /// <summary>
        /// Writes every column of the row with the entity's key; false when no such row exists.
        /// </summary>
        public bool Update(T entity)
        {
            return Execute("更新", false, (c, t) =>
            {
                var sets = string.Join(", ", Columns.Except(Keys).Select(p => $"{Quote(p.Name)} = @{p.Name}"));
                return c.Execute($"UPDATE {Table} SET {sets} WHERE {KeyWhere()}", Parameters(entity, Columns), t) > 0;
            });
        }

        /// <summary>
        /// Updates every entity in one transaction; false, with nothing written, when one fails.
        /// </summary>
        public bool Update(IEnumerable<T> entities)
        {
            return RunInTransaction(() => entities.All(Update));
        }

        /// <summary>
        /// Deletes the row with the entity's key; true when the statement ran, whether or not a row
        /// was there.
        /// </summary>
        public bool Delete(T entity)
        {
            return Execute("删除", false, (c, t) => c.Execute($"DELETE FROM {Table} WHERE {KeyWhere()}", Parameters(entity, Keys), t) >= 0);
        }

        /// <summary>
        /// Deletes the rows that match the predicate; true when the statement ran.
        /// </summary>
        public bool Delete(Expression<Func<T, bool>> predicate)
        {
            return Execute("删除", false, (c, t) =>
            {
                var parameters = new DynamicParameters();
                return c.Execute($"DELETE FROM {Table} WHERE {Where(predicate, parameters)}", parameters, t) >= 0;
            });
        }

        /// <summary>
        /// Runs action in one transaction, committed when it returns true and rolled back when it
        /// returns false or throws. Returns false in both of those cases.
        /// </summary>
        public bool RunInTransaction(Func<bool> action)
        {
            if (_transaction != null)
            {
                return action();
            }
            try
            {
                using var connection = Open();
                using var transaction = connection.BeginTransaction();
                _transaction = transaction;
                try
                {
                    if (!action())
                    {
                        transaction.Rollback();
                        return false;
                    }
                    transaction.Commit();
                    return true;
                }
                finally
                {
                    _transaction = null;
                }
            }
            catch (Exception e)
            {
                NLogHelper.LogError(LogModuleType.Database, $"{Table} 事务失败，已回滚", e);
                return false;
            }
        }

        private static TResult Execute<TResult>(string operation, TResult failed, Func<SqliteConnection, SqliteTransaction, TResult> work)
        {
            try
            {
                if (_transaction != null)
                {
                    return work(_transaction.Connection, _transaction);
                }
                using var connection = Open();
                return work(connection, null);
            }
            catch (Exception e)
            {
                NLogHelper.LogError(LogModuleType.Database, $"{Table} {operation}失败", e);
                return failed;
            }
        }

        private static SqliteConnection Open()
        {
            var connection = NvDbManager.Instance.OpenConnection();
            try
            {
                EnsureTable(connection);
                return connection;
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Creates the table, or adds the columns of properties it does not have yet, once per
        /// database file.
        /// </summary>
        private static void EnsureTable(SqliteConnection connection)
        {
            lock (_tableLock)
            {
                if (_tableReadyFor == connection.DataSource)
                {
                    return;
                }
                var keys = Keys.Length > 0 ? $", PRIMARY KEY ({string.Join(", ", Keys.Select(p => Quote(p.Name)))})" : "";
                connection.Execute($"CREATE TABLE IF NOT EXISTS {Table} ({string.Join(", ", Columns.Select(p => $"{Quote(p.Name)} {SqlType(p.PropertyType)}"))}{keys})");
                var existing = connection.Query<string>("SELECT name FROM pragma_table_info(@table)", new { table = typeof(T).Name }).ToHashSet(StringComparer.OrdinalIgnoreCase);
                foreach (var column in Columns.Where(p => !existing.Contains(p.Name)))
                {
                    connection.Execute($"ALTER TABLE {Table} ADD COLUMN {Quote(column.Name)} {SqlType(column.PropertyType)}");
                }
                _tableReadyFor = connection.DataSource;
            }
        }

        private static string Where(Expression<Func<T, bool>> predicate, DynamicParameters parameters)
        {
            return new ExpressionToSql(predicate.Parameters[0], Columns.Select(p => p.Name).ToHashSet(), parameters).Translate(predicate.Body);
        }

        private static string KeyWhere() => string.Join(" AND ", Keys.Select(p => $"{Quote(p.Name)} = @{p.Name}"));

        private static DynamicParameters Parameters(T entity, IEnumerable<PropertyInfo> properties)
        {
            var parameters = new DynamicParameters();
            foreach (var property in properties)
            {
                parameters.Add(property.Name, ToDbValue(property.GetValue(entity)));
            }
            return parameters;
        }

        private static string SqlType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                    return "INTEGER";
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return "REAL";
                case TypeCode.String:
                case TypeCode.DateTime:
                    return "TEXT";
                default:
                    return type == typeof(Guid) ? "TEXT" : null;
            }
        }
    }
}
