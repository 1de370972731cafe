using Brireria.Base.TrackingPoint;
using Brireria.Base.TrackingPoint.Helper;
using Brireria.Base.TrackingPoint.Models;
using Brireria.Base.TrackingPoint.Models.Enums;
using Brireria.Base.TrackingPoint.Models.Properties;
using Brireria.Base.TrackingPoint.Services;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The real service posts to the tracking host, so a recording service takes the queued events.
    /// </summary>
    public class TrackingPointTests
    {
        private class RecordingService : ITrackingPointServices
        {
            public readonly TaskCompletionSource<(TrackingEventName, BaseTrackingProperties)> Sent = new();

            public void Track<T>(TrackingEventName eventName, T properties) where T : BaseTrackingProperties
            {
                Sent.TrySetResult((eventName, properties));
            }
        }

        [Fact]
        public void BuiltEventIsQueuedAndReachesService()
        {
            var service = new RecordingService();
            TrackingPointManager.Instance.SetService(service);

            TrackingPointManager.Instance.TryTrackTerminalControl(TerminalControlOperationType.Brightness,
                () => TrackingPointBuilder.BuildBrightnessProperties(ControlPageName.DeviceControl, "T3", "SN01", 80, true));

            Assert.True(service.Sent.Task.Wait(TimeSpan.FromSeconds(10)));
            var (name, properties) = service.Sent.Task.Result;
            var control = Assert.IsType<TerminalControlProperties>(properties);
            Assert.Equal(TrackingEventName.pjlpc_terminal_control, name);
            Assert.Equal("{\"newValue\":80}", control.Value);
            Assert.Equal("设备控制", control.PageName);
        }
    }
}
