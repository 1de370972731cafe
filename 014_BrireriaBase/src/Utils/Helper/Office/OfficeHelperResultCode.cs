namespace Brireria.Base.Utils.Helper.Office;

/// <summary>
/// 结果状态
/// </summary>
public enum OfficeHelperResultCode
{
    /// <summary>
    /// 成功
    /// </summary>
    Success,

    /// <summary>
    /// 文件被占用
    /// </summary>
    FileOccupied,

    /// <summary>
    /// 创建输出目录失败
    /// </summary>
    CreateOutputPathFailed,

    /// <summary>
    /// 输入类型与输出类型不一致
    /// </summary>
    InconsistentRequestParameterTypes,

    /// <summary>
    /// 离线和WPS版本都不可用
    /// </summary>
    OfflineAndWpsNotInstalled,

    /// <summary>
    /// 其他错误
    /// </summary>
    OtherError
}
