namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// Current is 0 and so is the default value of an unset field.
/// </summary>
public enum ProgramGroupEnum
{
    /// <summary>
    /// 当前分组
    /// </summary>
    Current = 0,

    /// <summary>
    /// 其他分组
    /// </summary>
    Other = 1
}
