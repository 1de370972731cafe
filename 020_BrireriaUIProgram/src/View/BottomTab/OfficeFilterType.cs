/*
 * Office document filter; All is also the converter's fallback value.
 */
namespace Brireria.UI.Program.View.BottomTab
{
    public enum OfficeFilterType
    {
        All,
        Word,
        Ppt,
        Excel
    }
}
