using Base.MessageCenter;
using Config;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.FrameRouter.Attributes;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Uitls.Models;
using Brireria.UI.Common.View;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Brireria.UI.Common.ViewModel
{
    public class HighLevelLoginViewModel : ViewModelBase
    {
        private HighLevelLoginView view;

        private readonly IPageAuthAction _authAction;

        private string _watermark;

        private bool _isClick;

        private string _pError;

        private string _password;

        private string _passwordErrorContext;

        private string _infoStr;

        private bool _isShowLoadingPic;

        public string Watermark
        {
            get { return _watermark; }
            set { SetProperty(ref _watermark, value); }
        }

        public bool IsClick
        {
            get { return _isClick; }
            set { SetProperty(ref _isClick, value); }
        }

        public string PError
        {
            get { return _pError; }
            set { SetProperty(ref _pError, value); }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                // OK is clickable only while some password text is present.
                SetProperty(ref _password, value);

                if (string.IsNullOrEmpty(value))
                {
                    IsClick = false;
                }
                else
                {
                    IsClick = true;
                }
            }
        }

        public string PasswordErrorContext
        {
            get { return _passwordErrorContext; }
            set { SetProperty(ref _passwordErrorContext, value); }
        }

        private Visibility _passwordVisibility = Visibility.Hidden;

        public Visibility PasswordErrorVisibility
        {
            get { return _passwordVisibility; }
            set { SetProperty(ref _passwordVisibility, value); }
        }

        public string InfoStr { 
            get { return _infoStr; }
            set {  SetProperty(ref _infoStr, value); }
        }

        public bool IsShowLoadingPic
        {
            get { return _isShowLoadingPic; }
            set { SetProperty(ref _isShowLoadingPic, value); }
        }

        public void UpdateInfoStr(string infoStr)
        {
            InfoStr = infoStr;

        }

        public HighLevelLoginViewModel(HighLevelLoginView view,IPageAuthAction authAction)
        {
            this.InfoStr = ResourceDictionaryManager.GetResource("Device_NewHighLevelLoginInfo");
            this.PasswordErrorContext = ResourceDictionaryManager.GetResource("Device_HighLevelLoginErrorInfo");
            this.Watermark = ResourceDictionaryManager.GetResource("Device_NewPleaseInputCipher");
            _authAction = authAction;
            this.view = view;
        }

        public ICommand Login
        {
            get
            {
                return new DelegateCommand<object>(OnLogin, (_) => true);
            }
        }

        /// <summary>
        /// Exceptions are caught and logged here because an async void method cannot pass them to a
        /// caller.
        /// </summary>
        private async void OnLogin(object obj)
        {
            try
            {
                // The user name is fixed; only the entered password varies.
                bool authResult = await _authAction.Auth("admin", Password);

                if (authResult)
                {
                    // The flag is set before the message is published, so subscribers read the
                    // updated value.
                    CommonAppConfig.IsHighLevelLogin = true;
                    global::Base.MessageCenter.MessageCenter.Instance.Publish("IsHighLevelLoginMessage", new MessageEventArgs("IsHighLevelLoginMessage", true), DispatcherPriority.DataBind);
                    // Setting DialogResult closes the dialog; it only works if the view was opened
                    // with ShowDialog.
                    this.view.DialogResult = true;
                }
                else
                {
                    // A failed check only shows the error; the entered password is kept.
                    this.PasswordErrorVisibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError(" OnLogin error", ex);
            }
        }
    }
}
