/*
 * Keeps a process-wide record of texts used in published content, grouped by language and resource
 * key, and turns a recorded text into the current language. AddData stores key and text pairs
 * under the current language. ConvertToCurrentLanguage finds a text by value across every recorded
 * language, fetches that key's resource for the current language, records it and returns it. When
 * any step fails it returns the input unchanged.
 */
using Config;
using Brireria.Base.Utils.Helper;

namespace Brireria.Core.Device.Control.Publish.Lan
{
    public class PublishLanHelper
    {
        private PublishLanHelper() { }
        public static PublishLanHelper Instance => _instance.Value;

        private static readonly Lazy<PublishLanHelper> _instance = new(() => new PublishLanHelper());

        public Dictionary<LanguageType, Dictionary<string, string>> PublishLangDic { get; set; } = new();
        /// <summary>
        /// 增加或修改一条语言 情况1：如果之前有这条语言 就直接替代 情况2：之前没有 就增加上去
        /// </summary>
        public void AddData(string key)
        {
            if (key == null) return;
            AddData(key, ResourceDictionaryManager.GetResource(key));
        }
        public void AddData(string key, string value)
        {
            // Creates the inner dictionary for the current language on first use; after that the
            // indexer overwrites any existing text for the same key.
            if (PublishLangDic.ContainsKey(CommonAppConfig.AppCurrentLanguage))
            {
                PublishLangDic[CommonAppConfig.AppCurrentLanguage][key] = value;
            }
            else
            {
                PublishLangDic[CommonAppConfig.AppCurrentLanguage] = new Dictionary<string, string>();
                PublishLangDic[CommonAppConfig.AppCurrentLanguage][key] = value;

            }
        }

        /// <summary>
        /// Example: if key "k" was recorded as "Open" under one language and the current language's
        /// resource for "k" is "Ouvrir", the input "Open" returns "Ouvrir" and records it under the
        /// current language.
        /// </summary>
        public string ConvertToCurrentLanguage(string targetValue)
        {
            try
            {
                // 空值快速返回
                if (string.IsNullOrEmpty(targetValue))
                {
                    return targetValue;
                }

                // 步骤1：通过当前语言的值查找对应的key
                string? foundKey = FindKeyByUniqueValue(targetValue);
                if (string.IsNullOrEmpty(foundKey))
                {
                    return targetValue;
                }
                // 步骤2：根据找到的key获取当前语言环境下的值
                string? currentLanguageValue = ResourceDictionaryManager.GetResource(foundKey);
                if (string.IsNullOrEmpty(currentLanguageValue))
                {
                    return targetValue;
                }

                AddData(foundKey, currentLanguageValue);
                return currentLanguageValue;
            }
            catch (Exception)
            {
                return targetValue;
            }
        }
        private string? FindKeyByUniqueValue(string targetValue)
        {
            // The comparison is exact and ordinal. If the same text is recorded under several
            // keys, the first one met while enumerating wins.
            foreach (var languageDict in PublishLangDic)
            {
                foreach (KeyValuePair<string, string> kvp in languageDict.Value)
                {
                    if (string.Equals(kvp.Value, targetValue, StringComparison.Ordinal))
                    {
                        return kvp.Key;
                    }
                }
            }
            return null;
        }
    }
}
