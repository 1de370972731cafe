namespace Brireria.Core.Program.Enum;

/// <summary>
/// Native preview control kinds that are not listed in WidgetTypeEnum.
/// </summary>
public enum ControlType
{
    NAnalogClock = 19
}
