/*
 * Maps a RepeatEnum value to localized display text by looking up a resource key through
 * ResourceDictionaryManager. Each of the four listed values has its own key.
 */
using Brireria.Base.Utils.Helper;
using Brireria.UI.MonitorControl.Models;

namespace Brireria.UI.MonitorControl.DataConvert
{
    /// <summary>
    /// 重复类型转换
    /// </summary>
    internal class RepeatConvert
    {
        internal static string GetRepeatStr(RepeatEnum repeat)
        {
            switch (repeat)
            {
                case RepeatEnum.NoRepeat:
                    return GetResource("Control_NoRepeat");
                case RepeatEnum.RepeatEveryDay:
                    return GetResource("Control_EveryDay");
                case RepeatEnum.RepeatEveryWeek:
                    return GetResource("Control_EveryWeek");
                case RepeatEnum.RepeatEveryMonth:
                    return GetResource("Control_EveryMonth");
                // Any value outside the four listed cases yields an empty string rather than a
                // resource lookup.
                default:
                    return string.Empty;
            }
        }

        internal static string GetResource(string key)
        {
            return ResourceDictionaryManager.GetResource(key);
        }
    }
}
