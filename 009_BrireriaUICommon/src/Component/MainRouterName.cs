/*
 * Names the four top-level routes of the main navigation.
 */
namespace Brireria.UI.Common.Component;

public enum MainRouterName
{
    MainPage,
    SelfUpgradePage,
    UpgradeConfigPage,
    ThirdPartyController
}
