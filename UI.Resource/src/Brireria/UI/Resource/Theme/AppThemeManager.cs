using System.Windows;
using Config;

namespace Brireria.UI.Resource.Theme;

/// <summary>
/// 主题管理类,切换应用的主题资源字典
/// </summary>
public static class AppThemeManager
{
    private const string ThemeFolder = "pack://application:,,,/UI.Resource;component/Theme/";

    /// <summary>
    /// 切换主题
    /// </summary>
    /// <param name="themeType">主题类型</param>
    public static void ChangeTheme(AppThemeType themeType)
    {
        // The dictionary of the previous theme is removed, then Theme/<Name>.xaml is added, so
        // only one theme is merged at a time. For example, AppThemeType.Dark loads Theme/Dark.xaml.
        var dictionaries = Application.Current.Resources.MergedDictionaries;
        for (int i = dictionaries.Count - 1; i >= 0; i--)
        {
            if (dictionaries[i].Source?.OriginalString.StartsWith(ThemeFolder) == true)
                dictionaries.RemoveAt(i);
        }
        dictionaries.Add(new ResourceDictionary { Source = new Uri($"{ThemeFolder}{themeType}.xaml") });
    }
}
