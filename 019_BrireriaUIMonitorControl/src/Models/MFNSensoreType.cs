/*
 * Names the sensor types on a multifunction card interface, each with a label and key; it has no
 * access modifier, so it stays internal.
 */
namespace Brireria.UI.MonitorControl.Models;

/// <summary>
/// 多功能卡的传感器接口类型
/// </summary>
enum MFNSensoreType
{
    [EnumOperationTag("亮度", "Local_SensoreType_SensorBrightness")]
    SensorBrightness = 0,

    [EnumOperationTag("湿度", "Local_SensoreType_SensorHumidity")]
    SensorHumidity = 1,

    [EnumOperationTag("温度", "Local_SensoreType_SensorTemperature")]
    SensorTemperature = 2,

    /// <summary>
    /// None is 255, well apart from the 0 to 2 sensor codes.
    /// </summary>
    [EnumOperationTag("无", "Local_SensoreType_SensorNone")]
    SensorNone = 255
}
