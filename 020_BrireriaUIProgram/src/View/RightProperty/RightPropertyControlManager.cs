/*
 * Builds the right-hand property panel for a widget: the widget's type text is parsed to a media
 * type, plus an Office sub-type for Office widgets, and together with the JT flag these form a
 * cache key. A cached panel is reused with only its program-check callback refreshed; otherwise a
 * matching control and view model pair is created, cached and wired. One shared instance, reached
 * through Instance, owns the cache, so all callers reuse the same panels. Types without a case
 * produce null and nothing is cached for them.
 */
using System;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel.Office;
using Brireria.UI.Program.View.RightProperty.Office;
using Brireria.UI.Program.ViewModel;
using Brireria.UI.Program.ViewModel.RightProperty;
using Brireria.UI.Program.ViewModel.RightProperty.AnalogClock;
using Brireria.UI.Program.ViewModel.RightProperty.ColorText;
using Brireria.UI.Program.ViewModel.RightProperty.CountdownMedia;
using Brireria.UI.Program.ViewModel.RightProperty.DataBase;
using Brireria.UI.Program.ViewModel.RightProperty.DigitalClock;
using Brireria.UI.Program.ViewModel.RightProperty.EnvironmentalMonitoring;
using Brireria.UI.Program.ViewModel.RightProperty.Gif;
using Brireria.UI.Program.ViewModel.RightProperty.HTML;
using Brireria.UI.Program.ViewModel.RightProperty.Image;
using Brireria.UI.Program.ViewModel.RightProperty.Office;
using Brireria.UI.Program.ViewModel.RightProperty.StreamMedia;
using Brireria.UI.Program.ViewModel.RightProperty.Table;
using Brireria.UI.Program.ViewModel.RightProperty.Text;
using Brireria.UI.Program.ViewModel.RightProperty.TimerMedia;
using Brireria.UI.Program.ViewModel.RightProperty.Video;
using Brireria.UI.Program.ViewModel.RightProperty.Weather;
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace Brireria.UI.Program.View.RightProperty
{
    /// <summary>
    /// 属性控件工厂（支持缓存策略和动态类型映射）
    /// </summary>
    public class RightPropertyControlManager
    {
        /// <summary>
        /// Created lazily by Instance and not reassigned afterwards.
        /// </summary>
        private static RightPropertyControlManager _instance;

        private static readonly object SingleLock = new object();

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops two threads that both passed the outer test from each creating one.
        /// </summary>
        public static RightPropertyControlManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (SingleLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new RightPropertyControlManager();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Panels keyed by media type, Office sub-type and JT flag; a lookup miss leads to a new
        /// control being built and added.
        /// </summary>
        private readonly WeakReferenceCache<string, UserControl> _controlCache = new();

        /// <summary>
        /// 通过字符串类型创建控件实例（自动缓存）
        /// </summary>
        public UserControl GetOrCreatePropertyControl(
            WidgetData widgetData, System.Action programCheckAction,
            bool isJtProgram = false, System.Action<WidgetPropertyBaseViewModel> textAction = null)
        {
            UserControl control = null;
            // 生成缓存键
            var (type, officeSubType) = GetWidgetType(widgetData);
            // Example: a non-JT picture gives "PICTURE__False" because its sub-type is empty, and
            // a JT Office widget whose OfficeType prints as Word gives "OfficeControl_Word_True";
            // the JT flag keeps JT and common panels apart.
            string cacheKey = $"{type}_{officeSubType}_{isJtProgram}";
            WidgetPropertyBaseViewModel model;
            // 尝试从缓存获取
            if (_controlCache.TryGetValue(cacheKey, out control))
            {
                // 更新事件绑定
                if (control?.DataContext is WidgetPropertyBaseViewModel viewModel)
                {
                    // On a hit only the callback is replaced; textAction is not run again, so it
                    // affects a text panel only when that panel is first built.
                    viewModel.ProgramCheckAction = programCheckAction;
                }
                return control;
            }

            // 缓存未命中时创建新实例
            switch (type)
            {
                // Most cases follow one pattern: create the view, choose the JT or common view
                // model by isJtProgram, and make it the DataContext; colour text, HDMI, RSS and
                // countdown always use a single view model.
                case MediaTypeEnum.PICTURE:
                    control = new ImagePropertyControl();
                    if (isJtProgram)
                        model = new JtImagePropertyViewModel();
                    else
                        model = new CommonImagePropertyViewModel();
                    control.DataContext = model;
                    break;

                case MediaTypeEnum.VIDEO:
                    control = new VideoPropertyControl();
                    if (isJtProgram)
                        model = new JtVideoPropertyViewModel();
                    else
                        model = new CommonVideoPropertyViewModel();
                    control.DataContext = model;
                    break;
                case MediaTypeEnum.GIF:
                    control = new GifPropertyControl();
                    if (isJtProgram)
                        model = new JtGifPropertyViewModel();
                    else
                        model = new CommonGifPropertyViewModel();
                    control.DataContext = model;
                    break;
                case MediaTypeEnum.RT_MEDIA:
                    control = new RealTimePropertyControl();
                    if (isJtProgram)
                        model = new RealTimeJtPropertyControlViewModel();
                    else
                        model = new RealTimePropertyControlViewModel();
                    control.DataContext = model;
                    break;

                case MediaTypeEnum.SIMPLE_WEATHER:
                    control = new WeatherPropertyControl();
                    if (isJtProgram)
                        model = new WeatherJtPropertyControlViewModel();
                    else
                        model = new WeatherPropertyControlViewModel();
                    control.DataContext = model;
                    break;
                case MediaTypeEnum.ARCH_TEXT:
                    control = new TextPropertyControl();
                    if (isJtProgram)
                        model = new TextJtPropertyControlViewModel();
                    else
                        model = new TextPropertyControlViewModel();
                    // textAction receives the text view model before it becomes the DataContext,
                    // so whatever it sets up is already in place when the control is bound.
                    if (textAction != null)
                    {
                        textAction.Invoke(model);
                    }
                    control.DataContext = model;
                    break;
                case MediaTypeEnum.COLORFUL_TEXT:
                    control = new ColorTextPropertyControl();
                    model = new ColorTextPropertyControlViewModel();
                    control.DataContext = model;
                    break;
                case MediaTypeEnum.TABLE:
                    control = new TablePropertyControl();
                    if (isJtProgram)
                        model = new JtTablePropertyControlViewModel();
                    else
                        model = new TablePropertyControlViewModel();
                    control.DataContext = model;
                    break;
                case MediaTypeEnum.OfficeControl:
                    // Office panels get their view model inside GetOfficePropertyControl, so model
                    // is left unset here.
                    control = GetOfficePropertyControl(officeSubType);
                    break;
                case MediaTypeEnum.DATABASE:
                    control = new DataBasePropertyControl();
                    if (isJtProgram)
                        model = new JtDataBasePropertyControlViewModel();
                    else
                        model = new DataBasePropertyControlViewModel();
                    control.DataContext = model;
                    break;
                case MediaTypeEnum.ANALOG_CLOCK:
                    control = new AnalogClockPropertControl();
                    if (isJtProgram)
                        model = new AnalogClockPropertJtViewModel();
                    else
                        model = new AnalogClockPropertCommonViewModel();
                    control.DataContext = model;
                    break;
                case MediaTypeEnum.DIGITAL_CLOCK:
                    control = new DigitalClockPropertControl();
                    if (isJtProgram)
                        model = new DigitalClockPropertJtViewModel();
                    else
                        model = new DigitalClockPropertBaseViewModel();
                    control.DataContext = model;
                    break;
                case MediaTypeEnum.HTML:
                    control = new HtmlPropertyControl();
                    if (isJtProgram)
                        model = new JtHtmlPropertyViewModel();
                    else
                        model = new HtmlPropertyViewModel();
                    control.DataContext = model;
                    break;
                case MediaTypeEnum.HDMI:
                    control = new HDMIPropertyControl();
                    model = new HdmiPropertyViewModel();
                    control.DataContext = model;
                    break;
                case MediaTypeEnum.SIMPLE_RSS:
                    // RssPropertyControl already sets its own view model in its constructor; this
                    // assignment replaces it with a new one.
                    control = new RssPropertyControl();
                    model = new RssPropertyViewModel();
                    control.DataContext = model;
                    break;
                case MediaTypeEnum.COUNT_DOWNER:
                    control = new CountdownPropertControl();
                    model = new CountdownPropertViewModel();
                    control.DataContext = model;
                    break;
                case MediaTypeEnum.STREAM_MEDIA:
                    control = new StreamMediaPropertyControl();
                    if (isJtProgram)
                        model = new JtStreamMediaPropertyViewModel();
                    else
                        model = new StreamMediaPropertyViewModel();
                    control.DataContext = model;
                    break;
                case MediaTypeEnum.COUNT_TIMER:
                    control = new TimerMediaPropertControl();
                    if (isJtProgram)
                        model = new TimerMediaPropertJtViewModel();
                    else 
                        model = new TimerMediaPropertBaseViewModel();
                    control.DataContext = model;
                    break;
            }
            // Control is null when the type has no case above; such widgets get no panel and
            // nothing is cached, so every request for them repeats the lookup.
            if (control != null)
            {
                _controlCache.Add(cacheKey, control);
                // 更新事件绑定
                if (control.DataContext is WidgetPropertyBaseViewModel vm)
                {
                    // New panels get the callback the same way cached ones do; a DataContext that
                    // is not a WidgetPropertyBaseViewModel receives none.
                    vm.ProgramCheckAction = programCheckAction;
                }
            }
            return control;
        }

        /// <summary>
        /// Maps the Office sub-type to a Word, Excel or Ppt panel with its own view model; any
        /// other value, including null or empty, falls back to the Ppt panel.
        /// </summary>
        private static UserControl GetOfficePropertyControl(string subType)
        {
            //根据Word、Excel、Ppt类型生成对应属性控件
            UserControl control;
            if ("Word" == subType)
            {
                control = new WordPropertyControl();
                control.DataContext = new WordPropertyControlViewModel();
            }
            else if ("Excel" == subType)
            {
                control = new ExcelPropertyControl();
                control.DataContext = new ExcelPropertyControlViewModel();
            }
            else
            {
                control = new PptPropertyControl();
                control.DataContext = new PptPropertyControlViewModel();
            }
            return control;
        }

        /// <summary>
        /// 获取控件类型标识（支持扩展）
        /// </summary>
        private (MediaTypeEnum, string) GetWidgetType(WidgetData widgetData)
        {
            // Enum.Parse here is case-sensitive and throws ArgumentException for text that names
            // no MediaTypeEnum member, or ArgumentNullException when Type is null; a numeric
            // string is also accepted.
            var mediaType = (MediaTypeEnum)Enum.Parse(typeof(MediaTypeEnum), widgetData.Type);
            // Only Office widgets read metadata; the null-conditional makes missing OfficeData
            // yield a null sub-type, which the cache key prints as empty and
            // GetOfficePropertyControl treats as Ppt.
            string officeSubType = mediaType switch
            {
                MediaTypeEnum.OfficeControl => widgetData.GetMetadata<OfficeData>()?.OfficeType.ToString(),
                _ => ""
            };
            return (mediaType, officeSubType);
        }
    }
}
