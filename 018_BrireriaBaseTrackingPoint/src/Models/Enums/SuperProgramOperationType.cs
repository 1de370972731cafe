/*
 * Actions on super programs and their schedules: import, plus schedule creation, generation,
 * deletion and publishing.
 */
namespace Brireria.Base.TrackingPoint.Models.Enums
{
    /// <summary>
    /// 超级节目操作类型枚举
    /// </summary>
    public enum SuperProgramOperationType
    {
        ImportSuperProgram,
        NewSchedule,
        GenerateSchedule,
        DeleteSchedule,
        PublishSchedule,
        BatchPublishSchedule
    }
}
