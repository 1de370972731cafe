using Brireria.Core.Device.Model.Upgrade;

namespace Brireria.Bll.Model.Upgrade;

/// <summary>
/// 传输中的结果
/// </summary>
public class TransferringResult : BaseUpgradeResult
{
    /// <summary>
    /// 共需传输的大小
    /// </summary>
    public long TotalSize { get; set; }

    /// <summary>
    /// 已传输大小
    /// </summary>
    public long TransferSize { get; set; }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="totalSize">共需传输的大小</param>
    /// <param name="transferSize">已传输大小</param>
    public TransferringResult(long totalSize, long transferSize)
    {
        // No check that transferSize stays within totalSize; a percentage such as 50 of 200 giving
        // 25% is left to the caller, who must guard against a zero total.
        this.TotalSize = totalSize;
        this.TransferSize = transferSize;
    }
}
