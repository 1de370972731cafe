/*
 * Timer-media property panel for the Jt variant; it only sets IsJt.
 */
namespace Brireria.UI.Program.ViewModel.RightProperty.TimerMedia
{

    public class TimerMediaPropertJtViewModel : TimerMediaPropertBaseViewModel
    {
        public TimerMediaPropertJtViewModel()
        {
            IsJt = true;
        }
    }
}
