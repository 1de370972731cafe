namespace Brireria.Base.Utils.Helper.Office
{
    /// <summary>
    /// Office 转图片的转换参数；各 IOfficeHelper 实现只接受自己的参数类型
    /// </summary>
    public interface IOfficeConversionParameters
    {
    }
}
