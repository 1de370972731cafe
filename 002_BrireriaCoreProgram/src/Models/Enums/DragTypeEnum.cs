/*
 * Five implicit values in order: Add is 0 and Unknown is 4.
 */
namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// 拖拽类型枚举
/// </summary>
public enum DragTypeEnum
{
    Add,
    Edit,
    UpdownDrag,
    HorDrag,
    Unknown
    
}
