using System.Collections.Generic;

namespace Brireria.Bll.Model.Program;

/// <summary>
/// 节目详细(设备控制)
/// </summary>
public class DeviceProgramDetailedInfo
{
    /// <summary>
    /// 名称
    /// </summary>
    public string name { get; set; }
    /// <summary>
    /// 缩略图地址
    /// </summary>
    public string thumbnailUrl { get; set; }
    /// <summary>
    /// 状态
    /// </summary>
    public int? statusCode { get; set; }
    /// <summary>
    /// 节目唯一标识
    /// </summary>
    public string identifier { get; set; }
    /// <summary>
    /// 节目来自于
    /// </summary>
    public int source { get; set; }
    /// <summary>
    /// 文件是否支持MD5校验
    /// </summary>
    public bool isSupportMd5Checkout { get; set; }
    /// <summary>
    /// 节目类型
    /// </summary>
    public string type { get; set; }
    /// <summary>
    /// The lowercase property names give the serialized field names, so renaming one changes the
    /// wire format unless a mapping is added.
    /// </summary>
    public string showId { get; set; }
    /// <summary>
    /// 节目唯一标识
    /// </summary>
    public string id { get; set; }
    /// <summary>
    /// Kept as a raw string; no parsing happens in this model.
    /// </summary>
    public string param { get; set; }
    /// <summary>
    /// 节目所有资源文件的 url 集合
    /// </summary>
    public string mediaPath { get; set; }
    /// <summary>
    /// 节目根目录文件相对路径集合
    /// </summary>
    public string programPath { get; set; }
    /// <summary>
    /// 节目文件树
    /// </summary>
    public programFiles programFiles { get; set; }
}

/// <summary>
/// 节目文件树
/// </summary>
public class programFiles
{
    /// <summary>
    /// 计划列表
    /// </summary>
    public string planlist { get; set; }
    /// <summary>
    /// 播放关系列表
    /// </summary>
    public List<playRelations> playRelations { get; set; }
    /// <summary>
    /// 节目解决方案列表
    /// </summary>
    public List<playSolutions> playSolutions { get; set; }
    /// <summary>
    /// 显示列表
    /// </summary>
    public List<playlists> playlists { get; set; }
    /// <summary>
    /// 约束列表
    /// </summary>
    public List<scheduleConstraints> scheduleConstraints { get; set; }
}

/// <summary>
/// 播放关系列表
/// </summary>
public class playRelations
{
    /// <summary>
    /// 文件路径
    /// </summary>
    public string fileName { get; set; }
    /// <summary>
    /// md5值
    /// </summary>
    public string md5 { get; set; }
}

/// <summary>
/// 节目解决方案列表
/// </summary>
public class playSolutions
{
    /// <summary>
    /// 文件路径
    /// </summary>
    public string fileName { get; set; }
    /// <summary>
    /// md5值
    /// </summary>
    public string md5 { get; set; }
}

/// <summary>
/// 显示列表
/// </summary>
public class playlists
{
    /// <summary>
    /// 文件路径
    /// </summary>
    public string fileName { get; set; }
    /// <summary>
    /// md5值
    /// </summary>
    public string md5 { get; set; }
}

/// <summary>
/// 时间约束列表
/// </summary>
public class scheduleConstraints
{
    /// <summary>
    /// 文件路径
    /// </summary>
    public string fileName { get; set; }
    /// <summary>
    /// md5值
    /// </summary>
    public string md5 { get; set; }
}
