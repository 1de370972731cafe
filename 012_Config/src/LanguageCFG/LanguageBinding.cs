using System.Windows.Markup;

namespace Config.LanguageCFG
{
    /// <summary>
    /// 多语言文本标记扩展：{config:LanguageBinding Name=...} 取该键名在当前语言下的文本
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class LanguageBinding : MarkupExtension
    {
        /// <summary>
        /// 语言键名
        /// </summary>
        public string Name { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return LanguageSet.Instance[Name];
        }
    }
}
