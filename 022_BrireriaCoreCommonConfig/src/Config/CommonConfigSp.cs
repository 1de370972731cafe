/*
 * Stores app-wide user settings (language, theme, log and upgrade paths, auto screenshot, device
 * filter) as strings under fixed keys in the SharePreference store named "CommonAppConfigSp",
 * through one shared instance. Each getter turns a missing value into a default or null.
 */
using Config;
using EnumsNET;
using Brireria.Base.Utils.Helper;

namespace Brireria.Core.CommonConfig.Config;

public class CommonConfigSp : SharePreference
{
    private static CommonConfigSp? _instance;

    protected CommonConfigSp()
        : base("CommonAppConfigSp")
    {
    }

    /// <summary>
    /// Creates the instance on the first call and returns that same object afterwards, so all
    /// callers read and write one store.
    /// </summary>
    public static CommonConfigSp GetInstance()
    {
        if (_instance == null) _instance = new CommonConfigSp();
        return _instance;
    }

    #region 语言配置

    public void UpdateCurLanguage(LanguageType languageType)
    {
        SetValue("LanguageType", languageType.ToString());
    }

    /// <summary>
    /// Returns null both when nothing is saved and when the saved text is not a LanguageType name,
    /// so callers must supply their own default.
    /// </summary>
    public LanguageType? GetCurLanguage()
    {
        var languageType = GetValue("LanguageType");

        if (string.IsNullOrEmpty(languageType))
            return null;

        if (Enums.TryParse(languageType, out LanguageType type))
            return type;

        return null;
    }

    #endregion

    #region 主题配置

    public void UpdateCurAppTheme(AppThemeType appThemeType)
    {
        SetValue("AppThemeType", appThemeType.ToString());
    }

    /// <summary>
    /// Unlike the language getter, an unset value yields Light here, while text that does not parse
    /// still yields null.
    /// </summary>
    public AppThemeType? GetCurAppTheme()
    {
        var appThemeType = GetValue("AppThemeType");
        if (string.IsNullOrEmpty(appThemeType))
            return AppThemeType.Light;
        if (Enums.TryParse(appThemeType, out AppThemeType type))
            return type;

        return null;
    }

    #endregion

    #region 日志路径配置

    public void UpdateLogPath(string sysLogPath)
    {
        SetValue("LogPath", sysLogPath);
    }

    public string GetLogPath()
    {
        return GetValue("LogPath");
    }

    #endregion

    #region 升级路径配置

    public void UpdateUpgradePath(string upgradePath)
    {
        SetValue("UpgradePath", upgradePath);
    }

    public string GetUpgradePath()
    {
        return GetValue("UpgradePath");
    }

    #endregion

    #region 截图保存配置

    /// <summary>
    /// Defaults to true when never set; once a value exists, only "1" means true, matching the
    /// "1"/"0" written by UpdateAutoScreenShot.
    /// </summary>
    public bool IsAutoScreenShot()
    {
        var value = GetValue("IsAutoScreenShot");
        return string.IsNullOrEmpty(value) || value == "1";
    }

    public void UpdateAutoScreenShot(bool isAuto)
    {
        SetValue("IsAutoScreenShot", isAuto ? "1" : "0");
    }

    #endregion

    #region 设备筛选条件配置

    public void UpdateDeviceFilterType(string filterType)
    {
        SetValue("DeviceFilterType", filterType);
    }

    /// <summary>
    /// An empty or unset value falls back to "All".
    /// </summary>
    public string GetDeviceFilterType()
    {
        var value = GetValue("DeviceFilterType");
        if (!string.IsNullOrEmpty(value)) return value;

        return "All";
    }

    #endregion
}
