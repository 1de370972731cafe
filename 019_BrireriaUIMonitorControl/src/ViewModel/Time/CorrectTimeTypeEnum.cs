namespace Brireria.UI.MonitorControl.ViewModel.Time;

/// <summary>
/// 对时类型
/// </summary>
public enum CorrectTimeTypeEnum
{
    /// <summary>
    /// 手动对时
    /// </summary>
    [EnumOperationTag("手动对时", "TimeManager_CorrectType_Manual")]
    Manual,

    /// <summary>
    /// NTP对时
    /// </summary>
    [EnumOperationTag("连接互联网", "TimeManager_CorrectType_NTP")]
    NTP,

    /// <summary>
    /// LORA对时
    /// </summary>
    [EnumOperationTag("无线收发信机", "TimeManager_CorrectType_Lora")]
    Lora,
    
    /// <summary>
    /// GPS对时
    /// </summary>
    [EnumOperationTag("GPS", "TimeManager_CorrectType_GPS")]
    GPS,

    /// <summary>
    /// 其他对时方式（界面上按 NTP 显示）
    /// </summary>
    Other
}
