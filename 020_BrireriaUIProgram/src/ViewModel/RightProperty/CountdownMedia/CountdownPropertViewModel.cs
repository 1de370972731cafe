/*
 * Property panel view model for a countdown widget. When widget data is set, OnSetWidgetData loads
 * the Countdown metadata, fills the UI properties and pushes every value to the widget's preview,
 * with its own change handlers detached meanwhile. After that, each edit raises PropertyChanged.
 * ModelPropertyChanged then writes the value into the Countdown object, updates the preview and
 * calls SaveWidgetData. Font edits go through a nested TextAttributesBaseViewModel that edits the
 * countdown's TextAttributes object directly and reports back through
 * TextFontPropertyChangedAction. Flash times are shown as two whole numbers summing to ALL_TIME
 * and are stored and sent multiplied by 100.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.JsonModel.CountdownMedia;
using Brireria.UI.Program.ViewModel.RightProperty.AnalogClock;
using Brireria.UI.Program.ViewModel.RightProperty.Common;
using System;
using System.ComponentModel;
using System.Windows.Media;

namespace Brireria.UI.Program.ViewModel.RightProperty.CountdownMedia
{
    /// <summary>
    /// 倒计时组件媒体属性
    /// </summary>
    public class CountdownPropertViewModel : WidgetPropertyBaseViewModel
    {
        #region 常量
        /// <summary>
        /// 默认开始倒计时值
        /// </summary>
        private const int DEFAULT_STARTNUMBER = 5;
        /// <summary>
        /// 最小开始倒计时值
        /// </summary>
        private const int MIN_STARTNUMBER = 5;
        /// <summary>
        /// 最大开始倒计时值
        /// </summary>
        private const int MAX_STARTNUMBER = 999;
        /// <summary>
        /// 默认闪烁剩余值
        /// </summary>
        private const int DEFAULT_MINTWINKLENUM = 1;
        /// <summary>
        /// 闪烁总时间
        /// </summary>
        private const int ALL_TIME = 10;
        #endregion 常量

        #region 私有变量
        /// <summary>
        ///倒计时 实例信息
        /// </summary>
        private Countdown _countdownInfo = new Countdown();
        /// <summary>
        /// 背景颜色
        /// </summary>
        private SolidColorBrush _backgroundColor = new SolidColorBrush(Colors.Transparent);
        /// <summary>
        /// 倒计时初始值
        /// </summary>
        private int _startNumber = DEFAULT_STARTNUMBER;
        /// <summary>
        /// 倒计时最小值
        /// </summary>
        private int _minStartNumber = MIN_STARTNUMBER;
        /// <summary>
        /// 倒计时最大值
        /// </summary>
        private int _maxStartNumber = MAX_STARTNUMBER;
        /// <summary>
        /// 闪烁起始数字
        /// </summary>
        private int _twinkleNum = DEFAULT_STARTNUMBER;
        /// <summary>
        /// 闪烁最小值
        /// </summary>
        private int _minTwinkleNum = DEFAULT_MINTWINKLENUM;
        /// <summary>
        /// 闪烁最大值
        /// </summary>
        private int _maxTwinkleNum = DEFAULT_STARTNUMBER;
        /// <summary>
        /// 亮的时间
        /// </summary>
        private int _lightTime = DEFAULT_STARTNUMBER;
        /// <summary>
        /// 闪烁的时间
        /// </summary>
        private int _blackTime = DEFAULT_STARTNUMBER;
        /// <summary>
        /// False until InitViewData copies the values from the Countdown metadata.
        /// </summary>
        private bool _isTwoNum;
        private bool _isTwinkle;
        #endregion 私有变量

        #region 构造函数
        public CountdownPropertViewModel()
        {           
            // Created once per panel; its TextPropertyInfo is only pointed at a countdown's text
            // attributes later, in UpdateTextInfo.
            _textFontDataContext = new TextAttributesBaseViewModel { PropertyChangedAction = TextFontPropertyChangedAction };
            PropertyChanged += ModelPropertyChanged;
        }
       
        #endregion 构造函数

        #region 自定义方法
        private void SelectWidgetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var widget = qt.PreviewManager.Instance.GetWidgetPreview(SelectWidget?.Uuid.ToString());
            // Only Duration is forwarded to the preview, falling back to 10 when no widget is
            // selected; every widget-data change still reaches SaveWidgetData.
            if(e.PropertyName == nameof(SelectWidget.Duration))
            {
                widget?.SetWidgetDuration(SelectWidget == null ? 10 : SelectWidget.Duration);
            }
            SaveWidgetData();
        }

        protected override void OnSetWidgetData(WidgetData widgetData)
        {
            // Null data returns before any handler is detached or the flag is set.
            if(widgetData is null)
            {
                return;
            }
            // Removing before adding means this object holds at most one subscription on the given
            // widgetData when it is set again.
            widgetData.PropertyChanged -= SelectWidgetPropertyChanged;
            PropertyChanged -= ModelPropertyChanged;

            // The flag makes TextFontPropertyChangedAction ignore the callback fired by the nested
            // model's UpData during loading. The detached handler likewise stops InitViewData's
            // property sets from writing back or saving.
            IsLoadingTextPropertyInfo = true;
            // The localized Countdown_Text resource followed by the number from GetWidgetIndex.
            WidgetOrderName = ResourceDictionaryManager.GetResource("Countdown_Text") + GetWidgetIndex().ToString();
            InitViewData();
            widgetData.PropertyChanged += SelectWidgetPropertyChanged;
            PropertyChanged += ModelPropertyChanged;
            IsLoadingTextPropertyInfo = false;
        }     
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (SelectWidget is null)
                {
                    return;
                }                

                // Without a countdown preview for this widget, the handler returns before updating
                // the Countdown object or saving.
                var imgPreview = qt.PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString()) as qt.widgets.CountdownWidgetPreview;
                if(imgPreview is null)
                {
                    return;
                }

                switch (e.PropertyName)
                {
                    case nameof(BackgroundColor):
                        SelectWidget.BackgroundColor = BackgroundColor.ToString();
                        imgPreview.SetBackgroundColor(SelectWidget.BackgroundColor);
                        break;
                    case nameof(StartNumber):
                        // Values below MinStartNumber (5) are ignored entirely; typing 3 updates
                        // neither the model nor the preview, and nothing is saved.
                        if (StartNumber < MinStartNumber)
                            return;
                        _countdownInfo.StartNumber = StartNumber;
                        imgPreview.SetStartNumber(StartNumber);
                        // MaxTwinkleNum follows StartNumber, and TwinkleNum is lowered to fit. For
                        // example, StartNumber 8 with TwinkleNum 12 sets TwinkleNum to 8, which
                        // re-enters this handler and updates the model and preview before the
                        // outer save.
                        MaxTwinkleNum = StartNumber;
                        if(TwinkleNum>MaxTwinkleNum)
                        {
                            TwinkleNum=MaxTwinkleNum;
                        }
                        break;
                    case nameof(IsTwoNum):

                        _countdownInfo.IsTwoNum = IsTwoNum;
                        imgPreview.SetMaxTwoNumber(IsTwoNum);
                        break;
                    
                    case nameof(IsTwinkle):
                        // Toggling flashing resends both times scaled by 100, but only IsTwinkle
                        // itself is written to the model here.
                        int twinkLightTime = LightTime * 100;
                        int twinkBlackTime = BlackTime * 100;
                        _countdownInfo.Twinkle.IsTwinkle = IsTwinkle;
                        imgPreview.SetTwinkLightTime(twinkLightTime);
                        imgPreview.SetTwinkBlackTime(twinkBlackTime);
                        imgPreview.SetTwinkEnable(IsTwinkle);
                        break;
                    case nameof(TwinkleNum):
                        _countdownInfo.Twinkle.TwinkleNum = TwinkleNum;
                        imgPreview.SetTwinkStartNumber(TwinkleNum);
                        break;
                    case nameof(LightTime):
                        // Light and black times always sum to ALL_TIME. For example, LightTime 3
                        // sets BlackTime to 7, stored as 300 and 700. The handler is detached
                        // around the complementary set so it does not bounce back into the
                        // BlackTime case.
                        twinkLightTime = LightTime * 100;
                        _countdownInfo.Twinkle.LightTime = twinkLightTime;
                        imgPreview.SetTwinkLightTime(twinkLightTime);
                        //互相转换
                        PropertyChanged -= ModelPropertyChanged;
                        BlackTime = ALL_TIME - LightTime;
                        twinkBlackTime = BlackTime * 100;
                        _countdownInfo.Twinkle.BlackTime = twinkBlackTime;
                        imgPreview.SetTwinkBlackTime(twinkBlackTime);
                        PropertyChanged += ModelPropertyChanged;
                        break;
                    case nameof(BlackTime):
                        twinkBlackTime = BlackTime * 100;
                        _countdownInfo.Twinkle.BlackTime = twinkBlackTime;
                        imgPreview.SetTwinkBlackTime(twinkBlackTime);
                        //互相转换
                        PropertyChanged -= ModelPropertyChanged;
                        LightTime = ALL_TIME - BlackTime;
                        twinkLightTime = LightTime * 100;
                        _countdownInfo.Twinkle.LightTime = twinkLightTime;
                        imgPreview.SetTwinkLightTime(twinkLightTime);
                        PropertyChanged += ModelPropertyChanged;
                        break;
                    // Selection changes return before SaveWidgetData, so switching widgets does
                    // not save.
                    case nameof(SelectWidget):
                    case nameof(SelectWidgetContainer):
                        return;
                }
                // Any other property, including ones with no case such as MaxTwinkleNum, also ends
                // in a save.
                SaveWidgetData();
            }
            catch (Exception ex)
            {
                // Errors are only logged and not rethrown, so a failed preview call leaves the UI
                // value changed without a save.
                NLogHelper.LogError("AnalogClockPropertBaseViewModel ModelPropertyChanged", ex);
            }
        }
  
        /// <summary>
        /// 字体属性改变回调
        /// </summary>
        private void TextFontPropertyChangedAction()
        {
            // The flag is set only while OnSetWidgetData runs, so the refresh from loading text
            // attributes neither reaches the preview nor saves.
            if (IsLoadingTextPropertyInfo)
                return;
            if (SelectWidget is null)
            {
                return;
            }

            var textPreView = qt.PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString()) as qt.widgets.CountdownWidgetPreview;
            if (textPreView is null)
            {
                return;
            }
            // The nested model edits this same TextAttributes object, since UpdateTextInfo
            // assigned it by reference, so it already holds the edit.
            textPreView.SetTextFontStyle(_countdownInfo.TextAttributes);
            SaveWidgetData();
        }
        /// <summary>
        /// Needed because OnSetWidgetData detaches ModelPropertyChanged, so the property sets in
        /// InitViewData never reach the preview on their own.
        /// </summary>
        private void SetAllPreviewProperty()
        {
            if (SelectWidget is null)
            {
                return;
            }

            var imgPreview = qt.PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString()) as qt.widgets.CountdownWidgetPreview;

            if (imgPreview is null)
            {
                return;
            }

            imgPreview.SetTextFontStyle(_countdownInfo.TextAttributes);
            imgPreview.SetStartNumber(StartNumber);
            imgPreview.SetMaxTwoNumber(IsTwoNum);
            imgPreview.SetTwinkStartNumber(TwinkleNum);
            // Same ×100 scaling as ModelPropertyChanged, e.g. LightTime 5 sends 500.
            imgPreview.SetTwinkLightTime(LightTime * 100);
            imgPreview.SetTwinkBlackTime(BlackTime * 100);
            imgPreview.SetTwinkEnable(IsTwinkle);
            // Sends the widget's stored colour string, not the BackgroundColor brush.
            imgPreview.SetBackgroundColor(SelectWidget.BackgroundColor);
        }
        #endregion 自定义方法

        #region 属性
        /// <summary>
        /// 背景色
        /// </summary>
        public SolidColorBrush BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                SetProperty(ref _backgroundColor, value);
            }
        }
        /// <summary>
        /// 倒计时初始值
        /// </summary>
        public int StartNumber
        {
            get { return _startNumber; }
            set
            {
                SetProperty(ref _startNumber, value);
            }
        }
        /// <summary>
        /// 倒计时初始最小值
        /// </summary>
        public int MinStartNumber
        {
            get { return _minStartNumber; }
            set
            {
                SetProperty(ref _minStartNumber, value);
            }
        }
        /// <summary>
        /// 倒计时初始值最大值
        /// </summary>
        public int MaxStartNumber
        {
            get { return _maxStartNumber; }
            set
            {
                SetProperty(ref _maxStartNumber, value);
            }
        }
        /// <summary>
        /// 两位数
        /// </summary>
        public bool IsTwoNum
        {
            get { return _isTwoNum; }
            set
            {
                SetProperty(ref _isTwoNum, value);
            }
        }
        /// <summary>
        /// 启动闪烁
        /// </summary>
        public bool IsTwinkle
        {
            get { return _isTwinkle; }
            set
            {
                SetProperty(ref _isTwinkle, value);
            }
        }
        /// <summary>
        /// 闪烁起始数
        /// </summary>
        public int TwinkleNum
        {
            get { return _twinkleNum; }
            set
            {
                SetProperty(ref _twinkleNum, value);
            }
        }
        /// <summary>
        /// 闪烁最小值
        /// </summary>
        public int MinTwinkleNum
        {
            get { return _minTwinkleNum; }
            set
            {
                SetProperty(ref _minTwinkleNum, value);
            }
        }
        /// <summary>
        /// 闪烁最大值
        /// </summary>
        public int MaxTwinkleNum
        {
            get { return _maxTwinkleNum; }
            set
            {
                SetProperty(ref _maxTwinkleNum, value);
            }
        }
        /// <summary>
        /// 亮的时间
        /// </summary>
        public int LightTime
        {
            get { return _lightTime; }
            set
            {
                SetProperty(ref _lightTime, value);
            }
        }
        /// <summary>
        /// 闪烁的时间
        /// </summary>
        public int BlackTime
        {
            get { return _blackTime; }
            set
            {
                SetProperty(ref _blackTime, value);
            }
        }
        /// <summary>
        /// 字体编辑ViewModel
        /// </summary>
        private TextAttributesBaseViewModel _textFontDataContext;
        /// <summary>
        /// 字体属性，绑定字体编辑UserControl
        /// </summary>
        public TextAttributesBaseViewModel TextFontDataContext
        {
            get { return _textFontDataContext; }
            set
            {
                SetProperty(ref _textFontDataContext, value);
            }
        }
        /// <summary>
        ///更新TextFont
        /// </summary>
        private void UpdateTextInfo()
        {
            // Assigning a different object triggers the nested model's UpData, which fills its
            // toggles and raises the callback that the loading flag suppresses; italic and
            // underline controls are hidden for countdowns.
            TextFontDataContext.TextPropertyInfo = _countdownInfo.TextAttributes;
            TextFontDataContext.IsShowItalic = false;
            TextFontDataContext.IsShowUnderline = false;
        }
        //打开界面时是否标记文字为正在加载状态
        private bool IsLoadingTextPropertyInfo
        {
            // True only while OnSetWidgetData is loading a widget; TextFontPropertyChangedAction
            // ignores callbacks while it is set.
            get; set;
        }
        #endregion 属性

        private void InitViewData()
        {
            // With no widget or metadata, the previous values stay and the preview is not
            // refreshed.
            if (SelectWidget is null || SelectWidget.Metadata is null)
                return;

            // Metadata is either already a Countdown or is turned into JSON text through ToString
            // and deserialized. A successful result replaces Metadata, so later loads take the
            // first branch. A null result leaves _countdownInfo as it was.
            if (SelectWidget.Metadata is Countdown countdownInfo)
                _countdownInfo = countdownInfo;
            else
            {
                Countdown? transparentListInfo = iJsonConvert.DeserializeObject<Countdown>(SelectWidget.Metadata.ToString() ?? "");
                if (transparentListInfo is not null)
                {
                    _countdownInfo = transparentListInfo;
                    SelectWidget.Metadata = transparentListInfo;
                }

            }
            UpdateTextInfo();
            StartNumber = _countdownInfo.StartNumber;
            IsTwoNum = _countdownInfo.IsTwoNum;
            IsTwinkle = _countdownInfo.Twinkle.IsTwinkle;
            TwinkleNum = _countdownInfo.Twinkle.TwinkleNum;
            // Uses the field just set from the metadata, so the flash range ends at the start
            // number.
            MaxTwinkleNum = _startNumber;
            // Integer division drops any remainder; a stored 350 shows as 3.
            LightTime = _countdownInfo.Twinkle.LightTime / 100;
            BlackTime = _countdownInfo.Twinkle.BlackTime / 100;
            // If the stored colour string fails to parse, BackgroundColor keeps its previous
            // brush.
            if (AnalogClockPropertBaseViewModel.ConvertStringToSolidColorBrush(SelectWidget.BackgroundColor, out var returnBrush))
            {
                BackgroundColor = returnBrush;
            }

            SetAllPreviewProperty();
        }
    }
}
