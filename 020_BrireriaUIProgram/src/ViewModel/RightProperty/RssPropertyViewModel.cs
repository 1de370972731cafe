/*
 * Backs the property panel for an RSS widget. When a widget is set, it loads or builds the
 * widget's RssMediaInfo metadata, copies its values into bindable properties, and then writes each
 * later edit back into that same metadata object and calls SaveWidgetData. Loading runs with the
 * view model's own change handler detached and a loading flag set, so filling the properties does
 * not trigger saves. Edits arrive through three paths: this object's PropertyChanged, the callback
 * of the three text attribute sub-models, and the widget's own PropertyChanged, which also updates
 * the live preview. Page switching and scrolling are kept as a pair of mutually exclusive flags.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.RSS;
using Brireria.UI.Program.qt;
using Brireria.UI.Program.qt.widgets;
using Brireria.UI.Program.ViewModel.RightProperty.Common;
using System.Windows.Input;

namespace Brireria.UI.Program.ViewModel.RightProperty
{
    public class RssPropertyViewModel : WidgetPropertyBaseViewModel
    {
        /// <summary>
        /// A new GUID string is made per instance, so each panel instance gets a group name
        /// distinct from every other.
        /// </summary>
        public string GroupName1 { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// After initRssMediaInfo this is the same object as the selected widget's Metadata, so
        /// writes through RssMediaInfoData change the widget's metadata directly.
        /// </summary>
        private RssMediaInfo _rssMediaInfo;

        /// <summary>
        /// rss属性信息
        /// </summary>
        public RssMediaInfo RssMediaInfoData
        {
            get { return _rssMediaInfo; }
            set { SetProperty(ref _rssMediaInfo, value); }
        }

        /// <summary>
        /// True while OnSetWidgetData reloads the panel; TextFontPropertyChangedAction checks it so
        /// that filling the text sub-models does not save.
        /// </summary>
        private bool IsLoadingTextPropertyInfo { get; set; }
        public ICommand DisplayTypeChange { get; set; }
        /// <summary>
        /// Starts at 600000, but InitViewData replaces it with a whole number of minutes, which
        /// ModelPropertyChanged converts back to milliseconds.
        /// </summary>
        private long _updatePeriod = 10 * 60 * 1000;

        public long UpdatePeriod
        {
            get { return _updatePeriod; }
            set { SetProperty(ref _updatePeriod, value); }
        }

        private bool _titleEnable;
        private TextAttributesBaseViewModel _titleFontDataContext;

        private bool _pubTimeEnable;
        private TextAttributesBaseViewModel _pubTimeDataContext;

        private TextAttributesBaseViewModel _bodyDataContext;

        /// <summary>
        /// Each text sub-model reports edits through TextFontPropertyChangedAction. The commands
        /// accept any argument, and the animation and scroll lists are filled once here, before any
        /// widget is set.
        /// </summary>
        public RssPropertyViewModel()
        {
            _titleFontDataContext = new TextAttributesBaseViewModel()
            {
                PropertyChangedAction = TextFontPropertyChangedAction,
            };
            _pubTimeDataContext = new TextAttributesBaseViewModel()
            {
                PropertyChangedAction = TextFontPropertyChangedAction,
            };
            _bodyDataContext = new TextAttributesBaseViewModel()
            {
                PropertyChangedAction = TextFontPropertyChangedAction,
            };
            DisplayTypeChange = new DelegateCommand<object>(OnDisplayChanged, arg => true);
            AnimationSearchCommand = new DelegateCommand<object>(OnAnimationSearchCommand, arg => true);
            _animationTypeList = new ObservableCollection<MemberValue>(new MemberValue().GetAnimationTypeList());
            ScrollTypeList = MemberValue.GetRSSScrollType();
            IsPageSwitch = true;
        }

        protected override void OnSetWidgetData(WidgetData value)
        {
            if (value == null)
            {
                return;
            }
            // Both handlers are detached before reloading so the property assignments in
            // InitViewData neither write back into the metadata nor save, and so repeated calls do
            // not subscribe the same handler twice.
            value.PropertyChanged -= WidgetModel_PropertyChanged;
            PropertyChanged -= ModelPropertyChanged;
            IsLoadingTextPropertyInfo = true;

            // Formats the localized RSS label with the widget's z-order.
            WidgetOrderName = string.Format(ResourceDictionaryManager.GetResource("Program_RSS"), value.ZOrder);
            InitViewData();

            value.PropertyChanged += WidgetModel_PropertyChanged;
            PropertyChanged += ModelPropertyChanged;
            IsLoadingTextPropertyInfo = false;
        }

        /// <summary>
        /// Maps a changed panel property onto the matching RssMediaInfo field, then saves. Cases
        /// that return skip the save, while property names without a case still reach
        /// SaveWidgetData.
        /// </summary>
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (SelectWidget == null)
                {
                    return;
                }
                switch (e.PropertyName)
                {
                    case "UpdatePeriod":
                        // The panel shows minutes and the metadata keeps milliseconds, so 5
                        // becomes 5 * 60 * 1000 = 300000.
                        RssMediaInfoData.UpdatePeriod = (long)((int)UpdatePeriod * 60 * 1000);
                        break;
                    case "TitleEnable":
                        RssMediaInfoData.TitleEnable = TitleEnable;
                        break;
                    case "PubTimeEnable":
                        RssMediaInfoData.PubTimeEnable = PubTimeEnable;
                        break;
                    case "IsPageSwitch":
                        // Only the flag turning true sets the display type; the false half of a
                        // toggle returns without saving.
                        if (!IsPageSwitch)
                        {
                            return;
                        }
                        RssMediaInfoData.DisplayStyle.Type = SwitchingType.PAGE_SWITCH;
                        break;
                    case "RemainDuration":
                        RssMediaInfoData.DisplayStyle.PageSwitchAttributes.RemainDuration = RemainDuration;
                        break;
                    case "InAnimationDuration":
                        RssMediaInfoData.DisplayStyle.PageSwitchAttributes.InAnimation.Duration =
                            InAnimationDuration;
                        break;
                    case "SelectedAnimationType":
                        // A cleared selection is stored as animation type 0.
                        var animationType = SelectedAnimationType?.Mvalue ?? 0;
                        RssMediaInfoData.DisplayStyle.PageSwitchAttributes.InAnimation.Type =
                            animationType;
                        break;

                    case "IsScroll":
                        if (!IsScroll)
                        {
                            return;
                        }
                        RssMediaInfoData.DisplayStyle.Type = SwitchingType.SCROLL;
                        // On the first switch to scrolling with no scroll type chosen, this
                        // defaults to the first list entry. Assigning SelectedScrollType raises
                        // its own change, which re-enters this method through the
                        // SelectedScrollType case.
                        if (SelectedScrollType == null)
                        {
                            SelectedScrollType = ScrollTypeList.FirstOrDefault();
                            // Enum.Parse throws if Svalue is not a MoveType name; the catch below
                            // logs it and the save for this change is skipped.
                            RssMediaInfoData.DisplayStyle.ScrollAttributes.Effect.MoveType =
                                (MoveType)Enum.Parse(typeof(MoveType),
                                    SelectedScrollType?.Svalue ?? MoveType.NONE.ToString());
                            RssMediaInfoData.DisplayStyle.ScrollAttributes.Effect.SpeedByPixelEnable = false;
                        }
                        break;
                    case "SelectedScrollType":
                        RssMediaInfoData.DisplayStyle.ScrollAttributes.Effect.MoveType =
                            (MoveType)Enum.Parse(typeof(MoveType),
                                SelectedScrollType?.Svalue ?? MoveType.NONE.ToString());
                        break;
                    case "SpeedStep":
                        RssMediaInfoData.DisplayStyle.ScrollAttributes.Effect.Speed = SpeedStep;
                        break;
                    // Selection changes only swap the target widget and carry no edit, so nothing
                    // is saved.
                    case "SelectWidget":
                    case "SelectWidgetContainer":
                        return;
                }

                SaveWidgetData();
            }
            catch (Exception exception)
            {
                // Errors are logged and swallowed, so a bad value does not propagate out of the
                // event handler.
                NLogHelper.LogError("Rss ModelPropertyChanged", exception);
            }
        }

        /// <summary>
        /// Requires a selected widget with metadata, and loads the metadata first because every
        /// later step reads RssMediaInfoData.
        /// </summary>
        private void InitViewData()
        {
            if (SelectWidget == null || SelectWidget.Metadata == null)
            {
                return;
            }
            initRssMediaInfo();
            // Integer division gives whole minutes, and anything under one minute is raised to 1:
            // 90000 ms gives 1, while 30000 ms gives 0 and is shown as 1.
            var tmpUpdatePeriod = RssMediaInfoData.UpdatePeriod / 1000 / 60;
            UpdatePeriod = tmpUpdatePeriod > 0 ? tmpUpdatePeriod : 1;
            UpdateTextInfo();
            initAnimation();
        }

        /// <summary>
        /// Uses typed metadata as it is. Otherwise it parses the metadata's string form as JSON,
        /// falls back to a new RssMediaInfo, and stores the result back on the widget so later
        /// edits land on it.
        /// </summary>
        private void initRssMediaInfo()
        {
            if (SelectWidget.Metadata is RssMediaInfo rssMetadata)
            {
                RssMediaInfoData = rssMetadata;
            }
            else
            {
                var rssMediaInfo = iJsonConvert.DeserializeObject<RssMediaInfo>(SelectWidget.Metadata.ToString());
                if (rssMediaInfo != null)
                {
                    RssMediaInfoData = rssMediaInfo;
                }
                else
                {
                    RssMediaInfoData = new RssMediaInfo();
                }

                SelectWidget.Metadata = RssMediaInfoData;
            }
        }

        /// <summary>
        /// Copies the display mode, page-switch animation and scroll settings into the panel,
        /// setting the two mode flags as complements.
        /// </summary>
        private void initAnimation()
        {
            IsPageSwitch = RssMediaInfoData.DisplayStyle.Type == SwitchingType.PAGE_SWITCH;
            IsScroll = !IsPageSwitch;
            // There is no break, so if several entries share the stored type the last one wins;
            // AnimationName is only updated on a match.
            foreach (var memberValue in AnimationTypeList)
            {
                if (memberValue.Mvalue == Convert.ToInt32(RssMediaInfoData.DisplayStyle.PageSwitchAttributes
                        .InAnimation.Type))
                {
                    SelectedAnimationType = memberValue;
                    AnimationName = memberValue.Member;
                }
            }

            // With no match and no earlier selection, falls back to the entry whose value is 0.
            if (SelectedAnimationType == null)
            {
                SelectedAnimationType =
                    AnimationTypeList.FirstOrDefault(x => x.Mvalue == 0);
            }

            InAnimationDuration = RssMediaInfoData.DisplayStyle.PageSwitchAttributes.InAnimation.Duration;
            var remainDuration = RssMediaInfoData.DisplayStyle.PageSwitchAttributes.RemainDuration;
            // A stored remain duration of zero or less is shown as 1.
            RemainDuration = remainDuration > 0 ? remainDuration : 1;
            // Matches the stored MoveType by its enum name, or else takes the first list entry.
            SelectedScrollType =
                ScrollTypeList.FirstOrDefault(x =>
                    x.Svalue == RssMediaInfoData.DisplayStyle.ScrollAttributes.Effect.MoveType.ToString()) ??
                ScrollTypeList.FirstOrDefault();
            SpeedStep = RssMediaInfoData.DisplayStyle.ScrollAttributes.Effect.Speed;
        }

        /// <summary>
        /// Points each text sub-model at the metadata's own title, publish time and body
        /// attributes, so sub-model edits change the metadata directly.
        /// </summary>
        private void UpdateTextInfo()
        {
            TitleEnable = RssMediaInfoData.TitleEnable;
            TitleFontDataContext.TextPropertyInfo = RssMediaInfoData.TextAttributes.Title;

            PubTimeEnable = RssMediaInfoData.PubTimeEnable;
            PubTimeDataContext.TextPropertyInfo = RssMediaInfoData.TextAttributes.PubTime;

            // Body text is forced on and body images off on every load; these writes go straight
            // to the metadata and are persisted by the next save.
            RssMediaInfoData.BodyEnable = true;
            RssMediaInfoData.BodyImageEnable = false;
            BodyDataContext.TextPropertyInfo = RssMediaInfoData.TextAttributes.Body;
        }


        /// <summary>
        /// Callback from the three text sub-models; it saves unless a reload is in progress or no
        /// widget is selected.
        /// </summary>
        private void TextFontPropertyChangedAction()
        {
            if (IsLoadingTextPropertyInfo)
            {
                return;
            }

            if (SelectWidget == null)
            {
                return;
            }


            SaveWidgetData();
        }


        public bool TitleEnable
        {
            get => _titleEnable;
            set => SetProperty(ref _titleEnable, value);
        }

        public TextAttributesBaseViewModel TitleFontDataContext
        {
            get => _titleFontDataContext;
            set => SetProperty(ref _titleFontDataContext, value);
        }

        public bool PubTimeEnable
        {
            get => _pubTimeEnable;
            set => SetProperty(ref _pubTimeEnable, value);
        }

        public TextAttributesBaseViewModel PubTimeDataContext
        {
            get => _pubTimeDataContext;
            set => SetProperty(ref _pubTimeDataContext, value);
        }

        public TextAttributesBaseViewModel BodyDataContext
        {
            get => _bodyDataContext;
            set => SetProperty(ref _bodyDataContext, value);
        }

        private bool _isPageSwitch = true;

        public bool IsPageSwitch
        {
            get => _isPageSwitch;
            set => SetProperty(ref _isPageSwitch, value);
        }

        private bool _isScroll;

        public bool IsScroll
        {
            get => _isScroll;
            set => SetProperty(ref _isScroll, value);
        }

        /// <summary>
        /// Any argument other than the string Page_Scroll, including null, selects page switching;
        /// the two flags are always set as an exclusive pair.
        /// </summary>
        private void OnDisplayChanged(object obj)
        {
            if (Equals(obj, @"Page_Scroll"))
            {
                IsScroll = true;
                IsPageSwitch = false;
            }
            else
            {
                IsPageSwitch = true;
                IsScroll = false;
            }
        }


        private int _remainDuration;

        public int RemainDuration
        {
            get => _remainDuration;
            set => SetProperty(ref _remainDuration, value);
        }

        private string _AnimationName;

        public string AnimationName
        {
            get => _AnimationName;
            set => SetProperty(ref _AnimationName, value);
        }

        private MemberValue _selectedAnimationType;

        public MemberValue SelectedAnimationType
        {
            get => _selectedAnimationType;
            set
            {
                SetProperty(ref _selectedAnimationType, value);
                // IsMaxAnimationEnabled is false only for the entry with resource key
                // AnimationType1; any other entry, or null, turns it on.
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

        private bool _isMaxAnimationEnabled;

        public bool IsMaxAnimationEnabled
        {
            get => _isMaxAnimationEnabled;
            set => SetProperty(ref _isMaxAnimationEnabled, value);
        }

        private ObservableCollection<MemberValue> _animationTypeList;

        public ObservableCollection<MemberValue> AnimationTypeList
        {
            get => _animationTypeList;
            set => SetProperty(ref _animationTypeList, value);
        }


        public ICommand AnimationSearchCommand { get; set; }

        /// <summary>
        /// Arguments that are not MemberValue are ignored; the name is set before the selection.
        /// </summary>
        public void OnAnimationSearchCommand(object obj)
        {
            if (obj is MemberValue value)
            {
                AnimationName = value.Member;
                SelectedAnimationType = value;
            }
        }

        private long _inAnimationDuration;

        public long InAnimationDuration
        {
            get => _inAnimationDuration;
            set => SetProperty(ref _inAnimationDuration, value);
        }

        private ObservableCollection<MemberValue> _scrollTypeList;

        public ObservableCollection<MemberValue> ScrollTypeList
        {
            get => _scrollTypeList;
            set => SetProperty(ref _scrollTypeList, value);
        }

        private MemberValue? _selectedScrollType;

        public MemberValue? SelectedScrollType
        {
            get => _selectedScrollType;
            set => SetProperty(ref _selectedScrollType, value);
        }

        /// <summary>
        /// Default scroll speed until a widget's stored speed is loaded.
        /// </summary>
        private int _speedStep = 3;

        public int SpeedStep
        {
            get => _speedStep;
            set => SetProperty(ref _speedStep, value);
        }

        /// <summary>
        /// Handles changes raised by the widget model itself. Any property change saves; duration
        /// is also pushed to the widget's live preview, found by UUID, and a DataSource change
        /// additionally runs ProgramCheckAction after the save.
        /// </summary>
        private void WidgetModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.SelectWidget == null) return;

            RssWidgetPreview rssWidgetPreview = null;

            if (SelectWidget != null)
            {
                // The preview may be absent or of another type, in which case rssWidgetPreview
                // stays null and the duration update is skipped.
                var widgetPreview = PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString());
                if (widgetPreview is RssWidgetPreview widget)
                {
                    rssWidgetPreview = widget;
                }
            }

            bool isResetMaterial = false;

            switch (e.PropertyName)
            {
                case "duration":
                    rssWidgetPreview?.SetWidgetDuration(SelectWidget.Duration);
                    break;
                case "DataSource":
                    isResetMaterial = true;
                    break;
            };
            SaveWidgetData();
            if (isResetMaterial)
            {
                ProgramCheckAction?.Invoke();
            }
        }
    }
}
