/*
 * Opens a modal dialog and sets up its DialogBoxViewModel with the dialog type, content text, tip
 * text and both callbacks, with tips made visible. It then blocks in ShowDialog until the window
 * closes.
 */
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Device.ViewModel;

namespace Brireria.UI.MonitorControl.DataConvert
{
    public class ShowTipWindow
    {
        public void ShowDialogWindow(DialogType dialogType,string content="", string contentTip = "",Action confirmCallback = null, Action cancelCallback = null)
        {
            var view = new DialogWindow(true);
            DialogBoxViewModel? dialogBoxViewModel = view.DataContext as DialogBoxViewModel;
            // If the window's DataContext is not a DialogBoxViewModel, the window is created but
            // never shown, and neither callback is assigned.
            if (dialogBoxViewModel != null)
            {
                dialogBoxViewModel.SetDialogType(dialogType);
                dialogBoxViewModel.Content = content;
                dialogBoxViewModel.ContentTip = contentTip;
                dialogBoxViewModel.TipsVisibility = System.Windows.Visibility.Visible;
                dialogBoxViewModel.CancelCallback = cancelCallback;
                dialogBoxViewModel.ConfirmCallback = confirmCallback;
                view.ShowDialog();
            }
        }
    }
}
