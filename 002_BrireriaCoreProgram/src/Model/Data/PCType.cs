namespace Brireria.Core.Program.Model.Data;

/// <summary>
/// 窗口容器类型（WidgetContainerData.PCType），默认 0
/// </summary>
public enum PCType
{
    /// <summary>
    /// 移动
    /// </summary>
    MOBLIE = 1
}
