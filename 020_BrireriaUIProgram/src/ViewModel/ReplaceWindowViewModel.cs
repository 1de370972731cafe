/*
 * Backs a window that lists stored media of one type (picture, video or GIF) and lets the user
 * swap the selected widget's source for one of them. The constructor loads the full list into
 * _allFileItems and builds one resolution header per distinct resolution. It then derives the
 * displayed FileItems by filtering on type, sorting by time or size if asked, and filtering on the
 * ticked resolution headers, in that order. Each recomputation marks the item whose Md5 equals the
 * widget's DataSource without its extension, and ReplaceMediumItem writes back the same
 * Md5-plus-extension form, so the two stay in step. Assigning FileItems also hands the collection
 * to both the drag handler and the drop handler.
 */
using GongSolutions.Wpf.DragDrop;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Models.Enum;
using Brireria.Base.Utils;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Models.Enums;
using Brireria.UI.Program.DataAccess;
using Brireria.UI.Program.Helper;
using Brireria.UI.Program.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace Brireria.UI.Program.ViewModel
{
    public class ReplaceWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Widget being edited; when it is null, ReplaceMediumItem returns without doing anything.
        /// </summary>
        private readonly Core.Program.Model.Data.WidgetData _widget;

        /// <summary>
        /// List shown in the view; it is replaced as a whole through the FileItems setter rather
        /// than edited in place.
        /// </summary>
        private ObservableCollection<WidgetMediaStore> _fileItems = new ObservableCollection<WidgetMediaStore>();


        /// <summary>
        /// Unfiltered list filled by LoadFileItem; each search starts again from a new list built
        /// from it, so filters never pile up across searches.
        /// </summary>
        private ObservableCollection<WidgetMediaStore> _allFileItems = new ObservableCollection<WidgetMediaStore>();

        /// <summary>
        /// One entry per distinct resolution string, filled by LoadFileItem and rebuilt by
        /// GetRosolution.
        /// </summary>
        private ObservableCollection<ResolutionItem> _menuItemHeaders = new ObservableCollection<ResolutionItem>();


        private MediumDragHandler _mediumDragHandler;



        private MediumDropHandler mediumDropHandler;

        private bool mediumSearchPictureChecked = false;
        private bool mediumSearchVideoChecked = false;
        private bool mediumSearchGifChecked = false;

        private bool mediumSortSizeChecked = false;
        private bool mediumSortTimeChecked = false;

        private bool mediumSortAscChecked = false;
        private bool mediumSortDescChecked = false;

        private ICommand _handleCheckCommand;



        /// <summary>
        /// Fetched through GetInstance again on each access rather than held in a field.
        /// </summary>
        private static MediaStoreManager mediaStoreManager => MediaStoreManager.GetInstance();


        public ICommand replaceItemCommand;
        private ICommand mediumSearchCommand;

        public MediaTypeEnum MediaType { get; set; }
        /// <summary>
        /// Order matters: LoadFileItem reads MediaType and assigns to MediumDropHandler, so both
        /// must be set first, and MediumSearch needs _allFileItems already loaded.
        /// </summary>
        public ReplaceWindowViewModel(MediaTypeEnum mediaTypeEnum, Core.Program.Model.Data.WidgetData selectWidget)
        {
            _widget = selectWidget;

            MediumDropHandler = new MediumDropHandler();
            MediumDragHandler = new MediumDragHandler();
            MediaType = mediaTypeEnum;
            LoadFileItem();
            MediumSearch(mediaTypeEnum);
        }

        public MediumDragHandler MediumDragHandler
        {
            get => _mediumDragHandler;
            set
            {
                _mediumDragHandler = value;
                RaisePropertyChanged(nameof(MediumDragHandler));
            }
        }
        public MediumDropHandler MediumDropHandler
        {
            get => mediumDropHandler;
            set
            {
                mediumDropHandler = value;
                RaisePropertyChanged(nameof(MediumDropHandler));
            }
        }
        public ObservableCollection<WidgetMediaStore> FileItems
        {
            get => _fileItems;
            set
            {
                _fileItems = value;
                // Both handlers are pointed at each new collection, so drag and drop work on the
                // list currently shown; this also replaces the _allFileItems reference that
                // LoadFileItem gave the drop handler.
                MediumDropHandler.AllFileItems = _fileItems;
                MediumDragHandler.AllFileItems = _fileItems;
                RaisePropertyChanged(nameof(FileItems));
            }
        }

        /// <summary>
        /// Ticks the type checkbox that matches the window's media type, then builds the first
        /// displayed list; a type outside the three leaves every box clear, so no type filter
        /// applies.
        /// </summary>
        private void MediumSearch(MediaTypeEnum mediaTypeEnum)
        {
            if (mediaTypeEnum == MediaTypeEnum.PICTURE)
            {
                MediumSearchPictureChecked = true;
            }
            else if (mediaTypeEnum == MediaTypeEnum.VIDEO)
            {
                MediumSearchVideoChecked = true;
            }
            else if (mediaTypeEnum == MediaTypeEnum.GIF)
            {
                MediumSearchGifChecked = true;
            }

            FileItems = SearchAndSortFileItems();
        }
        private ObservableCollection<WidgetMediaStore> SearchAndSortFileItems()
        {


            // The filters run one after another on the same list, so each ticked type narrows the
            // previous result; with only the constructor's box ticked, this keeps items of that
            // one type.
            List<WidgetMediaStore> fileItemsTemp = _allFileItems.ToList();
            if (MediumSearchPictureChecked)
            {
                fileItemsTemp = fileItemsTemp.Where(n => n.FileExtendType == MediaStoreType.PICTURE).ToList();
            }
            if (MediumSearchVideoChecked)
            {
                fileItemsTemp = fileItemsTemp.Where(n => n.FileExtendType == MediaStoreType.VIDEO).ToList();
            }
            if (MediumSearchGifChecked)
            {
                fileItemsTemp = fileItemsTemp.Where(n => n.FileExtendType == MediaStoreType.GIF).ToList();
            }


            var resultFileItems = SearchBySort(fileItemsTemp);


            // Marks the item for the widget's current source: DataSource "abc.png" becomes "abc",
            // which matches the item whose Md5 is "abc", and every other item is unchecked.
            resultFileItems.ToList().ForEach(n =>
            {
                n.IsChecked = n.Md5 == System.IO.Path.GetFileNameWithoutExtension(_widget?.DataSource ?? "");
            });

            return resultFileItems;
        }
        /// <summary>
        /// Applies the time sort, then the size sort, descending whenever MediumSortAscChecked is
        /// false. LINQ ordering is stable, so ticking both sorts makes size the main key and keeps
        /// time order among equal sizes.
        /// </summary>
        private ObservableCollection<WidgetMediaStore> SearchBySort(List<WidgetMediaStore> fileItemsTemp)
        {
            if (MediumSortTimeChecked)
            {
                if (MediumSortAscChecked)
                {
                    fileItemsTemp = fileItemsTemp.OrderBy(item => item.ImportTime).ToList();
                }
                else
                {
                    fileItemsTemp = fileItemsTemp.OrderByDescending(item => item.ImportTime).ToList();
                }

            }
            if (MediumSortSizeChecked)
            {
                if (MediumSortAscChecked)
                {
                    fileItemsTemp = fileItemsTemp.OrderBy(item => item.FileSize).ToList();
                }
                else
                {
                    fileItemsTemp = fileItemsTemp.OrderByDescending(item => item.FileSize).ToList();
                }
            }
            // When headers exist, only items with a ticked resolution are kept; if that leaves
            // nothing, as when no header is ticked, the whole sorted list is returned instead of
            // an empty one.
            if (MenuItemHeaders.Count > 0)
            {
                var widgetMediaStores = GetFilteredFileItems(MenuItemHeaders, fileItemsTemp);
                if (widgetMediaStores.Count == 0)
                {
                    return new ObservableCollection<WidgetMediaStore>(fileItemsTemp);
                }
                return widgetMediaStores;
            }
            else
            {
                return new ObservableCollection<WidgetMediaStore>(fileItemsTemp);
            }
         
        }
        /// <summary>
        /// Keeps the items whose Resolution equals the Content of a ticked header and preserves
        /// their order; with "1920*1080" ticked and "1280*720" not, only the 1920*1080 items
        /// remain.
        /// </summary>
        public static ObservableCollection<WidgetMediaStore> GetFilteredFileItems(ObservableCollection<ResolutionItem> menuItemHeaders, List<WidgetMediaStore> fileItems)
        {
            // 提取选中的项
            var selectedResolutions = menuItemHeaders.Where(item => item.IsChecked).Select(item => item.Content).ToList();

            // 使用 LINQ 筛选
            return new ObservableCollection<WidgetMediaStore>(
            fileItems.Where(item => selectedResolutions.Contains(item.Resolution)).ToList());

        }
        /// <summary>
        /// Loads stored media only for the window's MediaType; for any other value _allFileItems
        /// keeps its previous contents. Each item then gets its resolution, its header entry and
        /// its file flags before the list is shown.
        /// </summary>
        public void LoadFileItem()
        {
            if (MediaType == MediaTypeEnum.PICTURE)
            {
                _allFileItems = mediaStoreManager.GetAllWidgetMediaStores(new List<Base.Utils.Models.Enum.MediaStoreType>() { Base.Utils.Models.Enum.MediaStoreType.PICTURE });
            }
            if (MediaType == MediaTypeEnum.VIDEO)
            {
                _allFileItems = mediaStoreManager.GetAllWidgetMediaStores(new List<Base.Utils.Models.Enum.MediaStoreType>() { Base.Utils.Models.Enum.MediaStoreType.VIDEO });
            }
            if (MediaType == MediaTypeEnum.GIF)
            {
                _allFileItems = mediaStoreManager.GetAllWidgetMediaStores(new List<Base.Utils.Models.Enum.MediaStoreType>() { Base.Utils.Models.Enum.MediaStoreType.GIF });
            }

            MediumDropHandler.AllFileItems = _allFileItems;
            foreach (var item in _allFileItems)
            {
                // A width of 0 leaves Resolution as stored; otherwise width 1920 and height 1080
                // give "1920*1080", the same form the headers compare against.
                if (item.Width != 0)
                {
                    item.Resolution = item.Width + "*" + item.Height;
                }
                // A header is added only for a resolution string not seen before and starts
                // unticked, so calling LoadFileItem again appends only new resolutions.
                if (!MenuItemHeaders.Any(n => n.Content == item.Resolution))
                {
                    MenuItemHeaders.Add(new ResolutionItem() { Content = item.Resolution, IsChecked = false });
                }

                // File presence is checked on disk at every load: a present file sets IsExist and
                // IsLoadcompleted, a missing one clears both, and IsProcessed is cleared in either
                // case.
                if (File.Exists(item.FilePath))
                {
                    item.IsExist = true;
                    item.IsProcessed = false;
                    item.IsLoadcompleted = true;
                }
                else
                {
                    item.IsExist = false;
                    item.IsProcessed = false;
                    item.IsLoadcompleted = false;
                }
            }

            // Goes through the FileItems setter, so the shown list also reaches both handlers.
            FileItems = DeepCopyHelper.DeepCopy(_allFileItems);
        }
        /// <summary>
        /// 头部菜单勾选发生变化。
        /// </summary>
        public ICommand HandleCheckCommand
        {
            get
            {
                _handleCheckCommand ??= new DelegateCommand<WidgetMediaStore>(HandleCheckChanged);
                return _handleCheckCommand;
            }
        }

        /// <summary>
        /// Whatever the view reports, the check marks are reset so that only the item matching the
        /// widget's current DataSource stays checked.
        /// </summary>
        private void HandleCheckChanged(WidgetMediaStore checkedItem)
        {
            foreach (var item in FileItems.ToList())
            {
                if (item.Md5 == System.IO.Path.GetFileNameWithoutExtension(_widget?.DataSource ?? "") == true)
                {
                    item.IsChecked = true;
                }
                else
                {
                    item.IsChecked = false;
                }
            }
        }

        public ICommand ReplaceItemCommand
        {
            get
            {
                replaceItemCommand ??= new DelegateCommand<object>(ReplaceMediumItem);
                return replaceItemCommand;
            }
        }



        /// <summary>
        /// Copies the chosen item into the widget, refreshes its live preview and marks the new
        /// current item. Any failure is logged and swallowed, and widget fields set before the
        /// failure keep their new values.
        /// </summary>
        private void ReplaceMediumItem(object obj)
        {

            try
            {
                if (_widget == null)
                {
                    return;
                }

                // An argument that is not a WidgetMediaStore throws here and ends up in the catch
                // block.
                var mediaItem = (WidgetMediaStore)obj;

                // The stored Md5 is used when present; the hash is computed from the file only
                // when it is empty.
                var md5 = string.IsNullOrEmpty(mediaItem.Md5) ? FileManager.GetMD5WithFilePath(mediaItem.FilePath, true) : mediaItem.Md5;
                var extension = Path.GetExtension(mediaItem.FilePath);
                _widget.OriginalDataSource = mediaItem.FilePath;

                // Stored as hash plus extension, so "abc" and ".mp4" give "abc.mp4"; the Md5
                // comparisons strip the extension again to find the matching item.
                _widget.DataSource = md5 + extension;
                _widget.Name = mediaItem.FileName;
                _widget.ShowPic = mediaItem.ThumbnailPath;

                // Only video items carry a duration onto the widget; a picture or GIF replacement
                // leaves Duration unchanged.
                if (MediaType == MediaTypeEnum.VIDEO)
                {
                    _widget.Duration = mediaItem.DurationTimeNum;
                }

                qt.WidgetPreviewBase widgetPreviewBase = null;

                // The preview is looked up by the widget's Uuid; if no preview is found, or it is
                // of another type, only the widget data changes.
                widgetPreviewBase = qt.PreviewManager.Instance.GetWidgetPreview(_widget.Uuid.ToString());
                if (widgetPreviewBase is qt.widgets.VideoThumbWidgetPreview videoWidgetPreview)
                {
                    videoWidgetPreview.SetWidgetSource(mediaItem.ThumbnailPath);
                }
                else if (widgetPreviewBase is qt.widgets.GifWidgetPreview gifWidgetPreview)
                {
                    gifWidgetPreview.SetWidgetSource(mediaItem.ThumbnailPath);
                }
                else if (widgetPreviewBase is qt.widgets.PictureWidgetPreview pictureWidgetPreview)
                {
                    pictureWidgetPreview.SetWidgetSource(mediaItem.ThumbnailPath);
                }
                // Compares against the new DataSource, so the check mark moves to the chosen item.
                FileItems.ToList().ForEach(n =>
                {
                    n.IsChecked = n.Md5 == System.IO.Path.GetFileNameWithoutExtension(_widget?.DataSource ?? "");
                });
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("ReplaceMediumItem Exception ", ex);
            }

        }
        /// <summary>
        /// Text filtering starts again from the searched and sorted list on each call, so each
        /// text is matched against the whole list; empty text rebuilds the list from scratch.
        /// </summary>
        public void MediumTextSearch(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                FileItems = SearchAndSortFileItems();
                return;
            }
            // Matching ignores case under the current culture, so "sun" finds "Sunset.png".
            FileItems = new ObservableCollection<WidgetMediaStore>(SearchAndSortFileItems().Where(n => n.FileName.Contains(text, StringComparison.CurrentCultureIgnoreCase)));
        }


        /// <summary>
        /// True once at least one resolution header exists.
        /// </summary>
        public bool IsVisbMenuItemHeaders()
        {
            return MenuItemHeaders.Count > 0;
        }
        public ICommand MediumSearchCommand
        {
            get
            {
                mediumSearchCommand ??= new DelegateCommand<object>(mediumSearch);
                return mediumSearchCommand;
            }
        }

        /// <summary>
        /// Rebuilds the list from the current checkbox states; the checkbox setters only raise
        /// change notifications and never run the search themselves.
        /// </summary>
        private void mediumSearch(object obj)
        {
            FileItems = SearchAndSortFileItems();
        }
        public bool MediumSearchPictureChecked
        {
            get => mediumSearchPictureChecked;
            set
            {
                mediumSearchPictureChecked = value;
                RaisePropertyChanged(nameof(MediumSearchPictureChecked));
            }
        }
        public bool MediumSearchVideoChecked
        {
            get => mediumSearchVideoChecked;
            set
            {
                mediumSearchVideoChecked = value;
                RaisePropertyChanged(nameof(MediumSearchVideoChecked));
            }
        }
        public bool MediumSearchGifChecked
        {
            get => mediumSearchGifChecked;
            set
            {
                mediumSearchGifChecked = value;
                RaisePropertyChanged(nameof(MediumSearchGifChecked));
            }
        }


        public bool MediumSortSizeChecked
        {
            get => mediumSortSizeChecked;
            set
            {
                mediumSortSizeChecked = value;
                RaisePropertyChanged(nameof(MediumSortSizeChecked));
            }
        }

        public bool MediumSortTimeChecked
        {
            get => mediumSortTimeChecked;
            set
            {
                mediumSortTimeChecked = value;
                RaisePropertyChanged(nameof(MediumSortTimeChecked));
            }
        }

        /// <summary>
        /// Read by SearchBySort: true sorts ascending, false sorts descending.
        /// </summary>
        public bool MediumSortAscChecked
        {
            get => mediumSortAscChecked;
            set
            {
                mediumSortAscChecked = value;
                RaisePropertyChanged(nameof(MediumSortAscChecked));
            }
        }

        public bool MediumSortDescChecked
        {
            get => mediumSortDescChecked;
            set
            {
                mediumSortDescChecked = value;
                RaisePropertyChanged(nameof(MediumSortDescChecked));
            }
        }

        public ObservableCollection<ResolutionItem> MenuItemHeaders
        {
            get => _menuItemHeaders;
            set
            {
                _menuItemHeaders = value;
                RaisePropertyChanged(nameof(MenuItemHeaders));
            }
        }

        
        /// <summary>
        /// Clears and rebuilds the headers from the items now shown, so earlier ticks are lost and
        /// every header starts unticked. The Select runs while the headers are still empty, so it
        /// lets every item through; the Any check in the loop drops duplicates, so resolutions
        /// 1920*1080, 1920*1080 and 1280*720 give two headers.
        /// </summary>
        public void GetRosolution()
        {
            MenuItemHeaders.Clear();
            foreach (var item in FileItems.ToList().Select(x =>
            {
                if (MenuItemHeaders.All(n => n.Content != x.Resolution))
                {
                    return x;
                }
                else
                {
                  return null;
                }
               
            }).Where(n => n != null).ToList())
            {
    
                if (item != null && !MenuItemHeaders.Any(n => n.Content == item.Resolution))
                {
                    MenuItemHeaders.Add(new ResolutionItem() { Content = item.Resolution, IsChecked = false });
                }
            }
        }


    }
}
