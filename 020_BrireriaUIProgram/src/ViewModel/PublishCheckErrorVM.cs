/*
 * Declares a view model with no state and an empty constructor.
 */
namespace Brireria.UI.Program.ViewModel;

public class PublishCheckErrorVM
{
    public PublishCheckErrorVM()
    {
    }
}
