/*
 * Contract for OTA repositories: check the version, start an upgrade from a package URL and read
 * the upgrade state, each reporting through a callback.
 */
using brireria.Core.Device.Model.Protocol;
using Brireria.Core.Device.Model.Upgrade;

namespace Brireria.Core.Device.Control.Upgrade.Online;

public interface IOtaUpgradeRespository
{
    /// <summary>
    /// Default query parameters, built once when the interface type is initialized and shared by
    /// every implementation; userId is this machine's name.
    /// </summary>
    protected static readonly Dictionary<string, string> DEFAULT_PARAMETER = new Dictionary<string, string>
    {
        { "triggerSource", "19" },
        { "userId", Environment.MachineName }
    };
    void DetectVersion(Action<ResultData<OtaCheckVersionResult>> onResult);
    void SendOtaUpgrade(string pageUrl, Action<ResultData<SendOtaUpgradeResult>> onResult);
    void GetUpgradeState(Action<ResultData<OtaUpgradeState>> action);
}
