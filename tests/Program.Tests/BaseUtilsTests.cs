using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Xunit;

namespace Program.Tests
{
    public class BaseUtilsTests
    {
        [Fact]
        public void LogLineLandsInLogFolder()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            NLogHelper.Init(folder);
            NLogHelper.LogInfo(LogModuleType.Database, "ready {\"sn\":\"A1\"}");

            var file = Assert.Single(Directory.GetFiles(folder, "*.log"));
            using var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            Assert.Contains("[INFO] [Database] ready {\"sn\":\"A1\"}", reader.ReadToEnd());
        }

        [Fact]
        public void BrazilianPortugueseCodeGivesPortuguese()
        {
            Assert.Equal("PT", LanguageHelper.GetLanguageConversion("pt-br"));
        }

        [Fact]
        public void VersionCompareIsNumericAndAcceptsEqual()
        {
            Assert.True("1.10.0".IsVersionGreater("1.6.0"));
            Assert.True("4.7.4".IsVersionGreater("4.7.4"));
            Assert.False("1.5.9".IsVersionGreater("1.6.0"));
            Assert.False("1.6".IsVersionGreater("1.6.0"));
        }

        [Fact]
        public void DebouncerKeepsOneActionAtATimeWhenAClearedActionFinishesLate()
        {
            var debouncer = new ActionDebouncer<int>(TimeSpan.Zero);
            var started = new List<int>();
            Action finishFirst = null;
            debouncer.Debounce((p, done) => { started.Add(p); finishFirst = done; }, 1);
            debouncer.Clear();
            debouncer.Debounce((p, done) => started.Add(p), 2);
            finishFirst();
            debouncer.Debounce((p, done) => started.Add(p), 3);
            Assert.Equal(new[] { 1, 2 }, started);
        }

        [Fact]
        public void TimeZoneRulesFollowTzdb()
        {
            Assert.True(TimeZoneTool.IsDaylightSavingTime(new DateTime(2024, 7, 1, 12, 0, 0), "America/New_York"));
            Assert.False(TimeZoneTool.IsDaylightSavingTime(new DateTime(2024, 1, 1, 12, 0, 0, DateTimeKind.Utc), "America/New_York"));
            Assert.Throws<ArgumentException>(() => TimeZoneTool.IsDaylightSavingTime(DateTime.UtcNow, "Mars/Base"));
            Assert.Equal("GMT+05:30", TimeZoneTool.GetOffset("Asia/Kolkata", "GMT", "old"));
            Assert.Equal("old", TimeZoneTool.GetOffset("Mars/Base", "GMT", "old"));
        }
    }
}
