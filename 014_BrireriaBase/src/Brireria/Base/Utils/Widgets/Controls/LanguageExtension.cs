using System.Windows;
using System.Windows.Markup;

namespace Brireria.Base.Utils.Widgets.Controls;

/// <summary>
/// 多语言文本标记扩展：{control:Language Key} 取资源字典中该键的文本，切换语言时随资源字典更新
/// </summary>
[MarkupExtensionReturnType(typeof(object))]
public class LanguageExtension : MarkupExtension
{
    public LanguageExtension(string key)
    {
        Key = key;
    }

    /// <summary>
    /// 资源键名
    /// </summary>
    public string Key { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return new DynamicResourceExtension(Key).ProvideValue(serviceProvider);
    }
}
