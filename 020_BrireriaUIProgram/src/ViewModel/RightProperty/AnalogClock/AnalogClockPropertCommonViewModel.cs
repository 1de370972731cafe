/*
 * Property panel view model for the common analog clock widget. OnSetWidgetData loads the widget's
 * metadata into AnalogClockInfo and fills the bindable properties while the change handlers are
 * detached, then attaches them again. After that, each panel edit raises PropertyChanged and
 * reaches ModelPropertyChanged. There the value is written into the model and pushed to the
 * preview widget, which PreviewManager finds by the widget's Uuid, and then the widget data is
 * saved. The date and text font sub-view models report back through callbacks that do nothing
 * while IsLoadingTextPropertyInfo is set.
 */
using System;
using Brireria.Base.Log;
using System.ComponentModel;
using System.Windows.Media;
using Brireria.UI.Program.ViewModel.RightProperty.Common;
using Brireria.UI.Program.ViewModel.RightProperty;
using Brireria.UI.Program.qt.widgets;
using Brireria.Core.Program.Models.JsonModel.AnalogClockMedia;
using Brireria.UI.Program.qt;
using Brireria.Core.Program.Model.Data;
using Brireria.Base.Utils.Helper;
using Brireria.UI.Program.Helper;

namespace Brireria.UI.Program.ViewModel.RightProperty.AnalogClock
{
    /// <summary>
    /// 模拟时钟
    /// </summary>
    public class AnalogClockPropertCommonViewModel : AnalogClockPropertBaseViewModel
    {
        #region 字段

        // 小时样式
        private SolidColorBrush _hourColorBrush;
        /// <summary>
        /// These three flags back radio buttons. Only the shape chosen from them by GetScaleShape
        /// is stored in the model.
        /// </summary>
        private bool _hourRectangle;
        private bool _hourOval;
        private bool _hourDigital;
        private int _hourWidth;

        // 分钟样式
        private SolidColorBrush _minuteColorBrush;
        /// <summary>
        /// The minute flags follow the same pattern as the hour flags, without a digital option.
        /// </summary>
        private bool _minuteRectangle;
        private bool _minuteOval;
        private int _minuteWidth;

        // 时针、分针、秒针颜色
        private SolidColorBrush _hourHandColorBrush;
        private SolidColorBrush _minuteHandColorBrush;
        private SolidColorBrush _secondHandColorBrush;

        // 日期
        private bool _dateIsEnable;
        private TextAttributesBaseViewModel _dateFontDataContext;

        // 输入文本最大长度
        private const int InputMaxLength = 20;

        // 文本
        private bool _textIsEnable;
        private string _watchDialTextTip;
        private string _watchDialText;
        private TextAttributesBaseViewModel _textFontDataContext;
        #endregion

        public AnalogClockPropertCommonViewModel()
        {
            // The font sub-view models get their callbacks here, so both exist before
            // UpdateDateInfo and UpdateTextInfo assign their TextPropertyInfo. The base
            // constructor has already set up the time zones by this point.
            _dateFontDataContext = new TextAttributesBaseViewModel { PropertyChangedAction = DateFontPropertyChangedAction };
            _textFontDataContext = new TextAttributesBaseViewModel { PropertyChangedAction = TextFontPropertyChangedAction };
        }

        #region 加载数据
        
       //选中控件的属性改变时调用
        private void SelectWidgetPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Any change on the selected widget's data triggers a save. Duration is also pushed to
            // the preview, using 10 when no widget is selected. The preview may be null, so its
            // call is null-conditional.
            var previewWidge =  PreviewManager.Instance.GetWidgetPreview(SelectWidget?.Uuid.ToString());
            if (e.PropertyName == "Duration")
            {
                previewWidge?.SetWidgetDuration(SelectWidget == null ? 10 : SelectWidget.Duration);
            }
            
            // 保存
            SaveWidgetData();
        }

        /// <summary>
        /// 设置窗口数据
        /// </summary>
        /// <param name="widgetData"></param>
        protected override void OnSetWidgetData(WidgetData widgetData)
        {
            // Both handlers are removed before loading, so the setters called by InitViewData do
            // not write back into the model, push to the preview or save. Removing before adding
            // also keeps a handler from being attached twice when the same widget is loaded again.
            if (widgetData == null)
                return;

            widgetData.PropertyChanged -= SelectWidgetPropertyChanged;
            PropertyChanged -= ModelPropertyChanged;
            IsLoadingTextPropertyInfo = true;
            // 窗口改名 视窗--窗口--时钟
            WidgetOrderName = ResourceDictionaryManager.GetResource("AnalogClock_Text") + GetWidgetIndex();
            // 处理愿数据
            InitViewData();
            widgetData.PropertyChanged += SelectWidgetPropertyChanged;
            PropertyChanged += ModelPropertyChanged;
            IsLoadingTextPropertyInfo = false;
        }
        
        #endregion

        #region 属性数据改变触发

       //点击属性界面修改数据保存到模型
        private void ModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            try
            {
                // 控件对象
                if (SelectWidget is null)
                    return;

                // Edits are dropped unless a preview exists and is an AnalogClockWidgetPreview.
                if (PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString()) is not AnalogClockWidgetPreview previewWidget)
                    return;

                // 保存属性数据
                switch (e.PropertyName)
                {
                    case "SelectedTimeZone":
                        UpdateTimeZone(previewWidget);
                        break;
                    // Changing a radio choice raises events for both the flag turned off and the
                    // flag turned on. Recomputing from all three flags each time gives the current
                    // shape.
                    case "HourRectangle":
                    case "HourOval":
                    case "HourDigital":
                        UpdateHourScaleStyle(previewWidget);
                        break;
                    case "MinuteRectangle":
                    case "MinuteOval":
                        UpdateMinuteScaleStyle(previewWidget);
                        break;
                    // SolidColorBrush.ToString gives the color's string form, such as "#FFFF0000",
                    // which ConvertStringToSolidColorBrush can parse back when the widget is
                    // reloaded.
                    case "HourColorBrush":
                        AnalogClockInfo.HourScale.Color = HourColorBrush.ToString();
                        previewWidget.SetHourMarkerStyle(AnalogClockInfo.HourScale);
                        break;
                    case "HourWidth":
                        AnalogClockInfo.HourScale.Width = HourWidth;
                        previewWidget.SetHourMarkerStyle(AnalogClockInfo.HourScale);
                        break;
                    case "MinuteColorBrush":
                        AnalogClockInfo.MinuteScale.Color = MinuteColorBrush.ToString();
                        previewWidget.SetMinuteMarkerStyle(AnalogClockInfo.MinuteScale);
                        break;
                    case "MinuteWidth":
                        AnalogClockInfo.MinuteScale.Width = MinuteWidth;
                        previewWidget.SetMinuteMarkerStyle(AnalogClockInfo.MinuteScale);
                        break;
                    case "HourHandColorBrush":
                        AnalogClockInfo.HourHand.Color = HourHandColorBrush.ToString();
                        previewWidget.SetHourMarkerColor(AnalogClockInfo.HourHand.Color);
                        break;
                    case "MinuteHandColorBrush":
                        AnalogClockInfo.MinuteHand.Color = MinuteHandColorBrush.ToString();
                        previewWidget.SetMinuteMarkerColor(AnalogClockInfo.MinuteHand.Color);
                        break;
                    case "SecondHandColorBrush":
                        AnalogClockInfo.SecondHand.Color = SecondHandColorBrush.ToString();
                        previewWidget.SetSecondMarkerColor(AnalogClockInfo.SecondHand.Color);
                        break;
                    case "DateIsEnable":
                        AnalogClockInfo.Date.IsEnable = DateIsEnable;
                        previewWidget.SetDateVisible(AnalogClockInfo.Date.IsEnable);
                        break;
                    // Turning the text off sends empty content to the preview but keeps TextInfo
                    // in the model, so turning it back on shows the same text again.
                    case "TextIsEnable":
                        AnalogClockInfo.Text.IsEnable = TextIsEnable;
                        if (TextIsEnable)
                        {
                            previewWidget.SetContent(AnalogClockInfo.Text.TextInfo);
                        }
                        else
                        {
                            previewWidget.SetContent("");
                        }
                        break;
                    // The text is stored even while disabled, but the preview shows it only while
                    // TextIsEnable is true.
                    case "WatchDialText":
                        AnalogClockInfo.Text.TextInfo = WatchDialText;
                        if (TextIsEnable)
                        {
                            previewWidget.SetContent(AnalogClockInfo.Text.TextInfo);
                        }
                        else
                        {
                            previewWidget.SetContent("");
                        }
                        break;
                    // Changes to the selection itself return before SaveWidgetData, so switching
                    // widgets does not save.
                    case "SelectWidget":
                    case "SelectWidgetContainer":
                        return;
                    // Properties not listed, such as WatchDialTextTip, still fall through to the
                    // save below.
                    default:
                        break;
                }

                SaveWidgetData();
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("AnalogClockPropertBaseViewModel ModelPropertyChanged", ex);
            }
        }

        #region 时间刻度样式数据改变

        /// <summary>
        /// 更新小时刻度样式
        /// </summary>
        /// <param name="previewWidget"></param>
        private void UpdateHourScaleStyle(AnalogClockWidgetPreview previewWidget)
        {
            // Digital wins over oval, and oval wins over rectangle. While all flags are false
            // during a switch, RECTANGLE is written and pushed; the event for the newly set flag
            // then corrects it.
            AnalogClockInfo.HourScale.ShapeType = GetScaleShape(HourDigital, HourOval, HourRectangle);
            previewWidget.SetHourMarkerStyle(AnalogClockInfo.HourScale);
        }

        /// <summary>
        /// 更新分钟刻度样式
        /// </summary>
        /// <param name="previewWidget"></param>
        private void UpdateMinuteScaleStyle(AnalogClockWidgetPreview previewWidget)
        {
            // Minutes have no digital shape, so false is passed and only oval or rectangle can
            // result.
            AnalogClockInfo.MinuteScale.ShapeType = GetScaleShape(false, MinuteOval, MinuteRectangle);
            previewWidget.SetMinuteMarkerStyle(AnalogClockInfo.MinuteScale);
        }

        /// <summary>
        /// 获取刻度形状
        /// </summary>
        /// <param name="isDigital"></param>
        /// <param name="isOval"></param>
        /// <param name="isRectangle"></param>
        /// <returns></returns>
        private static ScaleShape GetScaleShape(bool isDigital, bool isOval, bool isRectangle = false)
        {
            // Rectangle is the fallback when neither digital nor oval is set.
            if (isDigital)
                return ScaleShape.DIGITAL;
            if (isOval)
                return ScaleShape.OVAL;
            return ScaleShape.RECTANGLE;
        }
        #endregion



        #region 日期数据改变（存储）
        /// <summary>
        /// Font edits made during loading are ignored. Otherwise the preview gets the date
        /// attributes read from the model, its date visibility is applied again, and the data is
        /// saved.
        /// </summary>
        private void DateFontPropertyChangedAction()
        {
            if (IsLoadingTextPropertyInfo)
                return;

            if (SelectWidget is null)
                return;

            if (PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString()) is not AnalogClockWidgetPreview previewWidget)
                return;

            previewWidget.SetDateFontStyle(AnalogClockInfo.Date.TextAttributes);
            previewWidget.SetDateVisible(AnalogClockInfo.Date.IsEnable);

            // 保存
            SaveWidgetData();
        }
        #endregion
        #region 文本数据改变（存储）

        /// <summary>
        /// Works like the date callback but applies the text attributes. It does not touch the
        /// content or its visibility.
        /// </summary>
        private void TextFontPropertyChangedAction()
        {
            if (IsLoadingTextPropertyInfo)
                return;
            if (SelectWidget is null)
                return;

            if (PreviewManager.Instance.GetWidgetPreview(SelectWidget.Uuid.ToString()) is not AnalogClockWidgetPreview previewWidget)
                return;

            previewWidget.SetTextFontStyle(AnalogClockInfo.Text.TextAttributes);
            SaveWidgetData();
        }
        #endregion
        #endregion
        #region 显示属性

        #region 时间刻度颜色

        /// <summary>
        /// 小时颜色
        /// </summary>
        public SolidColorBrush HourColorBrush
        {
            get => _hourColorBrush;
            set => SetProperty(ref _hourColorBrush, value);
        }

        /// <summary>
        /// 小时样式
        /// </summary>
        public string HourRadioGroupName { get; set; }

        /// <summary>
        /// 矩形
        /// </summary>
        public bool HourRectangle
        {
            get => _hourRectangle;
            set => SetProperty(ref _hourRectangle, value);
        }

        /// <summary>
        /// 椭圆
        /// </summary>
        public bool HourOval
        {
            get => _hourOval;
            set => SetProperty(ref _hourOval, value);
        }

        /// <summary>
        /// 数字
        /// </summary>
        public bool HourDigital
        {
            get => _hourDigital;
            set => SetProperty(ref _hourDigital, value);
        }

        /// <summary>
        /// 小时宽度
        /// </summary>
        public int HourWidth
        {
            get => _hourWidth;
            set => SetProperty(ref _hourWidth, value);
        }

        /// <summary>
        /// 更新小时数据
        /// </summary>
        private void UpdateHourData()
        {
            // 颜色
            ConvertStringToSolidColorBrush(AnalogClockInfo.HourScale.Color, out var hourColorBrush);
            // If conversion fails the brush is white, and the setter raises HourColorBrush;
            // ModelPropertyChanged is detached during loading, so this does not change the model.
            HourColorBrush = hourColorBrush;

            // 样式
            switch (AnalogClockInfo.HourScale.ShapeType)
            {
                // Only the flag that matches the stored shape is set to true. A shape not listed
                // leaves all flags as they are.
                case ScaleShape.DIGITAL:
                    HourDigital = true;
                    break;
                case ScaleShape.OVAL:
                    HourOval = true;
                    break;
                case ScaleShape.RECTANGLE:
                    HourRectangle = true;
                    break;
                default:
                    break;
            }

            // 宽度
            HourWidth = AnalogClockInfo.HourScale.Width;
        }
        #endregion

        #region 分钟样式
        /// <summary>
        /// 分钟颜色
        /// </summary>
        public SolidColorBrush MinuteColorBrush
        {
            get => _minuteColorBrush;
            set => SetProperty(ref _minuteColorBrush, value);
        }

        /// <summary>
        /// 分钟样式
        /// </summary>
        public string MinuteRadioGroupName { get; set; }

        /// <summary>
        /// 矩形
        /// </summary>
        public bool MinuteRectangle
        {
            get => _minuteRectangle;
            set => SetProperty(ref _minuteRectangle, value);
        }

        /// <summary>
        /// 椭圆
        /// </summary>
        public bool MinuteOval
        {
            get => _minuteOval;
            set => SetProperty(ref _minuteOval, value);
        }

        /// <summary>
        /// 分钟宽度
        /// </summary>
        public int MinuteWidth
        {
            get => _minuteWidth;
            set => SetProperty(ref _minuteWidth, value);
        }

        /// <summary>
        /// 更新分钟数据
        /// </summary>
        private void UpdateMinuteData()
        {
            // 颜色
            ConvertStringToSolidColorBrush(AnalogClockInfo.MinuteScale.Color, out var minuteColorBrush);
            // Same loading pattern as the hour data. The minute shape has only oval and rectangle
            // cases.
            MinuteColorBrush = minuteColorBrush;

            // 样式
            switch (AnalogClockInfo.MinuteScale.ShapeType)
            {
                case ScaleShape.OVAL:
                    MinuteOval = true;
                    break;
                case ScaleShape.RECTANGLE:
                    MinuteRectangle = true;
                    break;
                default:
                    break;
            }

            // 宽度
            MinuteWidth = AnalogClockInfo.MinuteScale.Width;
        }

        #endregion
        #endregion

        #region 时分秒颜色

        /// <summary>
        /// 小时颜色
        /// </summary>
        public SolidColorBrush HourHandColorBrush
        {
            get => _hourHandColorBrush;
            set => SetProperty(ref _hourHandColorBrush, value);
        }

        /// <summary>
        /// 分钟颜色
        /// </summary>
        public SolidColorBrush MinuteHandColorBrush
        {
            get => _minuteHandColorBrush;
            set => SetProperty(ref _minuteHandColorBrush, value);
        }

        /// <summary>
        /// 秒钟颜色
        /// </summary>
        public SolidColorBrush SecondHandColorBrush
        {
            get => _secondHandColorBrush;
            set => SetProperty(ref _secondHandColorBrush, value);
        }

        /// <summary>
        /// 更新时分秒颜色
        /// </summary>
        private void UpdateHandColorData()
        {
            // 小时颜色
            ConvertStringToSolidColorBrush(AnalogClockInfo.HourHand.Color, out var hourHandColorBrush);
            // Each hand color that fails to convert appears as white in the panel, while the
            // stored string stays unchanged until the color is edited.
            HourHandColorBrush = hourHandColorBrush;

            // 分钟颜色
            ConvertStringToSolidColorBrush(AnalogClockInfo.MinuteHand.Color, out var minuteHandColorBrush);
            MinuteHandColorBrush = minuteHandColorBrush;

            // 秒钟颜色
            ConvertStringToSolidColorBrush(AnalogClockInfo.SecondHand.Color, out var secondHandColorBrush);
            SecondHandColorBrush = secondHandColorBrush;
        }
        #endregion

        #region 日期相关

        /// <summary>
        /// 日期是否启用
        /// </summary>
        public bool DateIsEnable
        {
            get => _dateIsEnable;
            set => SetProperty(ref _dateIsEnable, value);
        }

        /// <summary>
        /// 日期字体属性
        /// </summary>
        public TextAttributesBaseViewModel DateFontDataContext
        {
            get => _dateFontDataContext;
            set => SetProperty(ref _dateFontDataContext, value);
        }

        /// <summary>
        /// 更新日期数据
        /// </summary>
        private void UpdateDateInfo()
        {
            DateIsEnable = AnalogClockInfo.Date.IsEnable;
            // Gives the date font view model the model's own attributes object, which
            // DateFontPropertyChangedAction later reads from AnalogClockInfo.
            DateFontDataContext.TextPropertyInfo = AnalogClockInfo.Date.TextAttributes;
        }
        #endregion

        #region 文本相关

        /// <summary>
        /// 显示文本
        /// </summary>
        public bool TextIsEnable
        {
            get => _textIsEnable;
            set => SetProperty(ref _textIsEnable, value);
        }

        /// <summary>
        /// 文本输入提示
        /// </summary>
        public string WatchDialTextTip
        {
            get => _watchDialTextTip;
            set => SetProperty(ref _watchDialTextTip, value);
        }

        /// <summary>
        /// 文本
        /// </summary>
        public string WatchDialText
        {
            get => _watchDialText;
            set
            {
                // The helper compares the old and new text and returns a count. If it rejects the
                // value, the field keeps its old text and no change is raised. On success the tip
                // is updated to "count/20".
                if (!TextLengthVerificationHelper.VerifyTextLength(_watchDialText, value, out var count))
                    return;

                SetProperty(ref _watchDialText, value);
                WatchDialTextTip = $"{count}/{InputMaxLength}";
            }
        }

        /// <summary>
        /// 文本
        /// </summary>
        public TextAttributesBaseViewModel TextFontDataContext
        {
            get => _textFontDataContext;
            set => SetProperty(ref _textFontDataContext, value);
        }

        /// <summary>
        /// True only while OnSetWidgetData is loading, so the two font callbacks skip preview
        /// updates and saving.
        /// </summary>
        private bool IsLoadingTextPropertyInfo
        {
            get;
            set;
        }

        /// <summary>
        /// 更新文本数据
        /// </summary>
        private void UpdateTextInfo()
        {
            TextIsEnable = AnalogClockInfo.Text.IsEnable;
            TextFontDataContext.TextPropertyInfo = AnalogClockInfo.Text.TextAttributes;
            // Goes through the length check like user input. Text that fails the check is not
            // loaded into the panel.
            WatchDialText = AnalogClockInfo.Text.TextInfo;
        }
        #endregion

        /// <summary>
        /// Without a selected widget or metadata, the panel keeps the values it already had.
        /// </summary>
        private void InitViewData()
        {
            // 控件对象
            if (SelectWidget is null || SelectWidget.Metadata is null)
            {
                return;
            }

            // 因为Metadata 是 object? 属性值不一定是AnalogClock类型，需要重新解析然后赋值给 AnalogClockInfo
            if (SelectWidget.Metadata is Core.Program.Models.JsonModel.AnalogClockMedia.AnalogClock analogClock)
            {
                AnalogClockInfo = analogClock;
            }
            else
            {
                // Metadata that is not typed is turned to a string and deserialized as JSON. The
                // result is written back to the widget, so later loads take the typed branch and
                // edits to AnalogClockInfo change the widget's own metadata object. If the result
                // is null, AnalogClockInfo keeps its previous value.
                var metadata = iJsonConvert.DeserializeObject<Core.Program.Models.JsonModel.AnalogClockMedia.AnalogClock>(SelectWidget.Metadata.ToString()!);
                if (metadata != null)
                {
                    AnalogClockInfo = metadata;
                    SelectWidget.Metadata = metadata;
                }
            }

            // 初始化时区相关属性
            SelectedTimeZone = InitTimeZone(AnalogClockInfo.TimeZone);

            // 属性
            UpdateHourData();
            // These steps read AnalogClockInfo, so they must run after it is assigned above. Time
            // zone, hour and minute scales, hand colors, date and text are filled in that order.
            UpdateMinuteData();
            UpdateHandColorData();
            UpdateDateInfo();
            UpdateTextInfo();
        }

    }

}
