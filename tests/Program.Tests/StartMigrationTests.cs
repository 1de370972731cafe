using System.Reflection;
using Brireria.Base.DB.DapperData;
using Brireria.Base.DB.UpgradeTask;
using Brireria.Bll.OldVersionUpgrade;
using brireria.Core.Device.Model.Device;
using Brireria.Core.Program;
using Brireria.Core.Program.Model.Data;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Program.Tests
{
    /// <summary>The first start's migration of an old version's database (DataMigrationService.DbUpgrade's steps).</summary>
    [Collection(nameof(BllTests))]
    public class StartMigrationTests
    {
        public StartMigrationTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
        }

        [Fact]
        public void OldDatabaseWithDeviceAndProgramMigrates()
        {
            var (program, scene, page) = (Guid.NewGuid().ToString(), Guid.NewGuid().ToString(), Guid.NewGuid().ToString());
            var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "DB.SQLite");
            using (var old = new SqliteConnection($"Data Source={path};Pooling=False"))
            {
                old.Open();
                using var cmd = old.CreateCommand();
                cmd.CommandText = "CREATE TABLE nova_screenproto (Sn TEXT, Alias TEXT, Ip TEXT, User TEXT, Key TEXT);"
                    + "INSERT INTO nova_screenproto VALUES ('SN1', 'hall', '127.0.0.1', 'admin', 'k');"
                    + "CREATE TABLE nova_playlist (uuid TEXT, desktop_updateTime DATETIME, desktop_createdTime DATETIME, name TEXT, ownfilesize INTEGER);"
                    + $"INSERT INTO nova_playlist VALUES ('{program}', '2021-03-04 05:06:07', '2021-03-04 05:06:07', 'old program', 0);"
                    + $"CREATE TABLE nova_relation_playlist2scene (playlistuuid TEXT, sceneuuid TEXT); INSERT INTO nova_relation_playlist2scene VALUES ('{program}', '{scene}');"
                    + $"CREATE TABLE nova_scene (uuid TEXT); INSERT INTO nova_scene VALUES ('{scene}');"
                    + $"CREATE TABLE nova_relation_scene2page (sceneuuid TEXT, pageuuid TEXT); INSERT INTO nova_relation_scene2page VALUES ('{scene}', '{page}');"
                    + $"CREATE TABLE nova_page (uuid TEXT, border TEXT); INSERT INTO nova_page VALUES ('{page}', '{{}}');"
                    + "CREATE TABLE nova_relation_page2widget (pageuuid TEXT); CREATE TABLE nova_widget (uuid TEXT);"
                    + "CREATE TABLE nova_widgetcontainer (uuid TEXT); CREATE TABLE nova_relation_widgetContainer2widget (widgetuuid TEXT);";
                cmd.ExecuteNonQuery();
            }
            var oldDb = SqlBaseFixture.GetInstance().GetSqliteDatabase(path);
            using (var transaction = oldDb.Connection.BeginTransaction())
            {
                new UpgradeTaskFromOld(0).Upgrade(oldDb.Connection);
                transaction.Commit();
            }

            Assert.True(OldDbDataConvertToNew.ConvertToDeviceModel((object)Assert.Single(oldDb.QueryTable("nova_screenproto")), false, out DeviceModel device));
            Assert.Equal("SN1", device.Sn);
            var args = new object[] { (Func<WidgetData, bool>)(_ => true), oldDb, (Action<WidgetData>)(_ => { }), (Action<string, string>)((_, _) => { }), null, Path.GetDirectoryName(path) };
            typeof(DataMigrationService).GetMethod("UpgradePlaylist", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, args);

            var stored = PlayListManager.Instance.QueryPlayList(program);
            Assert.Equal(("old program", new DateTime(2021, 3, 4, 5, 6, 7)), (stored.Name, stored.DesktopCreatetime));
            Assert.Equal(Guid.Parse(page), stored.SceneItems.Single().Page.Uuid);
        }
    }
}
