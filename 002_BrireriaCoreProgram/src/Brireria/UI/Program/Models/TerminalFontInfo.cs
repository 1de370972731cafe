/*
 * Holds one font entry for a font picker as a change-notifying view model. It keeps flags for
 * selection, deletability, local addition, recent use and visibility, plus name, path, type and
 * ordering values. Most properties just store their value through SetProperty. FontDisplayName is
 * different: it computes a label on every read. It returns a stored display name when one is set.
 * Otherwise it reads the attached WPF FontFamily's FamilyNames and picks a name for the current
 * app language, filtered by IsNameSimilar and ContainsChineseCharacters. For the default font name
 * it returns a fixed Chinese or English label whenever a display name is stored or a FontFamily is
 * attached.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using System.Windows.Markup;
using System.Windows.Media;

namespace Brireria.UI.Program.Models
{
    public class TerminalFontInfo : ViewModelBase
    {
        /// <summary>
        /// A plain public field, so assigning it raises no change notification. While it is null,
        /// FontDisplayName falls back to FontFamilyName unless a display name was stored.
        /// </summary>
        public FontFamily FontFamily;
        /// <summary>
        /// Starts at int.MaxValue because smaller values sort first, so an entry that never got a
        /// recent order sorts after every entry that did.
        /// </summary>
        private int _recentOrder = int.MaxValue;
        private bool _isChecked = default;
        private int _serialNum = default;
        private string _fontFamilyName = string.Empty;
        private string _fontPath = string.Empty;
        private bool _isLocalAdd = default;
        private string _fontDisplayName = string.Empty;
        private bool _isCanDelete = default;
        private FontType _fontType = default;
        private bool _isRecent = default;
        private bool _visibility = true; // 默认为可见

        /// <summary>
        /// 是否新增分类
        /// </summary>
        public bool IsLocalAdd
        {
            get => _isLocalAdd; set => SetProperty(ref _isLocalAdd, value);
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get => _isChecked; set => SetProperty(ref _isChecked, value);
        }

        /// <summary>
        /// 排序，不能为0和负数
        /// </summary>
        public int SerialNum
        {
            get => _serialNum; set => SetProperty(ref _serialNum, value);
        }

        /// <summary>
        /// 字体名称（内部名）
        /// </summary>
        public string FontFamilyName
        {
            get => _fontFamilyName; set => SetProperty(ref _fontFamilyName, value);
        }

        /// <summary>
        /// 字体显示名（用于界面展示）
        /// </summary>
        public string FontDisplayName
        {
            get
            {
                // A stored non-empty name takes priority. The derivation below runs only when the
                // setter was never used or was given an empty value.
                if (!string.IsNullOrEmpty(_fontDisplayName))
                {

                    // Even a stored name is replaced for the default font, so that label follows
                    // the app language. ZH gives the Chinese text and every other language gives
                    // the English text.
                    if (FontFamilyName == Brireria.Core.Program.Helper.CustomFontManager.DefaultFontName)
                    {
                        if (Config.CommonAppConfig.AppCurrentLanguage == Config.LanguageType.ZH)
                        {
                            return "默认字体";
                        }
                        else
                        {
                            return "Default Font";
                        }
                    }

                    return _fontDisplayName;
                }



                var fontFamilyName = _fontFamilyName;

                // 尝试获取字体的本地化名称
                var localizedDisplayName = fontFamilyName;
                // Without an attached FontFamily there are no per-language names to read, so the
                // raw FontFamilyName is returned.
                if (FontFamily != null)
                {
                    // Any exception while building the language tag or reading FamilyNames is
                    // caught, and the result falls back to FontFamilyName.
                    try
                    {
                        // 如果是默认字体，使用国际化配置
                        if (FontFamilyName == Brireria.Core.Program.Helper.CustomFontManager.DefaultFontName)
                        {
                            if (Config.CommonAppConfig.AppCurrentLanguage == Config.LanguageType.ZH)
                            {
                                localizedDisplayName = "默认字体";
                            }
                            else
                            {
                                localizedDisplayName = "Default Font";
                            }
                        }
                        else
                        {
                            // XAML 标签代码 → IETF 标签
                            var currentXmlLanguage = XmlLanguage.GetLanguage(Brireria.Base.Utils.Helper.LanguageHelper.GetIetfLanguageTag(Config.CommonAppConfig.AppCurrentLanguage));

                            // 获取字体的各种语言的名称
                            var fontFamilyNames = FontFamily.FamilyNames;
                            // Source is the name the FontFamily was built from. It must resemble
                            // FontFamilyName before any FamilyNames entry may be used, and
                            // candidate names equal to it are rejected.
                            var sourceName = FontFamily.Source;

                            // 仅当字体名与 Source 相似时，才使用本地化名称
                            var allowLocalizedName = IsNameSimilar(fontFamilyName, sourceName);

                            // 特殊处理：如果 Source 是 "Arial" 但 FontName 不是 "Arial"，
                            // 说明 FontFamily 是错误创建的，不应该使用 Source
                            if (allowLocalizedName && string.Equals(sourceName, "Arial", StringComparison.OrdinalIgnoreCase) &&
                                !string.Equals(fontFamilyName, "Arial", StringComparison.OrdinalIgnoreCase))
                            {
                                allowLocalizedName = false; // 回退到使用 FontName
                            }

                            // When localized names are not allowed, localizedDisplayName keeps its
                            // starting value, FontFamilyName.
                            if (allowLocalizedName)
                            {
                                // 优先使用当前语言的名称
                                if (fontFamilyNames.TryGetValue(currentXmlLanguage, out var currentLanguageName))
                                {
                                    // 确保名称非空，且不同于 FontFamilyName 和 Source
                                    if (!string.IsNullOrEmpty(currentLanguageName) &&
                                        !string.Equals(currentLanguageName, fontFamilyName, StringComparison.OrdinalIgnoreCase) &&
                                        !string.Equals(currentLanguageName, sourceName, StringComparison.OrdinalIgnoreCase) &&
                                        // 特殊处理：如果当前语言名称是 "Arial" 但 FontFamilyName 不是 "Arial"，
                                        // 说明这是错误的映射，应该使用 FontFamilyName
                                        !(string.Equals(currentLanguageName, "Arial", StringComparison.OrdinalIgnoreCase) &&
                                          !string.Equals(fontFamilyName, "Arial", StringComparison.OrdinalIgnoreCase)))
                                    {
                                        // 如果当前是英文环境，但名称包含中文字符，则不使用
                                        bool isChineseFont = (Config.CommonAppConfig.AppCurrentLanguage == Config.LanguageType.EN &&
                                            ContainsChineseCharacters(currentLanguageName));
                                        // Example: in an EN app, a current-language name
                                        // containing any character in U+4E00–U+9FFF is rejected
                                        // and FontFamilyName is kept.
                                        if (!isChineseFont)
                                        {
                                            localizedDisplayName = currentLanguageName;
                                        }
                                    }
                                }
                                // 如果没有当前语言，尝试其他合适的语言名称
                                else
                                {
                                    // 中文环境下尝试简体中文名称
                                    if (Config.CommonAppConfig.AppCurrentLanguage == Config.LanguageType.ZH &&
                                        fontFamilyNames.Count > 0)
                                    {
                                        // 中文环境优先查找中文名称
                                        string? chineseName = null;
                                        // Reached only when FamilyNames has no entry for the
                                        // current language. An entry that exists but was rejected
                                        // above never falls through to this search.
                                        foreach (var kvp in fontFamilyNames)
                                        {
                                            // The tag is lowercased so the exact comparisons below
                                            // match regardless of case; for example, zh-CN becomes
                                            // zh-cn.
                                            var language = kvp.Key.IetfLanguageTag.ToLowerInvariant();
                                            // 只考虑中文语言标签下、且不同于字体名的名称
                                            if (language.StartsWith("zh", StringComparison.OrdinalIgnoreCase) &&
                                                !string.IsNullOrEmpty(kvp.Value) &&
                                                !string.Equals(kvp.Value, fontFamilyName, StringComparison.OrdinalIgnoreCase) &&
                                                !string.Equals(kvp.Value, sourceName, StringComparison.OrdinalIgnoreCase) &&
                                                !string.Equals(kvp.Value, "Arial", StringComparison.OrdinalIgnoreCase))
                                            {
                                                // 优先选择简体中文
                                                if (language == "zh-cn" || language == "zh-hans" || language == "zh-sg")
                                                {
                                                    // Later simplified-Chinese matches overwrite earlier
                                                    // ones, except that zh-cn stops the scan. So zh-cn
                                                    // wins whenever present, and between zh-hans and
                                                    // zh-sg the one enumerated last is kept. Other zh
                                                    // tags, such as zh-tw, pass the first filter but are
                                                    // never chosen.
                                                    chineseName = kvp.Value;
                                                    if (language == "zh-cn")
                                                    {
                                                        break; // 找到 zh-cn 就停止
                                                    }
                                                }
                                            }
                                        }

                                        // With no simplified-Chinese candidate, FontFamilyName
                                        // stays as the result.
                                        if (chineseName != null)
                                        {
                                            localizedDisplayName = chineseName;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                        // 如果获取本地化名称失败，使用默认名称
                        localizedDisplayName = fontFamilyName;
                    }
                }

                return localizedDisplayName;
            }
            // The setter only stores the override. The getter can still return the language label
            // for the default font, or a derived name when the stored value is empty.
            set => SetProperty(ref _fontDisplayName, value);
        }

        /// <summary>
        /// 系统自带的字体，无法删除
        /// </summary>
        public bool IsCanDelete
        {
            get => _isCanDelete; set => SetProperty(ref _isCanDelete, value);
        }

        /// <summary>
        /// 字体类型
        /// </summary>
        public FontType FontType
        {
            get => _fontType; set => SetProperty(ref _fontType, value);
        }

        /// <summary>
        /// 是否是最近使用的字体
        /// </summary>
        public bool IsRecent
        {
            get => _isRecent; set => SetProperty(ref _isRecent, value);
        }

        /// <summary>
        /// 最近使用排序（数值越小越靠前）
        /// </summary>
        public int RecentOrder
        {
            get => _recentOrder; set => SetProperty(ref _recentOrder, value);
        }

        /// <summary>
        /// 字体存储路径
        /// </summary>
        public string FontPath
        {
            get => _fontPath; set => SetProperty(ref _fontPath, value);
        }

        /// <summary>
        /// 字体是否可见（用于在UI中显示/隐藏字体）
        /// </summary>
        public bool Visibility
        {
            get => _visibility; set => SetProperty(ref _visibility, value);
        }

        /// <summary>
        /// 检查文本是否包含中文字符
        /// </summary>
        /// <param name="text">要检查的文本</param>
        /// <returns>是否包含中文字符</returns>
        private static bool ContainsChineseCharacters(string text)
        {
            // Null or empty text has no characters to test and returns false.
            if (string.IsNullOrEmpty(text))
                return false;

            // Each UTF-16 char is tested on its own, so only the basic CJK unified block counts. A
            // name made only of CJK punctuation, or of characters outside this block, returns
            // false.
            foreach (char c in text)
            {
                // 中文字符 Unicode 范围：
                // CJK 统一汉字: U+4E00 - U+9FFF
                if (c >= 0x4E00 && c <= 0x9FFF)  // CJK 统一汉字
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 检查两个字体名称是否相似（处理符号字体的情况）
        /// </summary>
        /// <param name="name1">第一个名称</param>
        /// <param name="name2">第二个名称</param>
        /// <returns>是否相似</returns>
        private static bool IsNameSimilar(string name1, string name2)
        {
            // An empty name on either side counts as not similar, so an empty FontFamilyName never
            // allows localized names.
            if (string.IsNullOrEmpty(name1) || string.IsNullOrEmpty(name2))
                return false;

            // 转换为小写进行比较
            var lower1 = name1.ToLowerInvariant().Trim();
            // Trimmed, lowercased copies make the checks below ignore case and outer spaces.
            // Containment also counts, so "Abc" and "Abc Bold" are similar.
            var lower2 = name2.ToLowerInvariant().Trim();

            // 完全匹配
            if (lower1 == lower2)
                return true;

            // 包含关系
            if (lower1.Contains(lower2) || lower2.Contains(lower1))
                return true;

            // 处理符号字体的数字后缀（如 "Marlett 1,2,3" 和 "Marlett"）
            // 移除括号内的内容、数字后缀和多余空格
            var cleaned1 = System.Text.RegularExpressions.Regex.Replace(lower1, @"\s*\([^)]*\)\s*|\s*\d+[,\s]*\d*\s*", "").Trim();
            // The pattern deletes parenthesised parts and digit runs along with adjacent commas
            // and spaces. For example, "Abc 2" and "Abc (X)" both clean to "abc", so they count as
            // similar.
            var cleaned2 = System.Text.RegularExpressions.Regex.Replace(lower2, @"\s*\([^)]*\)\s*|\s*\d+[,\s]*\d*\s*", "").Trim();

            if (cleaned1 == cleaned2)
                return true;

            // 检查基础部分是否匹配
            if (cleaned1.Contains(cleaned2) || cleaned2.Contains(cleaned1))
                return true;

            // Only names whose cleaned forms neither match nor contain one another reach this
            // line.
            return false;
        }
    }
}
