using System.Windows;

namespace Config.LanguageCFG
{
    /// <summary>
    /// 多语言文本集合：按键名取当前语言资源字典中的文本，找不到时返回键名
    /// </summary>
    public class LanguageSet
    {
        public static LanguageSet Instance { get; } = new LanguageSet();

        /// <summary>
        /// 取键名对应的文本
        /// </summary>
        public string this[string key] => Application.Current?.TryFindResource(key) as string ?? key;

        /// <summary>
        /// 控件标题的语言键名
        /// </summary>
        public static readonly DependencyProperty TranslateNameProperty =
            DependencyProperty.RegisterAttached("TranslateName", typeof(string), typeof(LanguageSet), new PropertyMetadata(null));

        public static string GetTranslateName(DependencyObject obj) => (string)obj.GetValue(TranslateNameProperty);

        public static void SetTranslateName(DependencyObject obj, string value) => obj.SetValue(TranslateNameProperty, value);
    }
}
