/*
 * Drives the property panel for a single picture widget. It offers the entry animation types, both
 * as a flat list and grouped by Type, and keeps the chosen type in step with the widget's
 * InAnimation. Changes are pushed to the live preview found through PreviewManager and persisted
 * through SaveWidgetData. OnSetWidgetData loads a widget while the view model's own change handler
 * is detached, then attaches the handlers that react to later edits. ModelPropertyChanged handles
 * edits made in the panel, and SelectWidgetPropertyChanged handles edits to the widget itself.
 * ApplyAllPicture copies the selected widget's timing and animation to the other widgets in its
 * container.
 */
using Config;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.qt.widgets;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Brireria.Core.Program.Models.Enums;
using Brireria.Base.Log;
using System;

namespace Brireria.UI.Program.ViewModel.RightProperty.Image
{
    internal class CommonImagePropertyViewModel : ImagePropertyBaseViewModel
    {
        /// <summary>
        /// Each MemberValue pairs the text in Member, which becomes AnimationName, with the number
        /// in Mvalue that is written to InAnimation.Type.
        /// </summary>
        private List<MemberValue> _animationTypeList;
        public List<MemberValue> AnimationTypeList
        {
            get => _animationTypeList;
            set => SetProperty(ref _animationTypeList, value);
        }

        /// <summary>
        /// Holds the same MemberValue objects as AnimationTypeList, split into one GroupData per
        /// distinct Type, so relabelling the list's entries also relabels the grouped view.
        /// </summary>
        private ObservableCollection<GroupData> _groupAnimationType;
        public ObservableCollection<GroupData> GroupAnimationType
        {
            get => _groupAnimationType;
            set => SetProperty(ref _groupAnimationType, value);
        }
        private MemberValue selectedAnimationType;
        public MemberValue SelectedAnimationType
        {
            get => selectedAnimationType;
            set => SetProperty(ref selectedAnimationType, value);
        }

        /// <summary>
        /// Mirrors the selected widget's Duration; it is set in OnSetWidgetData and refreshed after
        /// every property change of the widget.
        /// </summary>
        private long _maxAnimation;
        public long MaxAnimation
        {
            get => _maxAnimation;
            set => SetProperty(ref _maxAnimation, value);
        }
        private string _AnimationName;
        public string AnimationName
        {
            get => _AnimationName;
            set
            {
                SetProperty(ref _AnimationName, value);
                //如果选择了无动画类型，动画时间输入框不可用
                if (value == ResourceDictionaryManager.GetResource("AnimationType1"))
                {
                    IsMaxAnimationEnabled = false;


                }
                else
                {
                    IsMaxAnimationEnabled = true;
                }
            }
        }
        private bool _isMaxAnimationEnabled;
        public bool IsMaxAnimationEnabled
        {
            get => _isMaxAnimationEnabled;
            set => SetProperty(ref _isMaxAnimationEnabled, value);
        }
        private string _animationButtonImage;
        public string AnimationButtonImage
        {
            get { return _animationButtonImage; }
            set { SetProperty(ref _animationButtonImage, value); }
        }

        public CommonImagePropertyViewModel()
        {
            CommonAppConfig.AppLanguageChanged += LangChanged;
            AnimationTypeList = new MemberValue().GetAnimationTypeList();
            // GroupBy keeps the first-seen order of the Type keys and of the items within each
            // group, so the grouped view follows the order GetAnimationTypeList returns.
            IEnumerable<GroupData> groups = AnimationTypeList.GroupBy(p => p.Type).Select(g => new GroupData
            {
                Key = g.Key,
                Items = new ObservableCollection<MemberValue>(g.ToList())
            });
            GroupAnimationType = new ObservableCollection<GroupData>(groups);

            InAnimationDurationChange = new DelegateCommand<object>(OnInAnimationDurationChange, arg => true);
            AnimationSearchCommand = new DelegateCommand<object>(OnAnimationSearchCommand, arg => true);
            ApplyAllPicture = new DelegateCommand<object>(OnApplyAllPicture, arg => true);

            // Attached last so that filling AnimationTypeList and GroupAnimationType above does
            // not trigger a save.
            PropertyChanged += ModelPropertyChanged;
        }
        /// <summary>
        /// Relabels the existing entries and group keys in place rather than rebuilding them, so
        /// SelectedAnimationType stays the same object. Reassigning AnimationName from the new
        /// Member text recomputes IsMaxAnimationEnabled and also saves through
        /// ModelPropertyChanged. Any exception is logged and not rethrown.
        /// </summary>
        private void LangChanged(object sender, LanguageType e)
        {
            try
            {
                NLogHelper.LogDebug($"InAnimationPicker LangChanged {e}");

                MemberValue.UpdateMember(AnimationTypeList.Select(p => p).ToList());

                GroupData.UpdateKey(GroupAnimationType.Select(p => p).ToList());

                if (selectedAnimationType?.Member != null)
                {
                    AnimationName = selectedAnimationType?.Member;
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("多语言异常", ex);
            }
        }

        /// <summary>
        /// Runs for any property change on the selected WidgetData. MaxAnimation is refreshed every
        /// time, the preview receives the duration only when Duration itself changed, and the
        /// widget is saved in every case.
        /// </summary>
        private void SelectWidgetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            WidgetPreviewBase previewWidget = PreviewManager.Instance.GetWidgetPreview(SelectWidget?.Uuid.ToString());

            MaxAnimation = SelectWidget == null ? 0 : SelectWidget.Duration;
            switch (e.PropertyName)
            {
                case nameof(SelectWidget.Duration):
                    if (previewWidget != null)
                    {
                        previewWidget.SetWidgetDuration(SelectWidget == null ? 0 : SelectWidget.Duration);
                    }
                    break;
                case nameof(SelectWidget.RepeatCount):
                    break;
            }

            SaveWidgetData();
        }

        /// <summary>
        /// Handles changes to this view model's own properties. A new SelectedAnimationType is
        /// written to InAnimation.Type (0 when cleared) only if the widget already has an
        /// InAnimation. Changes of SelectWidget or SelectWidgetContainer return before saving,
        /// while every other property, including AnimationName and IsMaxAnimationEnabled, ends in
        /// SaveWidgetData.
        /// </summary>
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            WidgetPreviewBase widget = null;
            if (SelectWidget != null) widget = PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString());

            switch (e.PropertyName)
            {
                case nameof(SelectedAnimationType):
                    if (SelectWidget is { InAnimation: not null })
                    {
                        SelectWidget.InAnimation.Type = selectedAnimationType == null ? 0 : selectedAnimationType.Mvalue;

                        if (widget is PictureWidgetPreview previewWidget) previewWidget.SetWidgetEffectType(SelectWidget?.InAnimation?.Type ?? 0);
                    }
                    break;
                case nameof(SelectWidget):
                case nameof(SelectWidgetContainer):
                    return;
            }
            SaveWidgetData();
        }
        public ICommand InAnimationDurationChange { get; set; }
        /// <summary>
        /// Reads the duration from the model and ignores the command argument. The save runs even
        /// when there is no picture preview.
        /// </summary>
        public void OnInAnimationDurationChange(object obj)
        {
            WidgetPreviewBase widget = null;
            if (SelectWidget != null) widget = PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString());
            if (widget is PictureWidgetPreview previewWidget)
            {
                // Here SelectWidget is known to be non-null; a missing InAnimation gives 0.
                previewWidget.SetWidgetEffectDuration(SelectWidget?.InAnimation?.Duration ?? 0);
            }
            SaveWidgetData();
        }
        public ICommand AnimationSearchCommand { get; set; }

        /// <summary>
        /// Arguments that are not a MemberValue are ignored. AnimationName is set first, so the
        /// name and IsMaxAnimationEnabled are already current when the new type is written to the
        /// widget.
        /// </summary>
        public void OnAnimationSearchCommand(object obj)
        {
            MemberValue member = obj as MemberValue;
            if (member != null)
            {
                AnimationName = member.Member;
                SelectedAnimationType = member;
            }
        }

        public ICommand ApplyAllPicture { get; set; }

        /// <summary>
        /// Copies the selected widget's Duration and RepeatCount to every non-null widget in the
        /// container, whatever its media type, and then lets OnApplyPic copy the animation.
        /// Enum.Parse throws if an item's Type names no MediaTypeEnum member. The save and the
        /// success tip run even when there is no container or selection.
        /// </summary>
        public void OnApplyAllPicture(object obj)
        {
            if (SelectWidgetContainer?.Contents != null && SelectWidget != null)
            {
                foreach (WidgetData item in SelectWidgetContainer.Contents.Widgets)
                {
                    if (item != null)
                    {
                        MediaTypeEnum mediaTypeEnum = (MediaTypeEnum)Enum.Parse(typeof(MediaTypeEnum), item.Type);
                        WidgetPreviewBase previewWidget = PreviewManager.Instance.GetWidgetPreview(item.Uuid.ToString());
                        previewWidget?.SetWidgetDuration(SelectWidget == null ? 0 : SelectWidget.Duration);
                        item.RepeatCount = SelectWidget?.RepeatCount;
                        item.Duration = SelectWidget == null ? 0 : SelectWidget.Duration;
                        OnApplyPic(previewWidget, item, mediaTypeEnum);
                    }
                }
            }
            SaveWidgetData();
            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Control_ModeSuccessTip"), ResultType.Success);
        }

        /// <summary>
        /// Only picture items take the selected widget's InAnimation type and duration, on the
        /// model and on their PictureWidgetPreview; a missing source animation gives 0 for both.
        /// </summary>
        private void OnApplyPic(WidgetPreviewBase previewWidget, WidgetData item, MediaTypeEnum mediaTypeEnum)
        {
            if (mediaTypeEnum == MediaTypeEnum.PICTURE)
            {
                if (item?.InAnimation != null)
                {
                    // Only target items that already have an InAnimation object are updated.
                    item.InAnimation.Type = SelectWidget?.InAnimation?.Type ?? 0;
                    item.InAnimation.Duration = SelectWidget?.InAnimation?.Duration ?? 0;
                }
                if (previewWidget is PictureWidgetPreview picPlayer)
                {
                    picPlayer.SetWidgetEffectType(SelectWidget?.InAnimation?.Type ?? 0);
                    picPlayer.SetWidgetEffectDuration(SelectWidget?.InAnimation?.Duration ?? 0);
                }
            }
        }
        /// <summary>
        /// Both handlers are detached first so that choosing the type and name here neither writes
        /// back to the widget nor saves; they are reattached at the end. Using -= before += keeps
        /// repeated calls for the same widget from subscribing twice. The loop has no break, so
        /// when several entries share the stored Type, the last one is selected.
        /// </summary>
        protected override void OnSetWidgetData(WidgetData value)
        {
            if (value == null) return;

            value.PropertyChanged -= SelectWidgetPropertyChanged;
            PropertyChanged -= ModelPropertyChanged;
            if (AnimationTypeList != null && AnimationTypeList.Count > 0)
            {
                foreach (MemberValue item in AnimationTypeList)
                {
                    if (value.InAnimation != null && item.Mvalue == Convert.ToInt32(value.InAnimation.Type))
                    {
                        SelectedAnimationType = item;
                        AnimationName = item.Member;
                    }
                }
                if (SelectedAnimationType == null)
                {
                    // This fallback applies only while SelectedAnimationType is still null.
                    SelectedAnimationType = AnimationTypeList.FirstOrDefault(x => x.Mvalue == 0);
                }

            }
            // Still runs with ModelPropertyChanged detached, so setting MaxAnimation and
            // WidgetOrderName does not save.
            MaxAnimation = value.Duration;
            WidgetOrderName = string.Format(ResourceDictionaryManager.GetResource("Program_Picture"), value.ZOrder);

            value.PropertyChanged += SelectWidgetPropertyChanged;
            PropertyChanged += ModelPropertyChanged;
        }
    }
}
