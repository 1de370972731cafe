namespace Brireria.Base.Uitls.Enums;

/// <summary>
/// 排序方法
/// </summary>
public enum SortEnum
{
    /// <summary>
    /// 默认排序方法，进行Asc方法排序
    /// </summary>
    Default,

    /// <summary>
    /// 升序排序方法
    /// </summary>
    ASC,

    /// <summary>
    /// 降序排序方法
    /// </summary>
    DES
}
