namespace Brireria.UI.Common.Enum;

/// <summary>
/// 弹窗类型
/// </summary>
public enum DialogType
{
    /// <summary>
    /// 普通提示
    /// 1个普通弹窗
    /// 显示按钮:2个(取消、确定)
    /// </summary>
    Notice,
    /// <summary>
    /// 警告
    /// 1个黄色警告弹窗
    /// 显示按钮:2个(取消、确定)
    /// </summary>
    Warning,
    /// <summary>
    /// 错误
    /// 1个红色错误弹窗
    /// 显示按钮:1个(确定)
    /// </summary>
    Error,
    /// <summary>
    /// 取消错误
    /// 1个红色错误弹窗
    /// 显示按钮:1个(确定)
    /// </summary>
    CancelError,
    /// <summary>
    /// 用户自定义
    /// </summary>
    UserDefined,
    /// <summary>
    /// 确认
    /// </summary>
    Confirm,
    /// <summary>
    /// 仅确认
    /// </summary>
    OnlyConfirm,
    /// <summary>
    /// 取消
    /// </summary>
    Cancel
}
