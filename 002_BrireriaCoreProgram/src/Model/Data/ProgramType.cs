namespace Brireria.Core.Program.Model.Data;

/// <summary>
/// Stored on playlist entities; JtProgram selects JtPlayListData when reading the saved JSON.
/// </summary>
public enum ProgramType
{
    /// <summary>
    /// 常规节目
    /// </summary>
    Common = 0,
   

    /// <summary>
    /// 交通节目
    /// </summary>
    JtProgram = 1,

    /// <summary>
    /// 超级屏节目
    /// </summary>
    SUPER_SCREEN = 2
}
