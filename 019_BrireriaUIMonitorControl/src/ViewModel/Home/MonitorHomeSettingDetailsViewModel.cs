/*
 * Hosts one settings detail page at a time. The constructor maps each
 * MonitorHomeSettingDetailsViewType to a view class and registers that view as a scoped service.
 * It also registers the view model named by the view's InjectViewModel attribute, then builds one
 * service provider from all of these. OnNavigatedTo reads the "ViewType" navigation parameter and
 * resolves the matching view, and InjectViewModelToView makes it CurrentView, binds a view model
 * and hands that view model the title, the parent-update callback and the selected tree item. The
 * Back, Read back and Apply commands and the language and device-tree handlers all work through
 * CurrentView.DataContext, so they have no page effect until a page has been navigated to.
 */
using Config;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Practices.Composite.Presentation.Commands;
using brireria.Core.Device.Model;
using Brireria.Base.FrameRouter.Attributes;
using Brireria.Base.FrameRouter.ViewModel;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.Component;
using Brireria.UI.Common.View;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.MonitorControl.Models;
using Brireria.UI.MonitorControl.View.ExternalDevice;
using Brireria.UI.MonitorControl.View.Time;
using Brireria.UI.MonitorControl.View.UserControlView;
using Brireria.UI.MonitorControl.View.UserControlView.ControlChildView;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.ViewModel.Home
{
    /// <summary>
    /// 监屏控制设置详情的viewmodel
    /// </summary>
    public class MonitorHomeSettingDetailsViewModel : UiDeviceSelectedViewModel, IRouterViewModelLifecycle
    {
        #region
        /// <summary>
        /// Built once from _services at the end of the constructor. Scoped services resolved
        /// straight from the root provider are cached by it, so each view class yields the same
        /// instance on every navigation. A view shared by several page keys is therefore one
        /// object.
        /// </summary>
        IServiceProvider _serviceProvider;
        /// <summary>
        /// Only registrations made before BuildServiceProvider reach _serviceProvider; anything
        /// added later is not visible to lookups.
        /// </summary>
        private ServiceCollection _services = new ServiceCollection();


        /// <summary>
        /// Page key to view class, filled by AddControlViewKeyedScoped and read in OnNavigatedTo.
        /// ScreenConfigContent and Sensor have no entry, so navigating with either leaves
        /// CurrentView as it was.
        /// </summary>
        Dictionary<MonitorHomeSettingDetailsViewType, Type> _viewTypeDict = new Dictionary<MonitorHomeSettingDetailsViewType, Type>();
        /// <summary>
        /// Keyed by the view type's full name from Type.ToString(), with the view model type from
        /// its InjectViewModel attribute as the value. A view class used for several page keys has
        /// a single entry.
        /// </summary>
        Dictionary<string, Type> _viewModelTypeDict = new Dictionary<string, Type>();

        /// <summary>
        /// Taken from the attached page's GetTitle() on attach, on language change and on device
        /// change. It is also the single format argument of both success popups.
        /// </summary>
        private string _title = string.Empty;

        #endregion

        #region 属性
        /// <summary>
        /// Cleared in OnNavigatedAway; InjectViewModelToView replaces it on each successful
        /// navigation.
        /// </summary>
        private UserControl _currentView;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        /// <summary>
        /// 当前显示的视图
        /// </summary>
        public UserControl CurrentView
        {
            get { return _currentView; }
            set { SetProperty(ref _currentView, value); }
        }


        /// <summary>
        /// Changed only by OnUpdateParentHandle, when the attached page reports a non-null value
        /// for it.
        /// </summary>
        private bool _isShowReadBackBtn = true;
        /// <summary>
        /// 是否显示回读按钮
        /// </summary>
        public bool IsShowReadBackBtn
        {
            get { return _isShowReadBackBtn; }
            set { SetProperty(ref _isShowReadBackBtn, value); }
        }

        private bool _isShowApplyBtn = true;
        /// <summary>
        /// 是否显示应用按钮
        /// </summary>
        public bool IsShowApplyBtn
        {
            get { return _isShowApplyBtn; }
            set { SetProperty(ref _isShowApplyBtn, value); }
        }

        /// <summary>
        /// 回读
        /// </summary>
        private bool _isReadLoading = false;
        /// <summary>
        /// True while a read back is in flight; OnReadBackAction clears it in its finally block.
        /// </summary>
        public bool IsReadLoading
        {
            get { return _isReadLoading; }
            set { SetProperty(ref _isReadLoading, value); }
        }
        /// <summary>
        /// 应用
        /// </summary>
        private bool _isApplyLoading = false;
        /// <summary>
        /// True while an apply is in flight; OnApplyAction clears it in its finally block.
        /// </summary>
        public bool IsApplyLoading
        {
            get { return _isApplyLoading; }
            set { SetProperty(ref _isApplyLoading, value); }
        }


        private ICommand _backCommand;
        /// <summary>
        /// Each command is created lazily on first access, and its can-execute predicate returns
        /// true. Button enabling therefore does not depend on page state, and the loading flags are
        /// the only in-flight signal.
        /// </summary>
        public ICommand BackCommand => _backCommand ?? (_backCommand = new DelegateCommand<object>(OnBackAction, arg => true));


        private ICommand _readBackCommand;
        public ICommand ReadBackCommand => _readBackCommand ?? (_readBackCommand = new DelegateCommand<object>(OnReadBackAction, arg => true));

        private ICommand _applyCommand;
        public ICommand ApplyCommand => _applyCommand ?? (_applyCommand = new DelegateCommand<object>(OnApplyAction, arg => true));


        /// <summary>
        /// Async void command handler: an exception from OnReadBack is caught here and
        /// IsReadLoading is reset.
        /// </summary>
        private async void OnReadBackAction(object obj)
        {
            IsReadLoading = true;
            try
            {
                // Read back works only when the page's view model derives from
                // AbsSettingControlViewModel. With no page or any other DataContext, nothing is
                // read and no popup appears.
                var settingBaseVM = CurrentView?.DataContext as AbsSettingControlViewModel;
                if (settingBaseVM != null && await settingBaseVM.OnReadBack())
                {
                    // The popup appears only when OnReadBack returns true; a false result ends
                    // silently.
                    BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Success, string.Format(ResourceDictionaryManager.GetResource("Common_ReadBackSuccess"), Title));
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

        private async void OnApplyAction(object obj)
        {
            // Same flow as read back: set the flag and apply through the page's
            // AbsSettingControlViewModel. A popup shows only on a true result, any exception is
            // swallowed, and finally clears the flag.
            IsApplyLoading = true;
            try
            {
                var settingBaseVM = CurrentView?.DataContext as AbsSettingControlViewModel;
                if (settingBaseVM != null && await settingBaseVM.OnApply())
                {
                    BatchOperationResultManager.Instance.ShowPopup(BatchOperationResultBox.OperationStatus.Success, string.Format(ResourceDictionaryManager.GetResource("Common_ApplySuccess"), Title));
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
        #endregion
        /// <summary>
        /// 构造函数
        /// </summary>
        public MonitorHomeSettingDetailsViewModel() : base(needLoad: true)
        {
            // Each key is registered once via TryAdd, so a repeated key keeps its first view type;
            // ScreenMode and MultiScreenPiecing and ScreenStateContent share one view, as do
            // PowerOnOffControl, WarningControl, RelayPowerSupplyContent and RestartContent.
            AddControlViewKeyedScoped<InputSourceControlView>(MonitorHomeSettingDetailsViewType.InputSource);
            AddControlViewKeyedScoped<ExternalDeviceView>(MonitorHomeSettingDetailsViewType.ExternalDevces);
            AddControlViewKeyedScoped<AboutScreenPage>(MonitorHomeSettingDetailsViewType.AboutScreen);
            AddControlViewKeyedScoped<ControlPictureView>(MonitorHomeSettingDetailsViewType.ScreenMode);
            AddControlViewKeyedScoped<ControlPictureView>(MonitorHomeSettingDetailsViewType.MultiScreenPiecing);
            AddControlViewKeyedScoped<NetworkControlView>(MonitorHomeSettingDetailsViewType.NetworkMode);
            AddControlViewKeyedScoped<ScreenCtrlSettingTimeView>(MonitorHomeSettingDetailsViewType.ScreenControlSettingPage);
            AddControlViewKeyedScoped<ProgramControlPage>(MonitorHomeSettingDetailsViewType.ProgramControl);
            AddControlViewKeyedScoped<PowerControlView>(MonitorHomeSettingDetailsViewType.PowerOnOffControl);
            AddControlViewKeyedScoped<PowerControlView>(MonitorHomeSettingDetailsViewType.WarningControl);
            AddControlViewKeyedScoped<PowerControlView>(MonitorHomeSettingDetailsViewType.RelayPowerSupplyContent);
            AddControlViewKeyedScoped<PowerControlView>(MonitorHomeSettingDetailsViewType.RestartContent);
            AddControlViewKeyedScoped<ControlPictureView>(MonitorHomeSettingDetailsViewType.ScreenStateContent);

            // The first TryAdd for a key wins in _viewTypeDict. The repeated AddScoped calls for
            // one view class all resolve to that same class.
            AddControlViewKeyedScoped<CloudServerControlView>(MonitorHomeSettingDetailsViewType.CloudServer);


            // Must follow every registration, because the provider sees only what the collection
            // held at this point.
            _serviceProvider = _services.BuildServiceProvider();

            // Removing before adding keeps a single subscription of this instance's handler.
            CommonAppConfig.AppLanguageChanged -= this.LanguageChanged;
            CommonAppConfig.AppLanguageChanged += this.LanguageChanged;
        }

        private void LanguageChanged(object? sender, LanguageType e)
        {
            // Refreshes only the header title from the current page's view model; with no page
            // shown, Title keeps its previous value.
            if (CurrentView?.DataContext is ISettingControlViewModel settingControlViewModel)
            {
                Title = settingControlViewModel.GetTitle();
            }
        }

        /// <summary>
        /// 添加视图与视图的映射关系
        /// </summary>
        /// <typeparam name="T">View类型</typeparam>
        /// <param name="type">类型</param>
        protected void AddControlViewKeyedScoped<T>(MonitorHomeSettingDetailsViewType type) where T : UserControl
        {
            // The view itself is registered on every call, while the key and view-model maps use
            // TryAdd, so the first mapping wins. The attribute lookup passes inherit true, so an
            // attribute on a base view class also counts. A view without the attribute gets no
            // view model and is never attached.
            var viewType = typeof(T);
            _viewTypeDict.TryAdd(type, viewType);
            _services.AddScoped<T>();//添加视图
                                     //根据视图来添加视图绑定的ViewModel
            var attr = viewType.GetCustomAttributes(typeof(InjectViewModel), true).FirstOrDefault() as InjectViewModel;
            if (attr != null)
            {
                _viewModelTypeDict.TryAdd(viewType.ToString(), attr.ViewModelType);
                _services.AddScoped(attr.ViewModelType);//添加视图Model
            }
        }

        #region IRouterViewModelLifecycle接口

        /// <summary>
        /// 点击某个控制按钮后跳转到具体的控制界面
        /// </summary>
        /// <param name="parameter"></param>
        public void OnNavigatedTo(Dictionary<string, object> parameter = null)
        {

            //如果参数是显示类型，则通过类型得到具体的详情类型
            if (parameter != null && parameter.ContainsKey("ViewType"))
            {
                // Acts only when the value's runtime type is exactly
                // MonitorHomeSettingDetailsViewType; a boxed int or a string is ignored. For
                // example, WarningControl resolves PowerControlView, the same instance used for
                // PowerOnOffControl. The whole dictionary is then passed on, so the page can see
                // which key opened it.
                var vs = parameter["ViewType"];
                if (vs.GetType() == typeof(MonitorHomeSettingDetailsViewType))
                {
                    MonitorHomeSettingDetailsViewType tag = (MonitorHomeSettingDetailsViewType)vs;
                    if (_viewTypeDict.TryGetValue(tag, out var rootType))
                    {
                        //根据视图类型获得视图
                        UserControl userControl = _serviceProvider.GetService(rootType) as UserControl;
                        InjectViewModelToView(userControl, parameter);
                    }
                }
            }
        }

        /// <summary>
        /// 绑定ViewModel到View
        /// </summary>
        /// <param name="userControl"></param>
        private void InjectViewModelToView(UserControl userControl, Dictionary<string, object> parameter = null)
        {
            // Assigned before any view model work, so a null result from the provider clears the
            // displayed page.
            CurrentView = userControl;

            // 根据视图类型获得视图对那么的ViewModel类型
            if (userControl != null && this._viewModelTypeDict.TryGetValue(userControl.GetType().ToString(), out var viewModelType))
            {
                // If the view implements ISettingDetailControlView and its
                // AttachViewModel(parameter) returns true, the view handles its own binding and
                // this resolved instance is not assigned.
                object viewModel = _serviceProvider.GetService(viewModelType);
                if (viewModel != null)
                {
                    if (userControl is not ISettingDetailControlView iSettingDetailControlView || iSettingDetailControlView.AttachViewModel(parameter) == false)
                    {
                        //绑定ViewModel到View
                        userControl.DataContext = viewModel;
                    }
                }
                // Tests the DataContext actually in place, whether it is the resolved view model
                // or one the view set itself. Only an ISettingControlViewModel gets the title,
                // callback and tree item.
                if (userControl.DataContext is ISettingControlViewModel viewModelBase)
                {
                    AttachedViewMdoel(viewModelBase, parameter);
                }
            }
        }



        #region 回调处理
        /// <summary>
        /// 添加绑定信息
        /// </summary>
        /// <param name="vm"></param>
        private void AttachedViewMdoel(ISettingControlViewModel vm, Dictionary<string, object> parameter)
        {
            // The callback is installed before OnAttached, so a page that reports button
            // visibility while attaching already reaches OnUpdateParentHandle.
            Title = vm.GetTitle();
            vm.SetOnUpdateParentHandle(OnUpdateParentHandle);
            vm.OnAttached(SelectedTreeItemModel, parameter);
        }
        /// <summary>
        /// 更新父界面
        /// </summary>
        /// <param name="obj"></param>
        private void OnUpdateParentHandle(MonitorHomeSettingUpdateInfo obj)
        {
            // A null field means leave as is, so a page can change one button without touching the
            // other.
            if (obj.IsShowApplyBtn != null)
                IsShowApplyBtn = obj.IsShowApplyBtn.Value;

            if (obj.IsShowReadBackBtn != null)
                IsShowReadBackBtn = obj.IsShowReadBackBtn.Value;
        }

        #endregion


        /// <summary>
        /// 返回上个界面，这一步会触发CanNavigatedAway方法
        /// </summary>
        /// <param name="obj"></param>
        private void OnBackAction(object obj)
        {
            // With no router available, the null-conditional call makes Back do nothing.
            RouterManager.Instance.MonitorHomeSettingRouter?.GoBack();
        }


        /// <summary>
        /// 页面生命周期, 目前代表监屏应用程序整体的生命周期-显示
        /// </summary>
        public void OnPageShow()
        {

        }

        /// <summary>
        /// 页面生命周期, 目前代表监屏应用程序整体的生命周期-隐藏
        /// </summary>
        public void OnPageHide()
        {

        }

        /// <summary>
        /// 页面生命周期, 是否可以离开当前页面
        /// </summary>
        /// <returns></returns>
        public bool CanNavigatedAway()
        {
            // Leaving is never blocked here.
            return true;
        }
        /// <summary>
        /// 离开导航页面后跳转
        /// </summary>
        public void OnNavigatedAway()
        {
            // Drops the displayed page; the cached view instance stays in the provider and is
            // bound again on the next navigation.
            this.CurrentView = null;
        }
        #endregion

        /// <summary>
        /// 事件树数据改变触发
        /// </summary>
        /// <param name="treeItemModel"></param>
        protected override void OnTreeItemSelectChanged(TreeItemModel treeItemModel)
        {
            // Forwards only device nodes, and only to pages with an AbsSettingControlViewModel.
            // The title is read before the page receives the new device.
            if (treeItemModel is TreeDeviceItemModel device)
            {
                if (CurrentView?.DataContext is AbsSettingControlViewModel absVm)
                {
                    Title = absVm.GetTitle();
                    absVm.OnTreeItemModelChanged(device);
                }
            }
        }
    }
}
