using System.Windows.Controls;

namespace Brireria.UI.Common.Component.Controls
{
    /// <summary>
    /// 带说明文字的元素：上方是 Description，下方是内容
    /// </summary>
    public class ElementWithName : HeaderedContentControl
    {
        /// <summary>
        /// 说明文字
        /// </summary>
        public object Description
        {
            get => Header;
            set => Header = value;
        }
    }
}
