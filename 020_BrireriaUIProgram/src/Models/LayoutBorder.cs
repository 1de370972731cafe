using System.Collections.Generic;

namespace Brireria.UI.Program.Models;

/// <summary>
/// 布局边框
/// </summary>
public class LayoutBorder
{
    /// <summary>
    /// X坐标占比
    /// </summary>
    public double PercentX { get; set; }

    /// <summary>
    /// Y坐标占比
    /// </summary>
    public double PercentY { get; set; }

    /// <summary>
    /// 宽度占比
    /// </summary>
    public double PercentWidth { get; set; }

    /// <summary>
    /// 高度占比
    /// </summary>
    public double PercentHeight { get; set; }
}

/// <summary>
/// 布局边框组
/// </summary>
public class LayoutBorderModel
{
    public List<LayoutBorder> LayoutBorders { get; set; }

    /// <summary>
    /// 布局名
    /// </summary>
    public string Name { get; set; }
}
