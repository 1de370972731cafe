namespace Brireria.Bll.Model.Program;

/// <summary>
/// 获取设备节目列表参数(设备控制)
/// </summary>
public class DeviceProgramModel
{
    /// <summary>
    /// 当前页数索引(从 1 开始)
    /// </summary>
    public int page { get; set; }
    /// <summary>
    /// 每页条数
    /// </summary>
    public int pageSize { get; set; }
    /// <summary>
    /// 节目来自于
    /// </summary>
    public int source { get; set; }
    /// <summary>
    /// sourceList
    /// </summary>
    public string sourceList { get; set; }
    /// <summary>
    /// 搜索关键字
    /// </summary>
    public string keyWord { get; set; }
    /// <summary>
    /// 排序字段
    /// </summary>
    public int sortType { get; set; }
    /// <summary>
    /// 升序（asc）降序（desc）
    /// </summary>
    public string sortOrder { get; set; }
}
