/*
 * Widget panel tabs; Media is the default value, zero.
 */
namespace Brireria.UI.Program.Models
{
     public enum WidgetTabType
     {
        Media,
        Text,
        Other,
        Document,
        Table
     }
}
