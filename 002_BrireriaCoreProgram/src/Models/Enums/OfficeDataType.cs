/*
 * Byte-backed values in order: Word 0, Excel 1, Ppt 2, Pdf 3.
 */
namespace Brireria.Core.Program.Models.Enums;

public enum OfficeDataType : byte
{
    Word,
    Excel,
    Ppt,

    /// <summary>
    /// PDF文档
    /// </summary>
    Pdf,
}
