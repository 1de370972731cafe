using System.ComponentModel.DataAnnotations;
using Brireria.Base.DB;
using Brireria.Base.DB.DAL.DapperData;
using Brireria.Base.DB.DAL.DBModels;
using Brireria.Base.DB.DapperData;
using Config;
using Xunit;

namespace Program.Tests
{
    public class DbTestEntity : DBBaseEntity
    {
        [Key]
        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>Hides the base one, as CustomServerEntity does.</summary>
        public new DateTime CreatedTime { get; set; }

        public DayOfWeek Day { get; set; }
    }

    public class DbTestAccess : DataAccessBase<DbTestEntity>
    {
    }

    public class DatabaseTests
    {
        private readonly DbTestAccess _access = new DbTestAccess();

        public DatabaseTests()
        {
            // CommonFolderHelper.DbPath lies under LocalApplicationData, which is XDG_DATA_HOME here.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
        }

        [Fact]
        public void UpgradeOnEmptyFolderMakesUsableDatabase()
        {
            NvDbManager.Instance.Upgrade();
            Assert.True(NvDbManager.Instance.IsFirstInit);
            Assert.True(File.Exists(CommonFolderHelper.DbPath));

            var time = new DateTime(2024, 5, 6, 7, 8, 9);
            var row = new DbTestEntity { Id = "a", Name = "one", CreatedTime = time, Day = DayOfWeek.Friday };
            Assert.Same(row, _access.Insert(row));
            Assert.Equal(1, _access.Count(x => x.Id == row.Id));
            row.Name = "two";
            Assert.True(_access.Update(row));
            var read = Assert.Single(_access.Select(x => x.Day == DayOfWeek.Friday && x.Name == "two"));
            Assert.Equal(time, read.CreatedTime);
            Assert.Equal("two", _access.SelectByPrimaryKey("a").Name);
            Assert.True(_access.Delete(x => x.Id == "a"));
            Assert.Empty(_access.Entities);
        }

        [Fact]
        public void PredicatesKeepNullSemantics()
        {
            _access.Insert(new DbTestEntity { Id = "a", Name = "x" });
            _access.Insert(new DbTestEntity { Id = "b" });
            Assert.Equal("b", Assert.Single(_access.Select(x => x.Name != "x")).Id);
            Assert.Equal("b", Assert.Single(_access.Select(x => x.Name == null)).Id);
            var ids = new List<string> { "a", "c" };
            Assert.Equal("a", Assert.Single(_access.Select(x => ids.Contains(x.Id))).Id);
            Assert.Equal(0, _access.Count(x => new List<string>().Contains(x.Id)));
        }

        [Fact]
        public void FailuresAreReportedAndTransactionRollsBack()
        {
            _access.Insert(new DbTestEntity { Id = "a", Name = "x" });
            Assert.Null(_access.Insert(new DbTestEntity { Id = "a" }));
            Assert.False(_access.Update(new DbTestEntity { Id = "missing" }));
            string inside = null;
            Assert.False(_access.RunInTransaction(() =>
            {
                _access.Update(new DbTestEntity { Id = "a", Name = "y" });
                inside = _access.SelectByPrimaryKey("a").Name;
                throw new InvalidOperationException();
            }));
            Assert.Equal("y", inside);
            Assert.Equal("x", _access.SelectByPrimaryKey("a").Name);
        }

        [Fact]
        public void OtherDatabaseTablesAreReadAndMissingOnesAreNull()
        {
            var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "old.sqlite");
            Assert.Null(SqlBaseFixture.GetInstance().GetSqliteDatabase(path));
            using (var create = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + path))
            {
                create.Open();
                new Microsoft.Data.Sqlite.SqliteCommand("CREATE TABLE nova_page (uuid TEXT); INSERT INTO nova_page VALUES ('p1')", create).ExecuteNonQuery();
            }
            var db = SqlBaseFixture.GetInstance().GetSqliteDatabase(path);
            Assert.Equal("p1", (string)Assert.Single(db.QueryTable("nova_page")).uuid);
            Assert.Null(db.QueryTable("nova_scene"));
        }
    }
}
