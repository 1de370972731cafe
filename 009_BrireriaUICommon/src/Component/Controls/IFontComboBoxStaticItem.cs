/*
 * Internal combo box item contract: read-only selectability and a settable boolean visibility.
 */
namespace Brireria.UI.Common.Component.Controls;

interface IFontComboBoxStaticItem
{
    bool IsSelectable { get; }
    bool Visibility { get; set; }
}
