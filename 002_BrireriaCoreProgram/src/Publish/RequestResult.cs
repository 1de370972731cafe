namespace Brireria.Core.Program.Publish;

/// <summary>
/// 发布结果码（ResultData.Code，0 为成功）
/// </summary>
public enum RequestResult
{
    /// <summary>
    /// 失败
    /// </summary>
    Error = -1
}
