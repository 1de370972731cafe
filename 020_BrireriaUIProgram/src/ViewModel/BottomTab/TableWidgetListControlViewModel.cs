/*
 * Keeps the bottom-tab list of Excel table files in step with the media store and lets the user
 * import, create, rename and delete them. OnRefreshList is the single place the list is rebuilt:
 * it reads every EXCEL record from MediaStoreManager, applies FilterText, sorts by SortModel and
 * replaces WidgetItems. Filter edits, sort changes, office-analysis publish errors and each New,
 * Delete and Rename command call it again. Import goes through OnImportFile, which reuses an
 * existing store record or adds a new one. Newly loaded records are appended by LoadFileInfoAsync
 * on the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Config;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.Uitls;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models.Enum;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.ProgramCheck.Models;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Program.DataAccess;
using Brireria.UI.Program.Helper;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.View;
using Brireria.UI.Program.View.BottomTab;
using Directory = System.IO.Directory;
using File = System.IO.File;
using JsonConvert = Newtonsoft.Json.JsonConvert;
using MessageCenter = global::Base.MessageCenter.MessageCenter;
using MessageEventArgs = global::Base.MessageCenter.MessageEventArgs;

namespace Brireria.UI.Program.ViewModel.BottomTab
{
    public class TableWidgetListControlViewModel : AbsTabWidgetListControlViewModel
    {
        /// <summary>
        /// Both fields are set before OnRefreshList runs, because the refresh reads FilterText and
        /// SortModel.SortType and SortKey. Removing the handler before adding it keeps exactly one
        /// subscription on the sort model. The publish-check subscription is delivered at DataBind
        /// dispatcher priority.
        /// </summary>
        public TableWidgetListControlViewModel()
        {
            _filterText = "";
            _sortModel = new SortModel("Time", SortType.Asc);
            PropertyChanged += OnPropertyChanged;
            SortModel.PropertyChanged -= OnSortModel_PropertyChanged;
            SortModel.PropertyChanged += OnSortModel_PropertyChanged;
            OnRefreshList();
            MessageCenter.Instance.Subscribe("PublishCheckMessage", OnPublishCheckMessage, false, DispatcherPriority.DataBind);
        }

        private void OnPublishCheckMessage(object? sender, MessageEventArgs message)
        {
            // Messages whose Data is not a PageErrorData collection are ignored.
            if (message.Data is not ObservableCollection<PageErrorData> errors)
                return;
            // Only office analysis errors trigger a reload, since those can come from the
            // spreadsheet data listed here; any other error type leaves the list unchanged.
            bool hasError = errors.Any(c => c.Errors.Any(c => c.PublishErrorType == PublishErrorType.OfficeAnalysisFailed));
            if (hasError)
            {
                OnRefreshList();
            }
        }

        /// <summary>
        /// The message subscription is removed only when the finalizer runs.
        /// </summary>
        ~TableWidgetListControlViewModel()
        {
            MessageCenter.Instance.Unsubscribe("PublishCheckMessage", OnPublishCheckMessage);
        }

        /// <summary>
        /// Filter changes rebuild the list at once. When SortModel is replaced, the handler is
        /// hooked onto the new instance so its later changes also trigger a refresh.
        /// </summary>
        private void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FilterText) || e.PropertyName == "FilterType")
            {
                OnRefreshList();
            }
            else if (e.PropertyName == nameof(SortModel))
            {
                SortModel.PropertyChanged -= OnSortModel_PropertyChanged;
                SortModel.PropertyChanged += OnSortModel_PropertyChanged;
            }
        }

        private void OnSortModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            OnRefreshList();
        }

        /// <summary>
        /// Only .xls and .xlsx files are offered to the import check.
        /// </summary>
        protected override List<string> GetCheckFileExtensions()
        {
            return [.. new List<string>
            {
                ".xls", ".xlsx"
            }];
        }

        /// <summary>
        /// Returns null when the file does not exist. Otherwise it builds a TABLE/EXCEL store
        /// record for the file and asks the manager whether an equal record is already stored. If
        /// one is, it takes the new extension type, is updated and returned, so importing the same
        /// file twice creates no second record. If none is found, the new record is added and
        /// returned.
        /// </summary>
        protected override WidgetMediaStore OnImportFile(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return null;
            }

            WidgetMediaStore mediaStore = WidgetMediaStore.CreateByFile(filePath, true);
            mediaStore.FileExtendType = MediaStoreType.EXCEL;
            mediaStore.MediaType = MediaTypeEnum.TABLE;

            WidgetMediaStore mediaStoreResult = MediaStoreManager.GetInstance().QueryMediaStore(mediaStore);
            if (mediaStoreResult != null)
            {
                mediaStoreResult.FileExtendType = mediaStore.FileExtendType;
                MediaStoreManager.GetInstance().UpdateMediaStore(mediaStoreResult);
                return mediaStoreResult;
            }

            MediaStoreManager.GetInstance().AddMediaStore(mediaStore);
            return mediaStore;
        }

        /// <summary>
        /// Builds a fresh record carrying only the media type, path, the file's last-update time as
        /// ImportTime and the file's MD5. Nothing is written to the store here.
        /// </summary>
        protected override WidgetMediaStore LoadMediaStoreInfoAsync(WidgetMediaStore mediaStore)
        {
            return new WidgetMediaStore(mediaStore.MediaType, "")
            {
                FilePath = mediaStore.FilePath,
                ImportTime = FileHelper.GetFileLastUpdateTime(mediaStore.FilePath),
                Md5 = FileManager.GetMD5WithFilePath(mediaStore.FilePath)
            };
        }

        /// <summary>
        /// After the base class has run, the merge runs on the UI dispatcher and blocks until it
        /// finishes, because it is not async.
        /// </summary>
        protected override void LoadFileInfoAsync(List<WidgetMediaStore> mediaStoreList, bool isImport = false)
        {
            base.LoadFileInfoAsync(mediaStoreList, isImport);
            TaskAsyncHelper.ToUiDispatcher(action: () =>
            {
                var nowList = WidgetItems.ToList();
                // Records are matched by GuidStr. For example, if current items hold A and B and
                // the incoming list is B and C, only C is appended after A and B.
                var importList = mediaStoreList.Where(x => nowList.All(y => y.ItemData?.GuidStr != x.GuidStr)).ToList();
                var newList = new ObservableCollection<DragWidgetItem<WidgetMediaStore>>(nowList);
                newList.TryAddAll(importList
                    .ConvertAll(x => new DragWidgetItem<WidgetMediaStore>(WidgetTabType.Table, x)));
                // A new collection is assigned rather than the old one mutated, so the WidgetItems
                // setter raises its change notification.
                WidgetItems = newList;
            }, async: false, priority: DispatcherPriority.Normal);
        }

        public override void OnRefreshList()
        {
            List<MediaStoreType> mediaStoreTypes =
            [
                MediaStoreType.EXCEL
            ];

            // The store is queried for EXCEL records only, and FileExtendType is filtered for
            // EXCEL again below.
            List<WidgetMediaStore> mediaStoreList =
                MediaStoreManager.GetInstance()
                    .GetAllWidgetMediaStores(mediaStoreTypes)
                    .ToList();

            bool isFilter = false;
            if (!string.IsNullOrWhiteSpace(FilterText))
            {
                isFilter = true;
                // string.Contains is an ordinal, case-sensitive match, so the filter "table" does
                // not match "Table1.xlsx".
                mediaStoreList = mediaStoreList.Where(x => x.FileName.Contains(FilterText)).ToList();
            }

            mediaStoreList = mediaStoreList.Where(x => x.FileExtendType == MediaStoreType.EXCEL).ToList();
            // op flips the comparison for descending order. A SortKey of "Size" compares FileSize,
            // and any other key compares ImportTime. Example: sizes 10 and 20 under Desc give -1 *
            // 10.CompareTo(20) = 1, so the 20-byte file sorts first.
            mediaStoreList.Sort((a, b) =>
            {
                int op = SortModel.SortType == SortType.Asc ? 1 : -1;
                if ("Size" == SortModel.SortKey)
                    return op * a.FileSize.CompareTo(b.FileSize);
                return op * a.ImportTime.CompareTo(b.ImportTime);
            });
            WidgetItems = new ObservableCollection<DragWidgetItem<WidgetMediaStore>>(mediaStoreList.ConvertAll(widgetMediaStore => new DragWidgetItem<WidgetMediaStore>(WidgetTabType.Table, widgetMediaStore)));
            // The no-data hint is shown only when a filter is active and matched nothing. An empty
            // list with no filter keeps it collapsed.
            NoDataVisibility = mediaStoreList.Count == 0 && isFilter
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        private ObservableCollection<DragWidgetItem<WidgetMediaStore>> _widgetItems = new ObservableCollection<DragWidgetItem<WidgetMediaStore>>();

        public ObservableCollection<DragWidgetItem<WidgetMediaStore>> WidgetItems
        {
            get => _widgetItems;
            set
            {
                _widgetItems = value;
                RaisePropertyChanged(nameof(WidgetItems));
            }
        }

        private string _filterText;

        public string FilterText
        {
            get => _filterText;
            set =>SetProperty(ref _filterText, value);
        }

        private SortModel _sortModel;

        public SortModel SortModel
        {
            get => _sortModel;
            set => SetProperty(ref _sortModel, value);
        }

        private Visibility _noDataVisibility;

        public Visibility NoDataVisibility
        {
            get => _noDataVisibility;
            set => SetProperty(ref _noDataVisibility, value);
        }

        public ICommand FilterImportMediaCommand => new DelegateCommand<object>(OnSelectImportMediaCommand);

        private ContextMenu _contextItems;

        public ContextMenu ContextItems
        {
            get => _contextItems;
            set { SetProperty(ref _contextItems, value); }
        }

        #region delete

        public ICommand DeleteMediaCommand => new DelegateCommand<object>(OnDeleteItemCommand);


        /// <summary>
        /// Ignores anything that is not a table item carrying data.
        /// </summary>
        private void OnDeleteItemCommand(object obj)
        {
            DragWidgetItem<WidgetMediaStore> item = obj as DragWidgetItem<WidgetMediaStore>;
            if (item == null || item.ItemData == null)
            {
                return;
            }

            try
            {
                // The physical file is deleted only when its path contains the table media folder,
                // where CreateFile places new tables. Imported files elsewhere stay on disk and
                // only their record is removed.
                if (item.ItemData.FilePath.Contains(CommonFolderHelper.TableMediaFolderCreate))
                {
                    File.Delete(item.ItemData.FilePath);
                }

                // The item leaves the list only if the store confirms the removal. The refresh
                // that follows then rebuilds the list from the store.
                if (MediaStoreManager.GetInstance().RemoveMediaStore(item.ItemData))
                {
                    WidgetItems.Remove(item);
                    OnRefreshList();
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError(LogModuleType.UI, $"Delete MediaStore error{ex}", ex);
                // Errors are logged and then rethrown to the command caller.
                throw;
            }
        }

        #endregion

        #region new

        public ICommand NewMediaCommand => new DelegateCommand<object>(OnNewMediaCommand);

        /// <summary>
        /// Copies the template to a fresh name, registers it as a store record through
        /// OnImportFile, then rebuilds the list so the new table appears.
        /// </summary>
        private void OnNewMediaCommand(object obj)
        {
            var filePath = CreateFile();
            OnImportFile(filePath);
            OnRefreshList();
        }

        /// <summary>
        /// Create a new table file from the template
        /// </summary>
        /// <returns>filePath</returns>
        private string CreateFile()
        {
            string templatePath = Path.Combine(CommonFolderHelper.GetStartupPath("Template.xlsx", "Config"));
            string sourcePath =  Path.Combine(CommonFolderHelper.TableMediaFolderCreate, templatePath);
            // The first candidate name is based on the number of files in the folder, and the loop
            // steps past names already taken. Example: with Table1.xlsx and Table3.xlsx present,
            // count is 2, Table3.xlsx exists, so Table4.xlsx is used.
            int count = Directory.GetFiles(CommonFolderHelper.TableMediaFolderCreate).Count();
            string fileName = $"Table{count + 1}.xlsx";
            string filePath = Path.Combine(CommonFolderHelper.TableMediaFolderCreate, fileName);
            while (File.Exists(filePath))
            {
                count++;
                fileName = $"Table{count + 1}.xlsx";
                filePath = Path.Combine(CommonFolderHelper.TableMediaFolderCreate, fileName);
            }
            // The last argument allows File.Copy to overwrite an existing target.
            File.Copy(sourcePath, filePath, true);
            return filePath;

        }

        #endregion

        #region edit

        public ICommand EditMediaCommand => new DelegateCommand<object>(OnEditMediaCommand);

        private void OnEditMediaCommand(object obj)
        {
            DragWidgetItem<WidgetMediaStore> item = obj as DragWidgetItem<WidgetMediaStore>;
            if (item == null)
                return;
            WidgetMediaStore mediaStore = item.ItemData;
        }

        #endregion

        #region rename

        public ICommand RenameMediaCommand => new DelegateCommand<object>(OnRenameMediaCommand);

        private void OnRenameMediaCommand(object obj)
        {
            if (!(obj is DragWidgetItem<WidgetMediaStore> item) || item.ItemData == null)
                return;

            // The confirm callback runs the whole rename. The window is shown non-modally, so this
            // method returns before the user confirms.
            RenameTableView renameView = new RenameTableView(item.ItemData);
            ((RenameTableViewModel)renameView.DataContext).ConfirmCallback = (newName) =>
            {
                // The window is closed before validation, so an empty or duplicate name only shows
                // a warning and the user must start the rename again.
                renameView.Close();
                try
                {
                    // 构造原路径和新路径
                    var oldPath = item.ItemData.FilePath; // 完整路径
                    var directory = Path.GetDirectoryName(oldPath);
                    var extension = Path.GetExtension(oldPath);

                    if (string.IsNullOrWhiteSpace(newName))
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_RenameFileEmpty"), ResultType.Warning, 3);
                        return;
                    }
                    
                    // The new name keeps the original directory and extension. The user supplies
                    // only the bare file name.
                    var newFilePath = Path.Combine(directory, newName + extension);

                    // 检查是否已存在同名文件
                    if (File.Exists(newFilePath))
                    {
                        ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_RenameFileExist"), ResultType.Warning, 3);
                        return;
                    }
                    
                    // 执行重命名
                    File.Move(oldPath, newFilePath);

                    // 需要更新相关数据
                    item.ItemData.FilePath = newFilePath;
                    // After the move, the record's name, MD5, write time and existence flag are
                    // read from the renamed file. The record is then saved and the list rebuilt.
                    item.ItemData.FileName = newName + extension;
                    item.ItemData.Md5 = FileManager.GetMD5WithFilePath(newFilePath);
                    item.ItemData.LastUpdateTime = File.GetLastWriteTime(newFilePath);
                    item.ItemData.IsExist = File.Exists(newFilePath);
                    MediaStoreManager.GetInstance().UpdateMediaStore(item.ItemData);
                    OnRefreshList();

                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Program_RenameFileSuccess"), ResultType.Success, 3);
                }
                catch (Exception ex)
                {
                    ResultBox.Instance.ShowResult("Program_RenameFileFailed: " + ex.Message, ResultType.Warning, 3);
                    NLogHelper.LogError(LogModuleType.UI, "RenameMediaCommand error:" + ex.Message);
                }
            };

            renameView.Show();
        }
        #endregion
    }
}
