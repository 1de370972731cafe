using System.Runtime.Serialization;

namespace brireria.Core.Device.Model.Protocol;

/// <summary>
/// Uses DataMember names, which take effect only with a serializer that honours them. Data is left
/// untyped for the caller to convert.
/// </summary>
class GatewayResultData
{
    /// <summary>
    /// 状态码
    /// </summary>
    [DataMember(Name = "code")]
    public int Code { get; set; }
    /// <summary>
    /// 返回数据
    /// </summary>
    [DataMember(Name = "data")]
    public object? Data { get; set; }
    /// <summary>
    /// 描述
    /// </summary>
    [DataMember(Name = "message")]
    public string? Message { get; set; }
}
