/*
 * Backs a dialog that changes one device's password. The three password fields are validated
 * through the IDataErrorInfo indexer. It writes each field's error text and tag and recomputes
 * IsConfirm. OnConfirm runs three checks: the device is online and logged in, the new password
 * differs from the old one, and the old password matches the one stored on the device model. It
 * then shows the loading indicator and calls DeviceListService.ChangePwd with OnEventOccure as the
 * callback. That callback either saves the new password, closes the window and logs in again, or
 * sets ErrorInfo.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Text.RegularExpressions;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Bll.Device;
using brireria.Core.Device.Model.Device;
using Brireria.UI.Common.View;
using Brireria.UI.Common.Enum;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.ViewModel;

namespace Brireria.UI.Device.ViewModel
{
    public class ChangePasswordViewModel : UiDeviceSelectedViewModel, IDataErrorInfo
    {
        /// <summary>
        /// Matches any single character outside space (U+0020) through tilde (U+007E). The
        /// NewPassword and ConfirmPassword setters use it to reject input containing such a
        /// character.
        /// </summary>
        private const string NotPrintableAsciiPattern = @"[^\u0020-\u007E]";

        /// <summary>
        /// The lookaheads require at least one letter, one digit and one of the listed symbols. The
        /// body allows only those characters, 8 to 24 of them. For example, "abc12345" fails
        /// because it has no symbol, while "abc1234!" passes.
        /// </summary>
        private const string PasswordPattern = @"^(?=.*[A-Za-z])(?=.*\d)(?=.*[~!@#$%^&*\-_+=])[A-Za-z\d~!@#$%^&*\-_+=]{8,24}$";

        private readonly DeviceModel _deviceModel;

        /// <summary>
        /// Taken from the command parameter in OnConfirm. It is closed only after a successful
        /// change, and stays null if the parameter was not a Window.
        /// </summary>
        private Window _window;

        private string _oldPassword;

        /// <summary>
        /// These three flags are set by the matching setters and never reset. Until a field's flag
        /// is set, its Validate method returns "", so a freshly opened dialog shows no "must not be
        /// empty" errors.
        /// </summary>
        private bool _isOldPwdCheck;

        private bool _isNewPwdCheck;

        private bool _isConformPwdCheck;

        private bool _isShowLoadingPic;

        /// <summary>
        /// 新密码
        /// </summary>
        private string _newPassword;

        /// <summary>
        /// 确认新密码
        /// </summary>
        private string _confirmPassword;

        /// <summary>
        /// Recomputed on every validation pass. It is true only when all three fields are filled
        /// and none has an error tag.
        /// </summary>
        private bool _isConfirm;

        private string _btnName;

        /// <summary>
        /// Written to the matching *ErrorTag property whenever that field's error text is
        /// non-empty; the tag is "" otherwise.
        /// </summary>
        private const string ERRORTag = @"Error";

        private string _oldPasswordError;

        private string _oldPasswordErrorTag;

        private string _newPasswordError;
        private string _newPasswordErrorTag;

        private string _confirmPasswordError;
        private string _errorInfo;
        private string _confirmPasswordErrorTag;

        public ChangePasswordViewModel() : base(true)
        {
        }

        public ChangePasswordViewModel(DeviceModel device) : base(true)
        {
            _deviceModel = device;
            // The can-execute delegate always returns true, so the command never disables itself.
            // IsConfirm is the value this class maintains for that purpose.
            ConfirmCmd = new DelegateCommand<object>(OnConfirm, _ => true);
        }

        public bool IsShowLoadingPic
        {
            get => _isShowLoadingPic;
            set => SetProperty(ref _isShowLoadingPic, value);
        }

        public string OldPassword
        {
            get => _oldPassword;
            set
            {
                SetProperty(ref _oldPassword, value);
                // The flag is raised after the value is stored, so the next validation of this
                // field performs the real checks.
                _isOldPwdCheck = true;
            }
        }

        public string NewPassword
        {
            get => _newPassword;
            set
            {
                // Input containing a non-printable-ASCII character is dropped silently. The field
                // keeps its previous value and the check flag stays unchanged.
                if (RegexHelper.IsTryMatch(value, NotPrintableAsciiPattern, RegexOptions.None))
                {
                    return;
                }
                SetProperty(ref _newPassword, value);
                _isNewPwdCheck = true;
            }
        }

        public string ConfirmPassword
        {
            get => _confirmPassword;
            set
            {
                if (RegexHelper.IsTryMatch(value, NotPrintableAsciiPattern, RegexOptions.None))
                {
                    return;
                }
                SetProperty(ref _confirmPassword, value);
                _isConformPwdCheck = true;
            }
        }

        public bool IsConfirm
        {
            get => _isConfirm;
            set => SetProperty(ref _isConfirm, value);
        }

        public string BtnName
        {
            get => _btnName;
            set => SetProperty(ref _btnName, value);
        }

        public ICommand ConfirmCmd { get; set; }

        /// <summary>
        /// This is the callback handed to ChangePwd, and it clears the loading indicator in both
        /// outcomes. On success the device model receives the new password before it is written to
        /// the database, and the re-login runs last, using the updated model.
        /// </summary>
        private void OnEventOccure(brireria.Core.Device.Model.Protocol.ResultData<object> resultData)
        {
            IsShowLoadingPic = false;
            if (resultData.IsSuccess)
            {
                _deviceModel.Password = NewPassword;
                DeviceListService.Instance.UpdateDeviceModel2DB(_deviceModel);
                _window?.Close();
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_ChangePwdSuccess"), ResultType.Success);
                DeviceListService.Instance.ReLoginDeviceAfterPasswordChange(_deviceModel);
            }
            else
            {
                ErrorInfo = ResourceDictionaryManager.GetResource("Device_ChangePwdFailed");
            }
        }

        /// <summary>
        /// The command parameter is expected to be the dialog window, so that a successful change
        /// can close it.
        /// </summary>
        public void OnConfirm(object obj)
        {
            ErrorInfo = "";
            if (obj is Window window)
            {
                _window = window;
            }

            if (_deviceModel.Status != DeviceStatus.OnlineLogged)
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_NotOnline"), ResultType.Error);
                return;
            }

            // This check runs before the stored-password comparison. Entering the same value in
            // both fields therefore reports Device_ChangePwdSame even when that value is not the
            // correct old password.
            if (_oldPassword == NewPassword)
            {
                ErrorInfo = ResourceDictionaryManager.GetResource("Device_ChangePwdSame");
                return;
            }

            // A wrong old password is shown as an error on the old-password field, not as the
            // dialog-level ErrorInfo message.
            if (OldPassword != _deviceModel.Password)
            {
                OldPasswordError = ResourceDictionaryManager.GetResource("Device_ChangePwd6Tip3");
                return;
            }

            IsShowLoadingPic = true;
            // The indicator is shown before the asynchronous call; OnEventOccure hides it again.
            DeviceListService.ChangePwd(_deviceModel, _oldPassword, NewPassword, OnEventOccure);
        }

        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {
        }

        #region 旧密码

        public string OldPasswordError
        {
            get => _oldPasswordError;
            set
            {
                // Change notification is raised only when the text differs, but the tag is
                // recomputed on every assignment, so the tag always matches the stored text.
                if (_oldPasswordError != value)
                {
                    SetProperty(ref _oldPasswordError, value);
                }

                if (!string.IsNullOrEmpty(_oldPasswordError))
                {
                    OldPasswordErrorTag = ERRORTag;
                }
                else
                {
                    OldPasswordErrorTag = "";
                }
            }
        }

        public string OldPasswordErrorTag
        {
            get => _oldPasswordErrorTag;
            set => SetProperty(ref _oldPasswordErrorTag, value);
        }

        #endregion

        #region 新密码

        public string NewPasswordError
        {
            get => _newPasswordError;
            set
            {
                if (_newPasswordError != value)
                {
                    SetProperty(ref _newPasswordError, value);
                }

                if (!string.IsNullOrEmpty(_newPasswordError))
                {
                    NewPasswordErrorTag = ERRORTag;

                }
                else
                {
                    NewPasswordErrorTag = "";
                }
            }
        }

        public string NewPasswordErrorTag
        {
            get => _newPasswordErrorTag;
            set => SetProperty(ref _newPasswordErrorTag, value);
        }

        #endregion

        #region 重复新密码

        public string ConfirmPasswordError
        {
            get => _confirmPasswordError;
            set
            {
                if (_confirmPasswordError != value)
                {
                    SetProperty(ref _confirmPasswordError, value);
                }

                if (!string.IsNullOrEmpty(_confirmPasswordError))
                {
                    ConfirmPasswordErrorTag = ERRORTag;
                }
                else
                {
                    ConfirmPasswordErrorTag = "";
                }
            }
        }

        /// <summary>
        /// Holds dialog-level messages. It is cleared at the start of OnConfirm and on every field
        /// validation through SetErrorProperty.
        /// </summary>
        public string ErrorInfo
        {
            get => _errorInfo;
            set
            {
                if (_errorInfo != value)
                {
                    SetProperty(ref _errorInfo, value);
                }
            }
        }

        public string ConfirmPasswordErrorTag
        {
            get => _confirmPasswordErrorTag;
            set => SetProperty(ref _confirmPasswordErrorTag, value);
        }

        #endregion

        /// <summary>
        /// Never assigned in this class, so the object-level error is always null and only
        /// per-column errors are reported.
        /// </summary>
        public string Error { get; }


        /// <summary>
        /// Binding validation calls this with a property name. The result is stored as that field's
        /// error and also returned, so the bound control displays it.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                var res = ValidateProperty(columnName);

                SetErrorProperty(columnName, res);

                // The button is enabled only when all three fields are non-empty and none of them
                // carries an error tag, as in ValidateColumnAndSetBtn.
                IsConfirm = string.IsNullOrEmpty(res) &&
                            !string.IsNullOrEmpty(OldPassword) &&
                            string.IsNullOrEmpty(OldPasswordErrorTag) &&
                            !string.IsNullOrEmpty(NewPassword) &&
                            string.IsNullOrEmpty(NewPasswordErrorTag) &&
                            !string.IsNullOrEmpty(ConfirmPassword) &&
                            string.IsNullOrEmpty(ConfirmPasswordErrorTag);
                return res;
            }
        }

        /// <summary>
        /// Does the same as the indexer but can be called from code. IsConfirm here leaves out res
        /// because SetErrorProperty has just turned res into the column's error tag, which the
        /// condition already tests.
        /// </summary>
        public void ValidateColumnAndSetBtn(string columnName)
        {
            var res = ValidateProperty(columnName);
            SetErrorProperty(columnName, res);

            IsConfirm = !string.IsNullOrEmpty(OldPassword) &&
                        string.IsNullOrEmpty(OldPasswordErrorTag) &&
                        !string.IsNullOrEmpty(NewPassword) &&
                        string.IsNullOrEmpty(NewPasswordErrorTag) &&
                        !string.IsNullOrEmpty(ConfirmPassword) &&
                        string.IsNullOrEmpty(ConfirmPasswordErrorTag);
        }

        private void SetErrorProperty(string columnName, string error)
        {
            // Any field validation clears the dialog-level message, so a failure message
            // disappears as soon as the user edits a field.
            ErrorInfo = "";
            switch (columnName)
            {
                case "OldPassword":
                    OldPasswordError = error;
                    break;
                case "NewPassword":
                    NewPasswordError = error;
                    break;
                case "ConfirmPassword":
                    ConfirmPasswordError = error;
                    break;
            }
        }

        /// <summary>
        /// Column names other than the three password fields yield "", so no other bound property
        /// ever reports an error.
        /// </summary>
        public string ValidateProperty(string columnName)
        {
            switch (columnName)
            {
                case "OldPassword":
                    return ValidateOldPassword();
                case "NewPassword":
                    return ValidateNewPassword();
                case "ConfirmPassword":
                    return ValidateConfirmPassword();
            }

            return "";
        }

        private string ValidateOldPassword()
        {
            if (!_isOldPwdCheck)
            {
                return "";
            }

            if (string.IsNullOrEmpty(OldPassword))
            {
                return ResourceDictionaryManager.GetResource("ChangePwdNotNull");
            }

            return "";
        }

        /// <summary>
        /// The checks run in order: empty, then pattern, then mismatch with the confirmation. The
        /// first failure wins. A mismatch is reported on both fields, and whichever field is
        /// corrected clears the stale mismatch on the other.
        /// </summary>
        private string ValidateNewPassword()
        {
            if (!_isNewPwdCheck)
            {
                return "";
            }

            if (string.IsNullOrEmpty(NewPassword))
            {
                return ResourceDictionaryManager.GetResource("ChangePwdNotNull");
            }

            if (!RegexHelper.IsTryMatch(NewPassword, PasswordPattern, RegexOptions.None))
            {
                return ResourceDictionaryManager.GetResource("Device_ChangePwd7Tip");
            }

            if (ConfirmPassword != NewPassword)
            {
                return ResourceDictionaryManager.GetResource("Device_ChangePwd5Tip2");
            }

            // Example: the new password is "abc1234!" and the confirmation was "abc1234?", so both
            // fields show Device_ChangePwd5Tip2. Changing this field to match the confirmation
            // reaches this branch and clears the confirmation's error as well.
            if (ConfirmPassword == NewPassword && ConfirmPasswordError == ResourceDictionaryManager.GetResource("Device_ChangePwd5Tip2"))
            {
                ConfirmPasswordError = string.Empty;
            }

            return "";
        }

        private string ValidateConfirmPassword()
        {
            if (!_isConformPwdCheck)
            {
                return "";
            }

            if (string.IsNullOrEmpty(ConfirmPassword))
            {
                return ResourceDictionaryManager.GetResource("ChangePwdNotNull");
            }

            // Calls Regex directly with a three-second timeout. A match that takes longer throws
            // RegexMatchTimeoutException instead of returning an error text.
            if (!Regex.IsMatch(ConfirmPassword, PasswordPattern, RegexOptions.None, TimeSpan.FromSeconds(3)))
            {
                return ResourceDictionaryManager.GetResource("Device_ChangePwd7Tip");
            }

            if (ConfirmPassword != NewPassword)
            {
                return ResourceDictionaryManager.GetResource("Device_ChangePwd5Tip2");
            }

            // Mirrors ValidateNewPassword: once the two fields match, the new-password field's
            // mismatch error is cleared, so both fields recover together.
            if (ConfirmPassword == NewPassword && NewPasswordError == ResourceDictionaryManager.GetResource("Device_ChangePwd5Tip2"))
            {
                NewPasswordError = string.Empty;
            }
            return "";
        }
    }
}
