/*
 * Backs the terminal diagnose window, which hosts an SSH shell user control created in the
 * constructor. The control gets sshAction as its callback. When the control calls it with a key,
 * the view model switches SSH use off, shows the key as SSHTitle and unchecks the shell option.
 */
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Toolsmenu.View;

namespace Brireria.UI.Toolsmenu.ViewModel
{
    public class TerminalDiagnoseViewModel : ViewModelBase
    {
        public TerminalDiagnoseViewModel() {
            _SSHShellUserControl = new UC_SSHShell();
            _SSHShellUserControl.action = sshAction;
        }

        /// <summary>
        /// IsSSHUse and IsShellChecked both start true; this callback is what turns them off in
        /// this class.
        /// </summary>
        public void sshAction(string key)
        {
            IsSSHUse = false;
            SSHTitle = key;
            IsShellChecked = false;
        }

        #region 属性
        private string _windowTitle;
        public string WindowTitle
        {
            get { return _windowTitle; }
            set { SetProperty(ref _windowTitle, value); }
        }

        private string _SSHTitle;
        public string SSHTitle
        {
            get { return _SSHTitle; }
            set { SetProperty(ref _SSHTitle, value); }
        }

        #region SSH
        /// <summary>
        /// Starts true; only sshAction sets it to false here.
        /// </summary>
        private bool _isSSHUse = true;
        public bool IsSSHUse
        {
            get { return _isSSHUse; }
            set { SetProperty(ref _isSSHUse, value); }
        }

        private string _password;
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        private bool _isShellChecked = true;
        public bool IsShellChecked
        {
            get { return _isShellChecked; }
            set { SetProperty(ref _isShellChecked, value); }
        }

        /// <summary>
        /// Created once in the constructor, and its action is wired to sshAction there.
        /// </summary>
        private UC_SSHShell _SSHShellUserControl;
        public UC_SSHShell SSHUserControl
        {
            get { return _SSHShellUserControl; }
            set { SetProperty(ref _SSHShellUserControl, value); }
        }
        #endregion
        #endregion
    }
}
