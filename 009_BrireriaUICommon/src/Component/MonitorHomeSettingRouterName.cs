/*
 * Two enums: route names for the monitor home settings navigation, and the twelve kinds of
 * settings detail view.
 */
namespace Brireria.UI.Common.Component;

public enum MonitorHomeSettingNavigationRouterName
{
    MonitorHomeSetting,
    MonitorHomeSettingDetails,
}

public enum MonitorHomeSettingDetailsViewType
{
    InputSource,
    CloudServer,
    AboutScreen,
    ScreenAndVolumn,
    Peripheral,
    ScreenConfig,
    ScreenState,
    Network,
    TimeSynchronization,
    PlayManagement,
    Restart,
    /// <summary>
    /// 继电器供电设置
    /// </summary>
    RelayPowerSupply,
}
