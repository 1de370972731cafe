/*
 * Keeps a bottom-tab list of Word, PowerPoint and Excel files fetched from MediaStoreManager, with
 * filtering, sorting, multi-selection and deletion. OnRefreshList reloads the stores, and
 * UpdateWidgetList sorts them and wraps each one in a DragWidgetItem. Assigning DocumentItems
 * rebuilds DocumentView with FilterDocumentItem as its filter. Changes to FilterText and
 * FilterType refresh that view, and changes inside SortModel reapply its SortDescriptions. Every
 * delete path removes the store from MediaStoreManager and then reloads the whole list. The
 * isRectSelecting flag makes HandleCheckChanged ignore calls that arrive while a bulk or click
 * selection pass is still running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using Microsoft.Practices.Composite.Presentation.Commands;
using Base.MessageCenter;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models.Enum;
using Brireria.Core.Program.ProgramCheck.Models;
using Brireria.UI.Program.DataAccess;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.View.BottomTab;
using System.Windows.Input;

namespace Brireria.UI.Program.ViewModel.BottomTab;

public class DocumentWidgetListControlViewModel : AbsTabWidgetListControlViewModel
{
    // 文档项集合
    private ObservableCollection<DragWidgetItem<WidgetMediaStore>> _documentItems
        = new ObservableCollection<DragWidgetItem<WidgetMediaStore>>();
    /// <summary>
    /// Replacing the collection also replaces the view, and the new view gets only the filter and
    /// no sort descriptions, so the order shown is the order of the collection itself.
    /// </summary>
    public ObservableCollection<DragWidgetItem<WidgetMediaStore>> DocumentItems
    {
        get => _documentItems;
        set
        {
            _documentItems = value;
            RaisePropertyChanged(nameof(DocumentItems));
            InitializeDocumentView();
        }
    }

    // 文档项视图，支持排序和过滤
    private ICollectionView _documentView;
    public ICollectionView DocumentView
    {
        get => _documentView;
        private set
        {
            _documentView = value;
            RaisePropertyChanged(nameof(DocumentView));
        }
    }

    // 滚动到选中项回调
    public Action OnScrollToSelectedItem { get; set; }

    // 无数据可见性
    private Visibility _noDataVisibility;
    public Visibility NoDataVisibility
    {
        get => _noDataVisibility;
        set => SetProperty(ref _noDataVisibility, value);
    }

    private Visibility _noFilterDataVisibility;
    public Visibility NoFilterDataVisibility
    {
        get => _noFilterDataVisibility;
        set => SetProperty(ref _noFilterDataVisibility, value);
    }

    // 过滤文本
    private string _filterText;
    public string FilterText
    {
        get => _filterText;
        set => SetProperty(ref _filterText, value);
    }

    // 文件类型过滤
    private OfficeFilterType _filterType;
    public OfficeFilterType FilterType
    {
        get => _filterType;
        set => SetProperty(ref _filterType, value);
    }

    // 排序模型
    private SortModel _sortModel;
    public SortModel SortModel
    {
        get => _sortModel;
        set => SetProperty(ref _sortModel, value);
    }

    private bool isRectSelecting;

    // 删除命令
    private ICommand _deleteItemCommand;
    /// <summary>
    /// Each command is created on first read and then cached in its backing field.
    /// </summary>
    public ICommand DeleteItemCommand => _deleteItemCommand ??= new DelegateCommand<object>(OnDeleteItemCommand);

    // 删除OFFICE文件命令
    private ICommand _deleteOfficeItemCommand;
    public ICommand DeleteOfficeItemCommand => _deleteOfficeItemCommand ??= new DelegateCommand<object>(OnDeleteOfficeItemCommand);
    // 删除全部命令
    private ICommand _deleteAllItemCommand;
    public ICommand DeleteAllItemCommand => _deleteAllItemCommand ??= new DelegateCommand<object>(OnDeleteAllItemCommand);

    // 删除所有不存在的文件
    private void OnDeleteAllItemCommand(object obj)
    {
        // Selects only entries whose file no longer exists, and copies them to an array first so
        // that removing them from DocumentItems inside the loop is allowed.
        var list = DocumentItems.Where(x => x.ItemData != null && !x.ItemData.IsExist).ToArray();

        foreach (var item in list)
        {
            // An entry leaves the collection only if the store manager reports the removal
            // succeeded, although OnRefreshList rebuilds the whole list afterwards anyway.
            if (MediaStoreManager.GetInstance().RemoveMediaStore(item.ItemData))
            {
                DocumentItems.Remove(item);
            }
        }

        OnRefreshList();
    }

    // 删除单个文件
    private void OnDeleteItemCommand(object obj)
    {
        if (obj is DragWidgetItem<WidgetMediaStore> item && item.ItemData != null)
        {
            // The clicked item is checked first so that it is deleted along with every other
            // checked item; for example, with A and B checked, deleting C removes A, B and C.
            item.IsChecked = true;

            var list = DocumentItems.Where(x => x.IsChecked).ToList();
            foreach (var checkedItem in list)
            {
                if (checkedItem != null && checkedItem.ItemData != null && MediaStoreManager.GetInstance().RemoveMediaStore(checkedItem.ItemData))
                {
                    DocumentItems.Remove(checkedItem);
                }
            }
        }

        OnRefreshList();
    }

    // 删除office文件
    private void OnDeleteOfficeItemCommand(object obj)
    {
        // Unlike OnDeleteItemCommand, this removes only the passed item and ignores other checked
        // items.
        if (obj is DragWidgetItem<WidgetMediaStore> item && item.ItemData != null && MediaStoreManager.GetInstance().RemoveMediaStore(item.ItemData))
        {
            DocumentItems.Remove(item);
        }

        OnRefreshList();
    }

    // 处理删除事件
    public void DeleteKey()
    {
        // Same deletion as OnDeleteItemCommand, but it acts only on items that are already
        // checked.
        var list = DocumentItems.Where(x => x.IsChecked).ToList();
        foreach (var item in list)
        {
            if (item != null && item.ItemData != null && MediaStoreManager.GetInstance().RemoveMediaStore(item.ItemData))
            {
                DocumentItems.Remove(item);
            }
        }

        OnRefreshList();
    }

    // 处理选中命令
    private ICommand _handleCheckCommand;
    public ICommand HandleCheckCommand => _handleCheckCommand ??= new DelegateCommand<DragWidgetItem<WidgetMediaStore>>(HandleCheckChanged);

    private DragWidgetItem<WidgetMediaStore> _lastCheckedItem;

    // 处理选中状态的改变
    private void HandleCheckChanged(DragWidgetItem<WidgetMediaStore> checkedItem)
    {
        // Re-entrant calls are dropped while this pass, SetFileItemValue or SelectAll has the flag
        // set.
        if (isRectSelecting)
        {
            return;
        }

        isRectSelecting = true;

        var list = DocumentItems.ToList();

        // Ctrl toggles just the clicked item and leaves the other items as they are.
        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
        {
            checkedItem.IsChecked = !checkedItem.IsChecked;
        }
        else if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
        {
            // Shift checks an inclusive range between the anchor and the clicked item; for
            // example, an anchor at index 2 and a click at index 5 checks indexes 2 to 5 without
            // unchecking the others.
            if (_lastCheckedItem != null && list.IndexOf(_lastCheckedItem) >= 0
                && list.IndexOf(checkedItem) >= 0)
            {
                int startIndex, endIndex;
                if (list.IndexOf(_lastCheckedItem) < list.IndexOf(checkedItem))
                {
                    startIndex = list.IndexOf(_lastCheckedItem);
                    endIndex = list.IndexOf(checkedItem);
                }
                else
                {
                    startIndex = list.IndexOf(checkedItem);
                    endIndex = list.IndexOf(_lastCheckedItem);
                }

                for (int i = startIndex; i < endIndex + 1; i++)
                {
                    list[i].IsChecked = true;
                }
            }
            else
            {
                // With no usable anchor, Shift behaves like a plain click.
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
        else
        {
            // A plain click leaves only the clicked item checked.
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

        // The anchor for the next Shift click is kept only if the clicked item ended up checked; a
        // Ctrl click that unchecks it clears the anchor.
        if (checkedItem != null && checkedItem.IsChecked)
        {
            _lastCheckedItem = checkedItem;
        }
        else
        {
            _lastCheckedItem = null;
        }

        isRectSelecting = false;
    }
    // 处理取消选中命令
    private ICommand _handleUnCheckCommand;
    public ICommand HandleUnCheckCommand => _handleUnCheckCommand ??= new DelegateCommand<DragWidgetItem<WidgetMediaStore>>(HandleUnCheckChanged);


    /// <summary>
    /// Only clears the flag; the Shift anchor in _lastCheckedItem is left unchanged.
    /// </summary>
    private void HandleUnCheckChanged(DragWidgetItem<WidgetMediaStore> obj)
    {
        obj.IsChecked = false;
    }

    // 初始化文件项的选中状态
    public void InitFileItemChecked()
    {
        foreach (var x in DocumentItems)
        {
            x.IsChecked = false;
        }
    }

    // 设置文件项的选中值
    public void SetFileItemValue(List<AbsDragWidgetItem> selectedItems)
    {
        // Adds checks to the given items without clearing the others, and sets the flag so
        // HandleCheckChanged ignores these changes.
        isRectSelecting = true;
        foreach (var item in selectedItems)
        {
            if (item != null)
            {
                item.IsChecked = true;
            }
        }
        isRectSelecting = false;
    }

    public void SelectAll()
    {
        isRectSelecting = true;
        foreach (var item in DocumentItems.ToList())
        {
            if (item != null)
            {
                item.IsChecked = true;
            }
        }
        isRectSelecting = false;
    }

    public DocumentWidgetListControlViewModel()
    {
        // Backing fields are set directly, before OnPropertyChanged is attached, so these defaults
        // trigger no filtering; the default sort is Time ascending.
        _filterText = "";
        _filterType = OfficeFilterType.All;
        _sortModel = new SortModel("Time", SortType.Asc);

        PropertyChanged += OnPropertyChanged;
        // Detaching before attaching ensures the handler is registered on this SortModel only
        // once.
        SortModel.PropertyChanged -= OnSortModel_PropertyChanged;
        SortModel.PropertyChanged += OnSortModel_PropertyChanged;
        OnRefreshList();
        // Office analysis results from the publish check can arrive at any time and trigger a
        // reload; the handler runs at DataBind priority.
        MessageCenter.Instance.Subscribe("PublishCheckMessage", OnPublishCheckMessage, false, DispatcherPriority.DataBind);
    }

    private void InitializeDocumentView()
    {
        if (_documentItems != null)
        {
            // GetDefaultView returns the shared default view of this collection, so any binding to
            // the same collection sees this filter too.
            DocumentView = CollectionViewSource.GetDefaultView(_documentItems);
            DocumentView.Filter = FilterDocumentItem;
            DocumentView.Refresh();
        }
    }

    /// <summary>
    /// Items that are not DragWidgetItem&lt;WidgetMediaStore&gt; or have no ItemData are hidden;
    /// for example, with FilterText "rep" and FilterType Excel, "Report.xlsx" of type EXCEL passes
    /// and "Report.docx" does not.
    /// </summary>
    private bool FilterDocumentItem(object item)
    {
        if (item is DragWidgetItem<WidgetMediaStore> documentItem && documentItem.ItemData != null)
        {
            var widgetMediaStore = documentItem.ItemData;

            // 过滤逻辑：检查文本
            if (!string.IsNullOrWhiteSpace(FilterText) && !widgetMediaStore.FileName.Contains(FilterText, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // 文件类型过滤逻辑
            MediaStoreType? fileType = null;
            // OfficeFilterType.All and any value not listed leave fileType null, so type does not
            // restrict the result.
            switch (FilterType)
            {
                case OfficeFilterType.Word:
                    fileType = MediaStoreType.WORD;
                    break;
                case OfficeFilterType.Ppt:
                    fileType = MediaStoreType.PPT;
                    break;
                case OfficeFilterType.Excel:
                    fileType = MediaStoreType.EXCEL;
                    break;
            }

            if (fileType.HasValue && widgetMediaStore.FileExtendType != fileType.Value)
            {
                return false;
            }

            return true;
        }
        return false;
    }

    // 刷新视图
    private void ApplySorting()
    {
        if (DocumentView == null)
            return;

        // Clearing first stops sort descriptions from piling up across calls.
        DocumentView.SortDescriptions.Clear();

        var sortDirection = SortModel.SortType == SortType.Asc ? ListSortDirection.Ascending : ListSortDirection.Descending;

        // Any key other than "Size", including the default "Time", sorts by ImportTime, matching
        // the comparer in UpdateWidgetList.
        if ("Size" == SortModel.SortKey)
        {
            DocumentView.SortDescriptions.Add(new SortDescription("ItemData.FileSize", sortDirection));
        }
        else
        {
            DocumentView.SortDescriptions.Add(new SortDescription("ItemData.ImportTime", sortDirection));
        }

        DocumentView.Refresh();
    }

    /// <summary>
    /// The message subscription is removed only when the garbage collector finalizes this object.
    /// </summary>
    ~DocumentWidgetListControlViewModel()
    {
        MessageCenter.Instance.Unsubscribe("PublishCheckMessage", OnPublishCheckMessage);
    }

    #region Private OnChangeItemList...
    private void OnPublishCheckMessage(object? sender, MessageEventArgs message)
    {
        if (message.Data is not ObservableCollection<PageErrorData> pages)
        {
            return;
        }

        // Other payload types and other error kinds are ignored; a reload happens only when some
        // page reports OfficeAnalysisFailed.
        if (pages.Any(x => x.Errors.Any(y => y.PublishErrorType == PublishErrorType.OfficeAnalysisFailed)))
        {
            OnRefreshList();
        }
    }
    #endregion

    #region FilterAndUpdateDocumentList...
    private void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(FilterText) || e.PropertyName == nameof(FilterType))
        {
            FilterAndUpdateDocumentList();
        }
        else if (e.PropertyName == nameof(SortModel))
        {
            // A newly assigned SortModel gets the handler attached once, but assigning it does not
            // re-sort by itself.
            SortModel.PropertyChanged -= OnSortModel_PropertyChanged;
            SortModel.PropertyChanged += OnSortModel_PropertyChanged;
        }
    }

    // 处理排序模型属性变化
    private void OnSortModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        ApplySorting();
        UpdateNoDataVisibility();
    }

    private void FilterAndUpdateDocumentList()
    {
        if (DocumentView != null)
        {
            // The filter is re-evaluated here, and ApplySorting then refreshes the view a second
            // time with the current sort.
            DocumentView.Refresh();
            ApplySorting();
            UpdateNoDataVisibility();
        }
    }

    private void UpdateNoDataVisibility()
    {
        // Example: with 3 items and a filter matching none of them, NoDataVisibility is Collapsed
        // and NoFilterDataVisibility is Visible; with no items, only NoDataVisibility is Visible.
        var documentData = _documentItems?.Count > 0;
        var documentView = DocumentView?.Cast<object>().Any() == true;

        NoDataVisibility = documentData ? Visibility.Collapsed : Visibility.Visible;
        NoFilterDataVisibility = documentData && !documentView ? Visibility.Visible : Visibility.Collapsed;
    }
    #endregion

    /// <summary>
    /// These are the Office extensions this tab reports to the base class.
    /// </summary>
    protected override List<string> GetCheckFileExtensions()
    {
        return new List<string>
        {
            ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx"
        };
    }

    protected override void LoadFileInfoAsync(List<WidgetMediaStore> mediaStoreList, bool isImport = false)
    {
        // The base implementation runs first, and the merge below is queued on the UI dispatcher.
        base.LoadFileInfoAsync(mediaStoreList, isImport);

        TaskAsyncHelper.ToUiDispatcher(() =>
        {
            var olderMediaStores = DocumentItems.ToList();
            // Stores whose GuidStr is already in the list are skipped; for example, existing A and
            // B with incoming B, C and D appends only C and D, unsorted, after the existing items.
            var newImportList = mediaStoreList.Where(x => olderMediaStores.All(y => y.ItemData?.GuidStr != x.GuidStr)).ToList();
            
            var newItems = new ObservableCollection<DragWidgetItem<WidgetMediaStore>>(olderMediaStores);
            newItems.TryAddAll(newImportList.ConvertAll(x => new DragWidgetItem<WidgetMediaStore>(WidgetTabType.Document, x)));
            // Assigning a new collection rather than adding to the old one rebuilds DocumentView
            // through the setter.
            DocumentItems = newItems;
            if (isImport && newImportList.Count > 0)
            {
                // After an import, all checks are cleared and only the last newly imported item is
                // checked and made the Shift anchor.
                foreach (var x in DocumentItems)
                {
                    x.IsChecked = false;
                }

                var findItem = DocumentItems.FirstOrDefault(x => x.ItemData?.GuidStr == newImportList.Last().GuidStr);
                if (findItem != null)
                {
                    findItem.IsChecked = true;
                    _lastCheckedItem = findItem;
                }
            }

            UpdateNoDataVisibility();
        }, false, DispatcherPriority.Normal);
    }

    public override void OnRefreshList()
    {
        // Restricts the reload to the three Office store types.
        List<MediaStoreType> mediaStoreTypes = new()
        {
            MediaStoreType.PPT, MediaStoreType.WORD, MediaStoreType.EXCEL,
        };

        var list = MediaStoreManager.GetInstance().GetAllWidgetMediaStores(mediaStoreTypes).ToList();

        UpdateWidgetList(list);
    }

    private void UpdateWidgetList(List<WidgetMediaStore> mediaStoreList)
    {
        // The collection keeps every stored file; the text and type filters act only through the
        // view (FilterDocumentItem), so clearing or widening them shows the hidden files again.
        mediaStoreList.Sort((a, b) =>
        {
            // The direction multiplier flips the comparison; for example, in descending order,
            // sizes 10 and 30 compare as -1 times -1, which is 1, so 30 comes first.
            var direction = SortModel.SortType == SortType.Asc ? 1 : -1;
            if ("Size" == SortModel.SortKey)
            {
                return direction * a.FileSize.CompareTo(b.FileSize);
            }
            else
            {
                return direction * a.ImportTime.CompareTo(b.ImportTime);
            }
        });
        
        // Every reload creates new item wrappers, so earlier checks are lost and the old
        // _lastCheckedItem is no longer found, which makes the next Shift click act like a plain
        // click.
        DocumentItems = new ObservableCollection<DragWidgetItem<WidgetMediaStore>>(mediaStoreList.ConvertAll(widgetMediaStore => new DragWidgetItem<WidgetMediaStore>(WidgetTabType.Document, widgetMediaStore)));
        // The scroll callback runs after the new collection and view are in place.
        OnScrollToSelectedItem?.Invoke();
        
        // Repeats the UpdateNoDataVisibility logic, reading the view that the DocumentItems setter
        // has just rebuilt.
        var documentData = DocumentItems.Count > 0;
        var documentView = DocumentView?.Cast<object>().Any() == true;

        NoDataVisibility = documentData ? Visibility.Collapsed : Visibility.Visible;
        NoFilterDataVisibility = documentData && !documentView ? Visibility.Visible : Visibility.Collapsed;
    }
}
