/*
 * Classifies UpgradeState values for the interface and maps them to localized text. IsWaitUpgrade,
 * IsUpgrading and IsUpgradeComplete test disjoint lists of one, nine and ten states. A state named
 * in none of these lists gets false from all three. ConvertToInterfaceDisplay groups states that
 * share one message and returns an empty string for the rest.
 */
using Brireria.Base.Utils.Helper;

namespace Brireria.Bll.Model.Upgrade;

/// <summary>
/// 更新状态类扩展
/// </summary>
public static class UpgradeStateExtend
{
    /// <summary>
    /// 是否待升级
    /// </summary>
    /// <param name="state">更新状态</param>
    public static bool IsWaitUpgrade(this UpgradeState state)
    {
        // Only NotStart counts as waiting; the Waiting state is treated as upgrading by
        // IsUpgrading.
        return state == UpgradeState.NotStart;
    }

    /// <summary>
    /// 是否更新中
    /// </summary>
    /// <param name="state">更新状态</param>
    public static bool IsUpgrading(this UpgradeState state)
    {
        // TransferCompleted still counts as upgrading because the device has the file but has not
        // finished applying it; Started, the start of the file upload, counts as upgrading too.
        return state == UpgradeState.Waiting || state == UpgradeState.DownLoading ||
               state == UpgradeState.DeviceDownloading || state == UpgradeState.Started
               || state == UpgradeState.Transferring || state == UpgradeState.Upgrading ||
               state == UpgradeState.OtaUpgrading || state == UpgradeState.Restarting ||
               state == UpgradeState.TransferCompleted;
    }

    /// <summary>
    /// 升级是否已经结束
    /// </summary>
    /// <param name="state">更新状态</param>
    public static bool IsUpgradeComplete(this UpgradeState state)
    {
        // Success and each listed failure kind count as finished; in-progress states and NotStart
        // fall to default and give false.
        switch (state)
        {
            case UpgradeState.UpgradeSuccessed:
            case UpgradeState.UpgradeFailed:
            case UpgradeState.SendUpgradeCommandFailed:
            case UpgradeState.TransferFailed:
            case UpgradeState.SendOtaUpgradeCommandFailed:
            case UpgradeState.DownLoadFailed:
            case UpgradeState.DeviceDownloadFailed:
            case UpgradeState.GetOTAUpgradeStateFailed:
            case UpgradeState.UnknownFailed:
            case UpgradeState.FailUpgrading:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// 转换为界面显示的字符串
    /// </summary>
    /// <param name="upgradeState">升级状态</param>
    public static string ConvertToInterfaceDisplay(this UpgradeState upgradeState)
    {
        // Several states share text: both download states show Upgrade_DownLoading, and Upgrading,
        // OtaUpgrading and TransferCompleted all show Upgrade_Upgrading.
        switch (upgradeState)
        {
            case UpgradeState.DownLoading:
            case UpgradeState.DeviceDownloading:
                return ResourceDictionaryManager.GetResource("Upgrade_DownLoading");
            case UpgradeState.Upgrading:
            case UpgradeState.OtaUpgrading:
            case UpgradeState.TransferCompleted:
                return ResourceDictionaryManager.GetResource("Upgrade_Upgrading");
            case UpgradeState.Transferring:
                return ResourceDictionaryManager.GetResource("Upgrade_Transferring");
            case UpgradeState.Waiting:
                return ResourceDictionaryManager.GetResource("Upgrade_Waiting");
            case UpgradeState.Restarting:
                return ResourceDictionaryManager.GetResource("Upgrade_Restarting");
            // NotStart, Started and every finished state reach here and show no text.
            default:
                return string.Empty;
        }
    }
}
