using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Uitls.Models;
using System;
using System.Windows;
using System.Windows.Input;

namespace Brireria.UI.Common.ViewModel
{
    public class ApkInstallOptionsBoxViewModel : ViewModelBase
    {
        private bool _autoRunAfterInstall;
        public bool AutoRunAfterInstall
        {
            get { return _autoRunAfterInstall; }
            set { SetProperty(ref _autoRunAfterInstall, value); }
        }

        private bool _autoStartOnBoot;
        public bool AutoStartOnBoot
        {
            get { return _autoStartOnBoot; }
            set { SetProperty(ref _autoStartOnBoot, value); }
        }

        /// <summary>
        /// Arguments are (confirmed, auto-run after install, auto-start on boot).
        /// </summary>
        public Action<bool, bool, bool> CallBack { get; set; }

        public ICommand _confirmCommand;//执行“Click”方法的实现。
        public ICommand ConfirmCommand
        {
            get
            {
                return _confirmCommand ?? (_confirmCommand = new DelegateCommand<object>(OnConfirmCommand, (_) => true));
            }
        }

        /// <summary>
        /// Closes the window first, then reports confirmed together with both option flags.
        /// </summary>
        public void OnConfirmCommand(object obj)
        {
            if (obj != null)
            {
                var window = obj as Window;
                if (window is not null)
                {
                    window.Close();
                }
            }

            CallBack?.Invoke(true, AutoRunAfterInstall, AutoStartOnBoot);
        }

        public ICommand _cancelCommand;//执行“Click”方法的实现。
        public ICommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new DelegateCommand<object>(OnCancelCommand, (_) => true));
            }
        }

        /// <summary>
        /// Cancel always reports false for both options, whatever the user ticked.
        /// </summary>
        public void OnCancelCommand(object obj)
        {
            if (obj != null)
            {
                var window = obj as Window;
                if (window is not null)
                {
                    window.Close();
                }
            }

            CallBack?.Invoke(false, false, false);
        }
    }
}
