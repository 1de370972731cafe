using Brireria.UI.Schedule.Models;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The schedule page's time rules; the overlap layout, the weekday columns and RepeatMode sit
    /// on WPF types, the one-off cron does not.
    /// </summary>
    public class ScheduleTests
    {
        [Fact]
        public void OneOffItemFiresOnItsDateOnly()
        {
            Assert.Equal("15 30 14 5 3 ? 2024", RepeatModeExpand.GenerateSingleExecutionCron(new DateTime(2024, 3, 5, 14, 30, 15)));
        }
    }
}
