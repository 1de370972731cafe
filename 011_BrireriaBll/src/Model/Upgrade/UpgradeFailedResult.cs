using Brireria.Core.Device.Model.Upgrade;

namespace Brireria.Bll.Model.Upgrade;

/// <summary>
/// 更新失败的结果
/// </summary>
public class UpgradeFailedResult : BaseUpgradeResult
{
    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="errorCode">错误码</param>
    /// <param name="description">错误描述</param>
    public UpgradeFailedResult(int errorCode, string? description = null)
    {
        // Description may stay null, so display code must fall back on the error code alone.
        this.ErrorCode = errorCode;
        this.Description = description;
    }

    /// <summary>
    /// 错误码
    /// </summary>
    public int ErrorCode { get; set; }

    /// <summary>
    /// 错误描述
    /// </summary>
    public string? Description { get; set; }
}
