using Brireria.Base.Utils.Helper;
using System.Reflection;
using Brireria.Core.Program.Models.JsonModel;
using Config;
using Xunit;

namespace Program.Tests
{
    public class ConfigTests
    {
        /// <summary>
        /// The start-up read of App.ReadConfigInfo: the version and OEM files that 005 Main ships in
        /// its Config folder, applied to CommonAppConfig; and the shipped time-zone list.
        /// </summary>
        [Fact]
        public async Task ShippedVersionOemAndTimeZoneFilesAreReadAndApplied()
        {
            var version = FileManager.ObjectFromFile<SoftVersion>(CommonFolderHelper.GetStartupPath("AboutConfig.ini", "Config"));
            var oem = FileManager.ObjectFromFile<OEMInfo>(CommonFolderHelper.GetStartupPath("OEMConfig.ini", "Config"));
            var (oldName, oldCode, oldCtm) = (CommonAppConfig.VersionName, CommonAppConfig.VersionCode, CommonAppConfig.CtmCode);
            try
            {
                CommonAppConfig.UpdateOEM(oem.IsOEM, oem.IsCloseAPPStore, oem.DataFolderName);
                CommonAppConfig.UpdateVersion(version.VersionName, 4000000101, 0);

                Assert.Equal("4000000101", version.VersionCode);
                Assert.Equal("4.0.0", CommonAppConfig.GetLoginVersion());
                Assert.False(CommonAppConfig.IsOEM);
                Assert.Equal(typeof(CommonAppConfig).GetField("_defaultAppDataFolderName", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null), CommonAppConfig.DefaultAppDataFolderName);
            }
            finally
            {
                CommonAppConfig.UpdateOEM(false, false, "EXOEM");
                CommonAppConfig.UpdateVersion(oldName, oldCode, oldCtm);
            }

            await UnifiedTimeZoneHelper.GetTimeZoneListAsync();
            var zones = TimeZoneTool.GetTimeZoneList();
            Assert.Contains(zones, z => z.TimeZoneID == "Asia/Shanghai" && z.UTCOffset == "UTC+08:00");
            Assert.True(UnifiedTimeZoneHelper.GetTimeZoneOffsetSeconds(zones[0].TimeZoneID) < UnifiedTimeZoneHelper.GetTimeZoneOffsetSeconds(zones[^1].TimeZoneID));
        }

        /// <summary>
        /// User help opens help\&lt;zh-cn|jp|en&gt;\UserManual.pdf under the start folder; 005 Main ships a PDF in each.
        /// </summary>
        [Fact]
        public void ShippedUserManualIsAPdf()
        {
            foreach (var lang in new[] { "zh-cn", "jp", "en" })
            {
                var bytes = File.ReadAllBytes(CommonFolderHelper.GetStartupPath("UserManual.pdf", Path.Combine("help", lang)));
                Assert.Equal("%PDF-", System.Text.Encoding.ASCII.GetString(bytes, 0, 5));
            }
        }

        /// <summary>
        /// The analog clock images a publish lists from AnalogClock.BackgroundImgPath are shipped PNGs.
        /// </summary>
        [Fact]
        public void ShippedAnalogClockImagesAreTheOnesPublishLists()
        {
            var list = (List<DesUnit>)typeof(Brireria.Core.Program.Publish.Publish)
                .GetMethod("GetAnalogClockMediaList", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null)!;
            foreach (var unit in list)
                Assert.Equal(0x89, File.ReadAllBytes(unit.Url.Replace('\\', Path.DirectorySeparatorChar))[0]);
        }

        [Fact]
        public void MissingVersionFileGivesNull()
        {
            Assert.Null(FileManager.ObjectFromFile<SoftVersion>(CommonFolderHelper.GetStartupPath("NoSuchAbout.ini", "Config")));
        }
    }
}
