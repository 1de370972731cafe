using System;

namespace Brireria.UI.MonitorControl
{
    /// <summary>
    /// 枚举成员的显示文本与语言资源键
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumOperationTagAttribute : Attribute
    {
        public EnumOperationTagAttribute(string text, string langKey)
        {
            Text = text;
            LangKey = langKey;
        }

        /// <summary>
        /// 显示文本
        /// </summary>
        public string Text { get; }

        /// <summary>
        /// 语言资源键
        /// </summary>
        public string LangKey { get; }
    }
}
