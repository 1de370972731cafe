namespace Brireria.Base.Uitls.Enums;

/// <summary>
/// Numbering starts at 1, so a default 0 matches no named source.
/// </summary>
public enum WeatherSourceEnum
{
    /// <summary>
    /// 和风天气
    /// </summary>
    hefeng = 1,

    /// <summary>
    /// 雅虎天气
    /// </summary>
    yahoo = 2
}
