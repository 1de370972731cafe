/*
 * Names the two main base page routes: function page and debug tools.
 */
namespace Brireria.UI.Common.Component;

public enum MainBasePageRouterName
{
    MainFunctionPage,
    DebugToolsPage
}
