namespace Brireria.Base.Utils.Helper;

/// <summary>
/// 资源管理类,主要用于管理资源字典中的资源
/// </summary>
public static class ResourceDictionaryManager
{
    /// <summary>
    /// 电源控制文本资源键
    /// </summary>
    public const string PowerControlText = nameof(PowerControlText);

    /// <summary>
    /// 重启失败文本资源键
    /// </summary>
    public const string RestartFailed = nameof(RestartFailed);

    /// <summary>
    /// 黑屏文本资源键
    /// </summary>
    public const string BlackScreen = nameof(BlackScreen);

    /// <summary>
    /// 获取字符串资源
    /// </summary>
    /// <param name="key">资源键名</param>
    /// <param name="defaultValue">默认值,如果为 null 则返回 "Not Found" 字符串</param>
    /// <returns>资源值</returns>
    public static string GetResource(this string key, string? defaultValue = null)
    {
        // A null defaultValue, or a resource that is not a string, falls through to the
        // "Default_Tips" resource. If that is also missing, the result is "Not Found " plus the
        // key.
        var value = GetResourceObj<string?>(key, defaultValue);
        if (value == null)
            value = GetResourceObj<string>("Default_Tips", "Not Found " + key) ?? "Not Found " + key;

        return value;
    }
    
    /// <summary>
    /// 获取资源对象(范型)
    /// </summary>
    /// <param name="key">资源key</param>
    /// <param name="defaultValue">默认值</param>
    /// <typeparam name="T">返回类型</typeparam>
    /// <returns>资源对象</returns>
    public static T? GetResourceObj<T>(this string key, T? defaultValue=default)
    {
        // Contains also searches the merged dictionaries (language, theme), so only a key that no
        // dictionary holds returns defaultValue.
        if (string.IsNullOrEmpty(key) || !System.Windows.Application.Current.Resources.Contains(key))
            return defaultValue;
        try
        {
            if (System.Windows.Application.Current.FindResource(key) is T resource)
                return resource;
            return defaultValue;
        }
        catch (Exception)
        {
            return defaultValue;
        }
    }
}
