using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.View.Renders
{
    /// <summary>
    /// On/off switch: shows Checked and runs Command with the new state when clicked.
    /// </summary>
    public class PowerSwitch : ButtonBase
    {
        public static readonly DependencyProperty CheckedProperty =
            DependencyProperty.Register("Checked", typeof(bool), typeof(PowerSwitch), new PropertyMetadata(false));

        public bool Checked
        {
            get => (bool)GetValue(CheckedProperty);
            set => SetValue(CheckedProperty, value);
        }

        protected override void OnClick()
        {
            CommandParameter = !Checked;
            base.OnClick();
        }
    }
}
