/*
 * Bindable media library entry with an icon visibility flag, a checked flag, an index and a text
 * hint. Each setter uses SetProperty to notify bindings. Nothing in the class ties the fields
 * together, so callers set each one on its own.
 */
using Brireria.Base.Uitls.Models;

namespace Brireria.UI.Program.Models;

/// <summary>
/// 资源库媒体文件
/// </summary>
public class PartialItem : ViewModelBase
{
    /// <summary>
    ///是否显示图标
    /// </summary>
    private bool _iShowImage;

    /// <summary>
    ///是否选中
    /// </summary>
    private bool _isChecked;

    /// <summary>
    ///索引
    /// </summary>
    private int _index;

    /// <summary>
    ///文本提示
    /// </summary>
    private string _textInfo;

    public bool IShowImage
    {
        get => _iShowImage;
        set => SetProperty(ref _iShowImage, value);
    }

    public bool IsChecked
    {
        get => _isChecked;
        set => SetProperty(ref _isChecked, value);
    }

    public int Index
    {
        get => _index;
        set => SetProperty(ref _index, value);
    }

    public string TextInfo
    {
        get => _textInfo;
        set => SetProperty(ref _textInfo, value);
    }
}
