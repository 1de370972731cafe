/*
 * Names the two routes of the group monitor home settings navigation.
 */
namespace Brireria.UI.Common.Component;

public enum GroupMonitorHomeSettingNavigationRouterName
{
    GroupMonitorHomeSetting,
    GroupMonitorHomeSettingDetails
}
