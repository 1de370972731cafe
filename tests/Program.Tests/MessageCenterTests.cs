using Base.MessageCenter;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Subscribe and Publish take a WPF DispatcherPriority and post through the WPF dispatcher, so
    /// they cannot load here; only Unsubscribe runs without WPF.
    /// </summary>
    public class MessageCenterTests
    {
        [Fact]
        public void UnsubscribeRejectsNullHandlerAndIgnoresUnknownType()
        {
            Assert.Throws<ArgumentNullException>(() => MessageCenter.Instance.Unsubscribe("Any", null));
            MessageCenter.Instance.Unsubscribe("NoSuchMessage", (s, e) => { });
        }
    }
}
