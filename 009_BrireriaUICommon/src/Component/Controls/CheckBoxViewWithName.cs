namespace Brireria.UI.Common.Component.Controls
{
    /// <summary>
    /// 带说明文字（Description）的勾选框
    /// </summary>
    public class CheckBoxViewWithName : BulletCheckBox
    {
    }
}
