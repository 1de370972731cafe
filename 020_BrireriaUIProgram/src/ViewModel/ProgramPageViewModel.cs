/*
 * Hosts the program page. It builds the left program list view model and connects it to the shared
 * playlist edit control's view model by assigning delegates in both directions. The constructor
 * routes list requests to the PlayListEditViewModel: loading a playlist, checking resolution,
 * saving, screenshots, renames and JT program-id changes. It also subscribes the list to the
 * editor's ProgramChanged event. OnLoaded copies the editor's LoginAction at that moment, so
 * SetAction has to run first for the left list to receive it. Each forwarding method does nothing
 * when the edit control is null or its DataContext is not a PlayListEditViewModel.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;
using brireria.Core.Device.Model.Device;
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.Bll.Model.Device;
using Brireria.Core.Program.Model.Data;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.View;
using Brireria.UI.Program.ViewModel.LeftProgramList;

namespace Brireria.UI.Program.ViewModel;

/// <summary>
/// 对外入口ViewModel（单例）
/// </summary>
public class ProgramPageViewModel : ViewModelBase
{
    private const string PLAYLISTEDITPAGEXAMLPATH = "/UI.Program;component/View/PlayListEditPage.xaml";

    /// <summary>
    /// 页面地址
    /// </summary>
    private string _pagePath = PLAYLISTEDITPAGEXAMLPATH;

    private System.Windows.Input.ICommand _loadCommand;
    private ProgramListUCViewModel _programListUCDataContext;
    /// <summary>
    /// Starts as the shared PlayListEdit.Instance, so every page view model wires into the same
    /// editor unless PLEditControl is replaced.
    /// </summary>
    private PlayListEdit _editControl = PlayListEdit.Instance;

    /// <summary>
    /// The delegates are captured here from the current PLEditControl and DataContext. Replacing
    /// PLEditControl later does not rewire the lambdas that captured editVM, or the ProgramChanged
    /// subscription.
    /// </summary>
    public ProgramPageViewModel(bool isJT)
    {
        //左侧列表
        ProgramListUCDataContext = new ProgramListUCViewModel(isJT)
        {
            SelectJtProgramIdChangeAction = SelectJtProgramIdChangeAction
        };

        // Without a local list there is nothing to wire, and only the JT program-id callback above
        // stays connected.
        if (ProgramListUCDataContext.LocalProgramListUCDataContext != null)
        {
            if (PLEditControl?.DataContext is PlayListEditViewModel editVM)
            {
                // The screen uuid argument is accepted but not passed to the editor.
                ProgramListUCDataContext.LocalProgramListUCDataContext.LoadEditPageAction =
                    (playListData, screenDataChange, index, screenUuid) =>
                    {
                        editVM.LoadParams(playListData, index, screenDataChange);
                    };
                ProgramListUCDataContext.LocalProgramListUCDataContext.CheckResolutionIsAdaptiveAction =
                    (deviceModel, playListData) => { editVM.CheckResolutionIsAdaptive(deviceModel, playListData); };
            }

            ProgramListUCDataContext.LocalProgramListUCDataContext.UpdatePlayListModelAction = UpdatePlayListModel;
            ProgramListUCDataContext.LocalProgramListUCDataContext.OnScreenShot = OnScreenShot;
            ProgramListUCDataContext.LocalProgramListUCDataContext.RenamePlayListNameAction = LoadPlayListName;
            if (PLEditControl != null)
            {
                //绑定更新编辑页数据变更通知列表
                if (PLEditControl.DataContext is PlayListEditViewModel viewModel)
                {
                    // Edits made in the editor raise ProgramChanged, which the left list handles
                    // to refresh its entries.
                    viewModel.ProgramChanged +=
                        ProgramListUCDataContext.LocalProgramListUCDataContext.ProgramChanged;
                }
            }
        }
    }

    /// <summary>
    /// Sets the editor's login callback; OnLoaded later shares this same callback with the left
    /// list.
    /// </summary>
    public void SetAction(Action action)
    {
        if (PLEditControl != null)
        {
            var pvm = PLEditControl.DataContext as PlayListEditViewModel;
            if (pvm != null)
            {
                pvm.LoginAction = action;
            }
        }
    }

    public ICommand LoadCommand
    {
        get
        {
            // The command is created on first access and reused afterwards, and it can always
            // execute.
            return _loadCommand ?? (_loadCommand = new DelegateCommand<object>(Load, arg => true));
        }
    }

    /// <summary>
    /// Load has an empty body, so LoadCommand has no effect.
    /// </summary>
    public void Load(object obj)
    {
    }

    /// <summary>
    /// 页面地址
    /// </summary>
    public string PagePath
    {
        get => _pagePath;
        set => SetProperty(ref _pagePath, value);
    }

    /// <summary>
    /// 左侧列表
    /// </summary>
    public ProgramListUCViewModel ProgramListUCDataContext
    {
        get => _programListUCDataContext;
        set => SetProperty(ref _programListUCDataContext, value);
    }

    public PlayListEdit PLEditControl
    {
        get => _editControl;
        set
        {
            _editControl = value;
            // Raises the change notification on every set, even when the same control is assigned
            // again.
            RaisePropertyChanged("PLEditControl");
        }
    }


    /// <summary>
    /// 手动保存播放列表（左侧列表新建回调接口）
    /// </summary>
    /// <param name="playListData">播放列表数据</param>
    private void UpdatePlayListModel(PlayListData playListData)
    {
        // This is called back by the left list when it creates a playlist, and it hands the new
        // data to the editor.
        if (PLEditControl != null)
        {
            var pvm = PLEditControl.DataContext as PlayListEditViewModel;
            if (pvm != null)
            {
                pvm.UpdatePlayListModel(playListData);
            }
        }
    }

    private async Task OnScreenShot()
    {
        if (PLEditControl != null)
        {
            var pvm = PLEditControl.DataContext as PlayListEditViewModel;
            if (pvm != null)
            {
                await pvm.OnScreenShot();
            }
        }
    }

    private void LoadPlayListName(string uuid, string name)
    {
        if (PLEditControl != null)
        {
            var pvm = PLEditControl.DataContext as PlayListEditViewModel;
            if (pvm != null)
            {
                pvm.LoadPlayListName(uuid, name);
            }
        }
    }

    /// <summary>
    /// JT 切换行码回调
    /// </summary>
    private void SelectJtProgramIdChangeAction(int programId)
    {
        if (PLEditControl != null)
        {
            var pvm = PLEditControl.DataContext as PlayListEditViewModel;
            if (pvm != null)
            {
                pvm.UpdateSelectedJtProgramId(programId);
            }
        }
    }

    /// <summary>
    /// 主窗口编辑页Load
    /// </summary>
    /// <param name="deviceItemModel">当前设备列表</param>
    /// <param name="clear">是否清空加载记录</param>
    public void OnLoaded(TreeDeviceItemModel deviceItemModel, bool clear = true)
    {
        // With clear set to false, the list keeps its load record from the previous visit.
        if (clear)
        {
            ProgramListUCDataContext.LocalProgramListUCDataContext?.ClearLoadRecord();
        }

        NLogHelper.LogInfo(
            ProgramListUCDataContext.LocalProgramListUCDataContext != null
                ? "ProgramPageViewModel loaded LocalProgramListUCDataContext"
                : "ProgramPageViewModel loaded ");

        ProgramListUCDataContext.LocalProgramListUCDataContext?.OnLoaded(deviceItemModel);

        // If there is no editor view model, the list is still loaded but the cross-links below are
        // skipped.
        var vm = PLEditControl?.DataContext as PlayListEditViewModel;
        if (vm is null)
        {
            return;
        }

        var leftListViewModel = ProgramListUCDataContext.LocalProgramListUCDataContext;

        if (leftListViewModel is not null)
        {
            // Copies the current delegate rather than linking to it, so a later SetAction does not
            // reach the list until OnLoaded runs again.
            leftListViewModel.LoginAction = vm.LoginAction;
            vm.ClearRelatedProgramsAction = () => { leftListViewModel.ClearRelatedPrograms(); };
            vm.TopSelectedRelatedProgramAction = uuid =>
            {
                // A uuid that matches no playlist, or a null PlayLists, leaves the list unchanged.
                var programModel = leftListViewModel.PlayLists?.FirstOrDefault(x => x.Uuid == uuid);
                if (programModel is not null)
                {
                    leftListViewModel.TopSelectedRelatedProgram(programModel);
                }
            };
        }
    }

    /// <summary>
    /// 主页退出page回调
    /// </summary>
    public void OnUnLoad()
    {
        ProgramListUCDataContext.LocalProgramListUCDataContext?.OnUnLoad();
    }

    /// <summary>
    /// 刷新ui
    /// </summary>
    public void UpdateUI()
    {
    }
}
