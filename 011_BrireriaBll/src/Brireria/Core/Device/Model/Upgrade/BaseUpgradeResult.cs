/*
 * Empty abstract base that the upgrade result types derive from.
 */
namespace Brireria.Core.Device.Model.Upgrade
{
    public abstract class BaseUpgradeResult
    {
        protected BaseUpgradeResult() { }

    }
}
