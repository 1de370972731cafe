/*
 * Property panel view model for a non-Jt GIF widget. When widget data is assigned, it subscribes
 * to that widget's property changes. A duration change is pushed to the live preview, and every
 * change is saved. The apply-to-all command copies the selected GIF's duration, repeat count and
 * entry animation to every GIF in the same container, then saves and shows a success notice.
 */
using Brireria.Base.Uitls;
using Brireria.Core.Program.Model;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.qt.widgets;
using Brireria.UI.Program.View;
using System;
using System.ComponentModel;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;
using System.Windows;
using Brireria.Base.Utils.Helper;

namespace Brireria.UI.Program.ViewModel.RightProperty.Gif
{
    public class CommonGifPropertyViewModel : GifPropertyBaseViewModel
    {
        public ICommand ApplyAllPicture { get; set; }

        public CommonGifPropertyViewModel()
        {
            IsJt = false;
            ApplyAllPicture = new DelegateCommand<object>(OnApplyAllPicture, arg => true);
        }

        /// <summary>
        /// Handles changes raised by the selected widget's data. A duration change is forwarded to
        /// the matching preview by Uuid. A null widget sends a duration of 0.
        /// </summary>
        private void SelectWidgetPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Duration":
                    PreviewManager.Instance.GetWidgetPreview(SelectWidget?.Uuid.ToString())
                        ?.SetWidgetDuration(SelectWidget?.Duration ?? 0);
                    break;
                case "RepeatCount":
                    // A repeat count change needs no preview update, so it falls through to the
                    // save below.
                    break;
            }

            // Any change, including names not listed above, ends in SaveWidgetData.
            SaveWidgetData();
        }


        protected override void OnSetWidgetData(WidgetData value)
        {
            if (value == null) return;


            // Removing the handler before adding it keeps one subscription when the same data
            // object is assigned more than once.
            value.PropertyChanged -= SelectWidgetPropertyChanged;
            value.PropertyChanged += SelectWidgetPropertyChanged;
            WidgetOrderName = string.Format(ResourceDictionaryManager.GetResource("Program_gif"), value.ZOrder);
        }

        #region 应用到



        public void OnApplyAllPicture(object obj)
        {
            if (SelectWidgetContainer != null && SelectWidgetContainer.Contents != null)
            {
                WidgetPreviewBase? previewWidget = null;
                foreach (WidgetData item in SelectWidgetContainer.Contents.Widgets)
                {
                    // Enum.Parse throws if a widget's Type string is not a MediaTypeEnum name,
                    // which stops the loop.
                    MediaTypeEnum mediaTypeEnum = (MediaTypeEnum)Enum.Parse(typeof(MediaTypeEnum), item.Type);
                    previewWidget = ApplyPic(previewWidget, item, mediaTypeEnum);
                }
            }

            // Save and the success notice run even when there is no container or content to
            // update.
            SaveWidgetData();
            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_ModeSuccessTip"), ResultType.Success);
        }

        /// <summary>
        /// Each call looks up the preview for the given item anew and returns it. Widgets that are
        /// not GIFs are returned unchanged.
        /// </summary>
        private WidgetPreviewBase? ApplyPic(WidgetPreviewBase previewWidget, WidgetData item,
            MediaTypeEnum mediaTypeEnum)
        {
            if (SelectWidget != null)
            {
                previewWidget = PreviewManager.Instance.GetWidgetPreview(item?.Uuid.ToString());
                if (mediaTypeEnum == MediaTypeEnum.GIF)
                {
                    previewWidget?.SetWidgetDuration(SelectWidget.Duration);
                    // The repeat count is written to the data model, not to the preview.
                    if (item != null) item.RepeatCount = SelectWidget.RepeatCount;
                    if (previewWidget is GifWidgetPreview gifWidgetPreview)
                    {
                        // A missing entry animation resets the preview's effect type and effect
                        // duration to 0.
                        gifWidgetPreview.SetWidgetEffectType(SelectWidget?.InAnimation?.Type ?? 0);
                        gifWidgetPreview.SetWidgetEffectDuration(SelectWidget?.InAnimation == null
                            ? 0
                            : SelectWidget.InAnimation.Duration);
                    }
                }
            }

            return previewWidget;
        }

        #endregion
    }
}
