/*
 * Declares sort column kinds with implicit values, so Name is 0 and DateTime is 3.
 */
namespace Brireria.Base.Uitls.Enums;

public enum SortColumnTypeEnum
{
    Name,

    ScreenSize,

    FileSize,

    DateTime
}
