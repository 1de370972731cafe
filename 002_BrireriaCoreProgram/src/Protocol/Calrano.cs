namespace brireria.Core.Program.Protocol;

/// <summary>
/// Wrapper that maps the "calrano" JSON object onto a Calrano instance.
/// </summary>
public class Data {
    /// <summary>
    ///     核能乐云平台鉴权相关数据。
    /// </summary>
    [Newtonsoft.Json.JsonProperty("calrano")]
    public Calrano Calrano { get; set; }
}

public class Calrano
{
    /// <summary>
    /// Starts every field as an empty string, so a reply that leaves a field out still reads as ""
    /// rather than null.
    /// </summary>
    public Calrano()
    {
        Manager = "";
        Key = "";
        Domain = "";
        Oss = "";
    }
    /// <summary>
    ///     服务器加密混淆字段。
    /// </summary>
    [Newtonsoft.Json.JsonProperty("manager")]
    public required string Manager { get; set; }

    /// <summary>
    ///     核能乐云平台API连接数据。
    /// </summary>
    [Newtonsoft.Json.JsonProperty("key")]
    public required string Key { get; set; }

    /// <summary>
    /// 域名
    /// </summary>
    [Newtonsoft.Json.JsonProperty("domain")]
    public required string Domain { get; set; }

    [Newtonsoft.Json.JsonProperty("oss")]
    public required string Oss { get; set; }
}

/// <summary>
/// The payload is typed as object, so its runtime shape depends on how Newtonsoft deserializes the
/// "data" value.
/// </summary>
public class OverSpecDB {
    /// <summary>
    ///  数据
    /// </summary>
    [Newtonsoft.Json.JsonProperty("data")]
    public object Data { get; set; }

}
