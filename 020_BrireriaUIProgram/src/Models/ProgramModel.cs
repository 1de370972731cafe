/*
 * View model for one play list in the list view, holding its size, times, import state, JT
 * protocol id, download status and pages. Selecting a page marks only that page as selected and
 * reports it through PageChange. PageSort renumbers pages and decides whether pages can be deleted
 * or added. LoadedCommand and FocusEndCommand open the name TextBox for editing, and
 * LostFocusCommand closes it and hands the trimmed name to RenameSaveAction. Context menu commands
 * forward the Uuid, an operation code and the name to RightButtonAction, which the owner supplies.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models;
using Brireria.Core.ProgramImport.Model;
using Brireria.UI.Common;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;

namespace Brireria.UI.Program.Models;

/// <summary>
/// 节目单摘要信息
/// </summary>
public class ProgramModel : ViewModelBase
{
    #region 属性

    //默认JTProgramId值
    private const int DEFAULT_JTPROGRAMID = 1;

    /// <summary>
    /// JT program 协议ProgramId
    /// </summary>
    private int _jTProgramId;

    private bool _isJTProgram;

    /// <summary>
    ///下发时间
    /// </summary>
    private DateTime _desktopUpdatetime;

    /// <summary>
    ///下发时间
    /// </summary>
    private string _desktopUpdatetimeStr;

    /// <summary>
    ///创建时间
    /// </summary>
    private DateTime _desktopCreateTime;

    /// <summary>
    /// 节目单数据库导入状态
    /// </summary>
    private ProgramImportFromDeviceTask _importTask;

    /// <summary>
    /// 是否是相关节目单
    /// </summary>
    private bool _isRelatedPrograms;

    /// <summary>
    /// 判断是否导入成功 导入失败状态 ImportFailed
    /// </summary>
    private bool _isImportSuccess;

    /// <summary>
    /// 节目单大小
    /// </summary>
    private string _size;


    /// <summary>
    ///UUID
    /// </summary>
    private string _uuid;


    /// <summary>
    ///节目单名称
    /// </summary>
    private string _name;


    /// <summary>
    ///节目单宽度
    /// </summary>
    private int _width;

    /// <summary>
    ///节目单高度
    /// </summary>
    private int _height;

    /// <summary>
    ///播放时长
    /// </summary>
    private long _totalDuration;

    /// <summary>
    ///节目单的页面列表
    /// </summary>
    private ObservableCollection<PageInfo> _pages;

    /// <summary>
    ///当前选中的页面
    /// </summary>
    private PageInfo _selectedPage;

    //下发状态背景图片
    private ImageSource _downStatusPic;

    /// <summary>
    /// 下发状态
    /// </summary>
    private int _downStatus;

    //重新下发按钮显示状态值
    private bool _showAgainImport;

    //删除按钮显示状态值
    private bool _showDelete;

    //显示文本值
    private string _tipsContext;

    /// <summary>
    ///下发UDisk时的进度
    /// </summary>
    private int _process;

    /// <summary>
    /// Starts at Visibility's default value, Visible, because the constructor does not set it.
    /// </summary>
    private Visibility _visibility;

    private bool _isSelected;
    /// <summary>
    /// Counts selections, not clicks: each time IsSelected is set to true adds one, including
    /// repeated true assignments.
    /// </summary>
    private int _selectionCount; // 记录点击次数
    private bool _isSecondSelect; // 是否是第二次点击

    // 编辑状态
    private bool _isEdit;

    // 文本框前景色
    private Brush _textBoxForeground;

    // 页面最大数量
    public const int PAGE_MAX_COUNT = 100;
    public const int PAGE_MIN_COUNT = 1;

    //是否禁用添加页面
    private bool _isAddPage;

    #endregion

    #region 操作按钮

    /// <summary>
    /// Operation codes passed as the second argument of RightButtonAction so its handler can tell
    /// which context menu item was chosen; each command below sends exactly one of them.
    /// </summary>
    public const int COPY = 0;

    public const int DELETE = 1;

    public const int RENAME = 2;

    public const int EDIT_JTPROGRAMID = 3;

    public const int EXPORT = 4;

    public const int UDISKPLAY = 5;

    /// <summary>
    /// Backing fields for the context menu commands, filled on first read so each property returns
    /// the same command instance afterward.
    /// </summary>
    private ICommand _renamePlayListCommand;
    private ICommand _copyPlayListCommand;
    private ICommand _exportPlayListCommand;
    private ICommand _udiskPlayCommand;
    private ICommand _deletePlayListCommand;
    private ICommand _editJtProgramIdCommand;

    #endregion

    #region 构造函数

    /// <summary>
    /// DesktopUpdatetime is written to its field directly, so DesktopUpdatetimeStr stays null until
    /// the property setter runs. IsImportSuccess starts true to match a null ImportTask, and the
    /// name box starts with the ColorTipTextLeve1 brush.
    /// </summary>
    public ProgramModel(string name, DateTime desktopUpdatetime, int width, int height,
        string uuid, DateTime desktopCreateTime, string size)
    {
        _jTProgramId = DEFAULT_JTPROGRAMID;
        _desktopUpdatetime = desktopUpdatetime;
        _desktopCreateTime = desktopCreateTime;
        _isImportSuccess = true;
        _size = size;
        _uuid = uuid;
        _name = name;
        _width = width;
        _height = height;
        _pages = new ObservableCollection<PageInfo>();
        _textBoxForeground = ResourceDictionaryManager.GetResourceObj<Brush>("ColorTipTextLeve1");
    }

    #endregion

    #region JT Protocol Fields

    /// <summary>
    /// JT program 协议ProgramId
    /// </summary>
    public int JTProgramId
    {
        set { SetProperty(ref _jTProgramId, value); }
        get { return _jTProgramId; }
    }

    public bool IsJTProgram
    {
        set { SetProperty(ref _isJTProgram, value); }

        get { return _isJTProgram; }
    }

    #endregion

    /// <summary>
    ///下发时间
    /// </summary>
    public DateTime DesktopUpdatetime
    {
        set
        {
            SetProperty(ref _desktopUpdatetime, value);
            // Keeps the display string in step with the time whenever the property is set; HH is
            // the 24-hour clock, so 9:05 pm shows its time part as 21:05:00.
            DesktopUpdatetimeStr = value.ToString("yyyy-MM-dd HH:mm:ss");
        }
        get { return _desktopUpdatetime; }
    }
    
    public string DesktopUpdatetimeStr
    {
        get => _desktopUpdatetimeStr;
        set => SetProperty(ref _desktopUpdatetimeStr, value);
    }

    /// <summary>
    ///创建时间
    /// </summary>
    public DateTime DesktopCreateTime
    {
        set { SetProperty(ref _desktopCreateTime, value); }
        get { return _desktopCreateTime; }
    }

    /// <summary>
    /// Computed on every read from DesktopCreateTime with the same format; it raises no change
    /// notice of its own, so bindings refresh it only when they re-read.
    /// </summary>
    public string DesktopCreateTimeStr => DesktopCreateTime.ToString("yyyy-MM-dd HH:mm:ss");

    /// <summary>
    /// 节目单数据库导入状态
    /// </summary>
    public ProgramImportFromDeviceTask ImportTask
    {
        get => _importTask;
        set
        {
            // IsImportSuccess is derived after the new task is stored: true when there is no task
            // or when its Status is ImportSuccess, and false for any other status.
            SetProperty(ref _importTask, value);
            //根据不同状态判断是否导入成功
            IsImportSuccess = ImportTask == null || (ImportTask != null &&
                                                     ImportTask.Status == ProgramImportFromDeviceTaskStatus.ImportSuccess);
        }
    }


    /// <summary>
    /// 是否是相关节目单
    /// </summary>
    public bool IsRelatedPrograms
    {
        get { return _isRelatedPrograms; }
        set { SetProperty(ref _isRelatedPrograms, value); }
    }


    /// <summary>
    /// 判断是否导入成功 导入失败状态 ImportFailed
    /// </summary>
    public bool IsImportSuccess
    {
        set { SetProperty(ref _isImportSuccess, value); }
        get { return _isImportSuccess; }
    }

    /// <summary>
    /// 节目单大小
    /// </summary>
    public string Size
    {
        set { SetProperty(ref _size, value); }
        get { return _size; }
    }


    /// <summary>
    ///UUID
    /// </summary>
    public string Uuid
    {
        set { SetProperty(ref _uuid, value); }
        get { return _uuid; }
    }


    /// <summary>
    ///节目单名称
    /// </summary>
    public string Name
    {
        set { SetProperty(ref _name, value); }
        get { return _name; }
    }


    /// <summary>
    ///节目单宽度
    /// </summary>
    public int Width
    {
        set { SetProperty(ref _width, value); }
        get { return _width; }
    }

    /// <summary>
    ///节目单高度
    /// </summary>
    public int Height
    {
        set { SetProperty(ref _height, value); }
        get { return _height; }
    }

    /// <summary>
    ///播放时长
    /// </summary>
    public long TotalDuration
    {
        set { SetProperty(ref _totalDuration, value); }
        get { return _totalDuration; }
    }

    /// <summary>
    ///节目单的页面列表
    /// </summary>
    public ObservableCollection<PageInfo> Pages
    {
        // Replacing the collection does not renumber pages; PageSort must be called to refresh
        // serial numbers and flags.
        set { SetProperty(ref _pages, value); }
        get { return _pages; }
    }

    /// <summary>
    ///当前选中的页面
    /// </summary>
    [JsonIgnore]
    public PageInfo SelectedPage
    {
        set
        {
            // SelectPage and PageChange run only when SetProperty reports a change. Selecting null
            // clears the reference, leaves page flags as they were and still sends null to
            // PageChange.
            if (SetProperty(ref _selectedPage, value))
            {
                SelectPage(value);
                PageChange?.Invoke(value);
            }
        }
        get { return _selectedPage; }
    }

    /// <summary>
    /// 下发状态
    /// </summary>
    public ImageSource DownStatusPic
    {
        set { SetProperty(ref _downStatusPic, value); }
        get { return _downStatusPic; }
    }

    /// <summary>
    /// Stored as given; this class neither reads it nor maps it to DownStatusPic.
    /// </summary>
    public int DownStatus
    {
        set { SetProperty(ref _downStatus, value); }
        get { return _downStatus; }
    }

    public bool ShowAgainImport
    {
        get => _showAgainImport;
        set => SetProperty(ref _showAgainImport, value);
    }

    public bool ShowDelete
    {
        get => _showDelete;
        set => SetProperty(ref _showDelete, value);
    }

    public string TipsContext
    {
        get => _tipsContext;
        set => SetProperty(ref _tipsContext, value);
    }

    public int Process
    {
        get => _process;
        set => SetProperty(ref _process, value);
    }

    public Visibility Visibility
    {
        set { SetProperty(ref _visibility, value); }
        get { return _visibility; }
    }

    /// <summary>
    /// 选中指定页
    /// </summary>
    /// <param name="selectedPage"></param>
    private void SelectPage(PageInfo selectedPage)
    {
        // Compares by Uuid rather than by reference, so a page object with the same Uuid still
        // selects the matching entry; every other page is cleared.
        if (selectedPage != null && Pages != null)
        {
            foreach (var page in Pages)
            {
                page.IsSelected = page.Uuid == selectedPage.Uuid;
            }
        }
    }

    public bool IsSelected
    {
        set
        {
            // The foreground brush is refreshed on every assignment, even when the value did not
            // change.
            SetProperty(ref _isSelected, value);
            UpdateTextBoxForeground();
            if (_isSelected) // 只有在选中时递增计数器
            {
                _selectionCount++;
                // The counter is not reset in this class, so IsSecondSelect is set true only on
                // the second selection and stays true until something sets it false.
                if (_selectionCount == 2)
                {
                    IsSecondSelect = true;
                }
            }
        }
        get => _isSelected;
    }

    public bool IsSecondSelect
    {
        get => _isSecondSelect;
        set
        {
            SetProperty(ref _isSecondSelect, value);
        }
    }

    public bool IsEdit
    {
        set => SetProperty(ref _isEdit, value);
        get => _isEdit;
    }

    public Brush TextBoxForeground
    {
        set => SetProperty(ref _textBoxForeground, value);
        get => _textBoxForeground;
    }

    public ICommand FocusEndCommand
    {
        // Built anew on each read, unlike the cached context menu commands.
        get { return new DelegateCommand<TextBox>(FocusEnd, (arg) => { return true; }); }
    }

    public void FocusEnd(TextBox textBox)
    {
        if (textBox == null)
        {
            return;
        }

        // Makes the box focusable and clickable before trying to focus it; without this, the check
        // below would fail for a box closed by LostFocus.
        textBox.Focusable = true;
        textBox.IsHitTestVisible = true;
        textBox.Background = ResourceDictionaryManager.GetResourceObj<Brush>("DefaultBackground");
        UpdateTextBoxForeground();
        if (textBox.Focusable && textBox.IsEnabled && textBox.IsVisible)
        {
            // Sets logical focus within the box's focus scope as well as keyboard focus, then
            // selects the whole text so typing replaces the name.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(textBox), textBox);
            textBox.Focus();
            textBox.SelectAll();
        }
    }

    public ICommand LoadedCommand
    {
        // Lets a box that loads while its item is already selected open straight into editing.
        get { return new DelegateCommand<TextBox>(LoadedCommandAction, (arg) => { return true; }); }
    }

    private void LoadedCommandAction(TextBox textBox)
    {
        // Returns when there is no box or the item is not selected. FocusEnd guards null
        // itself.
        if (textBox == null || !IsSelected)
        {
            return;
        }

        FocusEnd(textBox);
    }

    public ICommand LostFocusCommand
    {
        get { return new DelegateCommand<TextBox>(LostFocus, (arg) => { return true; }); }
    }

    private void LostFocus(TextBox textBox)
    {
        if (textBox == null)
        {
            return;
        }

        //重新设置状态
        textBox.Focusable = false;
        // These settings give the box its display-only state, with no focus, hit testing or
        // editing.
        textBox.IsHitTestVisible = false;
        textBox.IsReadOnly = true;
        textBox.Cursor = Cursors.Arrow;
        textBox.Background = Brushes.Transparent;
        UpdateTextBoxForeground();
        IsEdit = false;
        // Surrounding spaces are dropped before the name is passed on, so RenameSaveAction
        // receives the Uuid and the trimmed name; Name must not be null here, or Trim throws.
        Name = Name.Trim();
        RenameSaveAction?.Invoke(Uuid, Name);
    }

    /// <summary>
    /// 更新文本框前景色状态
    /// </summary>
    private void UpdateTextBoxForeground()
    {
        // Called from IsSelected, FocusEnd and LostFocus, so the text colour follows the selection
        // state.
        if (_isSelected)
        {
            TextBoxForeground = ResourceDictionaryManager.GetResourceObj<Brush>("TextColor5");
        }
        else
        {
            TextBoxForeground = ResourceDictionaryManager.GetResourceObj<Brush>("TextColor1");
        }
    }

    /// <summary>
    /// 更新页面序号
    /// </summary>
    public void PageSort()
    {
        // For example, three pages get serial numbers 1, 2 and 3 and can all be deleted, while a
        // single page gets 1 and cannot be deleted. Adding stays enabled while fewer than 100
        // pages exist.
        bool isDelete = Pages.Count > 1;
        IsAddPage = Pages.Count < PAGE_MAX_COUNT;
        for (int i = 0; i < Pages.Count; i++)
        {
            Pages[i].SerialNumber = i + 1;
            Pages[i].IsDelete = isDelete;
        }
    }

    public bool IsAddPage
    {
        set => SetProperty(ref _isAddPage, value);
        get => _isAddPage;
    }

    #region Action

    /// <summary>
    /// The callbacks are excluded from System.Text.Json serialization.
    /// </summary>
    [JsonIgnore]
    public Action<PageInfo> PageChange { get; set; }

    /// <summary>
    /// Receives the play list Uuid, one of the operation codes above and the name; the commands do
    /// not await the returned task.
    /// </summary>
    [JsonIgnore]
    public Func<string, int, string, Task> RightButtonAction { get; set; }

    /// <summary>
    /// Receives the Uuid and the trimmed name whenever the name box loses focus, whether or not the
    /// name changed.
    /// </summary>
    [JsonIgnore]
    public Action<string, string> RenameSaveAction { get; set; }

    #endregion

    #region 右击操作

    public ICommand RenamePlayListCommand
    {
        get
        {
            // Created on first read and reused afterward.
            return _renamePlayListCommand ?? (_renamePlayListCommand =
                new DelegateCommand<object>(RenamePlayList, (arg) => { return true; }));
        }
    }

    private void RenamePlayList(object obj)
    {
        // Like the other menu items, rename is delegated: the handler gets RENAME with this item's
        // Uuid and current Name.
        RightButtonAction?.Invoke(Uuid, RENAME, Name);
    }

    public ICommand CopyPlayListCommand
    {
        get
        {
            return _copyPlayListCommand ?? (_copyPlayListCommand =
                new DelegateCommand<object>(CopyPlayList, (arg) => { return true; }));
        }
    }

    private void CopyPlayList(object obj)
    {
        RightButtonAction?.Invoke(Uuid, COPY, Name);
    }

    public ICommand ExportPlayListCommand
    {
        get
        {
            return _exportPlayListCommand ?? (_exportPlayListCommand =
                new DelegateCommand<object>(ExportPlayList, (arg) => { return true; }));
        }
    }

    private void ExportPlayList(object obj)
    {
        RightButtonAction?.Invoke(Uuid, EXPORT, Name);
    }

    public ICommand UDiskPlayCommand
    {
        get
        {
            return _udiskPlayCommand ?? (_udiskPlayCommand =
                new DelegateCommand<object>(UDiskPlay, (arg) => { return true; }));
        }
    }

    private void UDiskPlay(object obj)
    {
        RightButtonAction?.Invoke(Uuid, UDISKPLAY, Name);
    }

    public ICommand DeletePlayListCommand
    {
        get
        {
            return _deletePlayListCommand ?? (_deletePlayListCommand =
                new DelegateCommand<object>(DeletePlayList, (arg) => { return true; }));
        }
    }

    private void DeletePlayList(object obj)
    {
        RightButtonAction?.Invoke(Uuid, DELETE, Name);
    }

    public ICommand EditJtProgramIdCommand
    {
        get
        {
            return _editJtProgramIdCommand ?? (_editJtProgramIdCommand =
                new DelegateCommand<object>(EditJtProgramId, (arg) => { return true; }));
        }
    }

    private void EditJtProgramId(object obj)
    {
        RightButtonAction?.Invoke(Uuid, EDIT_JTPROGRAMID, Name);
    }

    #endregion
}
