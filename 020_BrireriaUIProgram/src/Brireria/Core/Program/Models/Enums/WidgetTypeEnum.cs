namespace Brireria.Core.Program.Models.Enums;

/// <summary>
/// Widget kinds of the native preview engine (createWidget type), and the plain border shapes of a
/// widget container.
/// </summary>
public enum WidgetTypeEnum
{
    Text = 1,
    ColorText = 2,
    Picture = 3,
    Html = 4,
    Hdmi = 5,
    Clock = 6,
    Rss = 7,
    RealTime = 8,
    StreamMedia = 9,
    Table = 10,
    DataBase = 11,
    Picture_Group = 12,
    Weather = 18,
    Timer = 20,
    Countdown = 21,

    // 容器边框形状
    Square = 1,
    round = 2,
    Trangle = 3,
    Rectangle = 4,
    LeftRightRect = 5
}
