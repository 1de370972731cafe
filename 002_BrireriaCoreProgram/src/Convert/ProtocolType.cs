namespace Brireria.Core.Program.Convert;

/// <summary>
/// 协议类型
/// </summary>
public enum ProtocolType
{
    /// <summary>
    /// 标准协议
    /// </summary>
    Normal = 0,

    /// <summary>
    /// 交通协议
    /// </summary>
    JT = 1
}
