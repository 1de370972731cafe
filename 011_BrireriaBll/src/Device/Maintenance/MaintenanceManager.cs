/*
 * Callback reporting an upgrade state, with an optional result defaulting to null.
 */
using Brireria.Bll.Model.Upgrade;
using Brireria.Core.Device.Model.Upgrade;

namespace Brireria.Bll.Device.Maintenance
{
    public delegate void UpgradeCallback(UpgradeState upgradeState, BaseUpgradeResult baseUpgradeResult = null);
}
