/*
 * Turns a CheckIsCanUpgradeResult into display text. Only InsufficientStorageSpace gets a message,
 * the CacheInsufficientStorageSpace resource, and every other value yields an empty string.
 */
using Brireria.Base.Utils.Helper;

namespace Brireria.Bll.Model.Upgrade;

/// <summary>
/// 检查是否可以升级的结果扩展方法
/// </summary>
public static class CheckIsCanUpgradeResultExtend
{
    /// <summary>
    /// 转换为界面显示的字符串
    /// </summary>
    /// <param name="checkIsCanUpgradeResult">检查是否可以升级结果</param>
    public static string ConvertToInterfaceDisplay(this CheckIsCanUpgradeResult checkIsCanUpgradeResult)
    {
        if (checkIsCanUpgradeResult == CheckIsCanUpgradeResult.InsufficientStorageSpace)
        {
            return ResourceDictionaryManager.GetResource("CacheInsufficientStorageSpace");
        }

        return string.Empty;
    }
}
