namespace Brireria.Core.Program.Model.Data;

/// <summary>
/// 插播类型的枚举值
/// </summary>
public enum SpotsType
{
    /// <summary>
    /// 立即插播
    /// </summary>
    IMMEDIATELY = 0,

    /// <summary>
    /// 定时插播
    /// </summary>
    TIMING = 1,

    /// <summary>
    /// 延时插播
    /// </summary>
    DELAYED = 2
}
