/*
 * Widget metadata for an Office document shown as a list of image files. It holds the switch type,
 * animation and page timing, scroll and twinkle settings, and the image paths, and most setters
 * raise change notices through SetProperty. ToPreviewObject builds a nested dictionary for a
 * preview from the object returned by iJsonConvert.CopyObject(this). That dictionary holds
 * page-switch timing, scroll settings with a converted speed, the header path, one entry per
 * image, twinkle settings and the type. GetShowPic picks an icon URI by OfficeType.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Program.Models.Enums;
using Brireria.Core.Program.Models.JsonModel.RichText;

namespace Brireria.Core.Program.Models.JsonModel.Office;

public class OfficeData : AbsWidgetMetadata
{
    private bool _isAuto;
    private bool _hasMargin;
    private SwitchingType _type;
    private OfficeDataType _Officetype;
    private int _imageType;
    private string _officeOrgPath;
    private string _guid;
    private long _outAnimationDuration;
    private int _outAnimationType;
    private int _inAnimationType;
    private long _inAnimationDuration = 1000;
    private long _onePageDuration = 10000;
    private List<string> _imagePaths;
    /// <summary>
    /// The constructor replaces this with an equal instance. It also replaces the scroll
    /// initializer below with one that additionally sets SpeedByPixelEnable to false.
    /// </summary>
    private TwinkleAttributes _twinkleAttributes = new TwinkleAttributes {Enable = false,Speed=0};
    private int _fixedRows;
    private ScrollAttributes _scrollAttributes = new ScrollAttributes
    {
        Effect = new ScrollEffect { Speed = 3, MoveType = MoveType.MARQUEE_UP }
    };

    public OfficeData()
    {
        // Each new instance gets a fresh GUID. Newtonsoft runs this constructor before setting
        // properties, so a loaded "guid" overwrites it.
        _guid = System.Guid.NewGuid().ToString();
        _imagePaths = [];
        _officeOrgPath = "";
        HeadImagePath = "";
        _scrollAttributes = new ScrollAttributes
        {
            Effect = new ScrollEffect
            {
                Speed = 3,
                MoveType = MoveType.MARQUEE_UP,
                SpeedByPixelEnable = false
            }
        };
        _hasMargin = true;
        _type = SwitchingType.STATIC;
        _isAuto = false;
        _inAnimationType = 0;
        _twinkleAttributes = new TwinkleAttributes{Enable = false,Speed=0};
    }

    public bool IsAuto
    {
        set => SetProperty(ref _isAuto, value, true);
        get => _isAuto;
    }

    public bool HasMargin
    {
        set => SetProperty(ref _hasMargin, value, true);
        get => _hasMargin;
    }

    [JsonProperty("type")]
    public SwitchingType Type
    {
        set => SetProperty(ref _type, value, true);
        get => _type;
    }

    public OfficeDataType OfficeType
    {
        set => SetProperty(ref _Officetype, value, true);
        get => _Officetype;
    }

    public int ImageType
    {
        set => SetProperty(ref _imageType, value, true);
        get => _imageType;
    }

    [JsonProperty("OfficeOrgPath")]
    public string OfficeOrgPath
    {
        set => SetProperty(ref _officeOrgPath, value, true);
        get => _officeOrgPath;
    }

    [JsonProperty("guid")]
    public string Guid
    {
        set => SetProperty(ref _guid, value, true);
        get => _guid;
    }

    public long OutAnimationDuration
    {
        set => SetProperty(ref _outAnimationDuration, value, true);
        get => _outAnimationDuration;
    }

    public int OutAnimationType
    {
        set => SetProperty(ref _outAnimationType, value, true);
        get => _outAnimationType;
    }

    public int InAnimationType
    {
        set => SetProperty(ref _inAnimationType, value, true);
        get => _inAnimationType;
    }

    public long InAnimationDuration
    {
        set => SetProperty(ref _inAnimationDuration, value, true);
        get => _inAnimationDuration;
    }

    public long OnePageDuration
    {
        set => SetProperty(ref _onePageDuration, value, true);
        get => _onePageDuration;
    }

    public List<string> ImagePaths
    {
        set => SetProperty(ref _imagePaths, value, true);
        // Never returns null. A null field yields a new empty list on each read, so items added to
        // that returned list are not kept.
        get => _imagePaths ?? [];
    }

    public int FixedRows
    {
        set => SetProperty(ref _fixedRows, value, true);
        get => _fixedRows;
    }

    /// <summary>
    /// A plain auto-property, so unlike the others it raises no change notice.
    /// </summary>
    public string HeadImagePath { set; get; }

    /// <summary>
    /// 获取或设置 闪烁设置
    /// </summary>
    [JsonProperty("twinkleAttributes")]
    public TwinkleAttributes TwinkleAttributes
    {
        set => SetProperty(ref _twinkleAttributes, value, true);
        get => _twinkleAttributes;
    }

    /// <summary>
    /// 获取或设置 滚动设置
    /// </summary>
    [JsonProperty("scrollAttributes")]
    public ScrollAttributes ScrollAttributes
    {
        set => SetProperty(ref _scrollAttributes, value, true);
        get => _scrollAttributes;
    }

    public override Dictionary<string, object> ToPreviewObject()
    {
        var rowData = iJsonConvert.CopyObject(this);
        var obj = new Dictionary<string, object>();
        var displayStyle = new Dictionary<string, object>();
        var pageSwitchAttributes = new Dictionary<string, object>();
        // This one dictionary is placed both under pageSwitchAttributes and in every picture
        // entry, so they all share the same duration and type.
        var inAnimation = new Dictionary<string, object>
        {
            { "duration", rowData.InAnimationDuration },
            { "type", rowData.InAnimationType }
        };
        pageSwitchAttributes.Add("inAnimation", inAnimation);
        pageSwitchAttributes.Add("remainDuration", rowData.OnePageDuration);

        displayStyle.Add("pageSwitchAttributes", pageSwitchAttributes);
        // The speed is converted from this instance's own flag and speed and written into rowData.
        // The flag is then forced true, so the preview always carries SpeedByPixelEnable true with
        // the converted value.
        rowData.ScrollAttributes.Effect.Speed =
            GetPreviewSpeedByPix(ScrollAttributes.Effect.SpeedByPixelEnable, ScrollAttributes.Effect.Speed);
        rowData.ScrollAttributes.Effect.SpeedByPixelEnable = true;
        displayStyle.Add("scrollAttributes", rowData.ScrollAttributes);


        // The same ScrollAttributes object appears at the top level and inside displayStyle.
        obj.Add("scrollAttributes", rowData.ScrollAttributes);
        obj.Add("displayStyle", displayStyle);
        // A null header becomes "", and backslashes become forward slashes, so C:\doc\h.png turns
        // into C:/doc/h.png.
        obj.Add("headerPath", (rowData.HeadImagePath ?? "").Replace(@"\", "/"));
        obj.Add("pictureList", ProcessPictureList(rowData, inAnimation));
        obj.Add("twinkleAttributes", rowData.TwinkleAttributes);
        obj.Add("type", rowData.Type);

        return obj;
    }

    /// <summary>
    /// Builds one enabled entry per image path. Each entry has an id equal to its list index from
    /// 0, the shared inAnimation, and OnePageDuration as its duration, so two paths give ids 0 and
    /// 1.
    /// </summary>
    private static List<Dictionary<string, object>> ProcessPictureList(OfficeData officeData,
        Dictionary<string, object> inAnimation)
    {
        var imgList = new List<Dictionary<string, object>>();
        var imagePaths = officeData.ImagePaths;
        if (imagePaths == null)
        {
            return imgList;
        }

        for (var i = 0; i < imagePaths.Count; i++)
        {
            var imagePath = imagePaths[i];
            var imgRet = new Dictionary<string, object>
            {
                { "id", i },
                { "enable", true },
                { "inAnimation", inAnimation },
                { "duration", officeData.OnePageDuration },
                { "dataSource", imagePath.Replace(@"\", "/") },
                { "originalDataSource", imagePath.Replace(@"\", "/") }
            };
            imgList.Add(imgRet);
        }

        return imgList;
    }


    /// <summary>
    /// Excel and Word each get their own pack-URI icon from the UI.Resource assembly. Any other
    /// OfficeType value falls through to the PowerPoint icon.
    /// </summary>
    public string GetShowPic()
    {
        if (OfficeType == OfficeDataType.Excel)
            return "pack://application:,,,/UI.Resource;component/Image/Common/widget_icon_excel.png";
        if (OfficeType == OfficeDataType.Word)
            return "pack://application:,,,/UI.Resource;component/Image/Common/widget_icon_word.png";
        return "pack://application:,,,/UI.Resource;component/Image/Common/widget_icon_ppt.png";
    }
}
