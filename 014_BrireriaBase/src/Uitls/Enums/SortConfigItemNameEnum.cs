namespace Brireria.Base.Uitls.Enums;

/// <summary>
/// This enum is used to find config
/// </summary>
public enum SortConfigItemNameEnum
{
    /// <summary>
    /// Only member, value 0, so an unset value of this type equals Solution.
    /// </summary>
    Solution
}
