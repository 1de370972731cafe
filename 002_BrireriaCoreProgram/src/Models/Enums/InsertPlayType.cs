namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// 播放插播列表枚举值
/// </summary>
public enum InsertPlayType
{
    /// <summary>
    /// 表示正常播放
    /// </summary>
    TIMING = 0,
    /// <summary>
    /// PERIOD is 1; TIMING is 0 and is the default.
    /// </summary>
    PERIOD = 1
}
