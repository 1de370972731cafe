/*
 * An upgrade result carrying one long progress value, given at construction and settable
 * afterward.
 */
using Brireria.Core.Device.Model.Upgrade;

namespace Brireria.Bll.Model.Upgrade;

/// <summary>
/// 升级进度
/// </summary>
public class UpgradeProgress : BaseUpgradeResult
{
    public UpgradeProgress(long progress)
    {
        this.Progress = progress;
    }

    /// <summary>
    /// 进度
    /// </summary>
    public long Progress { get; set; }
}
