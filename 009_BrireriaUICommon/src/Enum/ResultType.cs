namespace Brireria.UI.Common.Enum;

/// <summary>
/// 结果类型
/// </summary>
public enum ResultType
{
    /// <summary>
    /// 成功
    /// 绿色提示框
    /// 显示按钮:1个(确认按钮)
    /// </summary>
    Success,
    /// <summary>
    /// 警告
    /// 黄色提示框
    /// 显示按钮:1个(确认按钮)
    /// </summary>
    Warning,
    /// <summary>
    /// 错误
    /// 红色提示框
    /// 显示按钮:1个(确认按钮)
    /// </summary>
    Error,
    /// <summary>
    /// 等待
    /// 无提示框：滚动点图标转圈，无计时
    /// 显示按钮:1个(取消按钮)
    /// </summary>
    Wait
}
