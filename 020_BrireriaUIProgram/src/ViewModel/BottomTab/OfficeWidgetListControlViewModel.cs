/*
 * Keeps the bottom-tab list of Office documents (Word, Excel and PowerPoint entries in the media
 * library) in step with its filter text, type filter and sort order. A change to any of those
 * three calls OnRefreshList, and so does a publish-check message that reports missing media.
 * OnRefreshList reads the library and hands the result to UpdateWidgetList, which filters it,
 * sorts it and wraps it in a fresh WidgetItems collection. The delete commands remove entries
 * through MediaStoreManager and drop an item from the list only when that removal succeeds.
 * LoadFileInfoAsync instead merges newly loaded entries into the current list on the UI
 * dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models.Enum;
using Brireria.Core.Program.ProgramCheck.Models;
using Brireria.UI.Program.DataAccess;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.View.BottomTab;

namespace Brireria.UI.Program.ViewModel.BottomTab
{
    /// <summary>
    /// Office 控件 视图模型
    /// </summary>
    public class OfficeWidgetListControlViewModel : AbsTabWidgetListControlViewModel
    {
        /// <summary>
        /// 文件列表
        /// </summary>
        private ObservableCollection<DragWidgetItem<WidgetMediaStore>> _widgetItems = new ObservableCollection<DragWidgetItem<WidgetMediaStore>>();

        /// <summary>
        /// 文件列表
        /// </summary>
        public ObservableCollection<DragWidgetItem<WidgetMediaStore>> WidgetItems
        {
            get => _widgetItems;
            // Refreshes and merges assign a whole new collection, so this notification is what
            // lets bindings pick up the new list; only the delete commands change items inside an
            // existing collection.
            set
            {
                _widgetItems = value;
                // 通知属性更改
                RaisePropertyChanged("WidgetItems");
            }
        }

        /// <summary>
        /// 过滤文本
        /// </summary>
        private string _filterText;

        /// <summary>
        /// 筛选的文本
        /// </summary>
        public string FilterText
        {
            get => _filterText;
            // Raises PropertyChanged through SetProperty, and OnPropertyChanged turns that into a
            // full list refresh.
            set => SetProperty(ref _filterText, value);
        }

        /// <summary>
        /// 过滤类型
        /// </summary>
        private OfficeFilterType _filterType;

        /// <summary>
        /// 筛选的类型
        /// </summary>
        public OfficeFilterType FilterType
        {
            get => _filterType;
            set => SetProperty(ref _filterType, value);
        }

        /// <summary>
        /// 排序
        /// </summary>
        private SortModel _sortModel;

        /// <summary>
        /// 排序
        /// </summary>
        public SortModel SortModel
        {
            get => _sortModel;
            // Replacing the SortModel only re-hooks the sort handler in OnPropertyChanged; after
            // that, changes on the new model trigger the refresh.
            set => SetProperty(ref _sortModel, value);
        }

        /// <summary>
        /// 无数据提示
        /// </summary>
        private Visibility _noDataVisibility;

        /// <summary>
        /// 无数据提示
        /// </summary>
        public Visibility NoDataVisibility
        {
            get => _noDataVisibility;
            // Set at the end of UpdateWidgetList, where it becomes visible only when a filter is
            // active and nothing matches.
            set => SetProperty(ref _noDataVisibility, value);
        }

        private ICommand _filterImportMediaCommand;

        /// <summary>
        /// 筛选导入资源命令
        /// </summary>
        public ICommand FilterImportMediaCommand
        {
            get
            {
                // Created on first access and then reused, so bindings always get the same command
                // instance; the two delete commands below follow the same pattern.
                if (_filterImportMediaCommand == null)
                {
                    _filterImportMediaCommand = new DelegateCommand<object>(OnSelectImportMediaCommand);
                }
                return _filterImportMediaCommand;
            }
        }

        private ICommand _deleteOfficeItemCommand;

        /// <summary>
        /// 删除Office文件命令
        /// </summary>
        public ICommand DeleteOfficeItemCommand
        {
            get
            {
                if (_deleteOfficeItemCommand == null)
                {
                    _deleteOfficeItemCommand = new DelegateCommand<object>(OnDeleteItemCommand);
                }
                return _deleteOfficeItemCommand;
            }
        }


        private ICommand _deleteAllItemCommand;

        /// <summary>
        /// 删除全部文件命令
        /// </summary>
        public ICommand DeleteAllItemCommand
        {
            get
            {
                if (_deleteAllItemCommand == null)
                {
                    _deleteAllItemCommand = new DelegateCommand<object>(OnDeleteAllItemCommand);
                }
                return _deleteAllItemCommand;
            }
        }

        /// <summary>
        /// 删除全部不存在的文件
        /// </summary>
        /// <param name="obj"></param>
        private void OnDeleteAllItemCommand(object obj)
        {
            // ToArray takes a snapshot, so items can be removed from WidgetItems inside the loop
            // without breaking the enumeration. Only entries whose ItemData reports IsExist as
            // false are removed, and an item stays listed if RemoveMediaStore returns false.
            foreach (var widgetItem in WidgetItems.ToArray().Where(x => x.ItemData != null && !x.ItemData.IsExist))
            {
                var result = MediaStoreManager.GetInstance().RemoveMediaStore(widgetItem.ItemData);
                if (result)
                {
                    WidgetItems.Remove(widgetItem);
                }
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="obj"></param>
        private void OnDeleteItemCommand(object obj)
        {
            // A parameter that is not a DragWidgetItem<WidgetMediaStore>, or one without ItemData,
            // removes nothing but still reaches the refresh below.
            var widgetMedia = obj as DragWidgetItem<WidgetMediaStore>;
            if (widgetMedia?.ItemData!=null)
            {
                var result = MediaStoreManager.GetInstance().RemoveMediaStore(widgetMedia.ItemData);
                if (result)
                {
                    WidgetItems.Remove(widgetMedia);
                }
            }
            // The refresh rebuilds WidgetItems from the library, so the list follows the store
            // whether or not the removal above succeeded.
            OnRefreshList(); //刷新
        }

        
        public OfficeWidgetListControlViewModel()
        {
            // Fields are set directly, so no PropertyChanged fires and no refresh runs before the
            // handlers below are attached; the defaults are no text, all types, ascending by time.
            _filterText = "";
            _filterType = OfficeFilterType.All;
            _sortModel = new SortModel("Time", SortType.Asc);
            //属性变换回调
            PropertyChanged += OnPropertyChanged;
            // Removing before adding keeps the sort handler attached exactly once.
            SortModel.PropertyChanged -= OnSortModel_PropertyChanged;
            SortModel.PropertyChanged += OnSortModel_PropertyChanged;
            //首先刷新数据
            OnRefreshList();
            //订阅消息中心信息消息
            // 订阅消息
            global::Base.MessageCenter.MessageCenter.Instance.Subscribe("PublishCheckMessage", OnPublishCheckMessage, false, DispatcherPriority.DataBind);

        }

        ~OfficeWidgetListControlViewModel()
        {
            // Unsubscribes the handler registered in the constructor; this happens only when the
            // object is finalized.
            global::Base.MessageCenter.MessageCenter.Instance.Unsubscribe("PublishCheckMessage", OnPublishCheckMessage);

        }
         private void OnPublishCheckMessage(object? sender, global::Base.MessageCenter.MessageEventArgs message)
        {
            // Messages carrying any other payload type are ignored.
            if (!(message.Data is ObservableCollection<PageErrorData> pageErrorDatas))
            {
                return;
            }
            // 监听资源删除问题 -> 从素材库中删除对应的素材
            if (pageErrorDatas.Any(
                    x => x.Errors.Any(
                        y => y.PublishErrorType == PublishErrorType.MediaNotExist)))
            {
                // The list is re-read from the library only when at least one page reports a
                // MediaNotExist error.
                OnRefreshList();
            }
        }

        /// <summary>
        /// 属性变更回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Filter changes reload from the library and filter that result, rather than filtering
            // the current WidgetItems.
            if (e.PropertyName == "FilterText" || e.PropertyName == "FilterType")
            {
                //刷新列表
                OnRefreshList();
            }
            else if (e.PropertyName == "SortModel")
            {
                // A new SortModel instance needs the handler on its own PropertyChanged; removing
                // it first avoids a second subscription when the same instance is assigned again.
                SortModel.PropertyChanged -= OnSortModel_PropertyChanged;
                SortModel.PropertyChanged += OnSortModel_PropertyChanged;
            }
        }

        /// <summary>
        /// 排序属性变更回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSortModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // 刷新列表
            OnRefreshList();
        }

        /// <summary>
        /// 获取文件后缀扩展名
        /// </summary>
        protected override List<string> GetCheckFileExtensions()
        {
            // These are the extensions the base class gets through this override, covering both
            // the legacy and the Open XML form of each format.
            return [".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx"];
        }
        protected override void LoadFileInfoAsync(List<WidgetMediaStore> mediaStoreList, bool isImport = false)
        {
            // The base implementation runs first, then the UI-thread update below merges the
            // entries.
            base.LoadFileInfoAsync(mediaStoreList, isImport);
            // 更新界面
            TaskAsyncHelper.ToUiDispatcher(() =>
            {
                var existedData = WidgetItems.ToList();

                // Keeps only entries whose GuidStr matches no existing item, so repeated loads do
                // not duplicate. For example, existing A and B with a loaded list of A and C
                // yields A, B, C, with C appended after the existing items.
                var newData = mediaStoreList.Where(x => existedData.All(y => y.ItemData?.GuidStr != x.GuidStr))
                    .ToList();

              var items = new ObservableCollection<DragWidgetItem<WidgetMediaStore>>(existedData);
              items.TryAddAll(newData.ConvertAll(x => new DragWidgetItem<WidgetMediaStore>(WidgetTabType.Document, x)));
               // A new collection is built and assigned instead of editing WidgetItems in place,
               // so the setter's notification fires once.
               WidgetItems =items;
            });
        }

        /// <summary>
        /// 刷新数据列表
        /// </summary>
        public override void OnRefreshList()
        {
            // Only these three media types are read; narrowing by FilterType happens later in
            // UpdateWidgetList.
            var mediaStoreTypes = new List<MediaStoreType>()
            {
                MediaStoreType.PPT,
                MediaStoreType.WORD,
                MediaStoreType.EXCEL
            };
            var mediaStoreList =
                MediaStoreManager.GetInstance().GetAllWidgetMediaStores(mediaStoreTypes).ToList();
            UpdateWidgetList(mediaStoreList);
        }

        private void UpdateWidgetList(List<WidgetMediaStore> mediaStoreList)
        {
            // Records whether any filter applied, which decides NoDataVisibility at the end.
            bool temFilter = false;
            //名称过滤
            if (!string.IsNullOrWhiteSpace(FilterText))
            {
                temFilter = true;
                // string.Contains here is an ordinal, case-sensitive match on the file name.
                mediaStoreList =
                    mediaStoreList.Where(x => x.FileName.Contains(FilterText)).ToList();
            }
            

            MediaStoreType? fileExtendType = null;
            //类型过滤
            switch (FilterType)
            {
                case OfficeFilterType.Word:
                    fileExtendType = MediaStoreType.WORD;
                    break;
                case OfficeFilterType.Ppt:
                    fileExtendType = MediaStoreType.PPT;
                    break;
                case OfficeFilterType.Excel:
                    fileExtendType = MediaStoreType.EXCEL;
                    break;
                // OfficeFilterType.All, or any other value, leaves fileExtendType null, so no type
                // filter is applied.
                default:
                    break;
            }
            if (fileExtendType != null)
            {
                temFilter = true;
                mediaStoreList =
                    mediaStoreList.Where(x => x.FileExtendType == fileExtendType).ToList();
            }
            mediaStoreList.Sort((a, b) =>
            {
                // The multiplier flips every comparison for descending order. For example, sizes
                // 10 and 30 compare as -1, and times -1 that gives 1, so under Desc the 30 item
                // sorts first.
                int sortStatus = SortModel.SortType == SortType.Asc ? 1 : -1;

                // Any key other than "Size", including the default "Time", sorts by ImportTime.
                if ("Size" == SortModel.SortKey)
                {
                    // 大小排序
                    return sortStatus * a.FileSize.CompareTo(b.FileSize);
                }
                else
                {
                    // 时间排序
                    return sortStatus * a.ImportTime.CompareTo(b.ImportTime);
                }
            });
            WidgetItems = new ObservableCollection<DragWidgetItem<WidgetMediaStore>>(mediaStoreList.ConvertAll(
                widgetMediaStore => new DragWidgetItem<WidgetMediaStore>(WidgetTabType.Document, widgetMediaStore)));
            // An empty library with no filter keeps the hint collapsed; the hint shows only when a
            // filter left nothing to display.
            NoDataVisibility = mediaStoreList.Count == 0 && temFilter ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
