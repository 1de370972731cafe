/*
 * Control that creates and binds its own FourGViewModel. Two hyperlinks run OnRead and Detection
 * on it, and text typed into a PasswordImageBox opens a popup with that text and a single format
 * rule.
 */
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program;
using Brireria.UI.Common.Component.Textboxs;
using Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Brireria.UI.MonitorControl.View.UserControlView.ControlChildView
{
    /// <summary>
    /// FourGUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class FourGUserControl : Common.Component.Lifecycle.LifecycleUserControl
    {
        public FourGUserControl()
        {
            InitializeComponent();
            // Assigning DataContext here replaces any DataContext inherited from the parent.
            this.DataContext = new FourGViewModel();
        }

        /// <summary>
        /// The handler only calls the view model and does nothing with the navigation target.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            if (this.DataContext is FourGViewModel fourGViewModel)
            {
                fourGViewModel.OnRead();
            }
        }

        private void PasswordImageBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is PasswordImageBox passwordImageBox)
            {
                // The popup opens on every text change, including when the box is cleared.
                this.DeviceKeyPopup.IsOpen = true;
                this.DeviceKeyPopup.Context = passwordImageBox.Text;
                // A new rule list is built on every change. The rule allows 1 to 32 ASCII letters
                // or digits: "abc123" matches, while "abc-1", an empty string or 33 characters do
                // not.
                ObservableCollection<CheckResultData> checks = new ObservableCollection<CheckResultData>()
                {
                    new CheckResultData()
                    {
                        RegexInfo = "^[a-zA-Z0-9]{1,32}$",
                        TipsInfo = ResourceDictionaryManager.GetResource("External_TbDescriptionDeviceKey"),
                    }
                };
                this.DeviceKeyPopup.CheckInfo = checks;
            }
        }

        private void Hyperlink_RequestNavigate_1(object sender, RequestNavigateEventArgs e)
        {
            if (this.DataContext is FourGViewModel fourGViewModel)
            {
                fourGViewModel.Detection();
            }
        }
    }
}
