/*
 * Runs the download-and-install step of an update. The constructor stores the URL, version name,
 * expected size and close callback and wires the Loaded command to DownloadFile, which either
 * reuses a cached <version>.zip or downloads it while reporting progress. Depending on the
 * outcome, the dialog switches between a progress state, an install state and a retry state by
 * toggling three button visibilities. InstallAppAndReboot then hands the cached file path to
 * CheckUpdateService on a background task and reports back through the close or fail callbacks.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Brireria.Base.Network.Http.Interface;
using brireria.Core.Device.Protocol;
using Config;
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Bll.Software.CheckUpdate;
using Brireria.UI.Common.Component.Controls;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;

namespace Brireria.UI.Toolsmenu.ViewModel.Help.CheckUpdate
{
    public class DownloadUpdateViewModel : ViewModelBase
    {
        private string _downloadText;
        private string _downloadProgressText;
        private int _downloadProgress;
        private Visibility _cancelButtonVisibility;
        private Visibility _installButtonVisibility;
        private Visibility _retryButtonVisibility;

        private Action _closeAction;
        private string _versionName;

        private string _downloadUrl;
        /// <summary>
        /// Cache path of the archive, set by DownloadFile; InstallAppAndReboot reads it, so it only
        /// holds a path once DownloadFile has passed the name check.
        /// </summary>
        private string _exeFilePath;
        /// <summary>
        /// Expected size in bytes, used only for the initial "0MB/..." text; later progress text
        /// uses the total reported by the download.
        /// </summary>
        private long _fileSize;

        public DownloadUpdateViewModel(string url, string versionName, long fileSize, Action closeAction)
        {
            this._downloadUrl = url;
            this._fileSize = fileSize;
            this._versionName = versionName;
            this._closeAction = closeAction;

            CancelButtonVisibility = Visibility.Visible;
            RetryButtonVisibility = Visibility.Hidden;
            InstallButtonVisibility = Visibility.Hidden;
            // Downloading starts through the Loaded command, not in the constructor.
            Loaded = new RelayCommand(OnLoaded);
        }

        public string DownloadText
        {
            get { return _downloadText; }
            set { SetProperty(ref _downloadText, value); }
        }

        public string DownloadProgressText
        {
            get { return _downloadProgressText; }
            set { SetProperty(ref _downloadProgressText, value); }
        }

        public int DownloadProgress
        {
            get { return _downloadProgress; }
            set { SetProperty(ref _downloadProgress, value); }
        }

        public Visibility CancelButtonVisibility
        {
            get { return _cancelButtonVisibility; }
            set { SetProperty(ref _cancelButtonVisibility, value); }
        }

        public Visibility InstallButtonVisibility
        {
            get { return _installButtonVisibility; }
            set { SetProperty(ref _installButtonVisibility, value); }
        }

        public Visibility RetryButtonVisibility
        {
            get { return _retryButtonVisibility; }
            set { SetProperty(ref _retryButtonVisibility, value); }
        }

        public ICommand Loaded { get; set; }

        private void OnLoaded(Object obj)
        {
            DownloadFile();
        }

        protected internal void DownloadFile()
        {
            string fileName = _versionName + ".zip";
            // The version name becomes a file name, so a name with invalid file-name characters or
            // a directory part, for which Path.GetFileName returns something different, goes to
            // the error state with nothing downloaded.
            if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || Path.GetFileName(fileName) != fileName)
            {
                NLogHelper.LogInfo($"DownloadFile invalid version name {_versionName}", "DownloadFile");
                ShowError();
                return;
            }

            _exeFilePath = CommonFolderHelper.GetCachePath(fileName, "SoftWareUpdate");
            // An existing file with the same name skips the download entirely, with no size or
            // content check.
            if (File.Exists(_exeFilePath))
            {
                // 已经下载好了，直接打开
                ShowInstallView(_exeFilePath);
                return;
            }

            DownloadText = ResourceDictionaryManager.GetResource("Update_Downloading");
            DownloadProgress = 0;
            // Progress and buttons are reset so a repeated call starts from zero with only Cancel
            // visible.
            DownloadProgressText = "0MB/" + FormatFileSize(_fileSize);

            CancelButtonVisibility = Visibility.Visible;
            InstallButtonVisibility = Visibility.Hidden;
            RetryButtonVisibility = Visibility.Hidden;

            // The first delegate reports completion, and success also requires the file to exist
            // on disk; the second delegate receives bytes transferred and the total.
            HttpsProtocol.Instance.DownloadAsync<string>((result) =>
                {
                    // 下载完成，改变窗口过程
                    if (result.IsSuccess && File.Exists(_exeFilePath))
                    {
                        ShowInstallView(_exeFilePath);
                    }
                    else
                    {
                        // 下载失败
                        ShowError();
                    }
                }, _downloadUrl, null, _exeFilePath, "",
                (transferred, total) =>
                {
                    // Progress values are set on the UI dispatcher because these properties are
                    // bound to the view.
                    TaskAsyncHelper.ToUiDispatcher(() =>
                    {
                        DownloadProgressText = FormatFileSize(transferred) + "/" +
                                               FormatFileSize(total); //格式化一下文件大小
                        // Integer percentage, truncated: 5,242,880 of 20,971,520 bytes gives
                        // 524,288,000 / 20,971,520 = 25.
                        DownloadProgress = (int)(transferred * 100 / total);
                    });
                });
        }

        private void ShowError()
        {
            CancelButtonVisibility = Visibility.Hidden;
            InstallButtonVisibility = Visibility.Hidden;
            RetryButtonVisibility = Visibility.Visible;
            DownloadText = ResourceDictionaryManager.GetResource("DownloadError");
        }

        private void ShowInstallView(string path)
        {
            DownloadText = ResourceDictionaryManager.GetResource("Update_CanInstall");
            // The bar is forced to full, which also covers the cached-file case where no progress
            // was ever reported.
            DownloadProgress = 100;
            CancelButtonVisibility = Visibility.Hidden;
            InstallButtonVisibility = Visibility.Visible;
            RetryButtonVisibility = Visibility.Hidden;
        }

        private string FormatFileSize(long size)
        {
            const int Mega = 1024 * 1024;
            // Whole mebibytes, rounded down by integer division: 1,572,864 bytes shows as "1MB",
            // and anything under 1,048,576 shows as "0MB".
            return (size / Mega) + "MB";
        }

        public void InstallAppAndReboot(Action failAction)
        {
            // The install call runs on a background task; any exception is logged and turned into
            // false, which the second delegate receives as its result.
            TaskAsyncHelper.Run(() =>
                {
                    try
                    {
                        NormalSingleton<CheckUpdateService>.Instance.InstallAppAndReboot(_exeFilePath);
                        return true;
                    }
                    catch (Exception e)
                    {
                        NLogHelper.LogError("InstallAppAndReboot fail " + e.Message, e, "InstallAppAndReboot");
                        return false;
                    }
                }, (result) =>
                {
                    if (result)
                    {
                        _closeAction?.Invoke();
                    }
                    else
                    {
                        // On failure an error box is shown and failAction runs, while _closeAction
                        // runs only after a successful install call.
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("InstallFail"),
                            ResultType.Error);

                        failAction.Invoke();
                    }
                }
            );
        }
    }
}
