using System.Windows.Controls;

namespace Brireria.UI.Common.Component.Controls
{
    /// <summary>
    /// 不可编辑的下拉框
    /// </summary>
    public class CanyNotEditComboBox : ComboBox
    {
        public CanyNotEditComboBox()
        {
            IsEditable = false;
        }
    }
}
