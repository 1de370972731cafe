using Brireria.Base.Utils.Helper;
using Config;
using Xunit;

namespace Program.Tests
{
    public class ConfigTests
    {
        /// <summary>
        /// The start-up read of App.ReadConfigInfo: version and OEM files from the Config folder
        /// beside the program, then applied to CommonAppConfig.
        /// </summary>
        [Fact]
        public void VersionAndOemFilesAreReadAndApplied()
        {
            File.WriteAllText(CommonFolderHelper.GetStartupPath("AboutConfig.ini", "Config"),
                "{\"Version\":\"V4.2.1.0305\",\"VersionCode\":\"4020100305CTM7\"}");
            File.WriteAllText(CommonFolderHelper.GetStartupPath("OEMConfig.ini", "Config"),
                "{\"IsOEM\":false,\"IsCloseAPPStore\":true,\"DataFolderName\":\"EXOEM\"}");

            var version = FileManager.ObjectFromFile<SoftVersion>(CommonFolderHelper.GetStartupPath("AboutConfig.ini", "Config"));
            var oem = FileManager.ObjectFromFile<OEMInfo>(CommonFolderHelper.GetStartupPath("OEMConfig.ini", "Config"));
            var (oldName, oldCode, oldCtm) = (CommonAppConfig.VersionName, CommonAppConfig.VersionCode, CommonAppConfig.CtmCode);
            try
            {
                CommonAppConfig.UpdateOEM(oem.IsOEM, oem.IsCloseAPPStore, oem.DataFolderName);
                CommonAppConfig.UpdateVersion(version.VersionName, 4020100305, 7);

                Assert.Equal("4020100305CTM7", version.VersionCode);
                Assert.Equal("4.2.1", CommonAppConfig.GetLoginVersion());
                Assert.True(CommonAppConfig.IsCloseAppStore);
                Assert.Equal("ViPlexExpress", CommonAppConfig.DefaultAppDataFolderName);
            }
            finally
            {
                CommonAppConfig.UpdateOEM(false, false, "EXOEM");
                CommonAppConfig.UpdateVersion(oldName, oldCode, oldCtm);
            }
        }

        [Fact]
        public void MissingVersionFileGivesNull()
        {
            Assert.Null(FileManager.ObjectFromFile<SoftVersion>(CommonFolderHelper.GetStartupPath("NoSuchAbout.ini", "Config")));
        }
    }
}
