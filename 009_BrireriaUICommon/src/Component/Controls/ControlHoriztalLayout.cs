using System.Windows;
using System.Windows.Controls;
using Config.LanguageCFG;

namespace Brireria.UI.Common.Component.Controls
{
    /// <summary>
    /// 属性栏的一行：上方是 LanguageSet.TranslateName 指定的标题，下方是内容
    /// </summary>
    public class ControlHoriztalLayout : HeaderedContentControl
    {
        static ControlHoriztalLayout()
        {
            LanguageSet.TranslateNameProperty.AddOwner(typeof(ControlHoriztalLayout),
                new FrameworkPropertyMetadata(null, (d, e) => ((ControlHoriztalLayout)d).Header = e.NewValue == null ? null : LanguageSet.Instance[(string)e.NewValue]));
        }
    }
}
