/*
 * Kinds of control applied to a terminal, covering display, audio, playback, storage, credentials,
 * naming, input, power and cloud-binding settings.
 */
namespace Brireria.Base.TrackingPoint.Models.Enums
{
    /// <summary>
    /// 终端控制操作类型枚举
    /// </summary>
    public enum TerminalControlOperationType
    {
        Reboot,
        ColorTemperature,
        Brightness,
        Volume,
        ScreenStatus,
        PlayStatus,
        PlayFromStart,
        ClearStorage,
        ChangePassword,
        RenameDevice,
        InputSource,
        InputPlaySettings,
        PowerControl,
        BindCloudPlatform,
        ScreenResolution
    }
}
