/*
 * Carries the outcome of a transfer check. Which constructor is used decides the shape: an allowed
 * transfer comes with an upload URL and an applied solution, and a refused one comes with only an
 * error code.
 */
using brireria.Core.Device.Model.Publish;

namespace Brireria.Core.Device.Models.Publish;
/// <summary>
/// 检查传输信息的实体类
/// </summary>
public class CheckTransferResult
{
    public bool CanTransfer;
    public int ErrorCode;
    public string UploadMediaUrl;
    public AppliedSolutionItem AppliedResult = new AppliedSolutionItem();
    public List<brireria.Core.Device.Model.Publish.DirectoryInfo>? DirectoryInfos { get; set; }

    public CheckTransferResult(bool canTransfer, string uploadUrl, AppliedSolutionItem appliedResult)
    {
        CanTransfer = canTransfer;
        UploadMediaUrl = uploadUrl;
        AppliedResult = appliedResult;
    }

    /// <summary>
    /// UploadMediaUrl stays null and ErrorCode is the only detail set, while AppliedResult keeps
    /// the empty item created by its field initializer.
    /// </summary>
    public CheckTransferResult(bool canTransfer, int errCode)
    {
        CanTransfer = canTransfer;
        ErrorCode = errCode;
    }
}
