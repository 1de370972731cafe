/*
 * Digital clock property view model that differs from its base only by setting IsJt when it is
 * constructed.
 */
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Model.Data;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.qt.widgets;
using Brireria.UI.Program.ViewModel.RightProperty.DataBase;

namespace Brireria.UI.Program.ViewModel.RightProperty.DigitalClock
{
    public class DigitalClockPropertJtViewModel : DigitalClockPropertBaseViewModel
    {
        public DigitalClockPropertJtViewModel() : base()
        {
            IsJt = true;
        }
    }
}
