/*
 * Property view model for a spreadsheet widget that mirrors the widget's OfficeData into bindable
 * fields for scroll mode, fixed rows and scroll speed, and writes user edits back. When a widget
 * is set, the base class loads OfficeData; this class then copies its values, subscribes to its
 * changes and sends the image list, header image and duration to the widget's
 * DocumentWidgetPreview. Edits arrive through OnPropertyChanged, which the base constructor
 * attaches to this object's own PropertyChanged. Each edit updates OfficeData and the preview, and
 * a mode or row edit also regenerates the image group through OfficeToImageGroupHelper. Changes
 * raised by OfficeData itself are saved, and an ImagePaths change is also sent to the preview
 * again.
 */
using System.Collections.Generic;
using System.Linq;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Helper.Office;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel.Office;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Program.Helper;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.qt.widgets;

namespace Brireria.UI.Program.ViewModel.RightProperty.Office
{
    public class ExcelPropertyControlViewModel : OfficePropertyControlViewModel
    {
        private bool _isCheckedPlayTypeScroll;
        private int _fixedRows = 0;


        private int _speedStep = 3;
        public ExcelPropertyControlViewModel()
        {

        }

        /// <summary>
        /// Only refreshes the preview: it sends the full image list, the header image path and the
        /// widget duration, and tracks no page index. Nothing happens when no DocumentWidgetPreview
        /// is registered for the selected widget's Uuid.
        /// </summary>
        private void UpdateCurrentPageIndex()
        {
            DocumentWidgetPreview documentWidgetPreview =
                PreviewManager.Instance.GetWidgetPreview(SelectWidget?.Uuid.ToString())
                    as DocumentWidgetPreview;
            if (documentWidgetPreview != null)
            {
                documentWidgetPreview.SetPictureList(GetImagePaths());
                documentWidgetPreview.SetHeaderPath(OfficeData?.HeadImagePath);
                if (SelectWidget != null)
                {
                    documentWidgetPreview.SetWidgetDuration(SelectWidget.Duration);
                }
            }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy. A new empty list is returned when there is
        /// no OfficeData or it has no paths, so the preview gets an empty list rather than null in
        /// those cases.
        /// </summary>
        private List<string> GetImagePaths()
        {
            var count = OfficeData?.ImagePaths.Count ?? 0;
            if (OfficeData == null || count == 0)
            {
                return new List<string>();
            }

            return OfficeData.ImagePaths;
        }

        public bool IsCheckedPlayTypeScroll
        {
            get { return _isCheckedPlayTypeScroll; }
            set { SetProperty(ref _isCheckedPlayTypeScroll, value); }
        }

        public int SpeedStep
        {
            get { return _speedStep; }
            set { SetProperty(ref _speedStep, value); }
        }

        public int FiledRows
        {
            get { return _fixedRows; }
            set { SetProperty(ref _fixedRows, value); }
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
                // The per-pixel speed flag is cleared on every load and again on every SpeedStep
                // edit, so the stored data pairs Effect.Speed with that flag off.
                OfficeData.ScrollAttributes.Effect.SpeedByPixelEnable = false;
                // Removing the handler before adding it keeps a single subscription when the same
                // OfficeData is selected again.
                OfficeData.PropertyChanged -= OfficeDataOnPropertyChanged;
                OfficeData.PropertyChanged += OfficeDataOnPropertyChanged;
                // FiledRows is loaded before IsCheckedPlayTypeScroll. If assigning the mode raises
                // a change, the scroll branch of OnPropertyChanged copies FiledRows into
                // OfficeData.FixedRows, so FiledRows must already hold this widget's stored value
                // and not a previous widget's.
                FiledRows = OfficeData.FixedRows;
                IsCheckedPlayTypeScroll = OfficeData.Type == SwitchingType.SCROLL ? true : false;
                MaxAnimation = OfficeData.OnePageDuration;
                SpeedStep = OfficeData.ScrollAttributes.Effect.Speed;
            }

            // Also runs without OfficeData; the preview then receives an empty list and a null
            // header path.
            UpdateCurrentPageIndex();
        }

        private void OfficeDataOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Every OfficeData change is saved, but only an ImagePaths change also sends the list
            // to the preview again.
            if (e.PropertyName == "ImagePaths")
            {
                UpdateCurrentPageIndex();
            }

            SaveWidgetData();
        }

        /// <summary>
        /// Receives this view model's own property changes after the base handler has run. The
        /// preview is looked up once and may be null; each case still updates OfficeData in that
        /// case.
        /// </summary>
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
                case "IsCheckedPlayTypeScroll":
                    if (SelectWidget != null && OfficeData != null)
                    {
                        OfficeData.Type = IsCheckedPlayTypeScroll
                            ? SwitchingType.SCROLL
                            : SwitchingType.PAGE_SWITCH;
                        // Leaving scroll mode sets FixedRows to 0 and clears the header image;
                        // entering it restores the rows kept in FiledRows. Example: with FiledRows
                        // 2, switching to page mode gives FixedRows 0 and switching back gives 2
                        // again. The image group is regenerated in both directions.
                        if (!IsCheckedPlayTypeScroll)
                        {
                            OfficeData.FixedRows = 0;
                            documentWidgetPreview?.SetHeaderPath("");
                        }
                        else
                        {
                            OfficeData.FixedRows = FiledRows;
                        }

                        documentWidgetPreview?.SetDisplayType(OfficeData.Type);
                        ReLoadOfficePictureList(SelectWidget);
                    }

                    break;
                case "SpeedStep":
                    if (SelectWidget != null && OfficeData != null)
                    {
                        OfficeData.ScrollAttributes.Effect.Speed = SpeedStep;
                        OfficeData.ScrollAttributes.Effect.SpeedByPixelEnable = false;
                        documentWidgetPreview?.SetWidgetScrollSpeed(SpeedStep);
                        SaveWidgetData();
                    }

                    break;
                case "FiledRows":
                    if (SelectWidget != null && OfficeData != null && SelectWidgetContainer != null)
                    {
                        // Fixed rows are allowed only when the selected widget is alone in its
                        // container. Example: the container holds this sheet and one video, and
                        // the user enters 2. An error is shown, FiledRows reverts to the stored
                        // FixedRows and nothing is reloaded. Entering 0 always passes this check.
                        var isMulUuid = SelectWidgetContainer.Contents.Widgets.Any(x =>
                            x.Uuid != SelectWidget.Uuid);
                        if (FiledRows > 0 && isMulUuid)
                        {
                            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("ExcelFixRowsTips"),
                                ResultType.Error);
                            FiledRows = OfficeData.FixedRows;
                            return;
                        }

                        OfficeData.FixedRows = FiledRows;
                        ReloadOfficePictureList();
                    }

                    break;
            }
        }

        public void ReloadOfficePictureList()
        {
            if (SelectWidget != null)
            {
                ReLoadOfficePictureList(SelectWidget);
            }
        }

        /// <summary>
        /// Shows the loading indicator and hides it when the helper invokes its callback, whatever
        /// result code that callback reports. The preview is captured before the call, so the
        /// callback hides loading on that same preview even if the selection has changed by then.
        /// </summary>
        private void ReLoadOfficePictureList(WidgetData selectWidget)
        {
            DocumentWidgetPreview documentWidgetPreview = null;
            if (PreviewManager.Instance.GetWidgetPreview(SelectWidget?.Uuid.ToString())
                is DocumentWidgetPreview widgetPreview)
            {
                documentWidgetPreview = widgetPreview;
            }

            documentWidgetPreview?.SetLoadingShow(true);
            OfficeToImageGroupHelper.OfficeToImageGroup(selectWidget, (code) =>
            {
                documentWidgetPreview?.SetLoadingShow(false);
            });
        }
    }
}
