/*
 * Lets the user choose a protocol value for the selected device and apply it. When the dialog
 * loads, the device's current value is read into both Level and LevelBack. Confirming sends Level
 * directly. For the option whose value equals _batchSize, a .pfx and a .cfg file are uploaded one
 * after the other first, and the value is sent only if both uploads succeed. IsbtnEnabled is
 * recomputed whenever Level changes or files are picked. Selecting a device node in the tree makes
 * it the target for PlayControlService.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Win32;
using Brireria.Bll.Device.Control;
using Brireria.Bll.JTTraffic;
using Brireria.Bll.Model.Device;
using Brireria.Core.Device.Model.JTTraffic;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.Core.Program.Models.JsonModel;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Model.Protocol;
using brireria.Core.Device.Protocol;

namespace Brireria.UI.Toolsmenu.ViewModel;

public class SwitchingProtocolViewModel : UiDeviceSelectedViewModel
{
    #region 参数

    private DeviceModel? _currentDeviceModel;

    public DeviceModel? CurrentDeviceModel
    {
        get { return _currentDeviceModel; }
        set { SetProperty(ref _currentDeviceModel, value); }
    }

    /// <summary>
    /// Only device nodes update CurrentDeviceModel and the PlayControlService target; any other
    /// node is logged and leaves the previous device in place.
    /// </summary>
    protected override void OnTreeItemSelectChanged(TreeItemModel model)
    {
        if (model is TreeDeviceItemModel item)
        {
            NLogHelper.LogDebug("设备切换为" + item.Name);
            CurrentDeviceModel = item.DeviceModel;
            PlayControlService.Instance.SetDeviceModel(item.DeviceModel);
        }
        else
        {
            NLogHelper.LogDebug("非设备不处理");
        }
    }

    private int _batchCount;

    public string _sn;


    /// <summary>
    /// Set in OnLoad so that send can close the dialog after a successful set; if it stays null,
    /// OnCancel does nothing.
    /// </summary>
    private Window _win;

    private bool _isOperateComplete;

    private string _basePath;

    /// <summary>
    /// Starts empty so the Length checks in OnPropertyChanged and SetSetting fail until a valid
    /// pair is picked.
    /// </summary>
    private string[] _selectedFilePath = [];

    private string _selectedFilePathText = string.Empty;

    /// <summary>
    /// Used as the Svalue of the last list entry; selecting that entry is what makes the file pair
    /// mandatory.
    /// </summary>
    private const int _batchSize = 71;

    private ObservableCollection<MemberValue> _levelList;

    /// <summary>
    /// Overwritten by GetSysLogLevel in the constructor with the entry whose Svalue is "1".
    /// </summary>
    private MemberValue _level = new MemberValue();

    /// <summary>
    /// Holds the value last read from the device; Level is compared against it to decide whether
    /// anything changed.
    /// </summary>
    private MemberValue _levelBack = new MemberValue();

    private bool isBtnEnabled = false;

    #endregion

    /// <summary>
    /// The list is built here, so Level already points at the value-1 entry before OnLoad reads the
    /// device.
    /// </summary>
    public SwitchingProtocolViewModel() : base(true)
    {
        Loaded = new DelegateCommand<object>(OnLoad,
            delegate { return true; }
        );

        ConfirmCmd = new DelegateCommand<object>(OnConfirm,
            delegate { return true; }
        );

        CancelCmd = new DelegateCommand<object>(OnCancel,
            delegate { return true; }
        );
        _levelList = new ObservableCollection<MemberValue>(GetSysLogLevel());
    }

    /// <summary>
    /// Builds six entries with Svalue 1, 2, 4, 8, 16 and the _batchSize constant, and sets _level
    /// as a side effect.
    /// </summary>
    public ObservableCollection<MemberValue> GetSysLogLevel()
    {
        ObservableCollection<MemberValue> result = new ObservableCollection<MemberValue>();
        result.Add(new MemberValue()
        {
            Member = ResourceDictionaryManager.GetResource("Debugging_Nova"),
            Svalue = "1"
        });
        result.Add(new MemberValue()
        {
            Member = ResourceDictionaryManager.GetResource("Debugging_SanSi"),
            Svalue = "2"
        });
        result.Add(new MemberValue()
        {
            Member = ResourceDictionaryManager.GetResource("Debugging_HaiXin"),
            Svalue = "4"
        });
        result.Add(new MemberValue()
        {
            Member = ResourceDictionaryManager.GetResource("Debugging_LanNing"),
            Svalue = "8"
        });
        result.Add(new MemberValue()
        {
            Member = ResourceDictionaryManager.GetResource("Debugging_DianKe"),
            Svalue = "16"
        });
        result.Add(new MemberValue()
        {
            Member = ResourceDictionaryManager.GetResource("Debugging_XinGuoBiao"),
            Svalue = (_batchSize).ToString()
        });
        _level = result.FirstOrDefault(t => t.Svalue == "1");
        return result;
    }

    /// <summary>
    /// Reacts only to Level changes. The button stays disabled while Level equals LevelBack. When
    /// Level is the _batchSize entry, the button is enabled only if exactly two files are selected,
    /// one ending in .pfx and the other in .cfg, in either order. Any other changed value enables
    /// it.
    /// </summary>
    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.PropertyName == "Level")
        {
            if (LevelBack != Level)
            {
                if (Level.Svalue.ToString() == _batchSize.ToString())
                {
                    if (SelectedFilePath.Length == 2)
                    {
                        if ((SelectedFilePath[0].EndsWith(".pfx")
                             && SelectedFilePath[1].EndsWith(".cfg")) ||
                            (SelectedFilePath[1].EndsWith(".pfx")
                             && SelectedFilePath[0].EndsWith(".cfg")))
                        {
                            IsbtnEnabled = true;
                            return;
                        }
                    }

                    // Reached when the _batchSize entry is chosen without a valid pfx/cfg pair,
                    // for example with one file or with two .cfg files.
                    IsbtnEnabled = false;
                }
                else
                {
                    IsbtnEnabled = true;
                }
            }
            else
            {
                // Reselecting the device's own value, or the chained assignment in GetSetting,
                // leaves nothing to send.
                IsbtnEnabled = false;
            }
        }
    }

    public ICommand ConfirmCmd { get; set; }
    public ICommand CancelCmd { get; set; }

    public ICommand Loaded { get; set; }

    /// <summary>
    /// Returns the sysLog flag from the device's running-log config, or false when SFConfig or
    /// ZipRunningLog is null.
    /// </summary>
    private bool IsSupport(DeviceModel screenProtoModel)
    {
        bool isSupported = false;
        if (screenProtoModel.SFConfig == null || null == screenProtoModel.SFConfig.ConfigInfo.ZipRunningLog)
            isSupported = false;
        else if (screenProtoModel.SFConfig.ConfigInfo.ZipRunningLog.sysLog != null)
            isSupported = screenProtoModel.SFConfig.ConfigInfo.ZipRunningLog.sysLog;
        return isSupported;
    }

    #region 命令绑定

    /// <summary>
    /// 确定按钮点击事件。
    /// </summary>
    /// <param name="obj"></param>
    public void OnConfirm(object obj)
    {
        // CheckUserInput returns true, so every confirm reaches SetSetting.
        if (CheckUserInput())
        {
            SetSetting();
        }
    }

    /// <summary>
    /// 取消按钮点击事件。
    /// </summary>
    /// <param name="obj"></param>
    public void OnCancel(object obj)
    {
        // The command parameter is expected to be the dialog Window; a null parameter is ignored.
        if (obj != null)
        {
            ((Window)obj).Close();
        }
    }

    /// <summary>
    /// 加载对话框。
    /// </summary>
    /// <param name="obj"></param>
    public void OnLoad(object obj)
    {
        if (obj != null)
        {
            Window win = obj as Window;
            _win = win;
        }

        // Runs after _win is stored, so the asynchronous result can update Level while the dialog
        // is open.
        GetSetting();
    }

    #endregion

    #region 数据处理

    /// <summary>
    /// 检查用户输入信息。
    /// </summary>
    /// <returns></returns>
    private bool CheckUserInput()
    {
        return true;
    }

    /// <summary>
    /// 获取配置信息。
    /// </summary>
    private void GetSetting()
    {
        PartialUpdateService.Instance.GetSwitchingProtocol((result) =>
        {
            if (result != null && result.IsSuccess)
            {
                var recvData = result.Data;
                if (recvData != null)
                {
                    // Matches by string; for example, a device reporting 4 selects the entry with
                    // Svalue "4", while an unlisted value such as 3 falls through to the first
                    // entry.
                    var item = LevelList.FirstOrDefault(t => t.Svalue == recvData.Protocol.ToString());
                    if (item != null)
                    {
                        // The chained assignment sets LevelBack before Level, so the Level change
                        // handler sees the two as equal and disables the button.
                        Level = LevelBack = item;
                    }
                    else
                    {
                        Level = LevelBack = LevelList.FirstOrDefault();
                    }

                    NLogHelper.LogDebug("获取协议切换成功");
                    return;
                }
            }

            NLogHelper.LogDebug("获取协议切换失败");
            // On failure or missing data, both fall back to the first entry, with LevelBack set
            // first for the same reason as above.
            var first = LevelList?.FirstOrDefault();
            LevelBack = first;
            Level = first;
        });
    }

    /// <summary>
    /// 保存设置 
    /// </summary>
    private void SetSetting()
    {
        // The _batchSize option repeats the pair check from OnPropertyChanged before any upload,
        // because SelectedFilePath may have changed since.
        if (Level.Svalue.ToString() == _batchSize.ToString())
        {
            if (SelectedFilePath.Length == 2)
            {
                if ((SelectedFilePath[0].EndsWith(".pfx")
                     && SelectedFilePath[1].EndsWith(".cfg")) ||
                    (SelectedFilePath[1].EndsWith(".pfx")
                     && SelectedFilePath[0].EndsWith(".cfg")))
                {
                    string pfxPath = SelectedFilePath[0];
                    string cfgPath = SelectedFilePath[1];
                    // Whichever index holds the .pfx becomes pfxPath; for ["b.cfg","a.pfx"] this
                    // branch fails and the else swaps them.
                    if (SelectedFilePath[0].EndsWith(".pfx")
                        && SelectedFilePath[1].EndsWith(".cfg"))
                    {
                        pfxPath = SelectedFilePath[0];
                        cfgPath = SelectedFilePath[1];
                    }
                    else
                    {
                        pfxPath = SelectedFilePath[1];
                        cfgPath = SelectedFilePath[0];
                    }

                    //上传pfx文件到sdcard/nova/viplex_terminal/ca/sm2.server1.both.pfx
                    PlayControlService.Instance.SetFile(pfxPath, "sdcard/nova/viplex_terminal/ca/sm2.server1.both.pfx",
                        (result) =>
                        {
                            // The uploads are chained: the .cfg goes to its fixed device path only
                            // after the .pfx succeeds, and send runs only after both succeed.
                            if (result != null && result.IsSuccess)
                            {
                                NLogHelper.LogDebug("上传文件成功:" + pfxPath);
                                //上传cfg文件
                                PlayControlService.Instance.SetFile(cfgPath,
                                    "sdcard/nova/viplex_terminal/config/GB2312.cfg", (a) =>
                                    {
                                        if (a != null && a.IsSuccess)
                                        {
                                            NLogHelper.LogDebug("上传文件成功:" + cfgPath);
                                            send();
                                        }
                                        else
                                        {
                                            // A failed second upload stops the chain and send is
                                            // not called, even though the .pfx is already on the
                                            // device.
                                            NLogHelper.LogError("上传文件失败:" + cfgPath);
                                            ResultBox.Instance.ShowResult(
                                                ResourceDictionaryManager.GetResource("Debugging_SelectFile"),
                                                ResultType.Success);
                                        }
                                    }
                                );
                            }
                            else
                            {
                                NLogHelper.LogError("上传文件失败:" + pfxPath);
                                ResultBox.Instance.ShowResult(
                                    ResourceDictionaryManager.GetResource("Debugging_SelectFile"), ResultType.Success);
                            }
                        });
                }
                else
                {
                    // Two files were selected, but not one .pfx plus one .cfg.
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debugging_SelectFile"),
                        ResultType.Success);
                }
            }
            else
            {
                ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debugging_SelectFile"),
                    ResultType.Success);
            }
        }
        else
        {
            // Every option other than _batchSize is sent with no upload.
            send();
        }
    }

    private void send()
    {
        // Each Svalue in LevelList is a numeric string, so the entry "16" is sent as Protocol 16.
        SwitchingProtocol model = new SwitchingProtocol()
        {
            Protocol = int.Parse(Level.Svalue),
        };
        NLogHelper.LogDebug("设置协议切换开始:" + model.Protocol.ToString());
        PartialUpdateService.Instance.SetSwitchingProtocol(model, (result) =>
        {
            if (result != null && result.IsSuccess)
            {
                NLogHelper.LogDebug("设置协议切换成功:");
                ResultBox.Instance.ShowResult(
                    ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"),
                    ResultType.Success);
                // Closes the dialog through _win only on success; on failure it stays open so the
                // user can retry.
                OnCancel(_win);
            }
            else
            {
                ResultBox.Instance.ShowResult(
                    ResourceDictionaryManager.GetResource("Debug_SetFailedTip"),
                    ResultType.Error);
            }
        });
    }

    #endregion

    public ICommand SelectedFileCommand
    {
        get
        {
            // A new command instance is built on each read of the property.
            return new DelegateCommand<object>(SelectedFile,
                delegate { return true; }
            );
        }
    }

    private void SelectedFile(object obj)
    {
        var dialog = new OpenFileDialog
        {
            Filter = "PFX Files (*.pfx,*.cfg)|*.pfx;*.cfg",
            Title = ResourceDictionaryManager.GetResource("Debugging_SelectFile"),
            Multiselect = true
        }; // 创建 OpenFileDialog 实例

        // 显示对话框并获取结果
        bool? result = dialog.ShowDialog(); // 显示文件选择对话框
        if (result == true)
        {
            // Mirrors the pair rule: exactly two names, one ending in .pfx and one in .cfg; three
            // files, or a lone .pfx, are rejected.
            if (dialog.FileNames.Length == 2)
            {
                if ((dialog.FileNames[0].EndsWith(".pfx")
                     && dialog.FileNames[1].EndsWith(".cfg")) ||
                    (dialog.FileNames[1].EndsWith(".pfx")
                     && dialog.FileNames[0].EndsWith(".cfg")))
                {
                    SelectedFilePath = dialog.FileNames;
                    IsbtnEnabled = true;
                    return;
                }
            }

            // A rejected selection clears any earlier valid pair, so a stale pair cannot be
            // uploaded later.
            SelectedFilePath = [];
            IsbtnEnabled = false;
            //pfx和cfg未同时选中,弹窗提示
            ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("Debugging_SelectFile"),
                ResultType.Error);
        }
    }

    public string[] SelectedFilePath
    {
        get => _selectedFilePath;
        set
        {
            SetProperty(ref _selectedFilePath, value);
            // Keeps the display text in step with the array; for example, ["a.pfx","b.cfg"]
            // becomes "a.pfx, b.cfg".
            SelectedFilePathText = String.Join(", ", value);
        }
    }

    public string SelectedFilePathText
    {
        get => _selectedFilePathText;
        set => SetProperty(ref _selectedFilePathText, value);
    }

    public string BasePath
    {
        get => _basePath;
        set { SetProperty(ref _basePath, value); }
    }

    public ObservableCollection<MemberValue> LevelList
    {
        get => _levelList;
        set => SetProperty(ref _levelList, value);
    }

    public MemberValue Level
    {
        get => _level;
        set => SetProperty(ref _level, value);
    }

    /// <summary>
    /// Assigned only from GetSetting; the dialog never changes it.
    /// </summary>
    public MemberValue LevelBack
    {
        get => _levelBack;
        set => SetProperty(ref _levelBack, value);
    }

    /// <summary>
    /// 按钮是否可用
    /// </summary>
    public bool IsbtnEnabled
    {
        // Written by OnPropertyChanged and SelectedFile.
        get => isBtnEnabled;
        set => SetProperty(ref isBtnEnabled, value);
    }
}
