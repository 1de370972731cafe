/*
 * Outcomes a general prompt box reports: cancel, confirm, text cleared or text changed.
 */
namespace Brireria.UI.Common.ViewModel;

public enum GeneralPromptBoxResultType
{
    Cancel,
    Confirm,
    ClearTextBox,
    TextBoxChanged,
}
