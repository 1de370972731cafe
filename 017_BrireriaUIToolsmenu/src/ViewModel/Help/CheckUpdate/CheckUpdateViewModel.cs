/*
 * Drives a check-for-update dialog. CheckUpdate puts the view into a loading state and asks
 * CheckUpdateService for the latest release, and its callback hands either the returned data or
 * null to ShowUpdateResult. ShowUpdateResult stores that in _checkUpdateResult and picks the
 * version text, button caption and description from resource strings. ConfirmButtonClick reads the
 * same stored result and the loading visibility to decide whether to close, retry the check, or
 * close and open DownloadUpdateWindow through UpdateVersion.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Brireria.Bll.Model.CheckUpdate;
using Brireria.Bll.Software.CheckUpdate;
using Brireria.Base.Log;
using Brireria.UI.Toolsmenu;
using Brireria.UI.Toolsmenu.View.Help.CheckUpdate;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Config;
using Brireria.Base.Utils.Models;

namespace Brireria.UI.Toolsmenu.ViewModel.Help.CheckUpdate
{
    public class CheckUpdateViewModel : ViewModelBase
    {
        private const string TAG = "CheckUpdate";

        /// <summary>
        /// Outcome of the last check; null means no check has returned data yet or the last one
        /// failed, which ConfirmButtonClick treats as a request to retry.
        /// </summary>
        private CheckUpdateResult? _checkUpdateResult;
        private string? _currentVersion;
        private string? _updateDescription;
        private string? _confirmButtonText;
        /// <summary>
        /// Visible while a check is in flight; ConfirmButtonClick reads it as the loading flag.
        /// </summary>
        private Visibility _loadingVisibility;

        public CheckUpdateViewModel()
        {
        }

        public string? CurrentVersion
        {
            get { return _currentVersion; }
            set { SetProperty(ref _currentVersion, value); }
        }

        public string? UpdateDescription
        {
            get { return _updateDescription; }
            set { SetProperty(ref _updateDescription, value); }
        }

        public string? ConfirmButtonText
        {
            get { return _confirmButtonText; }
            set { SetProperty(ref _confirmButtonText, value); }
        }

        public Visibility LoadingVisibility
        {
            get { return _loadingVisibility; }
            set { SetProperty(ref _loadingVisibility, value); }
        }

        public ICommand Loaded { get; set; }

        public void CheckUpdate()
        {
            // Every bound value is reset to the checking state first, so a retry after an error
            // clears the old error text and caption.
            LoadingVisibility = Visibility.Visible;
            CurrentVersion = ResourceDictionaryManager.GetResource("Update_Checking");
            ConfirmButtonText = ResourceDictionaryManager.GetResource("IKnown");
            UpdateDescription = "";
            NormalSingleton<CheckUpdateService>.Instance.CheckUpdate((result) =>
            {
                // A call that succeeds but carries no data is handled like a failure: logged, then
                // shown with the error text and a retry caption.
                if (result.IsSuccess == true && result.Data != null)
                {
                    ShowUpdateResult(result.Data);
                }
                else
                {
                    NLogHelper.LogInfo($"CheckUpdateService.Instance.CheckUpdate fail {result.Code},{result.Data}", TAG);
                    ShowUpdateResult(null);
                }
            });
        }

        public void ShowUpdateResult(CheckUpdateResult? result)
        {
            _checkUpdateResult = result;

            LoadingVisibility = Visibility.Hidden;
            UpdateDescription = "";
            if (_checkUpdateResult == null)
            {
                CurrentVersion = ResourceDictionaryManager.GetResource("CheckUpdateError");
                ConfirmButtonText = ResourceDictionaryManager.GetResource("TaskCenter_Retry");
            }
            else
            {
                // Compares against the running build's VersionCode; ConfirmButtonClick repeats the
                // same test so the button action matches the text shown here.
                if (_checkUpdateResult.IsUpdateAvailable(CommonAppConfig.VersionCode))
                {
                    CurrentVersion = string.Format(ResourceDictionaryManager.GetResource("Update_CurrVersion"),
                        CommonAppConfig.VersionName);
                    ConfirmButtonText = ResourceDictionaryManager.GetResource("Update_Now");
                    // A missing upgrade description leaves the text empty rather than null.
                    UpdateDescription = _checkUpdateResult.UpgradeDescription?.GetDescriptionString() ?? "";
                }
                else
                {
                    CurrentVersion = string.Format(ResourceDictionaryManager.GetResource("Update_CurrVersionIsNew"),
                        CommonAppConfig.VersionName);
                    ConfirmButtonText = ResourceDictionaryManager.GetResource("IKnown");
                }
            }
        }

        public void ConfirmButtonClick(Action closeAction)
        {

            // Pressing the button while the check is running only closes the dialog; the pending
            // check is not cancelled.
            if (LoadingVisibility == Visibility.Visible)
            {
                closeAction.Invoke();
                return;
            }

            if (_checkUpdateResult == null)
            {
                CheckUpdate();
            }
            else
            {
                if (_checkUpdateResult.IsUpdateAvailable(CommonAppConfig.VersionCode))
                {
                    // The close action has already run by the time UpdateVersion opens the modal
                    // download window.
                    closeAction.Invoke();
                    UpdateVersion();
                }
                else
                {
                    // 已经是最新版本了 ，关闭按钮
                    closeAction.Invoke();
                }
            }
        }

        private void UpdateVersion()
        {
            // Size arrives as a string and must parse as a long byte count; an empty address or
            // unparsable size is only logged, and no download window opens.
            if (_checkUpdateResult == null || string.IsNullOrEmpty(_checkUpdateResult.DownloadAddress) ||
                !long.TryParse(_checkUpdateResult.Size, out var fileSize))
            {
                NLogHelper.LogInfo(
                    $"UpdateVersion Check error {_checkUpdateResult}  , {_checkUpdateResult?.DownloadAddress} , {_checkUpdateResult?.Size}",
                    "UpdateVersion");
                return;
            }

            var window = new DownloadUpdateWindow(_checkUpdateResult.DownloadAddress, _checkUpdateResult.ProductVersion,
                fileSize);
            window.ShowDialog();
        }
    }
}
