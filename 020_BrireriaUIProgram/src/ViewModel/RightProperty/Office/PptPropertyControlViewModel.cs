/*
 * Property view model for a presentation widget that adds page browsing and a per-page duration to
 * the shared document panel. CurrentPageIndex is the 1-based page being viewed. The previous and
 * next commands change it, and OnPropertyChanged reacts by recomputing the page label and button
 * states and sending the preview an image list rotated to start at that page. OfficeData changes
 * to the images or the entry animation are forwarded to the preview. Editing OnePageDuration
 * rewrites the widget duration as that value times the page count, and both change handlers end by
 * saving the widget data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.qt.widgets;

namespace Brireria.UI.Program.ViewModel.RightProperty.Office
{
    public class PptPropertyControlViewModel : OfficePropertyControlViewModel
    {
        private int _currentPageIndex = 1;

        private bool _prePageEnable;

        private bool _nextPageEnable;

        private ICommand _prePageCommand;

        private ICommand _nextPageCommand;

        private string _currentPageStr = "1/1";

        private long _onePageDuration = 1000;

        public PptPropertyControlViewModel()
        {
        }

        /// <summary>
        /// Example: with 5 pages, index 1 gives "1/5" with next enabled and previous disabled, and
        /// index 5 gives "5/5" with only previous enabled. With no pages the label is "---" and
        /// both buttons are disabled. The preview then receives the rotated list and the widget
        /// duration.
        /// </summary>
        private void UpdateCurrentPageIndex(int index)
        {
            CurrentPageIndex = index;
            var count = OfficeData?.ImagePaths.Count ?? 0;
            CurrentPageStr = count == 0 ? "---" : $"{CurrentPageIndex}/{count}";
            NextPageEnable = count > 1 && CurrentPageIndex < count;
            PrePageEnable = count > 1 && CurrentPageIndex > 1;

            DocumentWidgetPreview documentWidgetPreview =
                PreviewManager.Instance.GetWidgetPreview(SelectWidget?.Uuid.ToString())
                    as DocumentWidgetPreview;
            if (documentWidgetPreview != null)
            {
                documentWidgetPreview.SetPictureList(GetImagePaths());
                if (SelectWidget != null)
                {
                    documentWidgetPreview.SetWidgetDuration(SelectWidget.Duration);
                }
            }
        }

        /// <summary>
        /// Rotates the page list so it begins at CurrentPageIndex. Example: 5 pages at index 3
        /// gives pages 3, 4, 5, 1, 2, built from a front part at positions 0–1 and a tail at
        /// positions 2–4. At index 1, or outside 1..count, the stored list is returned unchanged;
        /// with no pages an empty list is returned.
        /// </summary>
        private List<string> GetImagePaths()
        {
            var count = OfficeData?.ImagePaths.Count ?? 0;
            if (OfficeData == null || count == 0)
            {
                return new List<string>();
            }

            if (CurrentPageIndex <= 1 || CurrentPageIndex > count)
            {
                return OfficeData.ImagePaths;
            }

            var frontPartList = OfficeData.ImagePaths.GetRange(0, CurrentPageIndex - 1).ToList();

            var lastPartList = OfficeData.ImagePaths.GetRange(CurrentPageIndex - 1, count - CurrentPageIndex + 1).ToList();
            lastPartList.AddRange(frontPartList);
            return lastPartList;
        }

        public int CurrentPageIndex
        {
            get { return _currentPageIndex; }
            set { SetProperty(ref _currentPageIndex, value); }
        }

        public string CurrentPageStr
        {
            get { return _currentPageStr; }
            set { SetProperty(ref _currentPageStr, value); }
        }

        public bool PrePageEnable
        {
            get { return _prePageEnable; }
            set { SetProperty(ref _prePageEnable, value); }
        }

        public bool NextPageEnable
        {
            get { return _nextPageEnable; }
            set { SetProperty(ref _nextPageEnable, value); }
        }

        public long OnePageDuration
        {
            get { return _onePageDuration; }
            set { SetProperty(ref _onePageDuration, value); }
        }

        /// <summary>
        /// Can-execute always returns true, so button state comes from PrePageEnable, and the
        /// bounds are checked in the handler instead.
        /// </summary>
        public ICommand PrePageCommand
        {
            get
            {
                return _prePageCommand ?? (_prePageCommand = new DelegateCommand<object>(OnPrePageCommand,
                    (arg) => { return true; }
                ));
            }
        }

        /// <summary>
        /// Stops at page 1; the new index reaches UpdateCurrentPageIndex through OnPropertyChanged.
        /// </summary>
        private void OnPrePageCommand(object obj)
        {
            if (CurrentPageIndex > 1)
            {
                CurrentPageIndex--;
            }
        }

        public ICommand NextPageCommand
        {
            get
            {
                return _nextPageCommand ?? (_nextPageCommand = new DelegateCommand<object>(OnNextPageCommand,
                    (arg) => { return true; }
                ));
            }
        }

        /// <summary>
        /// Stops at the last page; with no pages the index is left unchanged.
        /// </summary>
        private void OnNextPageCommand(object obj)
        {
            int count = OfficeData?.ImagePaths.Count ?? 0;
            if (CurrentPageIndex < count)
            {
                CurrentPageIndex++;
            }
        }

        protected override void OnSetWidgetData(WidgetData value)
        {
            base.OnSetWidgetData(value);
            if (value == null)
            {
                return;
            }

            if (OfficeData != null)
            {
                OnePageDuration = OfficeData.OnePageDuration;
            }

            // Every new selection starts browsing at page 1.
            UpdateCurrentPageIndex(1);
        }

        /// <summary>
        /// Only ImagePaths, InAnimationDuration and InAnimationType are forwarded, and only when a
        /// preview is registered, but the data is saved in every case. An ImagePaths change keeps
        /// the current index, so the label and the rotation follow the new page count. Missing
        /// values fall back to 1000 for duration and 0 for effect type.
        /// </summary>
        protected override void OfficeDataOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OfficeDataOnPropertyChanged(sender, e);
            var documentWidgetPreview = PreviewManager.Instance.GetWidgetPreview(SelectWidget?.Uuid.ToString()) as DocumentWidgetPreview;
            if (documentWidgetPreview != null)
            {
                switch (e.PropertyName)
                {
                    case "ImagePaths":
                        UpdateCurrentPageIndex(CurrentPageIndex);
                        break;
                    case "InAnimationDuration":
                        documentWidgetPreview.SetEffectDuration((int)(OfficeData?.InAnimationDuration ?? 1000));
                        break;
                    case "InAnimationType":
                        documentWidgetPreview.SetEffectType(OfficeData?.InAnimationType ?? 0);
                        documentWidgetPreview.SetEffectDuration((int)(OfficeData?.InAnimationDuration ?? 1000));
                        break;
                }
            }

            SaveWidgetData();
        }

        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            DocumentWidgetPreview documentWidgetPreview = null;
            if (PreviewManager.Instance.GetWidgetPreview(SelectWidget?.Uuid.ToString())
                is DocumentWidgetPreview widgetPreview)
            {
                documentWidgetPreview = widgetPreview;
            }

            switch (e.PropertyName)
            {
                // Reached whenever a command or UpdateCurrentPageIndex changes the page index.
                case "CurrentPageIndex":
                    UpdateCurrentPageIndex(CurrentPageIndex);
                    break;
                case "SelectedAnimationType":
                    if (SelectedAnimationType != null && documentWidgetPreview != null)
                    {
                        documentWidgetPreview.SetEffectType(SelectWidget != null ? SelectedAnimationType.Mvalue : 0);
                    }

                    break;
                case "OnePageDuration":
                    if (SelectWidget != null && OfficeData != null)
                    {
                        OfficeData.OnePageDuration = OnePageDuration;
                        // The widget duration covers every page. Example: 1000 per page with 5
                        // pages gives 5000.
                        SelectWidget.Duration = OfficeData.OnePageDuration * OfficeData.ImagePaths.Count;
                        documentWidgetPreview?.SetWidgetPageDuration((int)OfficeData?.OnePageDuration);
                    }

                    break;
            }

            // Runs for every property of this view model, page browsing included.
            SaveWidgetData();
        }
    }
}
