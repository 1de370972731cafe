/*
 * Property view model for the Jt variant of the real-time monitoring control; it sets IsJt and
 * offers a command that copies the main text's font size onto the value and unit texts.
 */
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace Brireria.UI.Program.ViewModel.RightProperty.EnvironmentalMonitoring
{
    public class RealTimeJtPropertyControlViewModel : RealTimePropertyControlViewModel
    {
        public RealTimeJtPropertyControlViewModel()
        {
            IsJt = true;
        }

        public ICommand JtFontSizeChangeCommand
        {
            get
            {
                // Each read of the property builds a new command that is always enabled; it does
                // nothing while MediaInfo is null.
                return new DelegateCommand<object>(obj =>
                {
                    if (MediaInfo == null) return;
                    MediaInfo.ValueTextInfo.Font.Size = MediaInfo.TextInfo.Font.Size;
                    MediaInfo.UnitTextInfo.Font.Size = MediaInfo.TextInfo.Font.Size;
                }, (arg) => true);
            }
        }
    }
}
