/*
 * Bindable item holding an index, a text and a selection flag; each setter goes through
 * SetProperty, so the view is notified when a value changes.
 */
using Brireria.Base.Uitls.Models;

namespace Brireria.UI.Program.Models;

/// <summary>
///节目单协议数据
/// </summary>
public class JtProtocolModel : ViewModelBase
{
    private int _index;
    private string _context;
    private bool _isSelected;

    public int Index
    {
        get => _index;
        set => SetProperty(ref _index, value);
    }

    public string Context
    {
        get => _context;
        set => SetProperty(ref _context, value);
    }

    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }
}
