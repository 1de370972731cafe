using System.ComponentModel;

namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// 动画类型
/// <remarks>
///       0b0000 0000   1st：表示随机  
///       0b0000 0001          2st：表示奇偶 低位为0表示偶数出现 高位是1表示奇数部分
///       0b0000 0010          3st：表示根据动画数组显示的位置
/// </remarks>
/// </summary>
public enum AnimationType
{
    /// <summary>
    /// 表示不渲染
    /// </summary>
    NONE_RENDER = 0b0000_0000_0000,

    /// <summary>
    /// 随机
    /// </summary>
    [Description("随机")]
    RANDOM = 0b0000_0000_0001,

    /// <summary>
    /// 从左到右展开
    /// </summary>
    [Description("从左到右展开")]
    LFET_EXPAND_IN = 0b0000_0001_0000,

    /// <summary>
    /// 从上到下展开
    /// </summary>
    [Description("从上到下展开")]
    TOP_EXPAND_IN = 0b0000_0001_0001,

    /// <summary>
    /// 从右到左展开
    /// </summary>
    [Description("从右到左展开")]
    RIGHT_EXPAND_IN = 0b0000_0001_0010,

    /// <summary>
    /// 从下到上展开
    /// </summary>
    [Description("从下到上展开")]
    BOTTOM_EXPAND_IN = 0b0000_0001_0011,

    /// <summary>
    /// 中间展开
    /// </summary>
    [Description("中间展开")]
    MIDDLE_EXPAND = 0b0000_0001_0100,

    /// <summary>
    /// 中间到两边展开-横向
    /// </summary>
    [Description("中间到两边展开-横向")]
    MIDDLE_TO_HORIZONTAL_EXPAND = 0b0000_0001_0101,

    /// <summary>
    /// 中间到两边展开-纵向
    /// </summary>
    [Description("中间到两边展开-纵向")]
    MIDDLE_TO_VERTICAL_EXPAND = 0b0000_0001_0110,

    /// <summary>
    /// 从左到右移入
    /// </summary>
    [Description("从左到右移入")]
    LEFT_MOVE_IN = 0b0000_0010_0000,

    /// <summary>
    /// 从上到下移入
    /// </summary>
    [Description("从上到下移入")]
    TOP_MOVE_IN = 0b0000_0010_0001,

    /// <summary>
    /// 从右到左移入
    /// </summary>
    [Description("从右到左移入")]
    RIGHT_MOVE_IN = 0b0000_0010_0010,

    /// <summary>
    /// 从下到上移入
    /// </summary>
    [Description("从下到上移入")]
    BOTTOM_MOVING_IN = 0b0000_0010_0011,

    /// <summary>
    /// 向左缩小
    /// </summary>
    [Description("向左缩小")]
    LEFT_SHRINK_IN = 0b0000_0011_0000,

    /// <summary>
    /// 向上缩小
    /// </summary>
    [Description("向上缩小")]
    TOP_SHRINK_IN = 0b0000_0011_0001,

    /// <summary>
    /// 向右缩小
    /// </summary>
    [Description("向右缩小")]
    RIGHT_SHRINK_IN = 0b0000_0011_0010,

    /// <summary>
    /// 向下缩小
    /// </summary>
    [Description("向下缩小")]
    BOTTOM_SHRINK_IN = 0b0000_0011_0011,

    /// <summary>
    /// 纵向缩小
    /// </summary>
    [Description("纵向缩小")]
    VERTICAL_SHRINK = 0b0000_0011_0100,

    /// <summary>
    /// 横向缩小
    /// </summary>
    [Description("横向缩小")]
    HORIZONTAL_SHRINK_IN = 0b0000_0011_0101,

    /// <summary>
    /// 中间缩小
    /// </summary>
    [Description("中间缩小")]
    MIDDLE_SHRINK = 0b0000_0011_0110,

    /// <summary>
    /// 从上到下拉开帷幕
    /// </summary>
    [Description("从上到下拉开帷幕")]
    SCROLL_UNROLLING_FROM_UP = 0b0000_0100_0000,

    /// <summary>
    /// 从下到上拉开帷幕
    /// </summary>
    [Description("从下到上拉开帷幕")]
    SCROLL_UNROLLING_FROM_BOTTOM = 0b0000_0100_0001,

    /// <summary>
    /// 两侧关闭门效果
    /// </summary>
    [Description("两侧关闭门效果")]
    SHUT_DOOR_HORIZONTAL = 0b0000_0101_0000,

    /// <summary>
    /// 上下关闭门效果
    /// </summary>
    [Description("上下关闭门效果")]
    SHUT_DOOR_VERTICAL = 0b0000_0101_0001,

    /// <summary>
    /// 百叶窗向下
    /// </summary>
    [Description("百叶窗向下")]
    SHUTTER_DOWN = 0b0000_0110_0000,

    /// <summary>
    /// 百叶窗向右
    /// </summary>
    [Description("百叶窗向右")]
    SHUTTER_RIGHT = 0b0000_0110_0001,

    /// <summary>
    /// 特技变焦
    /// </summary>
    [Description("特技变焦")]
    SPECIAL_ZOOM = 0b0000_0111_0000,

    /// <summary>
    /// 平铺
    /// </summary>
    [Description("平铺")]
    TILING = 0b0000_1000_0000,

    /// <summary>
    /// 雷达扫描
    /// </summary>
    [Description("雷达扫描")]
    RADAR = 0b0000_1001_0000,

    /// <summary>
    /// 垂直交叉融入
    /// </summary>
    [Description("垂直交叉融入")]
    VERTICAL_CROSS_MERGE = 0b0000_1010_0000,

    /// <summary>
    /// 淡入
    /// </summary>
    [Description("淡入")]
    FADE_IN = 0b0000_1011_0000,

    /// <summary>
    /// 淡出
    /// </summary>
    [Description("淡出")]
    FADE_OUT = 0b0000_1011_0001,

    /// <summary>
    /// 从左到右堆积
    /// </summary>
    [Description("从左到右堆积")]
    STACKING_FROM_LEFT = 0b0000_1100_0000,

    /// <summary>
    /// 从上到下堆积
    /// </summary>
    [Description("从上到下堆积")]
    STACKING_FROM_UP = 0b0000_1100_0001,

    /// <summary>
    /// 从右到左堆积
    /// </summary>
    [Description("从右到左堆积")]
    STACKING_FROM_RIGHT = 0b0000_1100_0010,

    /// <summary>
    /// 从下到上堆积
    /// </summary>
    [Description("从下到上堆积")]
    STACKING_FROM_DOWN = 0b0000_1100_0011,

    /// <summary>
    /// 从左到右激光展开
    /// </summary>
    [Description("从左到右激光展开")]
    LASER_LEFT = 0b0000_1101_0000,

    /// <summary>
    /// 从上到下激光展开
    /// </summary>
    [Description("从上到下激光展开")]
    LASER_TOP = 0b0000_1101_0001,

    /// <summary>
    /// 从右到左激光展开
    /// </summary>
    [Description("从右到左激光展开")]
    LASER_RIGHT = 0b0000_1101_0010,

    /// <summary>
    /// 从下到上激光展开
    /// </summary>
    [Description("从下到上激光展开")]
    LASER_BOTTOM = 0b0000_1101_0011,

    /// <summary>
    /// 向左移动
    /// </summary>
    [Description("向左移动")]
    MARQUEE_LEFT = 0b0000_1110_0000,

    /// <summary>
    /// 向上移动
    /// </summary>
    [Description("向上移动")]
    MARQUEE_UP = 0b0000_1110_0001,

    /// <summary>
    /// 向右移动
    /// </summary>
    [Description("向右移动")]
    MARQUEE_RIGHT = 0b0000_1110_0010,

    /// <summary>
    /// 向下移动
    /// </summary>
    [Description("向下移动")]
    MARQUEE_DOWN = 0b0000_1110_0011,

    /// <summary>
    /// 从上往下顺序显现
    /// </summary>
    [Description("从上往下顺序显现")]
    REVEAL_RENDER_TO_BOTTOM = 0b0000_1111_0000,

    /// <summary>
    /// 从下往上顺序显现
    /// </summary>
    [Description("从下往上顺序显现")]
    REVEAL_RENDER_TO_UP = 0b0000_1111_0001,

    /// <summary>
    /// 垂直方向上，从中间往两边顺序显现
    /// </summary>
    [Description("垂直方向上，从中间往两边顺序显现")]
    REVEAL_RENDER_MIDDLE_TO_VERTICAL = 0b0000_1111_0010,

    /// <summary>
    /// 垂直方向上，从两边往中间顺序显现
    /// </summary>
    [Description("垂直方向上，从两边往中间顺序显现")]
    REVEAL_RENDER_VERTICAL_TO_MIDDLE = 0b0000_1111_0011,

    /// <summary>
    /// 从左到右顺序显现
    /// </summary>
    [Description("从左到右顺序显现")]
    REVEAL_RENDER_LEFT_TO_RIGHT = 0b0000_1111_0100,

    /// <summary>
    /// 从右到左顺序显现
    /// </summary>
    [Description("从右到左顺序显现")]
    REVEAL_RENDER_RIGHT_TO_LEFT = 0b0000_1111_0101,
}
