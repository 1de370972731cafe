/*
 * Plain data for one port (number, link state, load percentage, selection), with no change
 * notifications.
 */
namespace Brireria.UI.MonitorControl.Models.ScreenConfig
{
    public class PortBaeInfo
    {
        public int PortInt { get; set; }
        public bool PortLink { get; set; }

        public int PortLoadPercent { get; set; }
        public bool IsSelected { get; set; }
    }
}
