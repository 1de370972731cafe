using System.Data;
using Brireria.Base.Log;
using Dapper;

namespace Brireria.Base.DB.UpgradeTask
{
    /// <summary>
    /// Brings a copy of an old version's database, stored at the version with the given index, to
    /// the tables of the last old version (V1.2.0.S3.M11), whose columns the migration reads: each
    /// column missing from a table is added, empty. Runs inside the caller's transaction; a failure
    /// throws.
    /// </summary>
    public class UpgradeTaskFromOld
    {
        private static readonly Dictionary<string, string[]> LastVersionColumns = new Dictionary<string, string[]>
        {
            { "nova_playlist", new[] { "uuid", "desktop_updateTime", "desktop_createdTime", "name", "pickPolicy", "thumbpath", "width", "height", "desc", "ownfilesize", "ProgramModel", "risplayScreen", "Series", "equipment" } },
            { "nova_relation_playlist2scene", new[] { "playlistuuid", "sceneuuid" } },
            { "nova_scene", new[] { "uuid", "thumbpath", "id", "name", "enable", "type", "rules", "duration", "repeatCount", "backgroundColor", "backgroundDrawable", "backgroundMusic", "itemSourceId", "orderNumber", "thumbnail" } },
            { "nova_relation_scene2page", new[] { "sceneuuid", "pageuuid" } },
            { "nova_page", new[] { "id", "uuid", "viewOrder", "name", "inAnimation", "outAnimation", "border", "thumbpath" } },
            { "nova_relation_page2widget", new[] { "pageuuid", "widgetuuid", "widgetContaineruuid" } },
            { "nova_widget", new[] { "id", "uuid", "name", "enable", "type", "duration", "repeatCount", "layout", "inAnimation", "outAnimation", "border", "constraints", "metadata", "dataSource", "backgroundMusic", "backgroundColor", "backgroundDrawable", "zOrder", "originalDataSource", "filesize", "displayRatio" } },
            { "nova_widgetcontainer", new[] { "id", "uuid", "name", "enable", "backgroundColor", "backgroundDrawable", "pickPolicy", "layout", "border", "zOrder", "WCtype", "DuritionType" } },
            { "nova_relation_widgetContainer2widget", new[] { "widgetContaineruuid", "widgetuuid" } },
            { "nova_screenproto", new[] { "Sn", "Alias", "Ip", "Width", "Height", "User", "Passwd", "BusinessPort", "Key", "SyssetFtpPort", "SyssetTcpPort", "FtpPort", "ModuleId", "ProductName" } },
            { "nova_schedule_constraint", new[] { "uuid", "name", "width", "height", "Series", "equipment", "remark", "constraintStartTime", "reservedField1", "constraintID", "constraintName", "constraintDuration", "constraintRepeatCount", "constraintPriority", "constrainCron", "constraintEndTime", "constraintRules" } },
            { "nova_relation_schedule2playlist", new[] { "scheduleName", "uuid", "playlistuuid", "scheduleuuid" } },
        };

        private readonly int _versionIndex;

        /// <param name="versionIndex">旧版本号在版本列表中的序号</param>
        public UpgradeTaskFromOld(int versionIndex)
        {
            _versionIndex = versionIndex;
        }

        /// <summary>
        /// A table the old database does not have is left absent, so the migration skips it.
        /// </summary>
        public void Upgrade(IDbConnection connection)
        {
            NLogHelper.LogInfo(LogModuleType.Database, $"旧版本数据库升级，版本序号:{_versionIndex}", "UpgradeTaskFromOld");
            foreach (var table in LastVersionColumns)
            {
                var columns = connection.Query<string>("SELECT name FROM pragma_table_info(@table)", new { table = table.Key }).ToList();
                if (columns.Count == 0)
                {
                    continue;
                }
                foreach (var column in table.Value.Where(c => !columns.Contains(c, StringComparer.OrdinalIgnoreCase)))
                {
                    connection.Execute($"ALTER TABLE \"{table.Key}\" ADD COLUMN \"{column}\"");
                }
            }
        }
    }
}
