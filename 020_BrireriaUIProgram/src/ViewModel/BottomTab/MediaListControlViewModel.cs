/*
 * Keeps a master list of picture, video and GIF records read from MediaStoreManager and mirrors it
 * as checkable DragWidgetItem wrappers in MediaItems. It also exposes a filtered, custom-sorted
 * ICollectionView over those wrappers. OnRefreshList reloads the records, replaces the master
 * list, rebuilds the wrappers through a debounced step and rebuilds the resolution menu. Imports
 * enter through LoadFileInfoAsync, and LoadMediaStoreInfoAsync and UpdateMediaStoreInfo fill in
 * size, duration and thumbnail later. Search text, type flags and checked resolution headers feed
 * one filter predicate, and property-change handling reapplies filtering or sorting. Deletions
 * remove from the store before the list.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Base.MessageCenter;
using Config;
using Microsoft.Practices.Composite;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models.Enum;
using Brireria.Base.Uitls;
using Brireria.Core.Program.ProgramCheck.Models;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Program.DataAccess;
using Brireria.UI.Program.Models;
using System.Threading;

namespace Brireria.UI.Program.ViewModel.BottomTab
{
    public class MediaListControlViewModel : AbsTabWidgetListControlViewModel
    {
        /// <summary>
        /// Master record list, touched only through the helpers below under _mediaStoreListLock.
        /// Readers get a copy from GetMediaStoreList, so they can enumerate it without holding the
        /// lock.
        /// </summary>
        private List<WidgetMediaStore> _mediaStoreList = new List<WidgetMediaStore>();
        /// <summary>
        /// Cached filter inputs rebuilt by UpdateSelectResolutionsFilter: the checked header texts
        /// without the "all" entry, and whether the "all" entry itself is checked. FilterMediaItem
        /// reads these instead of MenuItemHeaders, so they must be refreshed before each
        /// MediaView.Refresh.
        /// </summary>
        private List<string> _selectedResolutions = new List<string>();
        private bool _hasCheckedAll = true;
        private ICollectionView _mediaView;
        /// <summary>
        /// Guards _mediaStoreList, which is written from dispatcher callbacks and the refresh
        /// result, and read by the delete and load code.
        /// </summary>
        private readonly ReaderWriterLockSlim _mediaStoreListLock = new ReaderWriterLockSlim();
        private Visibility _noDataVisibility;
        private Visibility _noFilterDataVisibility;

        #region 列表操作

        /// <summary>
        /// Adds a batch under the write lock. How duplicates are treated is left to TryAddAll, so
        /// LoadFileInfoAsync filters the batch by GuidStr before calling this.
        /// </summary>
        private void AddAllMediaToList(List<WidgetMediaStore> list)
        {
            NLogHelper.LogInfo(LogModuleType.Rename, "DragHelper_DragDrop AddAllMediaToList调用");
            _mediaStoreListLock.EnterWriteLock();
            try
            {
                NLogHelper.LogInfo(LogModuleType.Rename, "DragHelper_DragDrop AddAllMediaToList _mediaStoreListLock调用");
                _mediaStoreList.TryAddAll(list, null);
            }
            finally
            {
                _mediaStoreListLock.ExitWriteLock();

            }
        }
        private void AddMediaToList(WidgetMediaStore widgetMediaStore)
        {
            _mediaStoreListLock.EnterWriteLock();
            try
            {
                _mediaStoreList.Add(widgetMediaStore);
            }
            finally
            {
                _mediaStoreListLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// In the shown code this is called only after the store has accepted the deletion of the
        /// same record.
        /// </summary>
        private void RemoveMediaFromList(WidgetMediaStore widgetMediaStore)
        {
            _mediaStoreListLock.EnterWriteLock();
            try
            {
                _mediaStoreList.Remove(widgetMediaStore);
            }
            finally
            {
                _mediaStoreListLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Returns a new list copied under the read lock. Later changes to the master list do not
        /// appear in a copy already returned, so code that needs a current count calls this again.
        /// </summary>
        private List<WidgetMediaStore> GetMediaStoreList()
        {
            _mediaStoreListLock.EnterReadLock();
            try
            {
                return _mediaStoreList.ToList();
            }
            finally
            {
                _mediaStoreListLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Replaces the whole master list in one write-locked step, so readers never see it half
        /// cleared.
        /// </summary>
        private void UpdateMediaStoreList(List<WidgetMediaStore> mediaStoreList)
        {
            _mediaStoreListLock.EnterWriteLock();
            try
            {
                _mediaStoreList.Clear();
                _mediaStoreList.AddRange(mediaStoreList);
            }
            finally
            {
                _mediaStoreListLock.ExitWriteLock();
            }
        }

        #endregion

        #region 可绑定属性

        /// <summary>
        /// Wrapper collection bound to the list. UpdateWidgetList replaces it as a whole; only
        /// deletions edit it item by item.
        /// </summary>
        private ObservableCollection<DragWidgetItem<WidgetMediaStore>> _mediaItems = new ObservableCollection<DragWidgetItem<WidgetMediaStore>>();
        public ObservableCollection<DragWidgetItem<WidgetMediaStore>> MediaItems
        {
            get => _mediaItems;
            // A new collection needs a new view, because the default view belongs to the old
            // collection. InitializeMediaView attaches the filter to the new collection's view.
            set
            {
                _mediaItems = value;
                RaisePropertyChanged("MediaItems");
                // 初始化媒体视图用作过滤和排序
                InitializeMediaView();
            }
        }


        /// <summary>
        /// Set only by InitializeMediaView. Several methods skip their work while it is null.
        /// </summary>
        public ICollectionView MediaView
        {
            get => _mediaView;
            private set
            {
                _mediaView = value;
                RaisePropertyChanged("MediaView");
            }
        }

        public Visibility NoDataVisibility
        {
            get => _noDataVisibility;
            set => SetProperty(ref _noDataVisibility, value);
        }

        public Visibility NoFilterDataVisibility
        {
            get => _noFilterDataVisibility;
            set => SetProperty(ref _noFilterDataVisibility, value);
        }

        /// <summary>
        /// GuidStr values of the last import batch. UpdateWidgetList pre-checks the wrappers whose
        /// record matches, then clears this list and asks the view to scroll to them.
        /// </summary>
        private List<string> _mediaStoreGuidStrList = new List<string>();

        #endregion

        /// <summary>
        /// Hooks property changes for the filter and sort reactions, the check-result message and
        /// language changes. Removing LanguageChanged before adding it keeps this instance from
        /// being on the static event twice.
        /// </summary>
        public MediaListControlViewModel()
        {
            PropertyChanged += OnPropertyChanged;
            // 订阅检查消息
            MessageCenter.Instance.Subscribe("PublishCheckMessage", OnPublishCheckMessage);
            CommonAppConfig.AppLanguageChanged -= LanguageChanged;
            CommonAppConfig.AppLanguageChanged += LanguageChanged;
            InitializeMediaView();
        }

        #region 删除

        private ICommand _deleteItemCommand;
        private ICommand _deleteAllItemCommand;

        public ICommand DeleteItemCommand => _deleteItemCommand ??= new DelegateCommand<object>(OnDeleteItemCommand);

        public ICommand DeleteAllItemCommand => _deleteAllItemCommand ??= new DelegateCommand<object>(OnDeleteAllItemCommand);

        /// <summary>
        /// Deletes every checked row. The clicked row is marked checked first, so clicking an
        /// unchecked row still deletes it together with whatever was already checked. The ToList
        /// snapshot lets MediaItems shrink during the loop.
        /// </summary>
        private void OnDeleteItemCommand(object obj)
        {
            if (obj is DragWidgetItem<WidgetMediaStore> widgetPlaylistModel)
            {
                if (widgetPlaylistModel.ItemData != null)
                {
                    widgetPlaylistModel.IsChecked = true;
                    foreach (DragWidgetItem<WidgetMediaStore> dragItem in MediaItems.Where(x => x.IsChecked).ToList())
                    {
                        if (dragItem?.ItemData != null)
                        {
                            // A resolution header is dropped when the record being deleted is the
                            // last one with that resolution. The count is taken before this record
                            // leaves the master list. For two checked 1920*1080 records, the first
                            // sees a count of 2 and keeps the header; the second sees 1 and
                            // removes it.
                            if (GetMediaStoreList().Count(item => item.Resolution == dragItem.ItemData.Resolution) == 1)
                            {
                                for (var i = MenuItemHeaders.Count - 1; i >= 0; i--)
                                {
                                    if (MenuItemHeaders[i].Content == dragItem.ItemData.Resolution)
                                    {
                                        MenuItemHeaders.Remove(MenuItemHeaders[i]);
                                    }
                                }
                            }
                            // 数据库执行删除操作
                            if (MediaStoreManager.GetInstance().RemoveMediaStore(dragItem.ItemData))
                            {
                                // 删除成功才去除掉列表展示
                                RemoveMediaFromList(dragItem.ItemData);
                                MediaItems.Remove(dragItem);
                            }
                        }
                    }
                }
            }
            // Reloads from the store afterwards so the rows, the master copy and the resolution
            // menu match what the store now holds, including rows whose removal was refused.
            OnRefreshList();
        }

        /// <summary>
        /// Deletes every row whose record has IsExist false, whatever its checked state or filter
        /// visibility, using the same header and store-first rules as OnDeleteItemCommand. The
        /// success message is shown after the loop however many removals the store accepted.
        /// </summary>
        private void OnDeleteAllItemCommand(object obj)
        {
            foreach (DragWidgetItem<WidgetMediaStore> dragItem in MediaItems.ToList().Where(x => x.ItemData.IsExist == false).ToList())
            {
                if (dragItem?.ItemData != null)
                {
                    if (GetMediaStoreList().Count(item => item.Resolution == dragItem.ItemData.Resolution) == 1)
                    {
                        for (var i = MenuItemHeaders.Count - 1; i >= 0; i--)
                        {
                            if (MenuItemHeaders[i].Content == dragItem.ItemData.Resolution)
                            {
                                MenuItemHeaders.Remove(MenuItemHeaders[i]);
                            }
                        }
                    }
                    if (MediaStoreManager.GetInstance().RemoveMediaStore(dragItem.ItemData))
                    {
                        RemoveMediaFromList(dragItem.ItemData);
                        MediaItems.Remove(dragItem);
                    }
                }
            }
            OnRefreshList();
            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Monitor_ClearMediaSuccess"), ResultType.Success);
        }

        // 快捷键删除过滤后列表
        public void DeleteKey()
        {
            // Same removal as OnDeleteItemCommand, but no row is marked first, so only rows
            // already checked are deleted. It walks MediaItems rather than MediaView, so checked
            // rows that the filter hides are deleted too.
            foreach (DragWidgetItem<WidgetMediaStore> dragItem in MediaItems.Where(x => x.IsChecked).ToList())
            {
                if (dragItem?.ItemData != null)
                {
                    if (GetMediaStoreList().Count(item => item.Resolution == dragItem.ItemData.Resolution) == 1)
                    {
                        for (var i = MenuItemHeaders.Count - 1; i >= 0; i--)
                        {
                            if (MenuItemHeaders[i].Content == dragItem.ItemData.Resolution)
                            {
                                MenuItemHeaders.Remove(MenuItemHeaders[i]);
                            }
                        }
                    }
                    // 数据库执行删除操作
                    if (MediaStoreManager.GetInstance().RemoveMediaStore(dragItem.ItemData))
                    {
                        RemoveMediaFromList(dragItem.ItemData);
                        MediaItems.Remove(dragItem);
                    }
                }
            }
            OnRefreshList();
        }

        #endregion

        #region 更改选中状态

        private ICommand _handleCheckCommand;

        public ICommand HandleCheckCommand => _handleCheckCommand ??= new DelegateCommand<DragWidgetItem<WidgetMediaStore>>(HandleCheckChanged);
        
        /// <summary>
        /// Anchor for Shift range selection: the last item that HandleCheckChanged left checked, or
        /// null when the last click unchecked its item.
        /// </summary>
        private DragWidgetItem<WidgetMediaStore> _lastCheckedItem = null;

        /// <summary>
        /// Reentrancy flag, raised while this view model itself writes IsChecked.
        /// HandleCheckChanged calls that arrive while it is set return at once instead of
        /// re-running the selection logic.
        /// </summary>
        private bool isRectSelecting = false;
        /// <summary>
        /// Applies a click to the selection. With Ctrl, the clicked item toggles and the others
        /// stay as they are. With Shift and a valid anchor, every item from the anchor to the
        /// clicked item inclusive becomes checked, and no other item is unchecked. Otherwise only
        /// the clicked item stays checked.
        /// </summary>
        private void HandleCheckChanged(DragWidgetItem<WidgetMediaStore> checkedItem)
        {
            if (isRectSelecting)
            {
                NLogHelper.LogDebug("框选选中逻辑或Set Checked触发的，不进行处理");
                return;
            }
            isRectSelecting = true;
            //由于MediaItems是动态集合，在遍历时修改会导致异常，因此使用ToList()进行快照
            var list = MediaItems.ToList();
            // 按住ctrl键进行多选
            if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl))
            {
                checkedItem.IsChecked = !checkedItem.IsChecked;
                NLogHelper.LogDebug("LeftCtrl 选中：" + checkedItem.ItemData?.FileName);
            }
            // 按住shift键进行区域选择
            else if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightShift))
            {
                // 如果没有上次选中项，或者上次选中项不在列表中，则默认为当前。根据名称也无法确定是不是同一个项
                if (_lastCheckedItem != null && list.IndexOf(_lastCheckedItem) >= 0 && list.IndexOf(checkedItem) >= 0)
                {
                    int minIndex;
                    int maxIndex;
                    // Orders the two indices so the loop always runs upward. Example: anchor at 5
                    // and click at 2 give minIndex 2 and maxIndex 5, which checks items 2, 3, 4
                    // and 5. The indices come from MediaItems, whose order CustomSort on the view
                    // does not change.
                    if (list.IndexOf(_lastCheckedItem) < list.IndexOf(checkedItem))
                    {
                        minIndex = list.IndexOf(_lastCheckedItem);
                        maxIndex = list.IndexOf(checkedItem);
                    }
                    else
                    {
                        minIndex = list.IndexOf(checkedItem);
                        maxIndex = list.IndexOf(_lastCheckedItem);
                    }

                    for (int i = minIndex; i < maxIndex + 1; i++)
                    {
                        list[i].IsChecked = true;
                    }
                }
                else
                {
                    // Shift without a usable anchor falls back to single selection.
                    foreach (var item in list)
                    {
                        if (item == checkedItem)
                        {
                            item.IsChecked = true;
                        }
                        else
                        {
                            item.IsChecked = false;
                        }
                    }
                }
            }
            // 不按住任何键（单选）
            else
            {
                foreach (var item in list)
                {
                    if (item == checkedItem)
                    {
                        item.IsChecked = true;
                    }
                    else
                    {
                        item.IsChecked = false;
                    }
                }
            }
            // The anchor only moves to an item that ended up checked. A Ctrl click that unchecks
            // an item clears the anchor, so the next Shift click acts like a plain click.
            if (checkedItem != null && checkedItem.IsChecked)
            {
                _lastCheckedItem = checkedItem;
                NLogHelper.LogDebug("选中：" + checkedItem.ItemData?.FileName);
            }
            else
            {
                _lastCheckedItem = null;
            }
            // Lowered only after all the IsChecked writes above, so any nested calls made during
            // them were ignored.
            isRectSelecting = false;
        }

        #endregion

        #region 取消全选

        private ICommand _handleUnCheckCommand;

        public ICommand HandleUnCheckCommand => _handleUnCheckCommand ??= new DelegateCommand<DragWidgetItem<WidgetMediaStore>>(HandleUnCheckChanged);

        /// <summary>
        /// Unchecks one item directly. It touches neither _lastCheckedItem nor isRectSelecting.
        /// </summary>
        private void HandleUnCheckChanged(DragWidgetItem<WidgetMediaStore> obj)
        {
            obj.IsChecked = false;
        }

        #endregion

        #region 媒体视图和过滤

        // 防抖处理
        private ActionDebouncer<string> _textFilterDebouncer = new ActionDebouncer<string>(TimeSpan.FromMilliseconds(300));

        // 初始化媒体视图
        private void InitializeMediaView()
        {
            // Nothing is bound while the collection is null. The resolution cache is rebuilt first
            // so the new filter sees the current headers; then the collection's default view gets
            // FilterMediaItem and is refreshed.
            if (_mediaItems != null)
            {
                UpdateSelectResolutionsFilter();
                MediaView = CollectionViewSource.GetDefaultView(_mediaItems);
                MediaView.Filter = FilterMediaItem;
                MediaView.Refresh();
            }
        }

        // 更具选中的分辨率项更新筛选条件
        private void UpdateSelectResolutionsFilter()
        {
            
            // Example: All unchecked, 1920*1080 checked and 1280*720 unchecked give
            // _selectedResolutions ["1920*1080"] and _hasCheckedAll false. With All checked,
            // _hasCheckedAll is true and the list holds only real resolutions. A null
            // MenuItemHeaders yields an empty list.
            _selectedResolutions = MenuItemHeaders?.Where(item => item.IsChecked).Select(item => item.Content).ToList() ?? new List<string>();
            _hasCheckedAll = _selectedResolutions.Contains(_allSearchText);
            _selectedResolutions.Remove(_allSearchText);
        }

        // 按名称、类型和分辨率过滤媒体项
        private bool FilterMediaItem(object item)
        {
            // Keeps a row only when three tests pass. The file name must contain SearchText
            // ignoring case (skipped when the text is blank), the type must match and the
            // resolution must match. Rows without a record are hidden.
            if (item is not DragWidgetItem<WidgetMediaStore> dragItem || dragItem.ItemData == null)
            {
                return false;
            }

            var media = dragItem.ItemData;
            if (!string.IsNullOrWhiteSpace(SearchText) && !media.FileName.Contains(SearchText, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (!IsMediaTypeMatched(media))
            {
                return false;
            }

            if (!IsResolutionMatched(media, _selectedResolutions))
            {
                return false;
            }

            return true;
        }

        // 未选择任何类型时全部匹配
        private bool IsMediaTypeMatched(WidgetMediaStore media)
        {
            // Type flags are OR-ed, so checking Picture and GIF shows both kinds. With no flag
            // checked, every type passes.
            if (!MediumSearchPictureChecked && !MediumSearchVideoChecked && !MediumSearchGifChecked)
            {
                return true;
            }

            if (MediumSearchPictureChecked && media.FileExtendType == MediaStoreType.PICTURE)
            {
                return true;
            }

            if (MediumSearchVideoChecked && media.FileExtendType == MediaStoreType.VIDEO)
            {
                return true;
            }

            if (MediumSearchGifChecked && media.FileExtendType == MediaStoreType.GIF)
            {
                return true;
            }

            return false;
        }

        private bool IsResolutionMatched(WidgetMediaStore media, List<string> selectedResolutions)
        {
            // Everything passes when All is checked, or when no resolution is checked and
            // IsClickRes is false. Once IsClickRes is true, an empty selection hides every row.
            // Otherwise the record's "W*H" text must be among the checked headers.
            if (_hasCheckedAll || (selectedResolutions.Count == 0 && !IsClickRes))
            {
                return true;
            }

            return selectedResolutions.Contains(media.Resolution);
        }

        /// <summary>
        /// Localized text of the "all" header. It serves as the marker that tells that entry apart
        /// from real resolutions, and LanguageChanged replaces it.
        /// </summary>
        private string _allSearchText = ResourceDictionaryManager.GetResource("Search_All");

        /// <summary>
        /// Resolution menu: the "all" entry first, then one entry per distinct resolution.
        /// UpdateFilterResolutionList rebuilds it, and the delete paths prune it.
        /// </summary>
        private ObservableCollection<ResolutionItem> _menuItemHeaders = new ObservableCollection<ResolutionItem>();

        public ObservableCollection<ResolutionItem> MenuItemHeaders
        {
            get => _menuItemHeaders;
            set => SetProperty(ref _menuItemHeaders, value);
        }

        // 筛选条件
        private bool _mediumSearchAllChecked = true;
        public int MediumSearchIndex { get; set; }

        // 全部
        public bool MediumSearchAllChecked
        {
            get => _mediumSearchAllChecked;
            set => SetProperty(ref _mediumSearchAllChecked, value);
        }

        // 图片文件
        private bool _mediumSearchPictureChecked;

        public bool MediumSearchPictureChecked
        {
            get => _mediumSearchPictureChecked;
            set => SetProperty(ref _mediumSearchPictureChecked, value);
        }

        // 视频文件
        private bool _mediumSearchVideoChecked;
        public bool MediumSearchVideoChecked
        {
            get => _mediumSearchVideoChecked;
            set => SetProperty(ref _mediumSearchVideoChecked, value);
        }
        private bool mediumSearchGifChecked;
        /// <summary>
        /// Raises PropertyChanged on every assignment, and OnPropertyChanged turns that into an
        /// immediate refilter.
        /// </summary>
        public bool MediumSearchGifChecked
        {
            get => mediumSearchGifChecked;
            set
            {
                mediumSearchGifChecked = value;
                RaisePropertyChanged(nameof(MediumSearchGifChecked));
            }
        }

        private bool mediumSortTimeChecked = true;

        /// <summary>
        /// OnPropertyChanged reapplies sorting whenever a sort flag changes. ApplySorting reads
        /// only the size and ascending flags; the time and descending flags are read only when
        /// computing MediumSortBtnChecked.
        /// </summary>
        public bool MediumSortTimeChecked
        {
            get => mediumSortTimeChecked;
            set
            {
                mediumSortTimeChecked = value;
                RaisePropertyChanged(nameof(MediumSortTimeChecked));
            }
        }

        private bool mediumSortSizeChecked = false;

        public bool MediumSortSizeChecked
        {
            get => mediumSortSizeChecked;
            set
            {
                mediumSortSizeChecked = value;
                RaisePropertyChanged(nameof(MediumSortSizeChecked));
            }
        }

        private bool mediumSortAscChecked = true;
        public bool MediumSortAscChecked
        {
            get => mediumSortAscChecked;
            set
            {
                mediumSortAscChecked = value;
                RaisePropertyChanged(nameof(MediumSortAscChecked));
            }
        }

        private bool mediumSortDescChecked = false;
        public bool MediumSortDescChecked
        {
            get => mediumSortDescChecked;
            set
            {
                mediumSortDescChecked = value;
                RaisePropertyChanged(nameof(MediumSortDescChecked));
            }
        }

        private bool _mediumSortBtnChecked;
        /// <summary>
        /// Highlight of the sort button, set in OnPropertyChanged to true while descending order or
        /// size sorting is chosen.
        /// </summary>
        public bool MediumSortBtnChecked
        {
            get => _mediumSortBtnChecked;
            set => SetProperty(ref _mediumSortBtnChecked, value);
        }

        private bool _mediumTypeBtnChecked;
        /// <summary>
        /// Highlight of the type button, true while any type flag is on. InitFilter clears it.
        /// </summary>
        public bool MediumTypeBtnChecked
        {
            get => _mediumTypeBtnChecked;
            set => SetProperty(ref _mediumTypeBtnChecked, value);
        }
        private bool _mediumResolutionBtnChecked;
        /// <summary>
        /// Highlight of the resolution button. It turns on after a header click leaves All
        /// unchecked and is reset to false whenever the header list is rebuilt.
        /// </summary>
        public bool MediumResolutionBtnChecked
        {
            get => _mediumResolutionBtnChecked;
            set => SetProperty(ref _mediumResolutionBtnChecked, value);
        }

        private string _searchText;
        /// <summary>
        /// Each assignment raises PropertyChanged, which OnPropertyChanged passes to the 300 ms
        /// debouncer instead of refiltering on the spot.
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                RaisePropertyChanged(nameof(SearchText));

            }
        }
        private ICommand _mediumResolutionsCommand;
        public ICommand MediumResolutionsCommand => _mediumResolutionsCommand ??= new DelegateCommand<object>(OnMediumResolutionsChanged);
        // 用于标记是否是点击的筛选按钮
        public bool IsClickRes { get; set; } = false;
        /// <summary>
        /// Handles a click on a resolution checkbox passed as the command argument. Clicking All
        /// copies its state to every other header. Clicking another header sets All to checked only
        /// when every other header is checked, so unchecking one of three resolutions unchecks All.
        /// The view is then refiltered.
        /// </summary>
        private void OnMediumResolutionsChanged(object obj)
        {
            if (obj is System.Windows.Controls.CheckBox checkBox)
            {
                if (checkBox.Content.ToString() == _allSearchText)
                {
                    foreach (var item in MenuItemHeaders.Where(h => h.Content != _allSearchText))
                    {
                        item.IsChecked = checkBox?.IsChecked ?? false;
                    }
                }
                else
                {
                    ResolutionItem allSearchItem = MenuItemHeaders.FirstOrDefault(h => h.Content == _allSearchText);
                    if (allSearchItem != null)
                    {
                        allSearchItem.IsChecked = !MenuItemHeaders.Where(h => h.Content != _allSearchText).Any(x => !x.IsChecked);
                    }
                }

                if (MediaView != null)
                {
                    FilterAndUpdateMediaList();
                }
                else
                {
                    //排序整个导入媒体集合
                    SortAndRefresh();
                    
                }
            }
            // 更新按钮状态
            var allResItem = MenuItemHeaders.FirstOrDefault(h => h.Content == _allSearchText);
            // The button lights up only when an All entry exists and is unchecked. With no All
            // entry, the null falls back to true and the button stays off.
            MediumResolutionBtnChecked = !(allResItem?.IsChecked ?? true);
        }

        /// <summary>
        /// Debouncer with a two-second interval for list rebuilds. The tuple carries the records
        /// and whether a filter was active when the rebuild was requested.
        /// </summary>
        private readonly ActionDebouncer<(List<WidgetMediaStore> widgetMediaStores, bool isFilter)> _updateWidgetListDebouncer = new ActionDebouncer<(List<WidgetMediaStore> widgetMediaStores, bool isFilter)>(TimeSpan.FromSeconds(2));
        /// <summary>
        /// Rebuilds MediaItems from the given records through the debouncer. Each record gets a
        /// fresh wrapper, pre-checked when its GuidStr was in the last import batch. Assigning
        /// MediaItems rebinds MediaView, and then sorting and the empty-state flags are updated.
        /// resultAction is called at the end of the delegate.
        /// </summary>
        private void UpdateWidgetList(List<WidgetMediaStore> mediaList, bool isFilter)
        {
            _updateWidgetListDebouncer.Debounce((param, resultAction) =>
            {
                MediaItems = new ObservableCollection<DragWidgetItem<WidgetMediaStore>>(
                    param.widgetMediaStores.ConvertAll(new Converter<WidgetMediaStore, DragWidgetItem<WidgetMediaStore>>(widgetMediaStore =>
                        new DragWidgetItem<WidgetMediaStore>(WidgetTabType.Media, widgetMediaStore) { IsChecked = _mediaStoreGuidStrList.Contains(widgetMediaStore.GuidStr) })));

                // Imported GUIDs are used for a single rebuild only. Clearing them keeps later
                // refreshes from re-checking those rows, and the scroll callback runs only when
                // there was something to scroll to.
                if (_mediaStoreGuidStrList.Count > 0)
                {
                    _mediaStoreGuidStrList.Clear();
                    OnScrollToSelectedItem?.Invoke();
                }

                if (MediaView != null)
                {
                    SortAndRefresh();
                }
                else
                {
                    // Without a view, the empty-state flags come from the record count. Zero
                    // records with a filter active shows the filter-empty hint; zero records
                    // without a filter shows the no-data hint.
                    NoFilterDataVisibility = (param.widgetMediaStores.Count == 0 && param.isFilter) ? Visibility.Visible : Visibility.Collapsed;
                    NoDataVisibility = (param.widgetMediaStores.Count == 0 && !param.isFilter) ? Visibility.Visible : Visibility.Collapsed;
                }

                resultAction();
            }, new(mediaList, isFilter), false);
        }

        /// <summary>
        /// Applies sort and filter, then recomputes the empty-state flags from the refreshed view.
        /// Does nothing without a view.
        /// </summary>
        private void SortAndRefresh()
        {
            if (MediaView == null) return;
            ApplySorting();

            // 更新显示状态
            UpdateNoDataVisibility();
        }

        /// <summary>
        /// 滚动到选中媒体
        /// </summary>
        public Action OnScrollToSelectedItem { get; set; }

        // 应用排序
        private void ApplySorting()
        {
            // Replaces any sort descriptions with a custom comparer built from the size and
            // ascending flags. CustomSort exists only on ListCollectionView, so other view types
            // get no sort. The resolution cache is refreshed before Refresh because Refresh also
            // re-runs FilterMediaItem.
            if (MediaView == null) return;
            MediaView.SortDescriptions.Clear();

            var isSortBySize = MediumSortSizeChecked;
            var isSortAsc = MediumSortAscChecked;

            // 多项排序
            if (MediaView is ListCollectionView lcv)
            {
                lcv.CustomSort = new MediaItemComparer(isSortBySize, isSortAsc);
            }

            UpdateSelectResolutionsFilter();
            MediaView.Refresh();
        }

        // 筛选并更新媒体列表（包括更新筛选条件）
        private void FilterAndUpdateMediaList()
        {
            // Order matters: cache first, then the view, then the flags, because
            // UpdateNoDataVisibility reads the view's filtered contents.
            if (MediaView != null)
            {
                UpdateSelectResolutionsFilter();
                MediaView.Refresh();
                UpdateNoDataVisibility();
            }
        }

        // 检查是否有筛选条件激活
        private bool IsFilterActive()
        {
            // 检查搜索文本
            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                return true;
            }

            // 检查媒体类型筛选
            if (MediumSearchPictureChecked || MediumSearchVideoChecked || MediumSearchGifChecked)
            {
                return true;
            }

            // 检查分辨率筛选
            var selectedResolutions = MenuItemHeaders?.Where(item => item.IsChecked && item.Content != _allSearchText).ToList() ?? new List<ResolutionItem>();
            if (selectedResolutions.Count > 0)
            {
                return true;
            }

            // 点击了分辨率筛选按钮但是没有选择任何项目也属于筛选操作
            if (IsClickRes && selectedResolutions.Count == 0)
            {
                return true;
            }

            return false;
        }

        // 管理文件列表为空的属性应显示的提示
        private void UpdateNoDataVisibility()
        {
            // 否则要检查原始数据是否为空
            bool isOriginalDataEmpty = !(_mediaItems?.Count > 0);
            // 原始数据不为空并且筛选后为空用来展示筛选后为空
            bool isVideosEmpty = !(MediaView?.Cast<object>().Any() == true);

            // Example: five source rows, all hidden by the filter, give NoDataVisibility Collapsed
            // and NoFilterDataVisibility Visible. Zero source rows show only the no-data hint. A
            // null view counts as empty.
            NoDataVisibility = isOriginalDataEmpty ? Visibility.Visible : Visibility.Collapsed;
            NoFilterDataVisibility = !isOriginalDataEmpty && isVideosEmpty ? Visibility.Visible : Visibility.Collapsed;
        }

        // 语言切换
        private void LanguageChanged(object sender, LanguageType e)
        {
            // 需要替换的字符串优先使用从资源文件获取
            var oldAllSearchText = _allSearchText;
            // The old text is kept so the All header, which still holds the previous language's
            // text, can be renamed. Without the rename, every comparison with _allSearchText would
            // miss that header and treat it as a resolution.
            _allSearchText = ResourceDictionaryManager.GetResource("Search_All");
            foreach (var item in MenuItemHeaders.Where(h => h.Content == oldAllSearchText))
            {
                item.Content = _allSearchText;
            }
            OnRefreshList();
        }
        #endregion

        private void InitFilter()
        {
            // Detached while resetting so these assignments do not each start the debounced search
            // or a refilter. The caller's following list rebuild applies the reset state through
            // InitializeMediaView.
            PropertyChanged -= OnPropertyChanged;

            // 重置控件状态
            SearchText = string.Empty;
            MediumSearchAllChecked = true;
            MediumSearchPictureChecked = false;
            MediumSearchVideoChecked = false;
            MediumSearchGifChecked = false;
            MediumTypeBtnChecked = false;
            IsClickRes = false;
            foreach (var item in MenuItemHeaders)
            {
                // Every header, All included, is checked, so _hasCheckedAll makes resolution
                // filtering pass everything.
                item.IsChecked = true;
            }
            PropertyChanged += OnPropertyChanged;
        }

        // 资源释放方法
        ~MediaListControlViewModel()
        {
            // Undoes the constructor's subscriptions and disposes the lock when the object is
            // finalized.
            MessageCenter.Instance.Unsubscribe("PublishCheckMessage", OnPublishCheckMessage);
            // 释放ReaderWriterLockSlim资源
            _mediaStoreListLock?.Dispose();
            CommonAppConfig.AppLanguageChanged -= LanguageChanged;
        }

        #region 检查相关

        private void OnPublishCheckMessage(object sender, MessageEventArgs message)
        {
            // Only check results carried as ObservableCollection<PageErrorData> are handled. The
            // list reloads from the store when any page reports a MediaNotExist error.
            if (message.Data is not ObservableCollection<PageErrorData> publishMessages)
            {
                return;
            }
            // 删除了内容刷新
            if (publishMessages.Any(x => x.Errors.Any(y => y.PublishErrorType == PublishErrorType.MediaNotExist)))
            {
                OnRefreshList();
            }
        }

        #endregion

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // These lists are rebuilt on every notification. "SearchText" also appears in
            // mediaPropertyNames, but the switch takes the first matching case, so a search change
            // reaches only the debounced branch. The button properties set below raise names that
            // no case matches, so there is no recursion.
            List<string> mediaPropertyNames = ["SearchText", "MediumSearchPictureChecked", "MediumSearchVideoChecked", "MediumSearchGifChecked"];

            List<string> sortPropertyNames = ["MediumSortAscChecked", "MediumSortDescChecked", "MediumSortTimeChecked", "MediumSortSizeChecked"];
            switch (e.PropertyName)
            {
                case "SearchText":
                    // The debouncer is configured with 300 ms. Its action refilters on the UI
                    // dispatcher at Background priority and then calls resultAction.
                    _textFilterDebouncer.Debounce((param, resultAction) =>
                    {
                        TaskAsyncHelper.ToUiDispatcher(() =>
                        {
                            FilterAndUpdateMediaList();
                            resultAction?.Invoke();
                        }, true, DispatcherPriority.Background);
                    }, SearchText, true);
                    break;
                case var prop when mediaPropertyNames.Contains(prop):
                    // Type changes refilter immediately, with no debounce.
                    MediumTypeBtnChecked = MediumSearchPictureChecked || MediumSearchVideoChecked || MediumSearchGifChecked;
                    FilterAndUpdateMediaList();
                    break;
                case var sort when sortPropertyNames.Contains(sort):
                    // 更新排序按钮状态
                    MediumSortBtnChecked = MediumSortDescChecked || MediumSortSizeChecked;
                    ApplySorting();
                    break;
            }
        }

        /// <summary>
        /// Gives the base class its accepted extensions, each lower case with a leading dot.
        /// </summary>
        protected override List<string> GetCheckFileExtensions() =>
        [
            ".mp4",
            ".avi",
            ".rmvb",
            ".flv",
            ".mkv",
            ".wmv",
            ".mov",
            ".jpg",
            ".jpeg",
            ".png",
            ".ico",
            ".bmp",
            ".gif",
            ".webp",
            ".3gp",
            ".dat",
            ".asf",
            ".webm",
            ".ts",
            ".vob",
            ".mpg",
            ".m4v"
        ];

        /// <summary>
        /// Entry point for new records, and also used by LoadAllMedias for records whose metadata
        /// is not loaded. On import, the batch's GUIDs are remembered for pre-checking and the
        /// filters are reset so the new rows are visible.
        /// </summary>
        protected override void LoadFileInfoAsync(List<WidgetMediaStore> mediaStoreList, bool isImport = false)
        {
            NLogHelper.LogInfo(LogModuleType.Rename, "DragHelper_DragDrop LoadFileInfoAsync调用");
            if (isImport)
            {
                _mediaStoreGuidStrList = mediaStoreList.Select(x => x.GuidStr).ToList();
                // 打开时，默认选中最近导入的文件，清除筛选条件
                InitFilter();
            }

            // Drops records whose GuidStr is already in the master list. Duplicates inside
            // mediaStoreList itself both pass. GetMediaStoreList runs once per incoming record,
            // copying the master list under the read lock each time.
            var newImportList = mediaStoreList.Where(x => GetMediaStoreList().All(y => y?.GuidStr != x.GuidStr)).ToList();
            // New records start as not loaded; UpdateMediaStoreInfo marks them loaded once their
            // metadata arrives.
            newImportList.ForEach(x => x.IsLoadcompleted = false);
            // The master list is extended and the rebuild is queued on the UI dispatcher, while
            // the base call below starts loading only the new records.
            TaskAsyncHelper.ToUiDispatcher(() =>
            {
                // 导入的资源文件
                AddAllMediaToList(newImportList);
                UpdateWidgetList(GetMediaStoreList(), IsFilterActive());
            }, false, DispatcherPriority.Normal);

            // 处于同一个列表
            base.LoadFileInfoAsync(newImportList, isImport);
        }

        /// <summary>
        /// 媒体属性更新
        /// </summary>
        protected override WidgetMediaStore LoadMediaStoreInfoAsync(WidgetMediaStore mediaStore)
        {
            // Adds media details to the base result: pixel size, duration in milliseconds, a
            // thumbnail requested with 360 by 360, and the resolution text. A null base result
            // stops here.
            var widgetMediaStore = base.LoadMediaStoreInfoAsync(mediaStore);
            if (widgetMediaStore == null)
            {
                return null;
            }
            var (width, height) = ImageHelper.GetIntResolution(mediaStore.FilePath);

            widgetMediaStore.Width = width;
            widgetMediaStore.Height = height;
            var duration = FileHelper.GetFileDuration(mediaStore.FilePath);
            widgetMediaStore.DurationTimeNum = (long)duration.TotalMilliseconds;
            var thumbnailPath = ImageHelper.GetThumbnail(mediaStore.FilePath, duration, 360, 360);
            // Width and height joined by "*", so 1920 and 1080 give "1920*1080". This is the same
            // format GetAllResolutions writes and the headers compare against.
            var resolution = $"{width}*{height}";
            widgetMediaStore.Resolution = resolution;

            // Falls back to the bundled default picture when no thumbnail path came back or that
            // file does not exist.
            widgetMediaStore.ThumbnailPath = (string.IsNullOrEmpty(thumbnailPath) || !FileHelper.IsExistFile(thumbnailPath)) ? GetDefaultMediaType() : thumbnailPath;

            return widgetMediaStore;
        }

        private string GetDefaultMediaType()
        {
            return CommonFolderHelper.GetStartupPath("MediaDefaultPic.png", "Images");
        }

        /// <summary>
        /// Copies the loaded metadata onto the record held in the master list and marks it
        /// processed and loaded. In every case, including null input, the resolution menu is
        /// rebuilt from the master list so newly measured sizes appear as headers.
        /// </summary>
        protected override void UpdateMediaStoreInfo(WidgetMediaStore mediaStoreSource, WidgetMediaStore newInfo)
        {
            if (mediaStoreSource == null || newInfo == null)
            {
                UpdateFilterResolutionList(GetAllResolutions(GetMediaStoreList()));
                return;
            }
            mediaStoreSource.Width = newInfo.Width;
            mediaStoreSource.Height = newInfo.Height;
            mediaStoreSource.Resolution = newInfo.Resolution;
            mediaStoreSource.ThumbnailPath = newInfo.ThumbnailPath;
            mediaStoreSource.DurationTimeNum = newInfo.DurationTimeNum;
            mediaStoreSource.IsProcessed = true;
            mediaStoreSource.IsLoadcompleted = true;

            base.UpdateMediaStoreInfo(mediaStoreSource, newInfo);

            UpdateFilterResolutionList(GetAllResolutions(GetMediaStoreList()));
        }

        /// <summary>
        /// Reloads all picture, video and GIF records. The first delegate queries the store,
        /// collects resolutions, starts metadata loading and samples IsFilterActive. The second
        /// replaces the master list, then the wrappers and the resolution menu; the master list
        /// goes first so later delete counts see the new records.
        /// </summary>
        public override void OnRefreshList()
        {
            List<MediaStoreType> types = [MediaStoreType.PICTURE, MediaStoreType.VIDEO, MediaStoreType.GIF];
            TaskAsyncHelper.RunWithParam<(List<WidgetMediaStore>, List<ResolutionItem>, bool), List<MediaStoreType>>(types =>
            {
                List<ResolutionItem> resolutions = new();
                var list = LoadAllMedias(types, resolutions);
                // 要筛选的话这里不会true
                var isFilter = IsFilterActive();
                return (list, resolutions, isFilter);
            }, types, result =>
            {
                UpdateMediaStoreList(result.Item1);
                UpdateWidgetList(result.Item1, result.Item3);
                UpdateFilterResolutionList(result.Item2);
            });
        }

        #region 媒体资源列表加载相关

        private void UpdateFilterResolutionList(List<ResolutionItem> resolutionItems)
        {
            // Carries checked state across the rebuild. If nothing was checked or All was checked,
            // every new header, All included, is checked; otherwise only headers whose text was
            // checked before. Example: with only 1920*1080 checked and new sizes 1920*1080 and
            // 1280*720, All is off, 1920*1080 on and 1280*720 off.
            List<ResolutionItem> selectedList = MenuItemHeaders.Where(x => x.IsChecked).ToList();
            var isAllSelected = selectedList.Count == 0 || selectedList.FirstOrDefault(h => h.Content == _allSearchText) != null;

            MenuItemHeaders.Clear();
            MenuItemHeaders.Add(new ResolutionItem { Content = _allSearchText, IsChecked = true });
            //添加媒体中有的分辨率
            MenuItemHeaders.AddRange(resolutionItems);
            // 保持原有的选中状态，缺需要去除筛选条件按钮的高亮
            MenuItemHeaders.ToList().ForEach(item =>
            {
                item.IsChecked = isAllSelected || selectedList.Any(x => x.Content == item.Content);
            });
            // The button highlight is reset on every rebuild, even when a partial selection was
            // kept.
            MediumResolutionBtnChecked = false;
        }

        private List<WidgetMediaStore> LoadAllMedias(List<MediaStoreType> typeList, List<ResolutionItem> resolutionItems)
        {
            // Also fills the caller's resolutionItems with the distinct resolutions of the loaded
            // records.
            var widgetMediaStores = MediaStoreManager.GetInstance().GetAllWidgetMediaStores(typeList).ToList();
            var tmpResolutions = GetAllResolutions(widgetMediaStores);
            // 所有的组件
            resolutionItems.AddRange(tmpResolutions);

            // 需要查询宽高等属性
            var notLoadMediaStores = widgetMediaStores.Where(x => !x.IsLoadcompleted).ToList();
            // Records without completed metadata go through LoadFileInfoAsync as a non-import, so
            // they are not pre-checked and the filters stay. That method still skips any whose
            // GuidStr is already in the master list.
            if (notLoadMediaStores.Count > 0)
            {
                LoadFileInfoAsync(notLoadMediaStores);
            }

            return widgetMediaStores;
        }

        /// <summary>
        /// Builds distinct, unchecked resolution headers in first-seen order, skipping records with
        /// width 0, and rewrites each counted record's Resolution as it goes. Example: sizes
        /// 1920x1080, 1920x1080, 0x0 and 1280x720 give "1920*1080" and "1280*720".
        /// </summary>
        private static List<ResolutionItem> GetAllResolutions(List<WidgetMediaStore> mediaStoreList)
        {
            List<ResolutionItem> resolutions = [];
            // 所有的媒体文件分辨率保存下来
            foreach (var item in mediaStoreList)
            {
                if (item.Width != 0)
                {
                    item.Resolution = item.Width + "*" + item.Height;
                    if (resolutions.All(n => n.Content != item.Resolution))
                    {
                        resolutions.Add(new ResolutionItem { Content = item.Resolution, IsChecked = false });
                    }
                }
            }
            return resolutions;
        }

        #endregion

        #region 框选与当前选中状态

        /// <summary>
        /// Unchecks every row without raising isRectSelecting, and leaves _lastCheckedItem
        /// unchanged.
        /// </summary>
        public void InitFileItemChecked()
        {
            foreach (var item in MediaItems)
            {
                item.IsChecked = false;
            }
        }

        /// <summary>
        /// Checks the rows handed over by rectangle selection while the reentrancy flag is raised.
        /// Rows outside the set keep their current state.
        /// </summary>
        public void SetFileItemValue(List<AbsDragWidgetItem> selectedItems)
        {
            isRectSelecting = true;
            //根据名称也无法确定是不是同一个项
            foreach (var item in selectedItems)
            {
                if (item != null)
                {
                    item.IsChecked = true;
                }
            }
            isRectSelecting = false;
        }

        /// <summary>
        /// Checks every wrapper in MediaItems, including rows the filter hides, while the
        /// reentrancy flag is raised.
        /// </summary>
        public void SelectAll()
        {
            isRectSelecting = true;
            foreach (var item in MediaItems.ToList())
            {
                if (item != null)
                {
                    item.IsChecked = true;
                }
            }
            isRectSelecting = false;
        }

        #endregion
    }
}
