/*
 * Names the two routes of the monitor navigation.
 */
namespace Brireria.UI.Common.Component;

public enum MonitorRouterName
{
    MonitorHome,
    ScreenLedConfig,
}
