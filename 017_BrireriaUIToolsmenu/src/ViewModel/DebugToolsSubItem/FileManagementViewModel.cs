/*
 * Browses, uploads to, downloads from and deletes files on the selected device over an FTP
 * session, and shows them as a folder listing. Picking an online, logged-in device opens a new
 * FtpManager session and lists the root. Opening a folder appends it to NavigationPathList, whose
 * last entry is the current folder that refresh, upload and download work from. Raw Unix-style
 * listing text is parsed line by line into FileInfoItem entries, directories first. Transfers run
 * on a worker through TaskAsyncHelper and send progress and error codes back through a callback
 * run on the progress window's dispatcher; folder download and delete walk the remote tree
 * recursively through the same session.
 */
using Microsoft.Practices.Composite;
using Microsoft.Practices.Composite.Presentation.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using BaseComponent.Services.NetworkServices;
using Brireria.Base.Network.Ftp;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Model.Device;
using Config;
using brireria.Core.Device.Model.Device;
using Brireria.UI.Common.Component.Controls;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Device.ViewModel;
using Brireria.UI.Toolsmenu.Models.DebugToolsSubItem;
using ProgressWindow = Brireria.UI.Common.View.ProgressWindow;
using System.Windows.Forms;
using MessageBox = System.Windows.MessageBox;

namespace Brireria.UI.Toolsmenu.ViewModel.DebugToolsSubItem
{
    public class FileManagementViewModel : UiDeviceSelectedViewModel
    {
        #region private
        /// <summary>
        /// The device whose files are shown; its Sn decides whether a new tree selection reloads
        /// anything.
        /// </summary>
        private DeviceModel? _deviceModel;
        /// <summary>
        /// One FTP session shared by listing, upload, download and delete. It is replaced whenever
        /// a device is loaded and stays null until a device with an FTP password is loaded, which
        /// is why the commands test it first.
        /// </summary>
        private FtpManager? _ftpManager;
        /// <summary>
        /// Breadcrumb of folders from the root: entry 0 is the root, and the last entry is the
        /// folder currently listed, read with [^1] by refresh, upload and download.
        /// </summary>
        private ObservableCollection<FileInfoItem> _navigationPathList = new ();
        /// <summary>
        /// Entries of the current folder, directories before files; their IsChecked flags drive
        /// download, delete and the select-all state.
        /// </summary>
        private ObservableCollection<FileInfoItem> _fileList = new ();
        private bool _isLoading;
        private bool _isLoadFail;
        private bool _isDownloadEnable;
        private const string ROOT_PATH = @"/";
        /// <summary>
        /// Listing and transfer callbacks treat this code as success; CANCEL is the separate code
        /// the progress handlers show as a cancelled transfer.
        /// </summary>
        private const int SUCCESS = 0;
        private const int CANCEL = -1000;
        #endregion
        
        #region public properties

        /// <summary>
        /// Owner for the dialogs, progress windows and result boxes; it starts as null! and must be
        /// set by the view before any command runs.
        /// </summary>
        public Window ParentWindow { get; set; } = null!;
        
        #endregion

        #region ctor

        public FileManagementViewModel() : base(true)
        {
            // Removing the handler before adding it stops it from being attached twice to the
            // static event. Because the event is static, it keeps this instance alive until the
            // view unloads, so the handler is let go there and taken up again on load.
            CommonAppConfig.AppLanguageChanged -= LanguageChanged;
            CommonAppConfig.AppLanguageChanged += LanguageChanged;
        }

        /// <summary>
        /// Takes the static event up again, and names the root for a language chosen while the view
        /// was unloaded.
        /// </summary>
        public override void OnLoaded()
        {
            base.OnLoaded();
            CommonAppConfig.AppLanguageChanged -= LanguageChanged;
            CommonAppConfig.AppLanguageChanged += LanguageChanged;
            LanguageChanged(null, CommonAppConfig.AppCurrentLanguage);
        }

        /// <summary>
        /// Letting go of the static event lets a view that is gone be collected, so the finalizer
        /// closes its FTP session.
        /// </summary>
        public override void OnUnLoad()
        {
            base.OnUnLoad();
            CommonAppConfig.AppLanguageChanged -= LanguageChanged;
        }

        /// <summary>
        /// Renames only the root breadcrumb entry, because it is the only segment whose name comes
        /// from a resource; the other segments carry remote folder names. The event arguments are
        /// not read.
        /// </summary>
        private void LanguageChanged(object? sender, LanguageType e)
        {
            if (NavigationPathList.Count > 0)
            {
                NavigationPathList[0].Name = ResourceDictionaryManager.GetResource("FileManager_RootPath")!;
            }
        }

        ~FileManagementViewModel()
        {
            _ftpManager?.CloseCurl();
        }

        /// <summary>
        /// Reloads only when a different device is chosen, compared by serial number, so selecting
        /// the same device again keeps the current folder and session. Any other node clears the
        /// device, but the call that follows passes no update flag, so it returns at once and the
        /// old listing and session stay.
        /// </summary>
        protected override void OnTreeItemSelectChanged(TreeItemModel? model)
        {
            if (model is TreeDeviceItemModel item)
            {
                if (_deviceModel?.Sn != item.DeviceModel.Sn)
                {
                    _deviceModel = item.DeviceModel;
                    LoadFilesInfo(true);
                }
            }
            else
            {
                _deviceModel = null;
                LoadFilesInfo();
            }
        }
        
        #endregion

        #region public method

        /// <summary>
        /// Loads the root listing of the selected device on a fresh FTP session. Nothing happens
        /// unless the device is online and logged in and isUpdate is true; a blank FTP password
        /// marks the load as failed before any connection is made.
        /// </summary>
        private void LoadFilesInfo(bool isUpdate = false)
        {
            if (_deviceModel==null || _deviceModel.Status != DeviceStatus.OnlineLogged || !isUpdate)
            {
                return;
            }
            IsLoadFail = false;
            IsLoading = true;
            var pw = _deviceModel.GetFtpPassword();
            if (string.IsNullOrWhiteSpace(pw))
            {
                IsLoading = false;
                IsLoadFail = true;
                return;
            }

            // The previous session is closed before it is replaced, so switching devices leaves no
            // open connection behind.
            _ftpManager?.CloseCurl();
            _ftpManager = new FtpManager(_deviceModel.IpAddress, _deviceModel.FtpPort, "admin", pw);
            _ftpManager.InitCurl();
            _ftpManager.ConnectCurl();
            // On success the file list, the breadcrumb (reset to only the root), the download
            // button and the select-all box are reset together; on failure only the loading flags
            // change and the previous entries stay.
            _ftpManager.GetFtpDirectoryList(ROOT_PATH,((res,directoryListStr)=>
            {
                if (res == SUCCESS)
                {
                    FileList.Clear();
                    FileList.AddRange(GetFileInfoItems(directoryListStr,ROOT_PATH));
                    NavigationPathList.Clear();
                    NavigationPathList.Add(new FileInfoItem(ResourceDictionaryManager.GetResource("FileManager_RootPath")!,ROOT_PATH,"",false,0));
                    IsDownloadEnable = false;
                    SetIsSelectAllAction?.Invoke(false);
                    IsLoading = false;
                    IsLoadFail = false;
                }
                else
                {
                    IsLoading = false;
                    IsLoadFail = true;
                }
            }));
        }

        public ObservableCollection<FileInfoItem> NavigationPathList
        {
            get => _navigationPathList;
            set => SetProperty(ref _navigationPathList, value);
        }

        /// <summary>
        /// Clicking a breadcrumb segment drops every segment after it and lists that folder.
        /// Clicking the last segment, or an item not in the list, does nothing. Example: with root,
        /// logs and sub shown, a click on logs (index 1) removes sub and lists logs again.
        /// </summary>
        public ICommand SelectPathSegmentCommand =>
            new DelegateCommand<FileInfoItem>((res) =>
            {
                var index = NavigationPathList.IndexOf(res);
                if (index >= 0 && NavigationPathList.Count > index + 1)
                {
                    while (NavigationPathList.Count > index + 1)
                    {
                        NavigationPathList.RemoveAt(NavigationPathList.Count - 1);
                    }

                    GetCurrentPathFilesInfo();
                }
            }, (arg) => true);

        /// <summary>
        /// 全选or全不选
        /// </summary>
        /// <param name="isSelectAll"></param>
        public void SelectAll(bool isSelectAll=true)
        {
            // Selecting all on an empty list checks nothing, so the line below still leaves
            // downloading disabled.
            FileList.ToList().ForEach(x=>x.IsChecked = isSelectAll);
            // 设置下载按钮是否禁用  若存在选中项则启用
            IsDownloadEnable = FileList.Any(x=>x.IsChecked);
        }
        /// <summary>
        /// 获取复选框当前状态
        /// </summary>
        public bool? SelectChanged()
        {
            // Maps the checked count to the header box's three states: none checked gives false,
            // all gives true, and anything between gives null. An empty list gives false because
            // the zero test runs first. Example: 2 of 5 checked gives null.
            var result = FileList.Count(x => x.IsChecked);
            bool? selectAll = result == 0 ? false : result == FileList.Count ? true : null;
            // 设置下载按钮是否禁用  若存在选中项则启用
            IsDownloadEnable = result > 0;
            return selectAll;
        }

        /// <summary>
        /// 全选
        /// </summary>
        public Action<bool> SetIsSelectAllAction { get; set; } = null!;

        public ObservableCollection<FileInfoItem> FileList
        {
            get => _fileList;
            set => SetProperty(ref _fileList, value);
        }

        /// <summary>
        /// Opening a folder lists it through the current session and, on success, pushes it onto
        /// the breadcrumb. Files are ignored, nothing happens without a session, and unlike the
        /// root load it does not set IsLoading.
        /// </summary>
        public ICommand SelectionChangedCommand =>
            new DelegateCommand<object?>((res) =>
            {
                if (res is FileInfoItem item && !item.IsFile)
                {
                    if (_ftpManager!=null)
                    {
                        IsLoadFail = false;
                        _ftpManager.GetFtpDirectoryList(item.FilePath,((int a, string directoryListStr) =>
                        {
                            if (a == SUCCESS)
                            {
                                FileList.Clear();
                                FileList.AddRange(GetFileInfoItems(directoryListStr,item.FilePath));
                                NavigationPathList.Add(new FileInfoItem(item.Name,item.FilePath,"",false,0));
                                IsDownloadEnable = false;
                                SetIsSelectAllAction?.Invoke(false);
                                IsLoadFail = false;
                            }
                            else
                            {
                                IsLoadFail = true;
                            }
                        }));
                    }
                }
            }, (arg) => true);

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public bool IsLoadFail
        {
            get => _isLoadFail;
            set => SetProperty(ref _isLoadFail, value);
        }


        public ICommand UpdateCommand => new DelegateCommand<object?>((res) =>
        {
            // Any file type may be picked; the upload starts only when the dialog is confirmed.
            var dialog = new Microsoft.Win32.OpenFileDialog {Filter = "Files (*.*)|*.*"};
            if (dialog.ShowDialog() == true)
            {
                var selectedPath = dialog.FileName;
                ExcuteUpdate(selectedPath);
            }
        }, (arg) => true);

        /// <summary>
        /// Uploads one local file into the current folder. A name already in the listing asks for
        /// confirmation first; result starts as true, so only the cancel callback stops the upload.
        /// Folder paths end in '/', so Path.Combine adds no separator: '/logs/' and 'a.txt' give
        /// '/logs/a.txt'.
        /// </summary>
        private void ExcuteUpdate(string selectedPath)
        {
            //本地所选文件名
            var selectedPathFileName = Path.GetFileName(selectedPath);
            if (string.IsNullOrEmpty(selectedPathFileName))
            {
                return;
            }
            //若当前目录已经存在文件名一致 则提示是否覆盖 
            if (FileList.Any(fileInfoItem => fileInfoItem.Name == selectedPathFileName))
            {
                DialogWindow d = new DialogWindow(true);
                d.SetOwner(ParentWindow);
                var result = true;
                if (d.DataContext is DialogBoxViewModel vm)
                {
                    vm.SetDialogType(DialogType.Notice, ResourceDictionaryManager.GetResource("Update_DuplicateNameTip")!);
                    vm.ConfirmCallback = () =>
                    {
                        result = true;
                    };
                    vm.CancelCallback = () =>
                    {
                        result = false;
                    };
                    d.ShowDialog();
                }

                if (!result)
                {
                    return;
                }
            }
            // 当前目录项
            var fileInfoItem = NavigationPathList[^1];
            // 拼接组合上传到远程的路径
            var remotePath = Path.Combine(fileInfoItem.FilePath, selectedPathFileName);

            var progressWindow = new ProgressWindow
            {
                WindowTitle = ResourceDictionaryManager.GetResource("PlayControl_BasePresetPicup")!,
                StaticText = ResourceDictionaryManager.GetResource("Update_Wait"),
                IsCancelButtonVisible = true
            };
            progressWindow.SetOwner(ParentWindow);
            var isCancel = false;
            // The cancel button and closing the window act alike: both set isCancel, which the
            // completion handler checks first, and stop the running upload.
            progressWindow.CancelCommand = new RelayCommand(_ =>
            {
                isCancel = true;
                _ftpManager?.CancelUpload();
            });
            progressWindow.CloseAction = () =>
            {
                isCancel = true;
                _ftpManager?.CancelUpload();
            };
            // UpdateFile runs on a worker and calls the progress callback from there, so every UI
            // change goes through the progress window's dispatcher.
            TaskAsyncHelper.RunWithParam<bool, Action<int, int, string>>(param =>
                {
                    return UpdateFile(selectedPath, remotePath, param);
                },
                (code, progress, msg) =>
                {
                    progressWindow.Dispatcher.Invoke(() =>
                    {

                        // A cancel code shows the cancel notice, a message is shown as given, and
                        // otherwise a resource text is chosen from the code, with the network text
                        // as the fallback for codes not matched here. The success code only moves
                        // the progress bar.
                        if (code != SUCCESS)
                        {
                            if (code == CANCEL)
                            {
                                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Update_Cancel"), ResultType.Success, 3, ParentWindow);
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(msg))
                                {
                                    ResultBox.Instance.ShowResult(msg, ResultType.Error, 3, ParentWindow);
                                }
                                else
                                {
                                    msg = ResourceDictionaryManager.GetResource("Update_NetworkError")!;
                                    if (code is 18 or 55 or 20 or 20)
                                    {
                                        msg = ResourceDictionaryManager.GetResource("Update_RemoteWriteError")!;
                                    }

                                    if (code == 1)
                                    {
                                        msg = ResourceDictionaryManager.GetResource("Update_LocalReadError")!;
                                    }
                                    ResultBox.Instance.ShowResult(msg, ResultType.Error, 3, ParentWindow);
                                }
                            }
                        }
                        else
                        {
                            progressWindow.ProgressValue = progress;
                        }
                    });
                },
                (result) =>
                {
                    // Runs after UpdateFile returns. A cancel wins over the result, and only an
                    // uncancelled, successful upload relists the current folder so the new file
                    // shows. A failed upload shows nothing here, since its error already went
                    // through the progress callback.
                    progressWindow.Close();
                    if (isCancel)
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Update_Cancel"), ResultType.Success, 3, ParentWindow);
                    }
                    else if(result)
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RightItemLogUploadSuccess"), ResultType.Success, 3, ParentWindow);
                        GetCurrentPathFilesInfo();
                    }
                });

            // ShowDialog holds this method until the progress window closes while the upload goes
            // on in the worker.
            progressWindow.ShowDialog();
        }

        /// <summary>
        /// Performs the upload on a worker thread and returns whether curl reported Ok. Progress is
        /// sent only when it has grown by more than one point over the last value sent, truncated
        /// to a whole number: with a 1000-byte file, 15 bytes give 1.5, which exceeds 0 by more
        /// than 1 and sends 1; the next send needs more than 2.
        /// </summary>
        private bool UpdateFile(string selectedPath, string remotePath, Action<int, int, string> updateProgress)
        {
            if (_ftpManager == null) return false;

            var progress = 0;
            // The percentage is measured against the local file's size, not against the total the
            // callback passes.
            var totalSize = FileManager.GetFileSizeByFilePath(selectedPath);
            var res = _ftpManager.UploadFileForCurl(selectedPath, remotePath, ((nowSize, total) =>
            {
                if (nowSize > 0)
                {
                    var _progress = CalculatePercentage(nowSize, totalSize);
                    if (_progress - progress > 1)
                    {
                        progress = (int)_progress;
                        updateProgress?.Invoke(SUCCESS, progress, null);
                    }
                }
            }));
            // The session is closed and opened again after every upload, cancelled or not, so
            // later listings run on a fresh connection.
            _ftpManager.CloseCurl();
            _ftpManager.InitCurl();
            _ftpManager.ConnectCurl();
            // The final curl code goes through the same callback as progress, so the handler shows
            // the error for a failed upload, together with the last whole percentage.
            updateProgress?.Invoke((int)res, progress, null);
            return res == CurlCode.Ok;
        }


        public bool IsDownloadEnable
        {
            get => _isDownloadEnable;
            set => SetProperty(ref _isDownloadEnable, value);
        }

        public ICommand DownloadCommand => new DelegateCommand<object?>((res) =>
        {
            //弹出文件夹选择框
            using (var folderBrowserDialog = new FolderBrowserDialog())
            {
                // 显示文件夹选择对话框
                DialogResult result = folderBrowserDialog.ShowDialog();
                // 判断用户是否选择了文件夹
                if (result == DialogResult.OK)
                {
                    // 获取所选文件夹的路径
                    var selectedPath = folderBrowserDialog.SelectedPath;
                    // The chosen folder becomes the local root; remote paths below the current
                    // folder are recreated beneath it.
                    ExcuteDownload(selectedPath);
                }
            }
            
        }, (arg) => true);

        /// <summary>
        /// Downloads every checked item in two steps: it first walks the checked folders to collect
        /// all files, creating the matching local folders on the way, and only then transfers the
        /// files under a progress window. substringLength strips the current folder from each
        /// remote path: with current folder '/logs/' (6 characters), '/logs/sub/a.txt' becomes
        /// 'sub/a.txt'.
        /// </summary>
        private async Task ExcuteDownload(string selectedPath)
        {
            // 当前目录项
            var fileInfoItem = NavigationPathList[^1];
            // 文件目录长度
            var substringLength = fileInfoItem.FilePath.Length;
            // 文件夹下所有子文件路径
            List<FileInfoItem> downloadFilePaths = new ();
            // 获取所有子项目的所有文件路径
            var isListed = await GetDownloadFilePaths(downloadFilePaths, FileList.Where(x=>x.IsChecked).ToList(),
                (directoryPath) =>
                {
                    //拼接本地选择路径 组成文件夹在下载文件前就创建好文件夹放到本地
                    var path = GetLocalPathInFolder(selectedPath, directoryPath[substringLength..]);
                    // A folder that would resolve outside the chosen folder is not created.
                    if (path == null)
                    {
                        return;
                    }
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                });
            // A folder whose listing failed would leave its files out, so nothing is downloaded.
            if (!isListed)
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Download_NetworkError")!, ResultType.Error, 3, ParentWindow);
                return;
            }
            //若当前没有可下载的文件 则提示下载成功
            if (downloadFilePaths.Count == 0)
            {
                // Nothing to transfer, for example when only empty folders were checked; their
                // local folders were already made above, so this counts as success.
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RightItemLogLoadSuccess"), ResultType.Success, 3, ParentWindow);
                return;
            }
            var progressWindow = new ProgressWindow{WindowTitle = ResourceDictionaryManager.GetResource("Debugging_download")!,  StaticText = ResourceDictionaryManager.GetResource("Download_Wait"),IsCancelButtonVisible = true};
            progressWindow.SetOwner(ParentWindow);
            var isCancel = false;
            // Both cancel paths set isCancel and stop the file being transferred; the same flag
            // ends the loop in DownloadFiles before the next file.
            progressWindow.CancelCommand = new RelayCommand(_ =>
            {
                isCancel = true;
                _ftpManager?.CancelDownload();
            });
            progressWindow.CloseAction = () =>
            {
                isCancel = true;
                _ftpManager?.CancelDownload();
            };
            TaskAsyncHelper.RunWithParam<bool, Action<int, int, string>>(param =>
                {
                    // isCancel is captured by the lambdas, so passing it by ref hands
                    // DownloadFiles the same variable the cancel handlers set; a cancel made
                    // during one file is seen before the next starts.
                    return DownloadFiles(selectedPath,downloadFilePaths,substringLength, param,ref isCancel);
                },
                (code, progress, msg) =>
                {
                    progressWindow.Dispatcher.Invoke(() =>
                    {
                        // Handled as in upload: a partial-file code is reported as a local write
                        // error, and any other code without a message as a network error.
                        if (code != SUCCESS)
                        {
                            if (code == CANCEL)
                            {
                                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Download__Cancel"), ResultType.Success, 3, ParentWindow);
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(msg))
                                {
                                    ResultBox.Instance.ShowResult(msg, ResultType.Error, 3, ParentWindow);
                                }
                                else
                                {
                                    msg = ResourceDictionaryManager.GetResource("Download_NetworkError");
                                    if (code == (int)CurlCode.PartialFile)
                                    {
                                        msg = ResourceDictionaryManager.GetResource("Download_LocalWriteError");
                                    }
                                    ResultBox.Instance.ShowResult(msg!, ResultType.Error, 3, ParentWindow);
                                }
                            }
                        }
                        else
                        {
                            progressWindow.ProgressValue = progress;
                        }
                    });
                },
                (result) =>
                {
                    // A cancel wins over the result; a failed download shows nothing here because
                    // its error already went through the progress callback.
                    progressWindow.Close();
                    if (isCancel)
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Download_Cancel"), ResultType.Success, 3, ParentWindow);
                    }
                    else if(result)
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Device_RightItemLogLoadSuccess"), ResultType.Success, 3, ParentWindow);
                    }
                });

            progressWindow.ShowDialog();
        }

        /// <summary>
        /// Downloads the collected files one by one on a worker and stops at the first failure,
        /// sending its curl code to the callback; files already written stay. currentSize grows by
        /// each callback's increase over nowSize, which restarts at zero for every file. Example:
        /// files of 600 and 400 bytes; once the first ends at 600 and the second reaches 100,
        /// currentSize is 700 and progress is 70.
        /// </summary>
        private bool DownloadFiles(string selectedPath, List<FileInfoItem> downloadFilePaths,int substringLength, Action<int,int,string> updateProgress,ref bool isCancel)
        {
            if (_ftpManager == null) return false;
            var totalSize = GetTotalSize(downloadFilePaths);
            long currentSize = 0;
            var progress = 0;
            foreach (var item in downloadFilePaths)
            {
                //判断是否已经取消下载 取消下载 (多线程一致在写文件 取消下载时现在还未修改变量 会产生多余文件)
                if (isCancel)
                {
                    updateProgress?.Invoke(CANCEL, progress, null);
                    return false;
                }
                // Items that would land outside the chosen folder are skipped without an error.
                var localPath = GetLocalPathInFolder(selectedPath, item.FilePath[substringLength..]);
                if (localPath == null)
                {
                    continue;
                }
                // An existing local file is never overwritten; the download goes to a numbered
                // name instead.
                localPath = GetAvailableFileName(localPath);
                long nowSize = 0;
                var status = _ftpManager.DownloadFileForCurl(localPath, item.FilePath, ((sizeNow, total) =>
                {
                    if (sizeNow > 0)
                    {
                        currentSize+= sizeNow - nowSize;
                        nowSize = sizeNow;
                        var _progress = CalculatePercentage(currentSize, totalSize);
                        // Unlike upload, a gain of exactly one point already sends an update.
                        if (_progress - progress >= 1)
                        {
                            progress = (int)_progress;
                            updateProgress?.Invoke(SUCCESS, progress, null);
                        }
                    }
                }));
                if (status != CurlCode.Ok)
                {
                    updateProgress?.Invoke((int)status, progress, null);
                    return false;
                }
            }
            
            return true;
        }

        /// <summary>
        /// 组合本地路径 若结果不在所选文件夹内则返回空
        /// </summary>
        private static string? GetLocalPathInFolder(string baseFolder, string relativePath)
        {
            // Both paths are made absolute so '..' segments are resolved before the check.
            // Example: base 'C:\Out' with 'logs/a.txt' gives 'C:\Out\logs\a.txt', but '../x'
            // resolves to 'C:\x' and gives null. The trailing separator keeps 'C:\Out2\x' from
            // counting as inside 'C:\Out'; case is ignored.
            var basePath = Path.GetFullPath(baseFolder);
            var fullPath = Path.GetFullPath(Path.Combine(basePath, relativePath));
            var baseWithSeparator = Path.EndsInDirectorySeparator(basePath)
                ? basePath
                : basePath + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(baseWithSeparator, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return fullPath;
        }

        /// <summary>
        /// Sums the sizes taken from the remote listing, which DownloadFiles uses as the progress
        /// total.
        /// </summary>
        private static long GetTotalSize(List<FileInfoItem> fileInfoItems)
        {
            long totalSize = 0;
            foreach (var fileinfo in fileInfoItems)
            {
                totalSize += fileinfo.SizeValue;
            }

            return totalSize;
        }

        /// <summary>
        /// 重新计算进度
        /// </summary>
        /// <param name="current"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        private static double CalculatePercentage(long current, long total)
        {
            // A zero or negative total gives 0 instead of a division by zero. Example: 1 of 3
            // bytes gives 33.33 after rounding to two places, and the cap holds the value at 100
            // if current passes total.
            if (total <= 0)
                return 0;

            // 计算百分比，并确保不超过 100%
            double percentage = ((double)current / total) * 100;

            // 确保百分比不超过 100%
            return Math.Min(100, Math.Round(percentage,2));
        }

        /// <summary>
        /// Returns the path unchanged when nothing exists there; otherwise tries 'name (1).ext',
        /// 'name (2).ext' and so on in the same folder until one is free. Example: with 'a.txt' and
        /// 'a (1).txt' present, 'a.txt' becomes 'a (2).txt'.
        /// </summary>
        public static string GetAvailableFileName(string originalPath)
        {
            // 如果文件不存在，直接返回原路径
            if (!File.Exists(originalPath))
            {
                return originalPath;
            }

            string directory = Path.GetDirectoryName(originalPath);
            if (directory == null)
            {
                return originalPath;
            }
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(originalPath);
            string extension = Path.GetExtension(originalPath);
            int count = 1;

            // 构建新的文件路径
            string newFilePath;
            do
            {
                string newFileName = $"{fileNameWithoutExtension} ({count}){extension}";
                newFilePath = Path.Combine(directory, newFileName);
                count++;
            } while (File.Exists(newFilePath));
            return newFilePath;
        }

        /// <summary>
        /// Deletes every checked entry after a warning dialog. The deletion runs on a worker;
        /// afterwards the result is shown, the current folder is relisted whatever the outcome, and
        /// the loading flag is cleared.
        /// </summary>
        public ICommand DeleteCommand => new DelegateCommand<object?>((res) =>
        {
            DialogWindow d = new DialogWindow(true);
            d.SetOwner(ParentWindow);
            if (d.DataContext is DialogBoxViewModel vm)
            {
                vm.SetDialogType(DialogType.Warning, "");
                vm.Content = ResourceDictionaryManager.GetResource("ConfigFiles_Warning")!;
                vm.ContentTip = ResourceDictionaryManager.GetResource("Schedule_DeleteTip2")!;
                vm.TipsVisibility = Visibility.Visible;
                vm.ConfirmCallback = () =>
                {
                    IsLoading = true;
                    TaskAsyncHelper.RunWithParam<bool, object>(param => ExcuteDelete().Result, null, (result) =>
                        {
                            ResultBox.Instance.ShowResult(
                                result
                                    ? ResourceDictionaryManager.GetResource("ConfigFiles_DeleteSuccess")!
                                    : ResourceDictionaryManager.GetResource("ConfigFiles_DeleteFail")!,
                                result ? ResultType.Success : ResultType.Error,3, ParentWindow);
                            GetCurrentPathFilesInfo();
                            IsLoading = false;
                        }); 
                };
                d.ShowDialog();
            }
        }, (arg) => true);

        /// <summary>
        /// No checked entries, or no session, count as failure, so the result box reports a failed
        /// delete.
        /// </summary>
        private async Task<bool> ExcuteDelete()
        {
            //选择为空 或者 为删除成功对象 不进行任何操作
            var itemInfo = FileList.Where(x => x.IsChecked);
            if (!itemInfo.Any()||_ftpManager==null)
            {
                return false;
            }
            return await DeleteMultiFile(itemInfo.ToList(), _ftpManager);
        }

        /// <summary>
        /// Deletes in list order and stops at the first failure; entries deleted before it stay
        /// deleted.
        /// </summary>
        private async Task<bool> DeleteMultiFile(List<FileInfoItem> fileList, FtpManager ftpManager)
        {
            foreach (var fileInfo in fileList)
            {
                //若删除文件中有失败 则中断后边文件的删除 
                if (!await DeleteSingleFile(fileInfo, ftpManager))
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// A folder is emptied first, by listing it and deleting its contents depth first through
        /// DeleteMultiFile, and then removed itself. A failed listing or a failed child leaves the
        /// folder in place and returns false. Success means the code is in DeleteFileSuccessCodes.
        /// </summary>
        private async Task<bool> DeleteSingleFile(FileInfoItem file, FtpManager ftpManager)
        {
            if (file.IsFile)
            {
                // DeleteFile takes the parent directory and the name as separate arguments, so the
                // parent directory is taken from the full path here, with the remote '/' put back
                // where Windows' path function gives '\'.
                var filePath = Path.GetDirectoryName(file.FilePath)?.Replace('\\', '/');
                if (filePath == null)
                {
                    return false;
                }
                var code = ftpManager.DeleteFile(filePath, file.Name);
                return FtpManager.DeleteFileSuccessCodes.Contains(code);
            }

            var task = await ftpManager.GetFtpDirectoryListAsync(file.FilePath);
            if (task.Item1 == SUCCESS)
            {
                var list = GetFileInfoItems(task.Item2,file.FilePath);
                if (list.Count == 0)
                {
                    return FtpManager.DeleteFileSuccessCodes.Contains(ftpManager.DeleteDirectory(file.FilePath, file.Name));
                }
                else
                {
                    if (await DeleteMultiFile(list, ftpManager))
                    {
                        return FtpManager.DeleteFileSuccessCodes.Contains(ftpManager.DeleteDirectory(file.FilePath, file.Name));
                    }
                }
            }
            return false;
        }

        public ICommand RefreshCommand => new DelegateCommand<object?>((res) =>
        {
            GetCurrentPathFilesInfo();
        }, (arg) => true);

        /// <summary>
        /// Relists the folder at the end of the breadcrumb and clears all checks, so it needs at
        /// least the root entry that the first successful load adds. Without a session it only
        /// marks the load as failed.
        /// </summary>
        private void GetCurrentPathFilesInfo()
        {
            IsLoading = true;
            if (_ftpManager == null)
            {
                IsLoadFail = true;
                IsLoading = false;
                return;
            }
            var fileInfoItem = NavigationPathList[^1];
            // The breadcrumb is left as it is, and IsLoading is cleared on both outcomes.
            _ftpManager.GetFtpDirectoryList(fileInfoItem.FilePath,((res,directoryListStr) =>
            {
                if (res == SUCCESS)
                {
                    FileList.Clear();
                    FileList.AddRange(GetFileInfoItems(directoryListStr,fileInfoItem.FilePath));
                    IsDownloadEnable = false;
                    SetIsSelectAllAction?.Invoke(false);
                    IsLoadFail = false;
                }
                else
                {
                    IsLoadFail = true;
                }
                IsLoading = false;
            }));
        }

        /// <summary>
        /// 获取文件项中的所有下载信息
        /// </summary>
        /// <param name="filePaths"></param>
        /// <param name="fileInfoItems"></param>
        /// <returns>false when a folder's listing failed</returns>
        private async Task<bool> GetDownloadFilePaths(List<FileInfoItem> filePaths, List<FileInfoItem> fileInfoItems, Action<string>? checkLocalDirectory=null)
        {
            // Collects the files under the given items into filePaths, descending into folders
            // through the session. checkLocalDirectory is called for each folder before it is
            // listed, so empty folders still get a local copy. The first listing that fails, at
            // any depth, returns false and stops the walk; files found before it remain in
            // filePaths.
            if (_ftpManager == null)
            {
                return false;
            }

            foreach (var fileInfoItem in fileInfoItems)
            {
                if (fileInfoItem.IsFile)
                {
                    filePaths.Add(fileInfoItem);
                }
                else
                {
                    checkLocalDirectory?.Invoke(fileInfoItem.FilePath);
                    var task = await _ftpManager.GetFtpDirectoryListAsync(fileInfoItem.FilePath);
                    if (task.Item1 != SUCCESS || !await GetDownloadFilePaths(filePaths, GetFileInfoItems(task.Item2,fileInfoItem.FilePath),checkLocalDirectory))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 文本拆分组合为文件信息
        /// </summary>
        /// <param name="rawList"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private static List<FileInfoItem> GetFileInfoItems(string rawList,string path)
        {
            List<FileInfoItem> result = new ();
            //文件列表   指定多个拆分符号具有最大性能  使用方法扩展   具体根据情况测试
            var lines = rawList.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            List<FileInfoItem> directoryList = new List<FileInfoItem>();
            List<FileInfoItem> fileList = new List<FileInfoItem>();
            foreach (var line in lines)
            {
                if (!string.IsNullOrWhiteSpace(line))
                {
                    var item = ParseUnixFormat(line,path);
                    if (item!=null)
                    {
                        if (item.IsFile)
                        {
                            fileList.Add(item);
                        }
                        else
                        {
                            directoryList.Add(item);
                        }
                    }
                }
            }

            result.AddRange(directoryList.OrderBy(x=>x.Name));
            result.AddRange(fileList.OrderBy(x=>x.Name));

            return result;
        }

        /// <summary>
        /// 解析信息 异常则返回空
        /// </summary>
        /// <param name="line"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private static FileInfoItem? ParseUnixFormat(string line, string path)
        {
            // Parses one line of an 'ls -l' style listing by position. Example for 'drwxr-xr-x 2
            // root root 4096 ...': the first character 'd' marks a folder; skipping 11 characters
            // leaves '2 root root 4096 ...'; three cuts drop the link count, owner and group; the
            // next word gives the size 4096. A line that does not fit throws somewhere and gives
            // null.
            try
            {
                // 去除首尾空格  进行拆分处理
                var text = line.Trim();
                //是否为文件
                var isFile = text[..9][0] != 'd';
                //第一步 操作类型与其他拼接一起  截取其他
                //文本-文本
                text = text[11..].Trim();
                //第二步 删除文本-计数-例如"root root "
                CutSubstringFromStringWithTrim(ref text);
                CutSubstringFromStringWithTrim(ref text);
                CutSubstringFromStringWithTrim(ref text);
                //第三步 截取文件大小后文本
                var index = text.IndexOf(' ');
                var size = Int64.Parse(text[..index]);
                CutSubstringFromStringWithTrim(ref text);
                
                // 第四步 检查时间格式
                var timeText = text.Split(" ",StringSplitOptions.RemoveEmptyEntries)[2];
                int nextIndex = 8;
                if (timeText.Contains(':',StringComparison.CurrentCulture))
                {
                    //没有年份 插入一个
                    text = text.Insert(0,$"{DateTime.Now.Year} ");
                    nextIndex += 5;
                }
                //第五步  时间截取
                var dateTime = DateTime.Parse(CutSubstringFromStringWithTrim(ref text,' ',nextIndex),CultureInfo.InvariantCulture,DateTimeStyles.None);
                //最后剩下名字
                var fileName = text;
                //文件在路径中  此处默认不存在非windows文件名
                var filePath = isFile ? path+fileName : path + fileName + "/";
                return new FileInfoItem(fileName,filePath,dateTime.ToString("yyyy.MM.dd HH:mm:ss"),isFile,size);
            }
            catch
            {
                return null;
            }
        }
        
        /// <summary>
        /// 需要去掉首尾空格拆分措施  操作字符串对象 截取指定的子字符串 并修改原始字符串 
        /// </summary>
        private static string CutSubstringFromStringWithTrim(ref string s, char c = ' ',int startIndex = 0)
        {
            // Returns the text before the first c at or after startIndex and leaves the rest,
            // trimmed, in s. Example: '2 root root' gives '2' and leaves 'root root'. When c is
            // missing, IndexOf gives -1 and the range throws, which ParseUnixFormat turns into
            // null.
            var index = s.IndexOf(c,startIndex);
            var result = s[..index];
            s = s[index..].Trim();
            return result;
        }
        #endregion

    }
}
