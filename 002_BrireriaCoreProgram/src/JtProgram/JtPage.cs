/*
 * Turns one page's widget containers into typed widget objects and renders them as lines of the
 * text protocol. ToTrafficModel accepts only PageData and hands it to CheckWidgetType. That method
 * picks a widget class from the first widget's Type in each container, lets InitJtWidgetContainer
 * set shared geometry, depth and duration before the widget's own translation, and finally
 * reorders Widgets by Z. ToTrafficProtocol then joins each widget's line in that order, so it
 * should run after a successful ToTrafficModel. The page Duration is copied onto every widget the
 * page creates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Brireria.Base.Log;
using Brireria.Base.Utils;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.AnalogClockMedia;
using Brireria.Core.Program.Models.JsonModel.CountdownMedia;
using Brireria.Core.Program.Models.JsonModel.DataBase;
using Brireria.Core.Program.Models.JsonModel.TimerMedia;
using Brireria.Core.Program.JtProgram.MediaWidget;
using MediaInfo = Brireria.Core.Program.Model.Data.MediaInfo;

namespace Brireria.Core.Program.JtProgram
{
    public class JtPage : IJtTranslator
    {
        /// <summary>
        /// The duration is stored as given; JtProgram passes the scene duration already divided by
        /// 100.
        /// </summary>
        public JtPage(long duration)
        {
            Duration = duration;
            // Starts empty; CheckWidgetType only appends to it and then replaces it with a
            // Z-sorted copy, so a second ToTrafficModel call adds to the widgets already here.
            Widgets = new List<JtWidgetContainer>();
        }

        public long Duration { get; set; }

        public List<JtWidgetContainer> Widgets { get; set; }

        /// <summary>
        /// Output is the plain concatenation of each widget's line in list order, with no page
        /// header; JtProgram adds the [itemN] header. An empty Widgets list yields an empty string,
        /// and JtProgram leaves such a page out.
        /// </summary>
        public string ToTrafficProtocol()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Iterates a ToList copy, so the loop works on a snapshot of the list taken at entry.
            foreach (JtWidgetContainer objJtWidgetContainer in Widgets.ToList())
            {
                stringBuilder.Append(objJtWidgetContainer.ToTrafficProtocol());
            }

            return stringBuilder.ToString();
        }

        public JtTranslatorCode ToTrafficModel<T>(T translateData)
        {
            // Any other argument type, including null, is rejected with IsNotPageData and leaves
            // Widgets untouched.
            if (translateData is PageData pageData)
            {
                return CheckWidgetType(pageData);
            }

            NLogHelper.LogInfo("JtPage.ToTrafficModel<PageData> is not");
            return JtTranslatorCode.IsNotPageData;
        }

        private JtTranslatorCode CheckWidgetType(PageData pageData)
        {
            // Starts as Success so that a page whose containers are all empty or of unknown type
            // still succeeds.
            JtTranslatorCode jtTranslatorCode = JtTranslatorCode.Success;
            foreach (var widgetContainer in pageData.WidgetContainers.ToList())
            {
                // A null container, or one missing Contents or its widget list, stops the whole
                // page with WidgetContainerError; widgets built from earlier containers stay in
                // Widgets unsorted.
                if (widgetContainer == null || widgetContainer.Contents == null ||
                    widgetContainer.Contents.Widgets == null)
                {
                    NLogHelper.LogInfo("JtProgram.CheckWidgetType is not");
                    return JtTranslatorCode.WidgetContainerError;
                }
                // An empty container is skipped; later containers are still read and sorted.
                if (widgetContainer.Contents.Widgets.Count == 0){
                    continue;
                }

                // Only the first widget of a container is translated; any further widgets in the
                // same container are ignored.
                var widget = widgetContainer.Contents.Widgets[0];
                // A Type string that fails to parse falls back to None, which no case below
                // handles, so such a container adds nothing and leaves jtTranslatorCode as it was.
                MediaTypeEnum mediaType = Enum.TryParse(widget.Type, out mediaType) ? mediaType : MediaTypeEnum.None;
                switch (mediaType)
                {
                    case MediaTypeEnum.PICTURE:
                    {
                        var jtImageWidget = new JtImageWidget();
                        jtTranslatorCode = InitJtWidgetContainer(jtImageWidget, widget, widgetContainer.ZOrder, widgetContainer.Layout);
                        // The widget is appended before its result is checked, so after a failure
                        // it is already in Widgets when the method returns below.
                        Widgets.Add(jtImageWidget);
                        break;
                    }
                    case MediaTypeEnum.VIDEO:
                    {
                        var jtVideoWidget = new JtVideoWidget();
                        jtTranslatorCode = InitJtWidgetContainer(jtVideoWidget, widget, widgetContainer.ZOrder, widgetContainer.Layout);
                        Widgets.Add(jtVideoWidget);
                        break;
                    }
                    case MediaTypeEnum.GIF:
                    {
                        var jtGifWidget = new JtGifWidget();
                        jtTranslatorCode = InitJtWidgetContainer(jtGifWidget, widget, widgetContainer.ZOrder, widgetContainer.Layout);
                        Widgets.Add(jtGifWidget);
                        break;
                    }
                    case MediaTypeEnum.DIGITAL_CLOCK:
                    {
                        var jtDigitalClockWidget = new JtDigitalClockWidget();
                        jtTranslatorCode = InitJtWidgetContainer(jtDigitalClockWidget, widget, widgetContainer.ZOrder, widgetContainer.Layout);
                        Widgets.Add(jtDigitalClockWidget);
                        break;
                    }
                    case MediaTypeEnum.ANALOG_CLOCK:
                    {
                        var jtAnalogClockWidget = new JtAnalogClockWidget();
                        jtTranslatorCode = InitJtWidgetContainer(jtAnalogClockWidget, widget, widgetContainer.ZOrder, widgetContainer.Layout);
                        Widgets.Add(jtAnalogClockWidget);
                        break;
                    }
                    case MediaTypeEnum.COUNT_TIMER:
                    {
                        var jtTimerMediaWidget = new JtTimerMediaWidget();
                        jtTranslatorCode = InitJtWidgetContainer(jtTimerMediaWidget, widget, widgetContainer.ZOrder, widgetContainer.Layout);
                        Widgets.Add(jtTimerMediaWidget);
                        break;
                    }
                    case MediaTypeEnum.COUNT_DOWNER:
                    {
                        var jtCountdownWidget = new JtCountdownWidget();
                        jtTranslatorCode = InitJtWidgetContainer(jtCountdownWidget, widget, widgetContainer.ZOrder, widgetContainer.Layout);
                        Widgets.Add(jtCountdownWidget);
                        break;
                    }
                    case MediaTypeEnum.HTML:
                    {
                        var jtHtmlWidget = new JtHtmlWidget();
                        jtTranslatorCode = InitJtWidgetContainer(jtHtmlWidget, widget, widgetContainer.ZOrder, widgetContainer.Layout);
                        Widgets.Add(jtHtmlWidget);
                        break;
                    }
                    case MediaTypeEnum.STREAM_MEDIA:
                    {
                        var jtStreamMediaWidget = new JtStreamMediaWidget();
                        jtTranslatorCode = InitJtWidgetContainer(jtStreamMediaWidget, widget, widgetContainer.ZOrder, widgetContainer.Layout);
                        Widgets.Add(jtStreamMediaWidget);
                        break;
                    }
                    case MediaTypeEnum.TABLE:
                    {
                        var jtTableWidget = new JtTableWidget();
                        jtTranslatorCode = InitJtWidgetContainer(jtTableWidget, widget, widgetContainer.ZOrder, widgetContainer.Layout);
                        Widgets.Add(jtTableWidget);
                        break;
                    }
                    case MediaTypeEnum.DATABASE:
                    {
                        var jtDatabaseWidget = new JTDatabaseWidget();
                        jtTranslatorCode = InitJtWidgetContainer(jtDatabaseWidget, widget, widgetContainer.ZOrder, widgetContainer.Layout);
                        Widgets.Add(jtDatabaseWidget);
                        break;
                    }
                    case MediaTypeEnum.RT_MEDIA:
                    {
                        var jtRealMediaWidget = new JtEnvironmentWidget();
                        jtTranslatorCode = InitJtWidgetContainer(jtRealMediaWidget, widget, widgetContainer.ZOrder, widgetContainer.Layout);
                        Widgets.Add(jtRealMediaWidget);
                        break;
                    }
                    case MediaTypeEnum.SIMPLE_WEATHER:
                    {
                        var jtWeatherWidget = new JtWeatherWidget();
                        jtTranslatorCode = InitJtWidgetContainer(jtWeatherWidget, widget, widgetContainer.ZOrder, widgetContainer.Layout);
                        Widgets.Add(jtWeatherWidget);
                        break;
                    }
                    case MediaTypeEnum.ARCH_TEXT:
                    {
                        var jtRichTextWidget = new JtRichTextWidget();
                        jtTranslatorCode = InitJtWidgetContainer(jtRichTextWidget, widget, widgetContainer.ZOrder, widgetContainer.Layout);
                        Widgets.Add(jtRichTextWidget);
                        break;
                    }
                }

                // The first failing widget ends the loop and skips the Z sort, and that widget's
                // code is returned.
                if (jtTranslatorCode != JtTranslatorCode.Success) return jtTranslatorCode;
            }

            // OrderBy is stable, so widgets with equal Z keep container order; e.g. containers
            // with ZOrder 3, null and 3 get Z 3, 0 and 3, and sort to 0, 3, 3 with the two 3s in
            // their original order.
            var widgetList = new List<JtWidgetContainer>();
            foreach (var jt in Widgets.OrderBy(x => x.Z))
            {
                widgetList.Add(jt);
            }

            Widgets = widgetList;
            // Here the code is Success or whatever the last translated widget returned, which the
            // check above already required to be Success.
            return jtTranslatorCode;
        }

        /// <summary>
        /// Shared setup that runs before each widget's own translation. The order matters because
        /// JTDatabaseWidget copies X, Y, W and H into its table while translating, so these must be
        /// set first.
        /// </summary>
        private JtTranslatorCode InitJtWidgetContainer(JtWidgetContainer jtWidgetContainer, WidgetData widgetData,
            int? ZOrder, Layout layout)
        {
            jtWidgetContainer.Uuid = widgetData.Uuid;
            jtWidgetContainer.Duration = Duration;
            // A missing ZOrder becomes 0, which sorts that widget ahead of any with positive Z.
            jtWidgetContainer.Z = ZOrder ?? 0;
       
            // All four layout strings must parse as whole integers; a null, empty or decimal value
            // such as "10.5" fails with LayoutError, and the widget's own ToTrafficModel is never
            // called.
            if (int.TryParse(layout.x, out int x) &&
                     int.TryParse(layout.y, out int y) &&
                     int.TryParse(layout.width, out int width) &&
                     int.TryParse(layout.height, out int height))
            {
                jtWidgetContainer.X = x;
                jtWidgetContainer.Y = y;
                jtWidgetContainer.W = width;
                jtWidgetContainer.H = height;
            }
            else
            {
                NLogHelper.LogInfo("JtWidgetContainer.X, Y, W, H is null");
                return JtTranslatorCode.LayoutError;
                   
            }
            // The widget receives the full WidgetData, and its result becomes the container's
            // result.
            return jtWidgetContainer.ToTrafficModel(widgetData);
        }
    }
}
