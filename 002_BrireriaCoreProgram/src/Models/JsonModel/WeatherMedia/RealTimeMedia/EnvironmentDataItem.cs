/*
 * Holds one bindable weather data row: its key, default name, editable new name, unit choice,
 * compensation and display-bit choice, plus a selection flag. Checks pairs three name patterns
 * with tip texts so a rename can be tested against each one. UnitIndex copies the matching
 * UnitList entry into UnitStr only while IsListUnit is true, so IsListUnit and UnitList must be
 * set before UnitIndex. The constructor loads the display-bit choices and preselects the first
 * one.
 */
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Base.Uitls.Models;
using System.Collections.ObjectModel;

namespace Brireria.Core.Program.Models.JsonModel.WeatherMedia.RealTimeMedia;

public class EnvironmentDataItem : ViewModelBase, IIsSelected
{
    /// <summary>
    /// Accepts only letters, digits and the listed symbols; the star quantifier lets an empty
    /// string pass this pattern.
    /// </summary>
    public const string WeatherNamePattern1 = @"^[\p{L}\p{N}~!@#$^&\-_+=.]*$";
    /// <summary>
    /// Rejects a name that contains any one of the listed characters.
    /// </summary>
    public const string WeatherNamePattern2 = @"^[^\*()<>?/\\|{}\[\]:"",;`%]*$";
    /// <summary>
    /// This is the pattern that rejects an empty name; it also rejects names over 64 characters or
    /// with a line break, since '.' does not match a newline.
    /// </summary>
    public const string WeatherNamePattern3 = @"^.{1,64}$";

    public string Key { get; set; } = string.Empty;
    /// <summary>
    /// Entries keep the same order as the three patterns; each tip text is read from resources when
    /// the item is constructed.
    /// </summary>
    private ObservableCollection<CheckResultData> _checks = new()
    {
        new()
        {
            RegexInfo =WeatherNamePattern1,
            TipsInfo = ResourceDictionaryManager.GetResource("Common_RenameTip1")
        },
        new()
        {
            RegexInfo =WeatherNamePattern2,
            TipsInfo = ResourceDictionaryManager.GetResource("Common_RenameTip2")
        },
        new()
        {
            RegexInfo =WeatherNamePattern3,
            TipsInfo = ResourceDictionaryManager.GetResource("Common_RenameTip3")
        }
    };
    public EnvironmentDataItem()
    {
        _displayBitList = MemberValue.GetDisplayBitList();
        // Assigns the field directly, bypassing the setter, so DisplayBit keeps "0" until
        // SelectedDisplayBit is set through the property; an empty list leaves the selection null.
        _selectedDisplayBit = _displayBitList.FirstOrDefault();
    }

    private bool _isSelected;

    public bool IsSelected
    {
        get { return _isSelected; }
        set
        {
            _isSelected = value;
            RaisePropertyChanged();
        }
    }
    public string Name { get; set; }
    private string _newName;

    public string NewName
    {
        get { return _newName; }
        set
        {
            _newName = value;
            RaisePropertyChanged();
        }
    }

    private string _unitStr;
    public string UnitStr
    {
        get { return _unitStr; }
        set
        {
            _unitStr = value;
            RaisePropertyChanged();
        }
    }

    private List<string> _unitList;
    public List<string>? UnitList
    {
        get { return _unitList; }
        set
        {
            _unitList = value;
            RaisePropertyChanged();
        }
    }

    private bool _isListUnit;
    public bool IsListUnit
    {
        get { return _isListUnit; }
        set
        {
            _isListUnit = value;
            RaisePropertyChanged();
        }
    }

    private int _unitIndex;
    public int UnitIndex
    {
        get { return _unitIndex; }
        set
        {
            _unitIndex = value;
            if (IsListUnit)
            {
                // UnitStr is raised before UnitIndex itself; a null UnitList gives a null UnitStr,
                // and an index outside the list throws ArgumentOutOfRangeException.
                UnitStr = UnitList?[value];
            }
            RaisePropertyChanged();
        }
    }

    public ObservableCollection<CheckResultData> Checks
    {
        get { return _checks; }
        set
        {
            _checks = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// 单位是否统一
    /// </summary>
    private bool _isUniformUnits;
    public bool IsUniformUnits
    {
        get { return _isUniformUnits; }
        set { SetProperty(ref _isUniformUnits, value); }
    }
    private bool _isShowCompensation;

    public bool IsShowCompensation
    {
        get { return _isShowCompensation; }
        set { SetProperty(ref _isShowCompensation, value); }
    }

    private int _compensation;
    public int Compensation
    {
        get { return _compensation; }
        set { SetProperty(ref _compensation, value); }
    }

    private bool _isShowDisplayBit;

    public bool IsShowDisplayBit
    {
        get { return _isShowDisplayBit; }
        set { SetProperty(ref _isShowDisplayBit, value); }
    }

    private ObservableCollection<MemberValue> _displayBitList;

    public ObservableCollection<MemberValue> DisplayBitList
    {
        get { return _displayBitList; }
        set { SetProperty(ref _displayBitList, value); }
    }

    private MemberValue _selectedDisplayBit;
    public MemberValue SelectedDisplayBit
    {
        get { return _selectedDisplayBit; }
        set
        {
            SetProperty(ref _selectedDisplayBit, value);
            // A null selection leaves DisplayBit at its previous value.
            if (value != null)
            {
                DisplayBit = value.Svalue;
            }
        }
    }

    private string _displayBit = "0";
    public string DisplayBit
    {
        get { return _displayBit; }
        set { SetProperty(ref _displayBit, value); }
    }
}
