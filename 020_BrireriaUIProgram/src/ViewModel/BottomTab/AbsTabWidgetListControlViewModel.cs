/*
 * Imports media files that are dropped or picked in a dialog into a widget list. Paths are checked
 * against the subclass's extension list, and folders are expanded one level. A warning is shown
 * for rejected files. A background task then creates or updates one record per accepted local
 * file, and computes each file's MD5 and last-update time in parallel. Each result is posted back
 * to the UI thread to finish its record. The call chain is ImportFiles, then
 * OnImportAvailableFiles, OnImportFile for each file, LoadFileInfoAsync, LoadMediaStoreInfoAsync
 * and finally UpdateMediaStoreInfo, and each of these except ImportFiles can be overridden.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.WindowsAPICodePack.Dialogs;
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.DataAccess;
using System.Threading.Tasks;

namespace Brireria.UI.Program.ViewModel.BottomTab
{
    public abstract class AbsTabWidgetListControlViewModel : ViewModelBase
    {
        private ICommand _importMediaCommand;
        /// <summary>
        /// Counts dialog selections rejected for their extension. It is reset at the start of each
        /// dialog run and read once that run ends.
        /// </summary>
        private int _noSupportMediaTypeCont;

        public abstract void OnRefreshList();
        
        /// <summary>
        /// The base returns an empty list, which makes ImportFiles return without doing anything,
        /// so subclasses must override this to accept files.
        /// </summary>
        protected virtual List<string> GetCheckFileExtensions()
        {
            return new List<string>();
        }

        /// <summary>
        /// Paths may be files or folders, and any path that is neither is skipped without being
        /// counted. Example with [".mp4"]: the input "a.mp4", "b.txt" and a folder holding "c.mp4"
        /// and "d.doc" gives two accepted files, two unsupported ones and one warning.
        /// </summary>
        public void ImportFiles(string[] filePaths)
        {
            NLogHelper.LogInfo(LogModuleType.Resource, "DragHelper_DragDrop ImportFiles调用");
            if (filePaths == null || filePaths.Length == 0)
            {
                return;
            }

            var checkFileExtensions = GetCheckFileExtensions();
            if (checkFileExtensions.Count == 0)
            {
                return;
            }
            
            var allFiles = new List<string>();
            var noSupportFileCount = 0;
            
            // 处理文件和文件夹
            foreach (var path in filePaths)
            {
                if (File.Exists(path))
                {
                    var fileExtension = Path.GetExtension(path);
                    // Path.GetExtension returns the extension with its dot (".mp4"), so list
                    // entries must include the dot to match.
                    if (checkFileExtensions.ContainsIgnoreCase(fileExtension))
                    {
                        allFiles.Add(path);
                    }
                    else
                    {
                        noSupportFileCount++;
                    }
                }
                else if (Directory.Exists(path))
                {
                    var (filesInFolder, noSupportFilesInFolder) = GetFilesFromFolder(path, checkFileExtensions);
                    allFiles.AddRange(filesInFolder);
                    noSupportFileCount += noSupportFilesInFolder;
                }
            }

            // The warning appears even when some files were accepted, and it comes before the
            // background import starts.
            if (noSupportFileCount > 0)
            {
                ResultBox.Instance.ShowResult(
                    ResourceDictionaryManager.GetResource("Program_MediaNoSupport"),
                    ResultType.Warning,
                    second: 3
                );
            }

            if (allFiles.Count == 0)
            {
                return;
            }

            // This point is reached only when at least one path passed the filter.
            OnImportAvailableFiles(allFiles);
        }

        /// <summary>
        /// Only the folder's top-level files are listed, because Directory.GetFiles with no search
        /// option does not recurse. Subfolders are neither imported nor counted.
        /// </summary>
        private (List<string> Files, int NoSupportCount) GetFilesFromFolder(string folderPath, List<string> extensions)
        {
            var files = new List<string>();
            var noSupportCount = 0;
            
            // Each failure is logged and swallowed. The files collected before the failure are
            // returned, so a folder that cannot be listed adds nothing and is not counted as
            // unsupported.
            try
            {
                var directoryFiles = Directory.GetFiles(folderPath);
                
                foreach (var filePath in directoryFiles)
                {
                    var fileExtension = Path.GetExtension(filePath);
                    if (extensions.ContainsIgnoreCase(fileExtension))
                    {
                        files.Add(filePath);
                    }
                    else
                    {
                        noSupportCount++;
                    }
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                NLogHelper.LogError($"获取文件夹文件失败: {folderPath}", ex);
            }
            catch (DirectoryNotFoundException ex)
            {
                NLogHelper.LogError($"获取文件夹文件失败: {folderPath}", ex);
            }
            catch (Exception ex)
            {
                NLogHelper.LogError($"获取文件夹文件失败: {folderPath}", ex);
            }
            
            return (files, noSupportCount);
        }

        /// <summary>
        /// The whole loop runs on a background task. Each file's existence is checked again here,
        /// and files on non-fixed drives are dropped without being added to the warning count.
        /// </summary>
        protected virtual void OnImportAvailableFiles(List<string> fileList)
        {
            TaskAsyncHelper.RunAsync(() =>
                {
                    NLogHelper.LogInfo(LogModuleType.Resource, "DragHelper_DragDrop OnImportAvailableFiles调用");
                    var validMediaStores = new List<WidgetMediaStore>();
                    
                    foreach (var filePath in fileList)
                    {
                        // 确保文件存在且位于当前设备上
                        if (File.Exists(filePath) && IsPathOnCurrentDevice(filePath))
                        {
                            // Records are created or updated one after another. Only the MD5 and
                            // timestamp work later runs in parallel.
                            var mediaStore = OnImportFile(filePath);
                            if (mediaStore != null)
                            {
                                validMediaStores.Add(mediaStore);
                            }
                        }
                    }
                    // An empty list is still passed on, so that LoadFileInfoAsync can post its
                    // empty-list refresh.
                    LoadFileInfoAsync(validMediaStores, true);
                }
            );
        }

        /// <summary>
        /// Relative paths count as local. An absolute path is local only if its root equals the
        /// name of a Fixed drive. Example: "D:\m\a.mp4" has root "D:\", which matches when D: is
        /// fixed, while a removable E: drive or "\\srv\share\a.mp4" (root "\\srv\share") gives
        /// false.
        /// </summary>
        public static bool IsPathOnCurrentDevice(string path)
        {
            // 如果路径不是绝对路径，默认认为是本地的
            if (!Path.IsPathFullyQualified(path))
            {
                return true;
            }

            string rootPath = Path.GetPathRoot(path); // 获取驱动器根路径 (如 "C:\", "\\\\Server\\Share")

            DriveInfo[] drives = DriveInfo.GetDrives();
            var localRoots = new HashSet<string>();

            foreach (var drive in drives)
            {
                if (drive.DriveType == DriveType.Fixed)
                {
                    localRoots.Add(drive.Name); // drive.Name 是 "C:\", "D:\" 等
                }
            }

            return localRoots.Contains(rootPath);
        }

        /// <summary>
        /// Parallel.ForEach blocks the calling thread until every item is done, with at most five
        /// at a time. Each UI update is queued to the dispatcher, so the updates can finish after
        /// this method returns and in any order.
        /// </summary>
        protected virtual void LoadFileInfoAsync(List<WidgetMediaStore> mediaStoreList, bool isImport = false)
        {
            // 批量并发处理文件信息
            Parallel.ForEach(mediaStoreList, new ParallelOptions { MaxDegreeOfParallelism = 5 }, mediaStore =>
            {
                NLogHelper.LogInfo(LogModuleType.Resource, "DragHelper_DragDrop LoadFileInfoAsync调用");
                // A null result skips the UI update for that item.
                var mediaStoreTemp = LoadMediaStoreInfoAsync(mediaStore);
                if (mediaStoreTemp != null)
                {
                    // UI更新在主线程中执行
                    TaskAsyncHelper.ToUiDispatcher(() => UpdateMediaStoreInfo(mediaStore, mediaStoreTemp));
                }
            });
        
            // 如果列表为空，也需要刷新UI状态
            if (mediaStoreList.Count == 0)
            {
                // The base UpdateMediaStoreInfo returns at once on nulls, so this call matters
                // only to overrides.
                TaskAsyncHelper.ToUiDispatcher(() => UpdateMediaStoreInfo(null, null));
            }
        }

        /// <summary>
        /// 载入widget更新信息
        /// </summary>
        /// <param name="mediaStore"></param>
        /// <returns></returns>
        protected virtual WidgetMediaStore LoadMediaStoreInfoAsync(WidgetMediaStore mediaStore)
        {
            // Runs synchronously on the worker thread. The returned object only carries the
            // freshly computed timestamp and MD5, and its own path is empty.
            var mediaType = ConvertMediaModel.ConvertMediaType(mediaStore.FileExtendType);
            var mediaStoreTemp =  new WidgetMediaStore(mediaType,"")
            {
                LastUpdateTime = Brireria.Base.Uitls.FileHelper.GetFileLastUpdateTime(mediaStore.FilePath),
                Md5 = FileManager.GetMD5WithFilePath(mediaStore.FilePath, false),
            };
            return mediaStoreTemp;
        }
        
        /// <summary>
        /// 更新UI
        /// </summary>
        protected virtual void UpdateMediaStoreInfo(WidgetMediaStore mediaStoreSource, WidgetMediaStore newInfo)
        {
            // Null arguments are the signal sent for an empty import.
            if (mediaStoreSource == null || newInfo == null)
            {
                return;
            }
            // Copies the computed values onto the record being shown, marks it loaded, present and
            // checked, and then saves it.
            mediaStoreSource.Md5 = newInfo.Md5;
            mediaStoreSource.LastUpdateTime = newInfo.LastUpdateTime;
            mediaStoreSource.IsProcessed = false;
            mediaStoreSource.IsLoadcompleted = true;
            mediaStoreSource.IsExist = true;
            mediaStoreSource.IsChecked = true;
            NLogHelper.LogInfo(LogModuleType.Resource, "DragHelper_DragDrop UpdateMediaStoreInfo调用");
            MediaStoreManager.GetInstance().UpdateMediaStore(mediaStoreSource);
        }
        
        protected virtual WidgetMediaStore OnImportFile(string filePath)
        {
            // 创建基本的WidgetMediaStore
            var mediaStore = WidgetMediaStore.CreateByFile(filePath, true);
            
            // When a matching record exists, only its FileExtendType is refreshed. That existing
            // instance is returned, so the later MD5 update targets it rather than the new object.
            var existInDb = MediaStoreManager.GetInstance().QueryMediaStore(mediaStore);
            if (existInDb != null)
            {
                existInDb.FileExtendType = mediaStore.FileExtendType;
                // 如果存在，更新现有记录
                MediaStoreManager.GetInstance().UpdateMediaStore(existInDb);
                return existInDb;
            }
            
            // 如果不存在，添加新的记录
            MediaStoreManager.GetInstance().AddMediaStore(mediaStore);
            // The base never returns null, but OnImportAvailableFiles checks for null in case an
            // override does.
            return mediaStore;
        }
        
        #region Command
        public ICommand ImportMediaCommand
        {
            get
            {
                // Created on first access and reused afterwards.
                _importMediaCommand ??= new DelegateCommand<object>(OnSelectImportMediaCommand);
                return _importMediaCommand;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Opens a multi-select file dialog filtered to the supported extensions and passes the
        /// accepted paths to ImportFiles. Example: [".mp4", ".png"] gives the filter "*.mp4;*.png".
        /// </summary>
        protected void OnSelectImportMediaCommand(object obj)
        {
            var dialog = new CommonOpenFileDialog
            {
                AllowNonFileSystemItems = true,
                IsFolderPicker = false,
                Multiselect = true,
                Title = GetSelectDialogTitle(),
            };
            var fileExtensions = GetCheckFileExtensions();
            // The entries carry their leading dot, so ".mp4" gives "*.mp4".
            var filtersExtendName = string.Join(";", fileExtensions.ConvertAll(x => $"*{x}"));
            dialog.Filters.Add(new CommonFileDialogFilter("Files", filtersExtendName));

            if (dialog.ShowDialog() != CommonFileDialogResult.Ok)
            {
                return;
            }

            _noSupportMediaTypeCont = 0;
            var extendsMediaFileList = new List<string>();
            foreach (string item in dialog.FileNames)
            {
                var fileExtend = Path.GetExtension(item);
                // Items with no extension are skipped without being counted as unsupported.
                if (!string.IsNullOrEmpty(fileExtend))
                {
                    if (!fileExtensions.ContainsIgnoreCase(fileExtend))
                    {
                        _noSupportMediaTypeCont++;
                        continue;
                    }
                    if (File.Exists(item) || Directory.Exists(item))
                    {
                        extendsMediaFileList.Add(item);
                    }
                }
            }
            // This returns once the background import has been queued, so the warning below can
            // appear before the import finishes.
            ImportFiles(extendsMediaFileList.ToArray());

            if (_noSupportMediaTypeCont > 0)
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ResultBox.Instance.ShowResult(
                        ResourceDictionaryManager.GetResource("Program_MediaNoSupport"),
                        ResultType.Warning,
                        second: 3
                    );
                });
        }
        #endregion
        
        protected virtual string GetSelectDialogTitle()
        {
            return ResourceDictionaryManager.GetResource("PleaseSelectFiles", "Please select files");
        }
    }
}
