namespace Brireria.Bll.ProgramScheduleCommon;

/// <summary>
/// Success is value 0, so an unassigned ResultStatus reads as success.
/// </summary>
public enum ResultStatus
{
    Success, // 成功
    Failed, // 失败
    Canceled // 用户取消
}
