using System.ComponentModel;
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Uitls.Models;
using Brireria.UI.Common.View;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.Common.ViewModel
{
    public class GeneralPromptBoxViewModel : ViewModelBase, INotifyPropertyChanged, IDataErrorInfo
    {
        public ICommand Loaded { get; set; }

        public bool IsNeedCheck { get; set; } = true;

        /// <summary>
        /// Allows 1 to 64 letters, digits, marks, spaces and the listed symbols.
        /// </summary>
        public string Pattern { get; set; } = "^[\\p{L}\\p{N}\\p{M} ~!@#\\$^&\\-_+=.]{1,64}$";

        private string _supportedSymbolsTip = $"{ResourceDictionaryManager.GetResource("Device_RenameTip1")}\n{ResourceDictionaryManager.GetResource("Device_RenameTip2")}\n    {ResourceDictionaryManager.GetResource("Device_RenameTip3")}";

        /// <summary>
        /// 不支持符号提示
        /// </summary>
        public string SupportedSymbolsTip
        {
            get
            {
                return _supportedSymbolsTip;
            }
            set
            {
                SetProperty(ref _supportedSymbolsTip, value);
            }
        }

        private string _title;

        public string Title
        {
            set
            {
                SetProperty(ref _title, value);
            }
            get
            {
                return _title;
            }
        }


        private string _resultTip;

        public string ResultTip
        {
            set
            {
                SetProperty(ref _resultTip, value);
            }
            get
            {
                return _resultTip;
            }
        }


        private string _secondTitle;

        public string SecondTitle
        {
            set
            {
                SetProperty(ref _secondTitle, value);
            }
            get
            {
                return _secondTitle;
            }
        }


        private bool _secondHeadVisibility;

        public bool SecondHeadVisibility
        {
            get
            {
                return _secondHeadVisibility;
            }
            set
            {
                SetProperty(ref _secondHeadVisibility, value);
            }
        }


        private bool _resultTipVisibility;

        public bool ResultTipVisibility
        {
            get
            {
                return _resultTipVisibility;
            }
            set
            {
                SetProperty(ref _resultTipVisibility, value);
            }
        }


        private bool _textBoxVisibility;

        public bool TextBoxVisibility
        {
            get
            {
                return _textBoxVisibility;
            }
            set
            {
                SetProperty(ref _textBoxVisibility, value);
            }
        }


        private bool _ProgressBarVisibility;

        public bool ProgressBarVisibility
        {
            get
            {
                return _ProgressBarVisibility;
            }
            set
            {
                SetProperty(ref _ProgressBarVisibility, value);
            }
        }


        private string _leftButtonText= ResourceDictionaryManager.GetResource("Common_Cancel");

        public string LeftButtonText
        {
            set
            {
                SetProperty(ref _leftButtonText, value);
            }
            get
            {
                return _leftButtonText;
            }
        }


        private string _rightButtonText = ResourceDictionaryManager.GetResource("Common_OK");

        public string RightButtonText
        {
            set
            {
                SetProperty(ref _rightButtonText, value);
            }
            get
            {
                return _rightButtonText;
            }
        }


        public GeneralPromptBoxViewModel(CheckTipsControl uc = null)
        {
            UserControl = uc;

            Loaded = new DelegateCommand<object>(OnLoaded, (arg) => true);
        }

        private bool isModified = false;

        public void OnLoaded(object obj)
        {
            // The pattern check waits for this, so text set before the view loads is not flagged
            // as invalid.
            isModified = true;
        }

        public CheckTipsControl UserControl { get; set; }

        private bool? _oKBtnIsEnabled;
        public bool? OKBtnIsEnabled
        {
            set
            {
                SetProperty(ref _oKBtnIsEnabled, value);

                // Raises this class's own PropertyChanged as well as the base notification, since
                // this class declares its own event.
                NotifyPropertyChanged("OKBtnIsEnabled");
            }
            get
            {
                return _oKBtnIsEnabled;
            }
        }

        public Action<GeneralPromptBoxResultType> CallBack { get; set; }

		public ICommand _confirmCommand;//执行“Click”方法的实现。
		public ICommand ConfirmCommand
		{
			get
			{
				return this._confirmCommand ?? (this._confirmCommand = new DelegateCommand<object>(
				this.OnConfirmCommand, (object arg) => true));
			}
		}

		public void OnConfirmCommand(object obj)
		{
			// Trims before the window closes and before the callback, so the callback sees the
			// trimmed text.
			this.TextBoxText = this.TextBoxText != null ? this.TextBoxText.Trim() : this.TextBoxText;
			if (obj != null)
			{
				var window = obj as Window;
				if (window is not null)
				{
					window.Close();
				}
			}

			this.CallBack?.Invoke(GeneralPromptBoxResultType.Confirm);
		}

		public ICommand _cancelCommand;//执行“Click”方法的实现。
		public ICommand CancelCommand
		{
			get
			{
				return this._cancelCommand ?? (this._cancelCommand = new DelegateCommand<object>(
				this.OnCancelCommand, (object arg) => true));
			}
		}

		public void OnCancelCommand(object obj)
		{
			if (obj != null)
            {
                var window = obj as Window;
				if (window is not null)
				{
					window.Close() ;
				}
            }

			this.CallBack?.Invoke(GeneralPromptBoxResultType.Cancel);
		}

		public ICommand _clearTextBoxCommand;
		public ICommand ClearTextBoxCommand
		{
			get
			{
				return this._clearTextBoxCommand ?? (this._clearTextBoxCommand = new DelegateCommand<object>(
				this.OnClearTextBoxCommand, (object arg) => true));
			}
		}

		public void OnClearTextBoxCommand(object obj)
		{
			this.TextBoxText = "";
		}

		public string Error
		{
            get { return string.Empty; }
        }
        
        public Func<string, CustomVerificationResult> TextBoxCustomVerification
        {
            get; set;
        }

        /// <summary>
        /// Each call also updates OKBtnIsEnabled, so the button state follows the most recent
        /// validation.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // With checking off, any text, even empty, enables OK.
                if (IsNeedCheck == false)
                {
                    OKBtnIsEnabled = true;

                    return string.Empty;
                }

                // Empty text fails for every column, even before the view has loaded.
                if (string.IsNullOrEmpty(TextBoxText))
                {
                    OKBtnIsEnabled = false;
                    return SupportedSymbolsTip;
                }

                #region 输入自动量产机编号
                if (columnName == "TextBoxText"&& isModified)
                {
                    // 验证输入的文本是否符合规则
                    if (!RegexHelper.IsTryMatch(TextBoxText, Pattern) || string.IsNullOrWhiteSpace(TextBoxText))
                    {
                        OKBtnIsEnabled = false;
                        return SupportedSymbolsTip;
                    }
                    
                }
                #endregion

                // Custom verification runs only after the built-in checks pass, and it may replace
                // the tip with its own message.
                if (TextBoxCustomVerification != null)
                {
                    CustomVerificationResult customVerificationResult = TextBoxCustomVerification(TextBoxText);

                    if (!customVerificationResult.IsVerificationPassed)
                    {
                        OKBtnIsEnabled = false;

                        return customVerificationResult.ReminderInformation;
                    }
                }

                OKBtnIsEnabled = true;
                
                return string.Empty;
            }
        }

        public ICommand _textBoxChangedCommand;//执行“Click”方法的实现。
        public ICommand TextBoxChangedCommand
        {
            get
            {
                return this._textBoxChangedCommand ?? (this._textBoxChangedCommand = new DelegateCommand<object>(
                this.OnTextBoxChangedCommand, (object arg) => true));
            }
        }

        /// <summary>
        /// Reports each text change to the same callback used for confirm and cancel.
        /// </summary>
        public void OnTextBoxChangedCommand(object obj)
        {
            this.CallBack?.Invoke(GeneralPromptBoxResultType.TextBoxChanged);
        }

        private string _textBoxText;

        public string TextBoxText
        {
            set
            {
                SetProperty(ref _textBoxText, value);
            }
            get
            {
                return _textBoxText;
            }
        }

        private string _verificationFailedPrompt;

        public string VerificationFailedPrompt
        {
            set
            {
                SetProperty(ref _verificationFailedPrompt, value);
            }
            get
            {
                return _verificationFailedPrompt;
            }
        }

        private bool _isVerificationPassed;

        public bool IsVerificationPassed
        {
            set
            {
                SetProperty(ref _isVerificationPassed, value);
            }
            get
            {
                return _isVerificationPassed;
            }
        }

        /// <summary>
        /// This event hides the one in the base class; bindings that listen through
        /// INotifyPropertyChanged subscribe to this one.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public struct CustomVerificationResult
    {
        public bool IsVerificationPassed { get; set; }

        public string ReminderInformation { get; set; }
    }
}
