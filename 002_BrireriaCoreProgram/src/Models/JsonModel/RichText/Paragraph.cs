/*
 * A rich-text paragraph: alignment strings, a background color, line and letter spacing, and an
 * observable list of Line objects. The properties carry both Newtonsoft and XmlSerializer
 * attributes. Under XML, only HorizontalAlignment is written, as the element TextAlignment, and
 * every other property shown is XmlIgnore. The constructor starts the paragraph with one Line
 * holding one Seg, so a new paragraph is never empty.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Brireria.Core.Program.Models.JsonModel.RichText;

/// <summary>
/// 富媒体一级属性-段落
/// </summary>
[Serializable]
public class Paragraph : ViewModelBase
{
    #region 布局

    /// <summary>
    /// 纵向布局
    /// </summary>
    private string _verticalAlignment = "CENTER";
    /// <summary>
    /// Alignments are free strings rather than enums, defaulting to "CENTER" vertically and "LEFT"
    /// horizontally, so any other value is accepted as given.
    /// </summary>
    [JsonProperty("verticalAlignment")]
    [XmlIgnore]
    public string VerticalAlignment
    {
        get => _verticalAlignment;
        set => SetProperty(ref _verticalAlignment, value);
    }

    /// <summary>
    /// 横向布局
    /// </summary>
    private string _horizontalAlignment = "LEFT";
    [JsonProperty("horizontalAlignment")]
    [XmlElement("TextAlignment")]
    public string HorizontalAlignment
    {
        get => _horizontalAlignment;
        set => SetProperty(ref _horizontalAlignment, value);
    }

    /// <summary>
    /// 底景色
    /// </summary>
    private string _backgroundColor = "#00000000";
    [JsonProperty("backgroundColor")]
    [XmlIgnore]
    public string BackgroundColor
    {
        // If null is assigned, for example from a JSON null, the field stores null but the getter
        // returns "#00000000", the same string as the initializer. Readers of BackgroundColor
        // therefore never see null.
        get => _backgroundColor ?? "#00000000";
        set => SetProperty(ref _backgroundColor, value);
    }

    /// <summary>
    /// 行间距
    /// </summary>
    private float _lineSpacing;
    /// <summary>
    /// Line spacing is a float, while letter spacing is an int. Both start at zero.
    /// </summary>
    [JsonProperty("lineSpacing")]
    [XmlIgnore]
    public float LineSpacing
    {
        get => _lineSpacing;
        set => SetProperty(ref _lineSpacing, value);
    }

    /// <summary>
    /// 字间距
    /// </summary>
    private int _letterSpacing;
    [JsonProperty("letterSpacing")]
    [XmlIgnore]
    public int LetterSpacing
    {
        get => _letterSpacing;
        set => SetProperty(ref _letterSpacing, value);
    }
    #endregion

    private ObservableCollection<Line> _lines;
    [JsonProperty("lines")]
    [XmlIgnore]
    public ObservableCollection<Line> Lines
    {
        get => _lines;
        set => SetProperty(ref _lines, value);
    }

    public Paragraph()
    {
        // The collection expression creates an ObservableCollection with one Line. That Line's
        // Segs is replaced with a list holding a single default Seg.
        _lines = [new Line { Segs = new ObservableCollection<Seg> { new Seg() } }];
    }
}
