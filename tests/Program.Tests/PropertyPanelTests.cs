using System.Reflection;
using System.Runtime.CompilerServices;
using Brireria.Core.Program.Models.JsonModel.TimerMedia;
using Brireria.UI.Program.ViewModel.RightProperty.DigitalClock;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The timer panel's date picker and HH:mm:ss box become the widget's target time through
    /// TimerMedia.GetTargetDateTime; a time typed in another form gives 0.
    /// </summary>
    public class PropertyPanelTests
    {
        [Fact]
        public void TimerPanelDateAndTimeBecomeTheTargetTimestamp()
        {
            var date = new DateTime(2026, 3, 1, 17, 45, 0, DateTimeKind.Local);
            long expected = (long)(date.Date.ToUniversalTime().AddHours(8).AddMinutes(30) - DateTime.UnixEpoch).TotalMilliseconds;

            Assert.Equal(expected, TimerMedia.GetTargetDateTime(date, "08:30:00"));
            Assert.Equal(0, TimerMedia.GetTargetDateTime(date, "8:30"));
        }

        /// <summary>The digital clock panel holds WPF types, so it is made bare; with the hour unchecked, a 12-hour time style loses its hour.</summary>
        [Fact]
        public void DigitalClockPanelWithoutHourDropsTwelveHourToken()
        {
            var panel = (DigitalClockPropertBaseViewModel)RuntimeHelpers.GetUninitializedObject(typeof(DigitalClockPropertJtViewModel));
            (panel.IsHourChecked, panel.IsMinuteChecked, panel.IsSecondChecked) = (false, true, true);

            var time = typeof(DigitalClockPropertBaseViewModel).GetMethod("GetTimeRegular", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(panel, new object[] { "$hh:$mm:$ss" });

            Assert.Equal("$mm:$ss", time);
        }
    }
}
