/// <summary>
/// 字体类型
/// </summary>
public enum FontType
{
    /// <summary>
    /// Default is 0, so an unset font type reads as Default.
    /// </summary>
    Default = 0,
    System = 1,
    Custom = 2
}
