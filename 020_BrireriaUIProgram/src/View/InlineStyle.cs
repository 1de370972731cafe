using System.Windows;
using System.Windows.Media;

namespace Brireria.UI.Program.View
{
    /// <summary>
    /// 粘贴文本时继承的内联样式
    /// </summary>
    internal class InlineStyle
    {
        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
        public Brush Foreground { get; set; }
        public Brush Background { get; set; }
        public FontWeight FontWeight { get; set; }
        public FontStyle FontStyle { get; set; }
        public FontStretch FontStretch { get; set; }
        public TextDecorationCollection TextDecorations { get; set; }
    }
}
