/*
 * Holds publish-check results as a tree. A playlist entry holds page errors, each page error holds
 * ErrorContent items, and each ErrorContent lists the single files or widgets behind it. The child
 * lists are ObservableCollections, which raise change notifications when items are added or
 * removed, so bound lists can follow them. ErrorContent turns its PublishErrorType into display
 * text by looking up resource keys through ResourceDictionaryManager. The OverSpec type is the
 * exception: its detail text is stored from whatever the caller assigns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Brireria.Base.Utils.Helper;

namespace Brireria.Core.Program.ProgramCheck.Models
{
    /// <summary>
    /// Gathers the page errors for one playlist. The uuid and name start as empty strings rather
    /// than null.
    /// </summary>
    public class ScheduleErrorData
    {
        public string PlayListUuid { get; set; } = string.Empty;

        public string PlayListName { get; set; } = string.Empty;

        public ScheduleErrorData()
        {
            // The list is created here so callers can add pages at once without a null check,
            // though the public setter can still replace it.
            PageErrors = new ObservableCollection<PageErrorData>();
        }
        public ObservableCollection<PageErrorData> PageErrors { get; set; }
    }
    /// <summary>
    /// The errors found on one page. The string ids may be null, while SceneUuid defaults to
    /// Guid.Empty until it is set.
    /// </summary>
    public class PageErrorData
    {
        public PageErrorData()
        {
            Errors = new ObservableCollection<ErrorContent>();
        }
        /// <summary>
        /// schedule id
        /// </summary>
        public string? ScheduleUuid { get; set; }

        /// <summary>
        /// playlist id
        /// </summary>
        public string? PlayListUuid { get; set; }

        /// <summary>
        /// scene id
        /// </summary>
        public Guid SceneUuid { get; set; }

        /// <summary>
        /// scene name
        /// </summary>
        public string? PageName { get; set; }

        /// <summary>
        /// error
        /// </summary>
        public ObservableCollection<ErrorContent> Errors { get; set; }
    }
    /// <summary>
    /// One reported problem on a page. Its type name and detail text are worked out from
    /// PublishErrorType each time they are read.
    /// </summary>
    public class ErrorContent
    {
        public ErrorContent(PublishErrorType publishErrorType, PageErrorData pageErrorData)
        {
            PublishErrorType = publishErrorType;
            // Keeps a back-reference to the owning page, so an error handed around on its own
            // still knows where it belongs.
            PageErrorData = pageErrorData;
            OverspecDetail = "";
            PlaylistThumbnail = "";
            // Goes through the ErrorTypeDetail setter, which stores the value only for OverSpec.
            // For any other type this assignment is dropped.
            ErrorTypeDetail = "";
            ErrorSuggestion = "";
            ErrorDataLists = new List<SingleErrorData>();
        }
        /// <summary>
        /// Hooks that receive this ErrorContent. They stay null until a caller assigns them.
        /// </summary>
        public Action<ErrorContent>? DeleteAction { get; set; }
        public Action<ErrorContent>? IngoreAction { get; set; }
        public PageErrorData? PageErrorData { get; set; }

        public PublishErrorType PublishErrorType { get; set; }

        public string? PlaylistThumbnail { get; set; }

        /// <summary>
        /// static explain
        /// </summary>
        public string StaticErrorTypeName
        {
            // Computed on every read with no caching, so a change to PublishErrorType shows up the
            // next time this is read.
            get { return GetStaticErrorTypeName(); }
        }

        private string GetStaticErrorTypeName()
        {
            // Types that have no case here, such as HtmlAddressIsEmpty, RssAddressIsEmpty and
            // StreamMediaAddressIsEmpty, fall to the default and give an empty string.
            switch (PublishErrorType)
            {
                case PublishErrorType.OverSpec:
                    return ResourceDictionaryManager.GetResource("PublishCheck_Overspec_StaticErrorTypeName");
                case PublishErrorType.UnSupportHDMI:
                    return ResourceDictionaryManager.GetResource("PublishCheck_UnSupportHDMI_StaticErrorTypeName");
                case PublishErrorType.MediaNotExist:
                    return ResourceDictionaryManager.GetResource("PublishCheck_MediaNotExist_StaticErrorTypeName");
                case PublishErrorType.PageExistEmpty:
                    return ResourceDictionaryManager.GetResource("PublishCheck_PageEmpty_StaticErrorTypeName");
                case PublishErrorType.WidgetExistEmpty:
                    return ResourceDictionaryManager.GetResource("PublishCheck_WidgetEmpty_StaticErrorTypeName");
                case PublishErrorType.ScheduleProgramNotExist:
                    return ResourceDictionaryManager.GetResource("PublishCheck_ScheduleProgramNotExist_StaticErrorTypeName");
                case PublishErrorType.OfficeAnalysisFailed:
                    return ResourceDictionaryManager.GetResource("PublishCheck_OfficeAnalysisFailed_StaticErrorTypeName");
                default:
                    return "";
            }
        }

        /// <summary>
        /// error type
        /// </summary>
        public string ErrorTypeDetail
        {
            get
            {
                // OverSpec detail text comes from the caller rather than from resources. For
                // example, with type OverSpec, assigning "X" and then reading gives "X". With
                // MediaNotExist, the same read gives the MediaNotExist resource text no matter
                // what was assigned.
                if (PublishErrorType == PublishErrorType.OverSpec)
                {
                    return OverspecDetail;
                }
                else
                {
                    return GetErrorTypeDetail();
                }
            }
            set
            {
                // Writes for any type other than OverSpec are silently ignored, so the getter
                // keeps returning resource text.
                if (PublishErrorType == PublishErrorType.OverSpec)
                {
                    OverspecDetail = value;
                }
            }
        }

        private string GetErrorTypeDetail()
        {
            // Maps each non-OverSpec type to its resource key. Any type not listed falls to the
            // default and gives an empty string.
            switch (PublishErrorType)
            {
                case PublishErrorType.UnSupportHDMI:
                    return ResourceDictionaryManager.GetResource("PublishCheck_UnSupportHDMI_ErrorTypeDetail");
                case PublishErrorType.MediaNotExist:
                    return ResourceDictionaryManager.GetResource("PublishCheck_MediaNotExist_ErrorTypeDetail");
                case PublishErrorType.PageExistEmpty:
                    return ResourceDictionaryManager.GetResource("PublishCheck_PageEmpty_ErrorTypeDetail");
                case PublishErrorType.WidgetExistEmpty:
                    return ResourceDictionaryManager.GetResource("PublishCheck_WidgetEmpty_ErrorTypeDetail");
                case PublishErrorType.HtmlAddressIsEmpty:
                    return ResourceDictionaryManager.GetResource("PublishCheck_HtmlAddressIsEmpty");
                case PublishErrorType.RssAddressIsEmpty:
                    return ResourceDictionaryManager.GetResource("PublishCheck_RssAddressIsEmpty");
                case PublishErrorType.StreamMediaAddressIsEmpty:
                    return ResourceDictionaryManager.GetResource("PublishCheck_StreamMediaAddressIsEmpty");
                case PublishErrorType.ScheduleProgramNotExist:
                    return ResourceDictionaryManager.GetResource("PublishCheck_ScheduleProgramNotExist_StaticErrorTypeName");
                case PublishErrorType.OverSpec:
                case PublishErrorType.OfficeAnalysisFailed:
                    return ResourceDictionaryManager.GetResource("PublishCheck_OfficeAnalysisFailed_ErrorTypeDetail");
                default:
                    return "";
            }
        }
        /// <summary>
        /// over specfication
        /// </summary>
        private string OverspecDetail { get; set; }

        /// <summary>
        /// solution method
        /// </summary>
        public string ErrorSuggestion { get; set; }

        /// <summary>
        /// The individual offending files or widgets behind this error. It starts as an empty list.
        /// </summary>
        public List<SingleErrorData> ErrorDataLists { get; set; }
    }

    /// <summary>
    /// One offending item, located by its widget container and widget ids. Its string fields start
    /// empty so readers never see null.
    /// </summary>
    public class SingleErrorData
    {
        public SingleErrorData()
        {
            Type = "";
            FileName = "";
            FilePath = "";
        }
        public Guid WidgetContainerUuid { get; set; }
        public Guid WidgetUuid { get; set; }
        /// <summary>
        /// image or other
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// file name
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// file path
        /// </summary>
        public string FilePath { get; set; }
    }
}
