/*
 * Top-level rich-text data: a DisplayStyle, a list of TextAttribute entries, an auto-paging flag,
 * paragraphs, background music and a voice-broadcast setting. The constructor fills the fields
 * directly, so a new instance has a static DisplayStyle, an empty attribute list, one default
 * Paragraph, which itself holds one line with one segment, and a BackgroundMusic object. The audio
 * setting is created by its field initializer. BackgroundMusic and AudioAttribute have plain
 * setters instead of SetProperty.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Brireria.Core.Program.Models.JsonModel.RichText;

/// <summary>
/// 富文本数据属性
/// </summary>
[Serializable]
public class RichTextContent : ViewModelBase
{
    /// <summary>
    /// 初始化
    /// </summary>
    public RichTextContent()
    {
        // The parameterless DisplayStyle constructor chooses the STATIC type. No
        // PropertyChangedAction is attached here.
        _displayStyle = new DisplayStyle();
        _textAttributes = new ObservableCollection<TextAttribute>();
        // One Paragraph is created, which gives the content one line with one Seg from the start.
        _paragraphs = [new Paragraph()];
        _backgroundMusic = new BackgroundMusic();
    }

    /// <summary>
    /// 类型数据显示样式
    /// </summary>
    private DisplayStyle _displayStyle;
    [JsonProperty("displayStyle")]
    public DisplayStyle DisplayStyle
    {
        get => _displayStyle;
        set => SetProperty(ref _displayStyle, value);
    }

    /// <summary>
    /// 属性配置列表
    /// </summary>
    private ObservableCollection<TextAttribute> _textAttributes;
    [JsonProperty("textAttributes")]
    public ObservableCollection<TextAttribute> TextAttributes
    {
        get => _textAttributes;
        set => SetProperty(ref _textAttributes, value);
    }

    /// <summary>
    /// 自动分页
    /// </summary>
    private bool _autoPaging;
    [JsonProperty("autoPaging")]
    public bool AutoPaging
    {
        get => _autoPaging;
        set => SetProperty(ref _autoPaging, value);
    }

    /// <summary>
    /// 段落
    /// </summary>
    private ObservableCollection<Paragraph> _paragraphs;
    [JsonProperty("paragraphs")]
    public ObservableCollection<Paragraph> Paragraphs
    {
        get => _paragraphs;
        set => SetProperty(ref _paragraphs, value);
    }

    /// <summary>
    /// 【flag】背景音乐
    /// </summary>
    private BackgroundMusic _backgroundMusic;
    /// <summary>
    /// JsonIgnore makes Newtonsoft skip this property even though it also carries the
    /// backgroundMusic key. The value is neither written nor read, and a loaded instance keeps the
    /// object created by the constructor.
    /// </summary>
    [JsonProperty("backgroundMusic")]
    [JsonIgnore]
    public BackgroundMusic BackgroundMusic
    {
        get => _backgroundMusic;
        // This setter assigns the field directly, unlike most properties here, which go through
        // SetProperty.
        set => _backgroundMusic = value;
    }

    /// <summary>
    /// 【flag】语音播报
    /// </summary>
    private AudioAttribute _audioAttribute = new();
    /// <summary>
    /// Initialized inline with new(), so it is non-null even before the constructor body runs, and
    /// it is serialized under audioAttribute.
    /// </summary>
    [JsonProperty("audioAttribute")]
    public AudioAttribute AudioAttribute
    {
        get => _audioAttribute;
        set=>_audioAttribute = value;
    }
}
