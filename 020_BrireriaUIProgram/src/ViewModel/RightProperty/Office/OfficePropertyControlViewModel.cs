/*
 * Shared base for document property panels. When a widget is selected, it reads OfficeData from
 * the widget's metadata and matches the stored entry animation against the list from MemberValue.
 * It also builds the panel title from the widget's position among widgets of its type and records
 * whether the source file exists. It listens to both the widget and OfficeData: widget changes are
 * saved and a Duration change is sent to the preview, while OfficeData changes go to a virtual
 * handler that subclasses fill in. The constructor attaches OnPropertyChanged to this object's own
 * PropertyChanged, so overrides in subclasses receive every bindable change.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Brireria.Base.Uitls;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.Office;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.qt.widgets;

namespace Brireria.UI.Program.ViewModel.RightProperty.Office
{
    public class OfficePropertyControlViewModel : WidgetPropertyBaseViewModel
    {
        private ObservableCollection<MemberValue> _animationTypeList;

        private MemberValue _selectedAnimationType;

        private bool _isMaxAnimationEnabled;

        private long _maxAnimation;

        private OfficeData _officeData;

        private bool _isFileExist = false;

        public OfficePropertyControlViewModel()
        {
            AnimationTypeList = new ObservableCollection<MemberValue>(new MemberValue().GetAnimationTypeList());
            _animationTypeList = AnimationTypeList;
            PropertyChanged += OnPropertyChanged;
        }

        public ObservableCollection<MemberValue> AnimationTypeList
        {
            get { return _animationTypeList; }
            set { SetProperty(ref _animationTypeList, value); }
        }

        public MemberValue SelectedAnimationType
        {
            get { return _selectedAnimationType; }
            set
            {
                SetProperty(ref _selectedAnimationType, value);
                // Only the entry with resource key AnimationType1 disables the maximum-animation
                // field; every other entry, and no selection at all, enables it.
                if (value != null && value.ResourceKey == "AnimationType1")
                {
                    IsMaxAnimationEnabled = false;
                }
                else
                {
                    IsMaxAnimationEnabled = true;
                }
            }
        }

        public bool IsMaxAnimationEnabled
        {
            get { return _isMaxAnimationEnabled; }
            set { SetProperty(ref _isMaxAnimationEnabled, value); }
        }

        public long MaxAnimation
        {
            get { return _maxAnimation; }
            set { SetProperty(ref _maxAnimation, value); }
        }

        public OfficeData OfficeData
        {
            get { return _officeData; }
            set { SetProperty(ref _officeData, value); }
        }

        public bool IsFileExist
        {
            get { return _isFileExist; }
            set { SetProperty(ref _isFileExist, value); }
        }

        /// <summary>
        /// Saves on every widget property change, even when no preview is registered. A Duration
        /// change also resets MaxAnimation to OnePageDuration, or to 1000 without OfficeData, and
        /// sends the widget duration to the preview.
        /// </summary>
        protected virtual void SelectWidgetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DocumentWidgetPreview documentWidgetPreview =
                PreviewManager.Instance.GetWidgetPreview(SelectWidget?.Uuid.ToString()) as DocumentWidgetPreview;

            if (documentWidgetPreview != null && e.PropertyName == "Duration")
            {
                MaxAnimation = OfficeData?.OnePageDuration ?? 1000;
                documentWidgetPreview.SetWidgetDuration(SelectWidget == null ? 0 : SelectWidget.Duration);
            }

            SaveWidgetData();
        }

        protected override void OnSetWidgetData(WidgetData value)
        {
            if (value == null)
            {
                return;
            }

            OfficeData = value.GetMetadata<OfficeData>();
            // Becomes null when no listed entry has the stored InAnimationType, and through the
            // setter that also enables MaxAnimation.
            SelectedAnimationType = AnimationTypeList.FirstOrDefault(x => x.Mvalue == OfficeData?.InAnimationType);
            value.PropertyChanged -= SelectWidgetPropertyChanged;
            value.PropertyChanged += SelectWidgetPropertyChanged;
            // Without a container the widget list is empty, so the title shows index 1.
            WidgetOrderName = string.Format(ResourceDictionaryManager.GetResource("Program_Office"),
                GetOfficeIndex(SelectWidgetContainer?.Contents.Widgets ?? new ObservableCollection<WidgetData>(), value));

            IsFileExist = FileHelper.IsExistFile(value.OriginalDataSource);
            // Falls back to the widget's own Duration when no OfficeData was read from the
            // metadata.
            MaxAnimation = OfficeData != null ? OfficeData.OnePageDuration : value.Duration;
            if (OfficeData != null)
            {
                OfficeData.PropertyChanged -= OfficeDataOnPropertyChanged;
                OfficeData.PropertyChanged += OfficeDataOnPropertyChanged;
            }
        }

        protected virtual void OfficeDataOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Gives the 1-based position of value among widgets of the same Type, in collection order.
        /// Example: for [sheet A, video, sheet B] the result for sheet B is 2. If value is absent,
        /// the result is one more than the number of same-type widgets.
        /// </summary>
        private int GetOfficeIndex(ObservableCollection<Core.Program.Model.Data.WidgetData> contentsWidgets,
            WidgetData value)
        {
            int count = 1;
            foreach (var item in contentsWidgets)
            {
                if (item.Type == value.Type)
                {
                    if (item.Uuid == value.Uuid)
                    {
                        return count;
                    }

                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Copies the chosen animation's Mvalue into OfficeData, or 0 when the selection is
        /// cleared; subclasses call this before their own cases.
        /// </summary>
        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedAnimationType" && OfficeData != null)
            {
                OfficeData.InAnimationType = SelectedAnimationType?.Mvalue ?? 0;
            }
        }
    }
}
