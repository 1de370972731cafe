using System.Reflection;
using System.Runtime.CompilerServices;
using Brireria.Base.DB.DapperData;
using Brireria.Base.DB.UpgradeTask;
using Brireria.Bll.OldVersionUpgrade;
using Brireria.Bll.ProgramScheduleCommon;
using brireria.Core.Device;
using brireria.Core.Device.DAL.DbAccess;
using brireria.Core.Device.Model.Device;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Program.Tests
{
    /// <summary>Run alone: the database lies under XDG_DATA_HOME, which other tests also set.</summary>
    [CollectionDefinition(nameof(BllTests), DisableParallelization = true)]
    public class BllCollection
    {
    }

    [Collection(nameof(BllTests))]
    public class BllTests
    {
        public BllTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
        }

        [Fact]
        public void OldDatabaseDevicesMoveIntoNewDatabase()
        {
            // A file of an older version: nova_screenproto has no ProductName column yet.
            var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "DB.SQLite");
            using (var old = new SqliteConnection($"Data Source={path};Pooling=False"))
            {
                old.Open();
                using var cmd = old.CreateCommand();
                cmd.CommandText = "CREATE TABLE nova_screenproto (Sn, Alias, Ip, Width, Height, User, Passwd, BusinessPort, Key, SyssetFtpPort, SyssetTcpPort, FtpPort, ModuleId);"
                    + "INSERT INTO nova_screenproto VALUES ('SN1', 'hall', '127.0.0.1', 1920, 1080, 'admin', NULL, 16603, 'k', 16602, 16604, 16605, 7);"
                    + "INSERT INTO nova_screenproto VALUES (' ', 'none', '127.0.0.2', 1, 1, 'admin', 'p', 1, 'k', 1, 1, 1, 1);";
                cmd.ExecuteNonQuery();
            }
            var oldDb = SqlBaseFixture.GetInstance().GetSqliteDatabase(path);
            using (var transaction = oldDb.Connection.BeginTransaction())
            {
                new UpgradeTaskFromOld(3).Upgrade(oldDb.Connection);
                transaction.Commit();
            }
            var devices = new List<DeviceModel>();
            foreach (var row in oldDb.QueryTable("nova_screenproto"))
            {
                Assert.True(((IDictionary<string, object>)row).ContainsKey("ProductName"));
                if (OldDbDataConvertToNew.ConvertToDeviceModel((object)row, true, out DeviceModel device))
                {
                    devices.Add(device);
                }
            }

            // DeviceTests puts in a DeviceManager without its WPF constructor; it needs the parts this write uses.
            RuntimeHelpers.RunClassConstructor(typeof(DeviceTests).TypeHandle);
            foreach (var (name, value) in new (string, object)[] { ("_deviceModelDBAccess", DeviceModelDBAccess.Instance), ("_updateDeviceModelLock", new object()) })
            {
                var field = typeof(DeviceManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!;
                field.SetValue(DeviceManager.Instance, field.GetValue(DeviceManager.Instance) ?? value);
            }
            DataMigrationService.WriteDeviceModel(devices);

            var stored = Assert.Single(DeviceModelDBAccess.Instance.Entities);
            Assert.Equal(("SN1", "hall", "127.0.0.1", 16603, 7, null), (stored.Sn, stored.AliasName, stored.IpAddress, stored.TcpPort, stored.ModelId, stored.Password));
            Assert.True(stored.AutoLogin);
        }

        [Fact]
        public void MediaCopyReportsProgressAndStopsOnCancelOrMissingSource()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            var source = Path.Combine(dir, "a.bin");
            File.WriteAllBytes(source, new byte[25 * 1024]);
            var progress = new List<double>();
            Assert.Equal(ResultStatus.Success, ImportExportShared.CopyFileToDesPath(source, Path.Combine(dir, "media", "a.bin"), progress.Add));
            Assert.Equal(3, progress.Count);
            Assert.Equal(100, progress[^1]);
            var target = Path.Combine(dir, "b.bin");
            Assert.Equal(ResultStatus.Canceled, ImportExportShared.CopyFileToDesPath(source, target, null, new CancellationToken(true)));
            Assert.False(File.Exists(target));
            Assert.Equal(ResultStatus.Failed, ImportExportShared.CopyFileToDesPath(Path.Combine(dir, "none"), target, null));
        }
    }
}
