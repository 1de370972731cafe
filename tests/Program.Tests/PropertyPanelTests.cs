using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.DataBase;
using Brireria.Core.Program.Models.JsonModel.TimerMedia;
using Brireria.UI.Program.ViewModel.RightProperty.DataBase;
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

        /// <summary>The database panel's constructor reads WPF resources, so it is made bare in the state the constructor leaves (static on); a scrolling widget is loaded as OnSetWidgetData loads it, then static is chosen.</summary>
        [Fact]
        public void DataBasePanelStoresStaticChosenAfterLoadingScrollWidget()
        {
            var info = new DataBaseInfos();
            info.Content.DisplayStyle.Type = SwitchingType.SCROLL;
            var panel = (DataBasePropertyControlViewModel)RuntimeHelpers.GetUninitializedObject(typeof(DataBasePropertyControlViewModel));
            (panel.AnimationTypeList, panel.IsPageStatic, panel.DataBaseMediaInfoData) = (new ObservableCollection<MemberValue>(), true, info);
            typeof(DataBasePropertyControlViewModel).GetMethod("InitAnimation", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(panel, null);
            var changed = typeof(DataBasePropertyControlViewModel).GetMethod("ModelPropertyChanged", BindingFlags.NonPublic | BindingFlags.Instance)!;
            panel.PropertyChanged += (s, e) => changed.Invoke(panel, new[] { s, e });

            panel.DisplayTypeChange.Execute("Page_Static");

            Assert.Equal(SwitchingType.STATIC, info.Content.DisplayStyle.Type);
        }
    }
}
