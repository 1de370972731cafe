namespace Brireria.Core.Program.Model.Data;

/// <summary>
/// 常规节目状态
/// </summary>
public enum NormalProgramStatus
{
    /// <summary>
    /// 暂停
    /// </summary>
    PAUSE = 0,

    /// <summary>
    /// 停止
    /// </summary>
    STOP = 1,

    /// <summary>
    /// 正常
    /// </summary>
    NORMAL = 2
}
