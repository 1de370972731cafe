/*
 * Sort direction; Asc is the default value, zero.
 */
namespace Brireria.UI.Program.Models
{
    public enum SortType
    {
        Asc,
        Desc
    }
}
