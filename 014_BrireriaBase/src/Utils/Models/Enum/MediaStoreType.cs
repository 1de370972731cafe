/*
 * Declares media kinds with implicit values in declaration order, so PICTURE is 0 and Template is
 * 12.
 */
namespace Brireria.Base.Utils.Models.Enum;

public enum MediaStoreType
{
    PICTURE,

    VIDEO,

    GIF,

    WORD,

    EXCEL,

    PPT,

    Table,

    DATABASE,

    NONE,

    Audio,

    Html,

    Pdf,

    Template
}
