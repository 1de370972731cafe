/*
 * Hosts one group setting detail page at a time. The constructor registers each detail view type
 * in a private service container, along with any view model named by that view's InjectViewModel
 * attribute. OnNavigatedTo then resolves the view for the ViewType parameter, pairs it with its
 * view model and shows it as CurrentView. The attached ISettingControlViewModel supplies the Title
 * and gets a callback that toggles the Apply and Read Back buttons. It is also told of tree
 * selection changes, and ReadBackCommand and ApplyCommand forward to it while raising the loading
 * flags.
 */
using Config;
using Microsoft.Extensions.DependencyInjection;
using Brireria.Base.FrameRouter.Attributes;
using Brireria.Base.FrameRouter.ViewModel;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.MonitorControl.Models;
using Brireria.UI.MonitorControl.ViewModel.Home;
using Brireria.UI.MonitorControl.View;
using Brireria.UI.MonitorControl.View.UserControlView;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace Brireria.UI.MonitorControl.ViewModel.Group;

public class GroupMonitorHomeSettingDetailsViewModel : UiDeviceSelectedViewModel, IRouterViewModelLifecycle
{
    /// <summary>
    /// Registrations collect here first; the provider built from them at the end of the constructor
    /// does not see anything added afterwards.
    /// </summary>
    private ServiceCollection _services = new();
    private IServiceProvider? _serviceProvider;
    /// <summary>
    /// Maps each detail page kind to its view type; TryAdd keeps the first mapping if a kind is
    /// registered twice.
    /// </summary>
    private Dictionary<GroupMonitorHomeSettingDetailsViewType, Type> _viewTypeDict = new Dictionary<GroupMonitorHomeSettingDetailsViewType, Type>();
    /// <summary>
    /// Keyed by the view type's full name from Type.ToString, so InjectViewModelToView can find the
    /// view model from an instance's runtime type.
    /// </summary>
    private Dictionary<string, Type> _viewModelTypeDict = new Dictionary<string, Type>();

    private string _title = string.Empty;
    private UserControl? _currentView;
    private bool _isShowReadBackBtn = true;
    private bool _isShowApplyBtn = true;
    private bool _isReadLoading = false;
    private bool _isApplyLoading = false;

    public string Title { get => _title; set => SetProperty(ref _title, value); }

    public UserControl? CurrentView { get => _currentView; set => SetProperty(ref _currentView, value); }

    public bool IsShowReadBackBtn { get => _isShowReadBackBtn; set => SetProperty(ref _isShowReadBackBtn, value); }

    public bool IsShowApplyBtn { get => _isShowApplyBtn; set => SetProperty(ref _isShowApplyBtn, value); }

    public bool IsReadLoading { get => _isReadLoading; set => SetProperty(ref _isReadLoading, value); }

    public bool IsApplyLoading { get => _isApplyLoading; set => SetProperty(ref _isApplyLoading, value); }

    public GroupMonitorHomeSettingDetailsViewModel() : base(true)
    {
        this.AddControlViewKeyedScoped<GroupScreenStateView>(GroupMonitorHomeSettingDetailsViewType.GroupScreenState);
        this.AddControlViewKeyedScoped<GroupScreenStateView>(GroupMonitorHomeSettingDetailsViewType.GroupPictureAndSound);
        this.AddControlViewKeyedScoped<GroupPowerControlView>(GroupMonitorHomeSettingDetailsViewType.GroupPowerControl);
        this.AddControlViewKeyedScoped<GroupTimeSynchronizationView>(GroupMonitorHomeSettingDetailsViewType.GroupTimeSynchronization);
        // Built once here; because views and view models are registered scoped but resolved from
        // this root provider, each resolves to one cached instance that later navigations reuse.
        _serviceProvider = _services.BuildServiceProvider();

        CommonAppConfig.AppLanguageChanged += LanguageChanged;
    }

    /// <summary>
    /// Registers view T for a page kind and, if T or a base class carries InjectViewModel (inherit
    /// is true), also registers that view model type; only effective before the provider is built.
    /// </summary>
    protected void AddControlViewKeyedScoped<T>(GroupMonitorHomeSettingDetailsViewType type)
        where T : UserControl
    {
        var viewType = typeof(T);
        _viewTypeDict.TryAdd(type, viewType);
        _services.AddScoped<T>();

        if (viewType.GetCustomAttributes(typeof(InjectViewModel), true).FirstOrDefault() is InjectViewModel injectViewModel)
        {
            _viewModelTypeDict.TryAdd(viewType.ToString(), injectViewModel.ViewModelType);
            _services.AddScoped(injectViewModel.ViewModelType);
        }
    }

    public void OnNavigatedTo(Dictionary<string, object>? parameter = null)
    {
        if (parameter != null && parameter.ContainsKey("ViewType"))
        {
            var viewType = parameter["ViewType"];
            // Exact type check: the value must be a boxed GroupMonitorHomeSettingDetailsViewType,
            // so an int with the same meaning is ignored and CurrentView stays unchanged.
            if (viewType.GetType() == typeof(GroupMonitorHomeSettingDetailsViewType))
            {
                if (_viewTypeDict.TryGetValue((GroupMonitorHomeSettingDetailsViewType)viewType, out var t))
                {
                    // A null result still goes on to InjectViewModelToView, which then sets
                    // CurrentView to null.
                    var userControl = _serviceProvider?.GetService(t) as UserControl;
                    InjectViewModelToView(userControl, parameter);
                }
            }
        }
    }

    private void InjectViewModelToView(UserControl? userControl, Dictionary<string, object>? parameter = null)
    {
        // Set before the view model lookup, so a view with no registered view model is still
        // shown.
        CurrentView = userControl;
        if (userControl != null && _viewModelTypeDict.TryGetValue(userControl.GetType().ToString(), out var t))
        {
            var ss = _serviceProvider?.GetService(t);
            if (ss != null)
            {
                // A view implementing ISettingDetailControlView first gets to bind its own view
                // model from the parameter; the container's instance becomes DataContext only when
                // the view does not implement it or AttachViewModel returns false.
                if (userControl is not ISettingDetailControlView iSettingDetailControlView || !iSettingDetailControlView.AttachViewModel(parameter))
                {
                    userControl.DataContext = ss;
                }
            }

            // Checks DataContext rather than ss, so a view model bound by AttachViewModel is
            // attached here too.
            if (userControl.DataContext is ISettingControlViewModel settingControlViewModel)
            {
                AttachedViewMdoel(settingControlViewModel, parameter);
            }
        }
    }

    private void LanguageChanged(object? sender, LanguageType e)
    {
        if (CurrentView?.DataContext is ISettingControlViewModel settingControlViewModel)
        {
            Title = settingControlViewModel.GetTitle();
        }
    }

    /// <summary>
    /// The title is read first, and the update callback is installed before OnAttached, so any
    /// update the view model raises from OnAttached already reaches OnUpdateParentHandle.
    /// </summary>
    private void AttachedViewMdoel(ISettingControlViewModel vm, Dictionary<string, object>? parameter)
    {
        Title = vm.GetTitle();
        vm.SetOnUpdateParentHandle(OnUpdateParentHandle);
        vm.OnAttached(SelectedTreeItemModel, parameter);
    }

    /// <summary>
    /// A null field means leave that button as it is; e.g. IsShowApplyBtn false with
    /// IsShowReadBackBtn null hides only Apply.
    /// </summary>
    private void OnUpdateParentHandle(MonitorHomeSettingUpdateInfo obj)
    {
        if (obj.IsShowApplyBtn.HasValue)
        {
            IsShowApplyBtn = obj.IsShowApplyBtn.Value;
        }

        if (obj.IsShowReadBackBtn.HasValue)
        {
            IsShowReadBackBtn = obj.IsShowReadBackBtn.Value;
        }
    }

    public void OnPageShow()
    {
    }

    public void OnPageHide()
    {
    }

    public bool CanNavigatedAway()
    {
        return true;
    }

    public void OnNavigatedAway()
    {
        // Only the reference is dropped; the instance stays cached in the provider and is reused
        // on the next navigation to the same kind.
        CurrentView = null;
    }

    #region ICommand

    private ICommand? _backCommand;
    private ICommand? _readBackCommand;
    private ICommand? _applyCommand;

    public ICommand BackCommand
    {
        // Created lazily on first access, then cached; always executable.
        get => _backCommand ??= new DelegateCommand<object>(OnBackAction, arg => true);
    }

    private void OnBackAction(object obj)
    {
        // Does nothing when no router is set.
        RouterManager.Instance.GroupMonitorHomeSettingRouter?.GoBack();
    }

    public ICommand ReadBackCommand
    {
        get => _readBackCommand ??= new DelegateCommand<object>(OnReadBackAction, arg => true);
    }

    private async void OnReadBackAction(object obj)
    {
        // The async void handler sets the loading flag around the awaited call. A popup appears
        // only on success, and an exception from OnReadBack is caught and IsReadLoading is reset.
        IsReadLoading = true;
        try
        {
            // Only AbsSettingControlViewModel data contexts are handled; otherwise the command
            // just toggles the loading flag.
            if (CurrentView?.DataContext is AbsSettingControlViewModel vm && await vm.OnReadBack())
            {
                BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Success, string.Format(ResourceDictionaryManager.GetResource("Common_ReadBackSuccess"), Title), null, 3);
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            IsReadLoading = false;
        }
    }

    public ICommand ApplyCommand
    {
        get => _applyCommand ??= new DelegateCommand<object>(OnApplyAction, arg => true);
    }

    /// <summary>
    /// Same pattern as read-back: a success popup only when OnApply returns true, exceptions
    /// caught, and IsApplyLoading cleared in every case.
    /// </summary>
    private async void OnApplyAction(object obj)
    {
        IsApplyLoading = true;
        try
        {
            if (CurrentView?.DataContext is AbsSettingControlViewModel vm && await vm.OnApply())
            {
                BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Success, string.Format(ResourceDictionaryManager.GetResource("Common_ApplySuccess"), Title), null, 3);
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            IsApplyLoading = false;
        }
    }

    /// <summary>
    /// With no current view, or a DataContext that is not AbsSettingControlViewModel, nothing
    /// happens; otherwise the title is refreshed before the new tree item is forwarded.
    /// </summary>
    protected override void OnTreeItemSelectChanged(TreeItemModel treeItemModel)
    {
        if (CurrentView?.DataContext is AbsSettingControlViewModel vm)
        {
            Title = vm.GetTitle();
            vm.OnTreeItemModelChanged(treeItemModel);
        }
    }
    #endregion
}
