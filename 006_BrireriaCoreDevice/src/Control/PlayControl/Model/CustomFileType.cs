namespace Brireria.Core.Device.Control.PlayControl.Model
{
    /// <summary>
    /// CustomFileInfo.fileType 的取值：0 图片
    /// </summary>
    public enum CustomFileType
    {
        PICTURE = 0
    }
}
