/*
 * Backs the property panel for a document widget whose pages have been rendered to the images in
 * OfficeData.ImagePaths. It tracks a 1-based current page and rotates the image list so that the
 * preview starts at that page. It keeps the widget's Duration equal to the per-page duration times
 * the page count. Panel edits arrive in OnPropertyChanged and document data edits in
 * OfficeDataOnPropertyChanged, and both update the DocumentWidgetPreview found through
 * PreviewManager. Auto layout and margin changes re-run the image conversion, whose result comes
 * back through a callback.
 */
using MediaToolkit.Model;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper.Office;
using Brireria.Core.Program.Model;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.Office;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Program.Helper;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.qt.widgets;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace Brireria.UI.Program.ViewModel.RightProperty.Office
{
    public class WordPropertyControlViewModel : OfficePropertyControlViewModel
    {
        private bool _prePageEnable;
        private bool _nextPageEnable;

        private bool _isCheckedWordAutoLayout;
        /// <summary>
        /// 1-based; the page commands keep it between 1 and the page count.
        /// </summary>
        private int _currentPageIndex = 1;
        private string _currentPageStr = "1/1";
        /// <summary>
        /// Copied into OfficeData.OnePageDuration and multiplied by the page count to give the
        /// widget's Duration.
        /// </summary>
        private long _onePageDuration = 1000;

        public WordPropertyControlViewModel()
        {
        }

        /// <summary>
        /// Recomputes the page label and the navigation flags, then reloads the preview's pictures
        /// starting at the current page. With 5 pages on page 5 the label is 5/5, Next is off and
        /// Previous is on; with one page both are off, and with none the label is ---.
        /// </summary>
        private void UpdateCurrentPageIndex()
        {

            int count = OfficeData?.ImagePaths.Count ?? 0;
            CurrentPageStr = count == 0 ? "---" : $"{CurrentPageIndex}/{count}";
            NextPageEnable = count > 1 && CurrentPageIndex < count;
            PrePageEnable = count > 1 && CurrentPageIndex > 1;

            if (PreviewManager.Instance.GetWidgetPreview(SelectWidget?.Uuid.ToString()) is DocumentWidgetPreview documentWidgetPreview)
            {
                documentWidgetPreview.SetPictureList(GetImagePaths());
                if (SelectWidget != null)
                {
                    documentWidgetPreview.SetWidgetDuration(SelectWidget.Duration);
                }
            }
        }

        /// <summary>
        /// Rotates the pages so that the current page comes first. With 5 pages on page 3,
        /// GetRange(0, 2) gives pages 1–2 and GetRange(2, 3) gives pages 3–5, so the result is 3,
        /// 4, 5, 1, 2. Page 1, or an index outside 1..count, returns OfficeData.ImagePaths itself
        /// rather than a new list.
        /// </summary>
        private List<string> GetImagePaths()
        {
            int count = OfficeData?.ImagePaths.Count ?? 0;
            if (OfficeData == null || count == 0)
            {
                return new List<string>();
            }

            if (CurrentPageIndex <= 1 || CurrentPageIndex > count)
            {
                return OfficeData.ImagePaths;
            }

            List<string> frontPartList = OfficeData.ImagePaths.GetRange(0, CurrentPageIndex - 1).ToList();
            List<string> lastPartList = OfficeData.ImagePaths.GetRange(CurrentPageIndex - 1, count - CurrentPageIndex + 1).ToList();

            lastPartList.AddRange(frontPartList);

            return lastPartList;
        }
        public int CurrentPageIndex
        {
            get => _currentPageIndex;
            set => SetProperty(ref _currentPageIndex, value);
        }

        public string CurrentPageStr
        {
            get => _currentPageStr;
            set => SetProperty(ref _currentPageStr, value);
        }
        public bool PrePageEnable
        {
            get => _prePageEnable;
            set => SetProperty(ref _prePageEnable, value);
        }

        public bool NextPageEnable
        {
            get => _nextPageEnable;
            set => SetProperty(ref _nextPageEnable, value);
        }

        public bool IsCheckedWordAutoLayout
        {
            get => _isCheckedWordAutoLayout;
            set => SetProperty(ref _isCheckedWordAutoLayout, value);
        }

        public long OnePageDuration
        {
            get => _onePageDuration;
            set => SetProperty(ref _onePageDuration, value);
        }
        private ICommand _prePageCommand;
        public ICommand PrePageCommand => _prePageCommand ??= new DelegateCommand<object>(OnPrePageCommand, arg => true);

        private ICommand _nextPageCommand;
        public ICommand NextPageCommand => _nextPageCommand ??= new DelegateCommand<object>(OnNextPageCommand, arg => true);

        /// <summary>
        /// Both page commands stop at the bounds; the index change then refreshes the label and the
        /// preview through OnPropertyChanged.
        /// </summary>
        private void OnPrePageCommand(object obj)
        {
            if (CurrentPageIndex > 1)
            {
                CurrentPageIndex--;
            }
        }

        private void OnNextPageCommand(object obj)
        {
            int count = OfficeData?.ImagePaths.Count ?? 0;
            if (CurrentPageIndex < count)
            {
                CurrentPageIndex++;
            }
        }
        /// <summary>
        /// The base class runs first, then the document data is hooked; -= before += keeps repeated
        /// calls on the same OfficeData from subscribing twice. MaxAnimation takes the per-page
        /// duration here, not the widget's total.
        /// </summary>
        protected override void OnSetWidgetData(WidgetData value)
        {
            base.OnSetWidgetData(value);
            if (value == null)
            {
                return;
            }

            if (OfficeData != null)
            {
                OfficeData.PropertyChanged -= OfficeDataOnPropertyChanged;
                OfficeData.PropertyChanged += OfficeDataOnPropertyChanged;

                IsCheckedWordAutoLayout = OfficeData.IsAuto;
                MaxAnimation = OfficeData.OnePageDuration;
                OnePageDuration = OfficeData.OnePageDuration;
            }

            // Every newly loaded widget starts on its first page. UpdateCurrentPageIndex is called
            // directly because assigning 1 when the index is already 1 need not raise a change.
            CurrentPageIndex = 1;
            UpdateCurrentPageIndex();
        }

        /// <summary>
        /// The preview is updated only when the selected widget has a DocumentWidgetPreview, but
        /// the save at the end runs for every change. A null InAnimationDuration falls back to 1000
        /// and a null InAnimationType to 0, and a HasMargin change renders the pages again.
        /// </summary>
        private void OfficeDataOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (PreviewManager.Instance.GetWidgetPreview(SelectWidget?.Uuid.ToString()) is DocumentWidgetPreview documentWidgetPreview)
            {
                switch (e.PropertyName)
                {
                    case "ImagePaths":
                        UpdateCurrentPageIndex();
                        break;
                    case nameof(OfficeData.InAnimationDuration):
                        documentWidgetPreview.SetEffectDuration((int)(OfficeData?.InAnimationDuration ?? 1000));
                        break;
                    case nameof(OfficeData.HasMargin):
                        if (SelectWidget != null)
                        {
                            ReLoadOfficePictureList(SelectWidget);
                        }
                        break;
                    case "InAnimationType":
                        documentWidgetPreview.SetEffectType(OfficeData?.InAnimationType ?? 0);
                        break;
                }
            }

            SaveWidgetData();
        }

        /// <summary>
        /// Runs after the base handling of this view model's own properties. Auto layout is copied
        /// to OfficeData.IsAuto before the pages are rendered again. A new per-page duration sets
        /// Duration to that duration times the page count, so 1000 with 5 pages gives 5000.
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);

            DocumentWidgetPreview documentWidgetPreview = null;

            if (PreviewManager.Instance.GetWidgetPreview(SelectWidget?.Uuid.ToString()) is DocumentWidgetPreview widget)
            {
                documentWidgetPreview = widget;
            }

            switch (e.PropertyName)
            {
                case nameof(CurrentPageIndex):
                    UpdateCurrentPageIndex();
                    break;
                case nameof(SelectedAnimationType):
                    if (SelectedAnimationType != null)
                    {
                        documentWidgetPreview?.SetEffectType(SelectWidget == null ? 0 : SelectedAnimationType.Mvalue);
                    }
                    break;
                case nameof(IsCheckedWordAutoLayout):
                    if (SelectWidget != null && OfficeData != null)
                    {
                        OfficeData.IsAuto = IsCheckedWordAutoLayout;
                        ReLoadOfficePictureList(SelectWidget);
                    }
                    break;
                case nameof(OnePageDuration):
                    if (SelectWidget != null && OfficeData != null)
                    {
                        OfficeData.OnePageDuration = OnePageDuration;
                        SelectWidget.Duration = OfficeData.OnePageDuration * OfficeData.ImagePaths.Count;
                        documentWidgetPreview?.SetWidgetPageDuration((int)OfficeData.OnePageDuration);
                    }
                    break;
            }
        }

        /// <summary>
        /// Callable from outside the view model; it does nothing without a selected widget.
        /// </summary>
        public void ReloadOfficePictureList()
        {
            if (SelectWidget != null)
            {
                ReLoadOfficePictureList(SelectWidget);
            }
        }

        /// <summary>
        /// Shows the preview's loading state and converts the document through
        /// OfficeToImageGroupHelper. When the callback reports success, it sets the rotated page
        /// list and recomputes Duration from the new page count. Loading is cleared for every
        /// result code. The preview is looked up before the conversion, while SelectWidget and
        /// OfficeData are read again when the callback runs.
        /// </summary>
        private void ReLoadOfficePictureList(WidgetData selectWidget)
        {
            DocumentWidgetPreview documentWidgetPreview = null;

            if (PreviewManager.Instance.GetWidgetPreview(SelectWidget?.Uuid.ToString()) is DocumentWidgetPreview widget)
            {
                documentWidgetPreview = widget;
            }

            documentWidgetPreview?.SetLoadingShow(true);

            OfficeToImageGroupHelper.OfficeToImageGroup(selectWidget, (code) =>
            {
                if (code == OfficeHelperResultCode.Success)
                {
                    documentWidgetPreview?.SetPictureList(GetImagePaths());

                    if (SelectWidget != null && OfficeData != null)
                    {
                        SelectWidget.Duration = OfficeData.OnePageDuration * OfficeData.ImagePaths.Count;
                    }
                }
                documentWidgetPreview?.SetLoadingShow(false);
            });
        }
    }
}
