namespace Main;

/// <summary>
/// 窗口大小调整方向
/// </summary>
public enum WindowResizeDirection
{
    /// <summary>
    /// 左
    /// </summary>
    Left = 1,

    /// <summary>
    /// 右
    /// </summary>
    Right = 2,

    /// <summary>
    /// 上
    /// </summary>
    Top = 3,

    /// <summary>
    /// 左上
    /// </summary>
    TopLeft = 4,

    /// <summary>
    /// 右上
    /// </summary>
    TopRight = 5,

    /// <summary>
    /// 下
    /// </summary>
    Bottom = 6,

    /// <summary>
    /// 左下
    /// </summary>
    BottomLeft = 7,

    /// <summary>
    /// 右下
    /// </summary>
    BottomRight = 8
}
