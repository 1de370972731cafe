/*
 * Turns dragged items into widget records, stores each full record in a concurrent map keyed by
 * its Uuid, and hands the caller a trimmed copy for preview. Both CreateWidgetData overloads
 * follow the same path. A switch on the item's media type fills in a WidgetData, and AddWidgetData
 * stores it. Only if storing succeeds is a copy made, its Layout cleared and some fields rewritten
 * for the preview. GetWidgetData later returns the stored record, not that copy, while
 * GetWidgetWidthAndHeight and UpdateMetaData are standalone helpers for sizing a new widget and
 * pushing layout height into real-time media metadata.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Brireria.Base.Utils.Helper;
using Config;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel;
using Brireria.Core.Program.Models.JsonModel.DataBase;
using Brireria.Core.Program.Models.JsonModel.Office;
using Brireria.Core.Program.Models.JsonModel.RichText;
using Newtonsoft.Json;
using Brireria.UI.Program.Models;
using System.Collections.Generic;

namespace Brireria.UI.Program.Helper
{
    /// <summary>
    /// 中转待拖拽客户端widget的类
    /// </summary>
    public class WidgetDataManager
    {
        /// <summary>
        /// Full records keyed by the Uuid string. Entries are only ever added through
        /// AddWidgetData, never removed or replaced, and the objects returned by CreateWidgetData
        /// are copies, not these entries.
        /// </summary>
        private readonly ConcurrentDictionary<string, WidgetData> _widgetDataDic =
            new ConcurrentDictionary<string, WidgetData>();

        private static WidgetDataManager _instance = null;

        /// <summary>
        /// Created on the first read; every later read returns the same object, so all callers
        /// share one map.
        /// </summary>
        public static WidgetDataManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new WidgetDataManager();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Builds a record from a dragged media file, stores it and returns a preview copy. Returns
        /// null for a null item, a null ItemData, a picture that could not be parsed or a record
        /// that could not be stored.
        /// </summary>
        public WidgetData CreateWidgetData(DragWidgetItem<WidgetMediaStore> dragWidgetItem)
        {
            if (dragWidgetItem == null)
            {
                return null;
            }

            // A null ItemData skips the whole body and ends in the null return at the bottom.
            var item = dragWidgetItem.ItemData;
            if (item != null)
            {
                // Each handled case fills in or replaces this record. A MediaType that no case
                // handles leaves this blank record, which is still passed on to AddWidgetData.
                WidgetData widgetData = new WidgetData();
                switch (item.MediaType)
                {
                    case MediaTypeEnum.PICTURE:
                        try
                        {

                            // The helper builds the record from the file the item points at. An
                            // exception from it is caught and turns the result into null, and the
                            // break carries that null to the check after the switch, so nothing is
                            // stored.
                            widgetData = WidgetDataOperationHelper.GetInstance().InitWidgetDataByFilePath(item);
                        }
                        catch (Exception)
                        {
                            widgetData = null;
                            break;
                        }
                        widgetData.IsLoadingInfo = false;
                        break;
                    case MediaTypeEnum.VIDEO:
                        {
                            // Start time for the parse duration that is logged in milliseconds
                            // right after.
                            var timer = System.DateTime.Now;
                            widgetData = WidgetDataOperationHelper.GetInstance().InitWidgetDataByFilePath(item);
                            Base.Log.NLogHelper.LogInfo(Base.Log.LogModuleType.VPlayer,
                               $"Video {item.FileName} Parse use time {System.DateTime.Now.Subtract(timer).TotalMilliseconds}ms");
                        }
                        {
                            if (widgetData != null)
                            {
                                // Video metadata is replaced with a volume of 100. Duration is
                                // overwritten from the item's DurationTimeNum, after whatever the
                                // helper set.
                                widgetData.Metadata = new VideoMediaData
                                {
                                    Volume = 100
                                };
                                widgetData.IsLoadingInfo = false;
                                widgetData.Duration = item.DurationTimeNum;
                            }
                        }
                        break;
                    case MediaTypeEnum.GIF:
                    case MediaTypeEnum.AUDIO:
                        // GIF and audio use the same helper as pictures but without a try block,
                        // so an exception from it leaves this method.
                        widgetData = WidgetDataOperationHelper.GetInstance().InitWidgetDataByFilePath(item);
                        widgetData.IsLoadingInfo = false;
                        widgetData.IsLoadingInfo = false;
                        break;
                    case MediaTypeEnum.OfficeControl:
                        {
                            // Office documents are not parsed here. The record is built by hand,
                            // and IsLoadingInfo is set to true, unlike in the other cases of this
                            // overload.
                            widgetData = new WidgetData();
                            widgetData.Name = item.FileName;
                            widgetData.OriginalDataSource = item.FilePath;
                            // DataSource is the file's Md5 followed by the original extension: Md5
                            // "x" and a path ending in "report.pdf" give "x.pdf".
                            // OriginalDataSource keeps the full path.
                            widgetData.DataSource = item.Md5 + System.IO.Path.GetExtension(item.FilePath);
                            widgetData.Type = MediaTypeEnum.OfficeControl.ToString();
                            // ARGB value with zero alpha, so the background is fully transparent.
                            widgetData.BackgroundColor = "#00000000";
                            // Placeholder only; it is replaced below by the office settings built
                            // from the file type.
                            widgetData.Metadata = new PictureList();
                            widgetData.Duration = 10000;
                            widgetData.RepeatCount = 1;
                            widgetData.FileSize = Base.Utils.Helper.FileManager.GetFileSizeByFilePath(item.FilePath);
                            widgetData.IsLoadingInfo = true;
                            widgetData.ShowPic = item.IconSource ?? "";
                            var officeData = new OfficeData()
                            {
                                OfficeOrgPath = item.FilePath
                            };
                            // PDFs, PowerPoint and every other document type switch pages. Any
                            // type that is neither Pdf nor Ppt is treated as Word.
                            if (item.FileExtendType == Base.Utils.Models.Enum.MediaStoreType.Pdf)
                            {
                                officeData.OfficeType = OfficeDataType.Pdf;
                                officeData.Type = SwitchingType.PAGE_SWITCH;
                            }
                            else if (item.FileExtendType == Base.Utils.Models.Enum.MediaStoreType.PPT)
                            {
                                officeData.OfficeType = OfficeDataType.Ppt;
                                officeData.Type = SwitchingType.PAGE_SWITCH;
                            }
                            else
                            {
                                officeData.OfficeType = OfficeDataType.Word;
                                officeData.Type = SwitchingType.PAGE_SWITCH;
                            }

                            widgetData.Metadata = officeData;
                        }
                        break;
                }

                // A null record, or a Uuid already present in the map, both end in a null return.
                // Only a newly stored record produces a preview copy.
                if (widgetData != null && AddWidgetData(widgetData))
                {
                    // Everything below edits this copy, not the record just stored.
                    var copyData = widgetData.CopyObject();
                    if ((copyData.Type == MediaTypeEnum.VIDEO.ToString()))
                    {
                        // A video previews as a still picture whose DataSource is its ShowPic
                        // image.
                        copyData.DataSource = copyData.ShowPic;
                        copyData.Type = MediaTypeEnum.PICTURE.ToString();
                    }
                    else if ((copyData.Type == MediaTypeEnum.PICTURE.ToString()
                              || copyData.Type == MediaTypeEnum.GIF.ToString()
                              || copyData.Type == MediaTypeEnum.AUDIO.ToString()))
                    {
                        // Images, GIFs and audio preview from the file on disk, not from the stored name
                        // that DataSource holds.
                        copyData.DataSource = copyData.OriginalDataSource;
                    }
                    else if ((copyData.Type == MediaTypeEnum.OfficeControl.ToString()))
                    {
                        OfficeData officeData = null;
                        // Metadata may already be an OfficeData object, or some other value whose
                        // ToString text is deserialized into one.
                        var data = copyData.Metadata as OfficeData;
                        if (data != null)
                        {
                            officeData = data;
                        }
                        else
                        {
                            officeData = copyData.Metadata.ToString().DeserializeObject<OfficeData>();
                        }

                        // The document previews as a picture of the original file. Its metadata
                        // becomes the OfficeData preview dictionary without its "pictureList"
                        // entry, or an empty dictionary when no OfficeData could be obtained.
                        copyData.Type = MediaTypeEnum.PICTURE.ToString();
                        copyData.DataSource = copyData.OriginalDataSource;
                        var metaData = officeData?.ToPreviewObject() ?? new Dictionary<string, object>();
                        metaData.Remove("pictureList");
                        copyData.Metadata = metaData;
                    }

                    // Cleared on every preview copy this overload returns.
                    copyData.Layout = null;
                    return copyData;
                }
            }

            return null;
        }

        /// <summary>
        /// Sizes a new widget from the program canvas. Single-line text and single-line colorful
        /// text span the full width; every other type gets half of each side by integer division,
        /// so 1921 x 1081 gives 960 x 540.
        /// </summary>
        public (int, int) GetWidgetWidthAndHeight(MediaTypeEnum mediaType, int programWidth, int programHeight)
        {
            int widgetWidth, widgetHeight;
            if (mediaType == MediaTypeEnum.SingleLineColorfulText || mediaType == MediaTypeEnum.SingleLineText)
            {
                widgetWidth = programWidth;
                // Heights up to 200 are kept as they are, because Math.Min(200, h) equals h there.
                // Above 200 the height is 20% of h but at least 200: 150 gives 150, 600 gives 120
                // raised to 200, and 1080 gives 216.
                widgetHeight = programHeight <= 200 ? Math.Min(200, programHeight) : Math.Max(200, (int)(programHeight * 0.2));
            }
            else
            {
                widgetWidth = programWidth / 2;
                widgetHeight = programHeight / 2;
            }

            return (widgetWidth, widgetHeight);
        }

        /// <summary>
        /// minSize 设备分辨率 用来处理文字大小
        /// </summary>
        /// <param name="item"></param>
        /// <param name="minSize"></param>
        /// <returns></returns>
        public WidgetData CreateWidgetData(DragWidgetItem<DragItemData> item, int minSize = 0, ProgramType programType = ProgramType.SUPER_SCREEN, int height = 0)
        {
            // minSize sets the multi-line text font and height sets the single-line text fonts.
            // programType goes into the timer, analog clock and real-time metadata. Unlike the
            // media overload, no exception from a helper is caught here.
            if (item != null && item.ItemData != null)
            {
                // A MediaType without a case leaves this blank record, which is stored and copied
                // like the others.
                WidgetData widgetData = new WidgetData();
                switch (item.ItemData.MediaType)
                {
                    //外接数据 - Excel
                    case MediaTypeEnum.TABLE:
                        widgetData.Name = Base.Utils.Helper.ResourceDictionaryManager.GetResource("PlayList_Excel");
                        widgetData.Type = MediaTypeEnum.TABLE.ToString();
                        widgetData.BackgroundColor = "#00000000";
                        widgetData.Duration = 10000;
                        widgetData.RepeatCount = 1;
                        widgetData.IsLoadingInfo = true;
                        widgetData.ShowPic = item.ItemData.IconSource ?? "";
                        // The fields set above go into the helper together with the Template.xlsx
                        // path from the startup Config folder. Its return value replaces the
                        // record, so a null from it skips storing and the method returns null.
                        widgetData = WidgetDataOperationHelper.InitTableWidgetDataByFilePath(widgetData,
                            CommonFolderHelper.GetStartupPath("Template.xlsx", "Config"));
                        break;
                    //外接数据 - 数据库
                    case MediaTypeEnum.DATABASE:
                        widgetData.Name = Base.Utils.Helper.ResourceDictionaryManager.GetResource("PlayList_DataBase");
                        widgetData.Type = MediaTypeEnum.DATABASE.ToString();
                        widgetData.BackgroundColor = "#00000000";
                        widgetData.Duration = 10000;
                        widgetData.RepeatCount = 1;
                        widgetData.IsLoadingInfo = true;
                        widgetData.ShowPic = item.ItemData.IconSource ?? "";
                        // Same pattern as the table case, using TemplateDB.xlsx as the template.
                        widgetData = WidgetDataOperationHelper.InitDataBaseWidgetDataByFilePath(widgetData,
                            CommonFolderHelper.GetStartupPath("TemplateDB.xlsx", "Config"));
                        break;
                    //倒计时
                    case MediaTypeEnum.TimerCountDown:
                        widgetData.Name = Base.Utils.Helper.ResourceDictionaryManager.GetResource("PlayList_Edit_Timer_CountDown");
                        // Both timer cases store Type COUNT_TIMER and differ only in Name and in
                        // the CountdownType passed to TimerMedia.
                        widgetData.Type = MediaTypeEnum.COUNT_TIMER.ToString();
                        widgetData.BackgroundColor = "#00000000";
                        widgetData.Metadata = new Core.Program.Models.JsonModel.TimerMedia.TimerMedia(CountdownType.COUNT_DOWN, programType.IsJtProgram());
                        widgetData.Duration = 10000;
                        widgetData.RepeatCount = 1;
                        widgetData.FileSize = 1024;
                        widgetData.IsLoadingInfo = false;
                        widgetData.ShowPic = item.ItemData.IconSource ?? "";
                        break;
                    //计时器
                    case MediaTypeEnum.TimerCountUp:
                        widgetData.Name = Base.Utils.Helper.ResourceDictionaryManager.GetResource("PlayList_Edit_Timer_CountUp");
                        widgetData.Type = MediaTypeEnum.COUNT_TIMER.ToString();
                        widgetData.BackgroundColor = "#00000000";
                        widgetData.Metadata = new Core.Program.Models.JsonModel.TimerMedia.TimerMedia(CountdownType.COUNT_UP, programType.IsJtProgram());
                        widgetData.Duration = 10000;
                        widgetData.RepeatCount = 1;
                        widgetData.FileSize = 1024;
                        widgetData.IsLoadingInfo = false;
                        widgetData.ShowPic = item.ItemData.IconSource ?? "";
                        break;
                    //倒数日
                    case MediaTypeEnum.COUNT_DOWNER:
                        widgetData.Name = Base.Utils.Helper.ResourceDictionaryManager.GetResource("Countdown_Text");
                        widgetData.Type = MediaTypeEnum.COUNT_DOWNER.ToString();
                        widgetData.BackgroundColor = "#00000000";
                        widgetData.Metadata = new Core.Program.Models.JsonModel.CountdownMedia.Countdown();
                        widgetData.Duration = 10000;
                        widgetData.RepeatCount = 1;
                        widgetData.FileSize = 1024;
                        widgetData.IsLoadingInfo = false;
                        widgetData.ShowPic = item.ItemData.IconSource ?? "";
                        break;
                    case MediaTypeEnum.DIGITAL_CLOCK:
                        widgetData.Name = Base.Utils.Helper.ResourceDictionaryManager.GetResource("PlayList_Edit_DigitalClock");
                        widgetData.Type = MediaTypeEnum.DIGITAL_CLOCK.ToString();
                        widgetData.BackgroundColor = "#00000000";
                        widgetData.Metadata = new Core.Program.Models.JsonModel.DigitalClockMedia.DigitalClock();
                        widgetData.Duration = 10000;
                        widgetData.RepeatCount = 1;
                        widgetData.FileSize = 1024;
                        widgetData.IsLoadingInfo = false;
                        widgetData.ShowPic = item.ItemData.IconSource ?? "";
                        break;
                    case MediaTypeEnum.ANALOG_CLOCK:
                        widgetData.Name = Base.Utils.Helper.ResourceDictionaryManager.GetResource("AnalogClock_Text");
                        widgetData.Type = MediaTypeEnum.ANALOG_CLOCK.ToString();
                        widgetData.BackgroundColor = "#00000000";
                        widgetData.Metadata = new Core.Program.Models.JsonModel.AnalogClockMedia.AnalogClock(programType);
                        widgetData.Duration = 10000;
                        widgetData.RepeatCount = 1;
                        widgetData.FileSize = 1024;
                        widgetData.IsLoadingInfo = false;
                        widgetData.ShowPic = item.ItemData.IconSource ?? "";
                        break;
                    case MediaTypeEnum.RT_MEDIA:
                        widgetData.Name = Base.Utils.Helper.ResourceDictionaryManager.GetResource("RT_MediaName");
                        widgetData.Type = MediaTypeEnum.RT_MEDIA.ToString();
                        widgetData.BackgroundColor = "#00000000";
                        // The metadata gets programType, then initRegularContents is called on it
                        // before the record is stored.
                        widgetData.Metadata = new Core.Program.Models.JsonModel.WeatherMedia.RealTimeMedia.RealTimeMediaInfo(programType);
                        ((Core.Program.Models.JsonModel.WeatherMedia.RealTimeMedia.RealTimeMediaInfo)widgetData.Metadata).initRegularContents();
                        widgetData.Duration = 10000;
                        widgetData.RepeatCount = 1;
                        widgetData.FileSize = 1024;
                        widgetData.IsLoadingInfo = false;
                        widgetData.ShowPic = item.ItemData.IconSource ?? "";
                        break;
                    case MediaTypeEnum.SIMPLE_WEATHER:
                        widgetData.Name = Base.Utils.Helper.ResourceDictionaryManager.GetResource("PlayList_Edit_weather");
                        widgetData.Type = MediaTypeEnum.SIMPLE_WEATHER.ToString();
                        widgetData.BackgroundColor = "#00000000";
                        // The weather and RSS cases leave IsLoadingInfo at WidgetData's default.
                        // They, HTML, HDMI and STREAM_VIDEO copy IconSource into ShowPic without
                        // the empty-string fallback, so ShowPic can be null for them.
                        widgetData.Metadata = new Core.Program.Models.JsonModel.WeatherMedia.WeatherMediaInfo();
                        widgetData.Duration = 10000;
                        widgetData.RepeatCount = 1;
                        widgetData.FileSize = 1024;
                        widgetData.ShowPic = item.ItemData.IconSource;
                        break;

                    //在交通进行的地方，如果输入框的排版是单向的，输入框的液要和输入框的大小一样
                    case MediaTypeEnum.SingleLineText:
                        widgetData.Name = Base.Utils.Helper.ResourceDictionaryManager.GetResource("Program_MediaType_SingleLineText");
                        // Single-line text is stored with the same Type as multi-line text. The
                        // singleLine flag set further down is what tells them apart.
                        widgetData.Type = "ARCH_TEXT";
                        // Uses the text form of the ProgramEditBackground brush resource, or an
                        // empty string when that resource is missing.
                        widgetData.BackgroundColor = Base.Utils.Helper.ResourceDictionaryManager.GetResourceObj<System.Windows.Media.SolidColorBrush>("ProgramEditBackground")?.ToString() ?? "";
                        // Font size is height times 0.72, clamped to 8..512: height 100 gives 72,
                        // height 0 gives 8, and height 1000 gives 720 capped at 512. Auto font
                        // size is switched on so the text can follow the box.
                        RichTextInfo richTextInfo_Traffic =
                            new RichTextInfo(Base.Utils.Helper.ResourceDictionaryManager.GetResource("Program_Text_PleaseInput")
                                , Math.Max(8,Math.Min(512,(int)(height * 0.72))));
                        richTextInfo_Traffic.IsAutoFontSize = true;
                        widgetData.Metadata = richTextInfo_Traffic;
                        widgetData.Duration = 10000;
                        widgetData.RepeatCount = 1;
                        widgetData.singleLine = true;
                        widgetData.FileSize = 1024;
                        widgetData.EmptyContent = Base.Utils.Helper.ResourceDictionaryManager.GetResource("PleaseAddText");
                        widgetData.EmptyPixelSize = 18;
                        widgetData.ShowPic = item.ItemData.IconSource ?? "";
                        break;
                    //多行文本
                    case MediaTypeEnum.ARCH_TEXT:
                        widgetData.Name = Base.Utils.Helper.ResourceDictionaryManager.GetResource("Program_MediaType_MultilineText");
                        widgetData.Type = "ARCH_TEXT";
                        widgetData.BackgroundColor = Base.Utils.Helper.ResourceDictionaryManager.GetResourceObj<System.Windows.Media.SolidColorBrush>("ProgramEditBackground")?.ToString() ?? "";
                        RichTextInfo richTextInfo =
                            new RichTextInfo(Base.Utils.Helper.ResourceDictionaryManager.GetResource("Program_Text_PleaseInput"), 20);
                        // Multi-line text starts at size 20. When the first text attribute has a
                        // font and minSize is positive, the size becomes minSize times 0.08,
                        // clamped to 8..512: 1080 gives 86, and 50 gives 4 raised to 8. With
                        // minSize 0 the size stays 20.
                        var font = richTextInfo.Content?.TextAttributes?.FirstOrDefault()?.TextInfo?.Font;
                        if (font != null && minSize > 0)
                        {
                            font.Size = Math.Max(8, Math.Min(512, (int)(minSize * 0.08)));
                        }
                        widgetData.Metadata = richTextInfo;
                        widgetData.Duration = 10000;
                        widgetData.RepeatCount = 1;
                        widgetData.FileSize = 1024;
                        widgetData.EmptyContent = Base.Utils.Helper.ResourceDictionaryManager.GetResource("PleaseAddText");
                        widgetData.EmptyPixelSize = 18;
                        widgetData.ShowPic = item.ItemData.IconSource ?? "";
                        break;
                    //彩色文字 - 多行文本
                    case MediaTypeEnum.COLORFUL_TEXT:
                    //彩色文字 - 单行文本
                    case MediaTypeEnum.SingleLineColorfulText:
                        // The single-line variant uses the same height-based clamp as single-line
                        // text, plus auto font size, while the multi-line variant uses a fixed 20.
                        // Both store Type "COLORFUL_TEXT" and differ only by the singleLine flag
                        // and Name.
                        Core.Program.Models.JsonModel.ColorfulText.ColorfulTextMediaInfo colorfulTextMediaInfo = new Core.Program.Models.JsonModel.ColorfulText.ColorfulTextMediaInfo(item.ItemData.MediaType == MediaTypeEnum.SingleLineColorfulText ? Math.Max(8, Math.Min(512, (int)(height * 0.72))) : 20);
                        if (item.ItemData.MediaType == MediaTypeEnum.SingleLineColorfulText)
                        {
                            widgetData.Name = Base.Utils.Helper.ResourceDictionaryManager.GetResource("Program_MediaType_SingleLineColorfulText");
                            widgetData.singleLine = true;
                            colorfulTextMediaInfo.IsAutoFontSize = true;
                        }
                        else
                        {
                            widgetData.Name = Base.Utils.Helper.ResourceDictionaryManager.GetResource("Program_MediaType_MultilineColorfulText");
                            widgetData.singleLine = false;
                        }

                        widgetData.Type = "COLORFUL_TEXT";
                        widgetData.BackgroundColor = Base.Utils.Helper.ResourceDictionaryManager.GetResourceObj<System.Windows.Media.SolidColorBrush>("ProgramEditBackground")?.ToString() ?? "";
                        widgetData.Metadata = colorfulTextMediaInfo;
                        widgetData.Duration = 10000;
                        widgetData.RepeatCount = 1;
                        widgetData.FileSize = 1024;
                        ((Core.Program.Models.JsonModel.ColorfulText.ColorfulTextMediaInfo)widgetData.Metadata).ContentInfo.Content = Base.Utils.Helper.ResourceDictionaryManager.GetResource("UC_CTextDefault");
                        widgetData.ShowPic = item.ItemData.IconSource ?? "";
                        break;
                    case MediaTypeEnum.HTML:
                        widgetData.Name = Base.Utils.Helper.ResourceDictionaryManager.GetResource("PlayList_Edit_Html");
                        widgetData.Type = MediaTypeEnum.HTML.ToString();
                        // HTML, HDMI, RSS and stream video fall back to "#FFFFFF" when the
                        // background resource is missing, whereas the text cases fall back to an
                        // empty string.
                        widgetData.BackgroundColor = Base.Utils.Helper.ResourceDictionaryManager.GetResourceObj<System.Windows.Media.SolidColorBrush>("ProgramEditBackground")?.ToString() ?? "#FFFFFF";
                        widgetData.Duration = 10000;
                        widgetData.RepeatCount = 1;
                        widgetData.FileSize = 1024;
                        // HTML and RSS start with a fixed default address in DataSource. These
                        // cases also set OriginalDataSource to an embedded svg resource path
                        // instead of a file on disk.
                        widgetData.DataSource = "https://www.baidu.com/";
                        widgetData.OriginalDataSource = @"qrc:/preview/qml/svg/web.svg";
                        widgetData.IsLoadingInfo = false;
                        widgetData.ShowPic = item.ItemData.IconSource;
                        break;
                    case MediaTypeEnum.HDMI:
                        widgetData.Name = Base.Utils.Helper.ResourceDictionaryManager.GetResource("PlayList_Edit_HDMIIN");
                        widgetData.Type = MediaTypeEnum.HDMI.ToString();
                        widgetData.BackgroundColor = Base.Utils.Helper.ResourceDictionaryManager.GetResourceObj<System.Windows.Media.SolidColorBrush>("ProgramEditBackground")?.ToString() ?? "#FFFFFF";
                        widgetData.Duration = 10000;
                        widgetData.RepeatCount = 1;
                        widgetData.FileSize = 1024;
                        widgetData.OriginalDataSource = @"qrc:/preview/qml/svg/hdmi_in.svg";
                        widgetData.IsLoadingInfo = false;
                        widgetData.ShowPic = item.ItemData.IconSource;
                        break;
                    case MediaTypeEnum.SIMPLE_RSS:
                        widgetData.Name = Base.Utils.Helper.ResourceDictionaryManager.GetResource("PlayList_Edit_RSS");
                        widgetData.Type = MediaTypeEnum.SIMPLE_RSS.ToString();
                        widgetData.BackgroundColor = Base.Utils.Helper.ResourceDictionaryManager.GetResourceObj<System.Windows.Media.SolidColorBrush>("ProgramEditBackground")?.ToString() ?? "#FFFFFF";
                        widgetData.Metadata = new Core.Program.Models.JsonModel.RSS.RssMediaInfo();
                        widgetData.Duration = 10000;
                        widgetData.DataSource = "http://rss.feeds.example:4000/feeds/all.rss";
                        widgetData.OriginalDataSource = "qrc:/preview/qml/svg/rss.svg";
                        widgetData.RepeatCount = 1;
                        widgetData.FileSize = 1024;
                        widgetData.ShowPic = item.ItemData.IconSource;
                        break;
                    case MediaTypeEnum.STREAM_VIDEO:
                        widgetData.Name = Base.Utils.Helper.ResourceDictionaryManager.GetResource("PlayList_Edit_STREAM_VIDEO");
                        widgetData.Type = MediaTypeEnum.STREAM_VIDEO.ToString();
                        widgetData.BackgroundColor = Base.Utils.Helper.ResourceDictionaryManager.GetResourceObj<System.Windows.Media.SolidColorBrush>("ProgramEditBackground")?.ToString() ?? "#FFFFFF";
                        widgetData.OriginalDataSource = @"qrc:/preview/qml/svg/stream.svg";
                        widgetData.Duration = 10000;
                        // The stream case gets an empty SteamMediaData as its metadata.
                        widgetData.Metadata = new SteamMediaData();
                        widgetData.RepeatCount = 1;
                        widgetData.FileSize = 1024;
                        widgetData.IsLoadingInfo = false;
                        widgetData.ShowPic = item.ItemData.IconSource;
                        break;
                    default:
                        break;
                }

                if (widgetData != null && AddWidgetData(widgetData))
                {
                    var copyData = widgetData.CopyObject();
                    // Unlike the media overload, the only preview rewrite here is the database
                    // case below; every other type is returned as a plain copy.
                    copyData.Layout = null;
                    // A database widget is previewed as a data table, and its query is removed
                    // from the preview. The copy is made before the query is cleared, so only the
                    // preview's metadata is changed here and the stored record keeps its query.
                    if (copyData.Type == MediaTypeEnum.DATABASE.ToString())
                    {
                        copyData.Type = MediaTypeEnum.TABLE.ToString();
                        var metaData = copyData.GetMetadata<DataBaseInfos>();
                        if (metaData != null)
                        {
                            metaData.Content.QueryDB = null;
                        }
                    }

                    return copyData;
                }
            }

            return null;
        }

        /// <summary>
        /// 根据Layout修改metadata中的内容
        /// </summary>
        /// <param name="widget"></param>
        /// <param name="layout"></param>
        public void UpdateMetaData(WidgetData widget, Layout layout)
        {
            if (widget == null || widget.Type == null)
            {
                return;
            }

            // Enum.Parse needs Type to be a MediaTypeEnum member name with matching case, or it
            // throws. The stored text types "ARCH_TEXT" and "COLORFUL_TEXT" are such names.
            MediaTypeEnum type = (MediaTypeEnum)System.Enum.Parse(typeof(MediaTypeEnum), widget.Type);
            switch (type)
            {
                // Only RT_MEDIA changes anything; weather and every other type leave the metadata
                // as it is.
                case MediaTypeEnum.SIMPLE_WEATHER:

                    break;
                case MediaTypeEnum.RT_MEDIA:
                    if (widget.Metadata is Core.Program.Models.JsonModel.WeatherMedia.RealTimeMedia.RealTimeMediaInfo realTimeMediaInfo)
                    {
                        // Writes the layout height, cast to int, into the metadata object of the
                        // widget passed in, so the caller's widget changes in place and nothing is
                        // copied or stored. The layout is read only in this branch.
                        realTimeMediaInfo._height = (int)layout.heightNum;
                    }

                    break;
                default:

                    break;
            }
        }

        public WidgetData GetWidgetData(string uuid)
        {
            // Returns the stored full record rather than any preview copy, or null when no entry
            // has that key.
            return _widgetDataDic.GetValueOrDefault(uuid);
        }

        private bool AddWidgetData(WidgetData widgetData)
        {
            if (widgetData != null)
            {
                // TryAdd returns false and keeps the existing entry when the Uuid string is
                // already present. That false is what makes both CreateWidgetData overloads return
                // null for a duplicate.
                return _widgetDataDic.TryAdd(widgetData.Uuid.ToString(), widgetData);
            }

            return false;
        }
    }
}
