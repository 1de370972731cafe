/*
 * Drives the main device page: it tracks the device tree selection, picks the right-hand page for
 * the selected item, and keeps the All, Online and Offline counters, their localized labels and
 * the list title in step. Counts arrive as int payloads on MessageCenter topics, and OnlineCount
 * is derived from the logged and not-logged counts. Each count setter refreshes its label, and
 * also the title when its filter is the checked one. Selecting a tree item swaps a per-device
 * status subscription and navigates; later serial or status changes navigate again through
 * NavigateToPage, which skips a repeat of the current route. The device list view model is swapped
 * by work mode, and the saved filter type is applied to it again after each swap.
 */
using Base.MessageCenter;
using Config;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.TrackingPoint;
using Brireria.Base.TrackingPoint.Models.Enums;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.DisplayEcho;
using Brireria.Bll.Model.Device;
using Brireria.Core.CommonConfig.Config;
using Brireria.Core.CommonConfig.Helper;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Device.View;
using Brireria.UI.Device.ViewModel;
using Brireria.UI.Device.ViewModel.list;
using Brireria.UI.Device.ViewModel.List;
using brireria.Core.Device.Model.Device;
using brireria.Core.Device.Protocol;
using brireria.Core.Program.Protocol;

namespace Main.ViewModel
{
    public class MainPageViewModel : UiDeviceSelectedViewModel
    {
        private TreeItemModel _currentDevice;
        /// <summary>
        /// Holds the selected tree item; OnTreeItemSelectChanged reads the previous value to drop
        /// its status subscription before replacing it, and ShowLogin reads it to decide whether a
        /// login dialog applies.
        /// </summary>
        public TreeItemModel CurrentDevice
        {
            get { return _currentDevice; }
            set
            {
                _currentDevice = value;
                RaisePropertyChanged("CurrentDevice");
            }
        }

        /// <summary>
        /// Demo and normal list view models are created on first use and then reused, so switching
        /// work mode back and forth keeps each instance and its state.
        /// </summary>
        private AbsDeviceListViewModel _demoDeviceListViewModel;
        private AbsDeviceListViewModel _normalDeviceListViewModel;

        private AbsDeviceListViewModel _curDeviceListViewModel;
        /// <summary>
        /// The list view model the page binds to, always one of the two cached instances above,
        /// chosen by UpdateDeviceListViewModel.
        /// </summary>
        public AbsDeviceListViewModel CurDeviceListViewModel
        {
            get => _curDeviceListViewModel;
            set => SetProperty(ref _curDeviceListViewModel, value);
        }

        /// <summary>
        /// Counts start at zero, so each label reads as its resource text followed by (0) until the
        /// first count message arrives.
        /// </summary>
        private int _allCount;
        private int _onlineLoggedCount;
        private int _onlineNotLoggedCount;
        private int _offlineCount;
        private int _onlineCount;

        // 缓存上一次的页面跳转路由
        private string _currentPageUrl = string.Empty;

        // 记录上一个设备状态与序列号，用于在设备状态变化或设备切换时重新定向页面
        private DeviceStatus? _lastDeviceStatus = null;
        private string _lastDeviceSn = null;

        /// <summary>
        /// The setter refreshes AllCountText even when the value is unchanged, and rewrites the
        /// title only while the All filter is checked; with AllCount 12 the title becomes the
        /// Text_Screen_Myscreen resource followed by (12).
        /// </summary>
        public int AllCount
        {
            get { return _allCount; }
            set
            {
                SetProperty(ref _allCount, value);
                UpdateAllCountText();
                // 数量改变时更新标题
                if (IsCheckAll)
                {
                    TitleFormat = string.Format("{0}({1})", ResourceDictionaryManager.GetResource("Text_Screen_Myscreen"), AllCount);
                }
            }
        }
        private string _allCountText = string.Empty;
        public string AllCountText
        {
            get { return _allCountText; }
            set { SetProperty(ref _allCountText, value); }
        }
        /// <summary>
        /// Labels are built through GetResourceByLanguage, while the title uses
        /// ResourceDictionaryManager directly; both end in the count in parentheses.
        /// </summary>
        private void UpdateAllCountText()
        {
            const string resourceKey = "Text_Screen_MyscreenAll";
            var resourceValue = GetResourceByLanguage(resourceKey);
            AllCountText = string.Format("{0}({1})", resourceValue, AllCount);
        }

        /// <summary>
        /// 根据当前语言直接获取英文资源
        /// </summary>
        private string GetResourceByLanguage(string resourceKey)
        {
            // Only the ZH language reads from the shared resource manager; any other language
            // value is routed to the English dictionary.
            if (CommonAppConfig.AppCurrentLanguage == LanguageType.ZH)
            {
                return ResourceDictionaryManager.GetResource(resourceKey);
            }
            
            // 英文环境，直接从英文资源文件获取
            return GetEnglishResource(resourceKey);
        }

        /// <summary>
        /// 直接从英文资源文件获取资源
        /// </summary>
        private string GetEnglishResource(string resourceKey)
        {
            // The English dictionary is loaded from the UI.Resource assembly through a pack URI on
            // each call.
            try
            {
                // 创建英文资源字典
                var englishDict = new System.Windows.ResourceDictionary
                {
                    Source = new Uri("pack://application:,,,/UI.Resource;component/Language/EN.xaml")
                };
                
                // 从英文资源字典中获取对应的值
                if (englishDict.Contains(resourceKey))
                {
                    // A missing key or a null value yields the key itself; a missing
                    // Text_Screen_MyscreenAll with a count of 12 makes the label read
                    // Text_Screen_MyscreenAll(12).
                    return englishDict[resourceKey]?.ToString() ?? resourceKey;
                }
                
                // 如果找不到，返回key本身
                return resourceKey;
            }
            catch (Exception ex)
            {
                // If the dictionary cannot be loaded, the error is logged and the lookup falls
                // back to the current-language resource manager, so the label still gets a value.
                NLogHelper.LogError("获取英文资源失败: " + resourceKey, ex);
                // 发生错误时，回退到默认的资源获取方式
                return ResourceDictionaryManager.GetResource(resourceKey);
            }
        }
        
        /// <summary>
        /// OnlineCount is recomputed only when SetProperty reports a change; logged 3 with
        /// not-logged 2 gives OnlineCount 5, and setting 3 again leaves it untouched.
        /// </summary>
        public int OnlineLoggedCount
        {
            get { return _onlineLoggedCount; }
            set
            {
                if (SetProperty(ref _onlineLoggedCount, value))
                {
                    OnlineCount = _onlineLoggedCount + _onlineNotLoggedCount;
                }
            }
        }

        public int OnlineNotLoggedCount
        {
            get { return _onlineNotLoggedCount; }
            set
            {
                if (SetProperty(ref _onlineNotLoggedCount, value))
                {
                    OnlineCount = _onlineLoggedCount + _onlineNotLoggedCount;
                }
            }
        }

        /// <summary>
        /// Same pattern as AllCount: the label refreshes on every set, and the title refreshes only
        /// while the Offline filter is checked.
        /// </summary>
        public int OfflineCount
        {
            get { return _offlineCount; }
            set
            {
                SetProperty(ref _offlineCount, value);
                UpdateOfflineCountText();
                // 数量改变时更新标题
                if (IsCheckOffLine)
                {
                    TitleFormat = string.Format("{0}({1})", ResourceDictionaryManager.GetResource("Text_Screen_MyscreenOffline"), OfflineCount);
                }
            }
        }
        private string _offlineCountText = string.Empty;
        public string OfflineCountText
        {
            get { return _offlineCountText; }
            set { SetProperty(ref _offlineCountText, value); }
        }
        private void UpdateOfflineCountText()
        {
            const string resourceKey = "Text_Screen_MyscreenOffline";
            var resourceValue = GetResourceByLanguage(resourceKey);
            OfflineCountText = string.Format("{0}({1})", resourceValue, OfflineCount);
        }

        /// <summary>
        /// Set by the two online-count setters rather than by a message of its own; the title
        /// follows it only while the Online filter, tracked as IsCheckOther, is checked.
        /// </summary>
        public int OnlineCount
        {
            get { return _onlineCount; }
            set
            {
                SetProperty(ref _onlineCount, value);
                UpdateOnlineCountText();
                // 数量改变时更新标题
                if (IsCheckOther)
                {
                    TitleFormat = string.Format("{0}({1})", ResourceDictionaryManager.GetResource("Text_Screen_MyscreenOnline"), OnlineCount);
                }
            }
        }
        private string _onlineCountText = string.Empty;
        public string OnlineCountText
        {
            get { return _onlineCountText; }
            set { SetProperty(ref _onlineCountText, value); }
        }
        private void UpdateOnlineCountText()
        {
            const string resourceKey = "Text_Screen_MyscreenOnline";
            var resourceValue = GetResourceByLanguage(resourceKey);
            OnlineCountText = string.Format("{0}({1})", resourceValue, OnlineCount);
        }

        /// <summary>
        /// Supplied by the view to host a page. NavigateToPage calls it with the page resolved from
        /// the route. When it is unset, no page is shown but the route is still recorded.
        /// </summary>
        public System.Action<Page> ZoomProgramNavigateAction { get; set; }

        private Visibility _isShowSamllDisplay = Visibility.Collapsed;  //默认隐藏显示mini页面
        private bool _isFilterVisible = true; // 默认显示筛选框
        private bool _isCheckAll = true; // 默认选中All
        /// <summary>
        /// The initial title has no count; RestoreFilterType in the constructor replaces it with
        /// the count form.
        /// </summary>
        private string _titleFormat = ResourceDictionaryManager.GetResource("Text_Screen_Myscreen");
        /// <summary>
        /// The list view model must exist before RestoreFilterType can apply the saved filter to
        /// it. The count labels are built here so they show before any count message arrives.
        /// </summary>
        public MainPageViewModel() : base(true)
        {
            
            // On a Restarting message, the page for the current selection is resolved again and
            // navigation is posted to the UI dispatcher; an unchanged route is then skipped by
            // NavigateToPage.
            MessageCenter.Instance.Subscribe("Restarting", (sender, message) =>
            {
                TaskAsyncHelper.ToUiDispatcher(() =>
                {
                    this.NavigateToPage(SingleScreenRightSelector.Instance.GetPagePath(this.SelectedTreeItemModel));
                }, false, DispatcherPriority.Normal);
            }, false, DispatcherPriority.DataBind);

            this.UpdateDeviceListViewModel();

            // Switching between demo and normal mode swaps the device list view model at runtime.
            CommonAppConfig.AppWorkModelChanged += AppWorkModelChanged;

            // 监听设备状态统计更新
            MessageCenter.Instance.Subscribe("DeviceStateChanged_AllCount", OnAllCountAction, false, DispatcherPriority.DataBind);
            MessageCenter.Instance.Subscribe("DeviceStateChanged_OnlineLoggedCount", OnOnlineLoggedCountAction, false, DispatcherPriority.DataBind);
            MessageCenter.Instance.Subscribe("DeviceStateChanged_OnlineNotLoggedCount", OnOnlineNotLoggedCountAction, false, DispatcherPriority.DataBind);
            MessageCenter.Instance.Subscribe("DeviceStateChanged_OfflineCount", OnOfflineAction, false, DispatcherPriority.DataBind);

            // 监听语言变化
            CommonAppConfig.AppLanguageChanged += LangChanged;
            MessageCenter.Instance.Unsubscribe("ShowLoginWindow", ShowLogin);
            MessageCenter.Instance.Subscribe("ShowLoginWindow", ShowLogin, false, DispatcherPriority.DataBind);

            // Counts are still zero here, so these produce the initial labels ending in (0).
            UpdateAllCountText();
            UpdateOnlineCountText();
            UpdateOfflineCountText();
            // 应用保存的筛选类型
            RestoreFilterType();
        }

        /// <summary>
        /// Labels are refreshed first, then the title is rebuilt from the checked filter: Offline
        /// takes precedence over Online, and All is the fallback. Any exception is logged and
        /// swallowed so that a language switch does not fail.
        /// </summary>
        private void LangChanged(object sender, LanguageType e)
        {
            try
            {
                // 先更新所有计数文本
                UpdateAllCountText();
                UpdateOnlineCountText();
                UpdateOfflineCountText();
                
                // 强制重新生成 TitleFormat
                if (IsCheckOffLine)
                {
                    TitleFormat = string.Format("{0}({1})", ResourceDictionaryManager.GetResource("Text_Screen_MyscreenOffline"), OfflineCount);
                }
                else if (IsCheckOther)
                {
                    TitleFormat = string.Format("{0}({1})", ResourceDictionaryManager.GetResource("Text_Screen_MyscreenOnline"), OnlineCount);
                }
                else
                {
                    TitleFormat = string.Format("{0}({1})", ResourceDictionaryManager.GetResource("Text_Screen_Myscreen"), AllCount);
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("多语言异常", ex);
            }
        }

        private void AppWorkModelChanged(object sender, AppWorkModel e)
        {
            this.UpdateDeviceListViewModel();
        }


        ~MainPageViewModel()
        {
            MessageCenter.Instance.Unsubscribe("DeviceStateChanged", (sender, message) =>
            {
                if (message.Data != null)
                {
                    this.NavigateToPage(SingleScreenRightSelector.Instance.GetPagePath(this.SelectedTreeItemModel));
                }
            });

            // The four count handlers are removed using the same method groups they were
            // subscribed with, then the language handler is detached.
            MessageCenter.Instance.Unsubscribe("DeviceStateChanged_AllCount", OnAllCountAction);
            MessageCenter.Instance.Unsubscribe("DeviceStateChanged_OnlineLoggedCount", OnOnlineLoggedCountAction);
            MessageCenter.Instance.Unsubscribe("DeviceStateChanged_OnlineNotLoggedCount", OnOnlineNotLoggedCountAction);
            MessageCenter.Instance.Unsubscribe("DeviceStateChanged_OfflineCount", OnOfflineAction);

            CommonAppConfig.AppLanguageChanged -= LangChanged;
        }

        /// <summary>
        /// Each count handler ignores payloads that are not boxed ints, so a null or wrongly typed
        /// message leaves the count as it was.
        /// </summary>
        private void OnAllCountAction(object sender, MessageEventArgs message)
        {
            if (message.Data is int count)
                AllCount = count;
        }

        private void OnOnlineLoggedCountAction(object sender, MessageEventArgs message)
        {
            if (message.Data is int count)
                OnlineLoggedCount = count;
        }

        private void OnOnlineNotLoggedCountAction(object sender, MessageEventArgs message)
        {
            if (message.Data is int count)
                OnlineNotLoggedCount = count;
        }

        private void OnOfflineAction(object sender, MessageEventArgs message)
        {
            if (message.Data is int count)
                OfflineCount = count;
        }

        /// <summary>
        /// Router messages are handled only with string payloads: an empty string means go to the
        /// page for the current selection, and any other string is used as the route itself.
        /// </summary>
        public override void OnLoaded()
        {
            base.OnLoaded();
            MessageCenter.Instance.Subscribe("MainRouterMessage", (sender, message) =>
            {
                if (message.Data is string routerUrl)
                {
                    if (string.IsNullOrEmpty(routerUrl))
                    {
                        this.NavigateToPage(SingleScreenRightSelector.Instance.GetPagePath(this.SelectedTreeItemModel));
                    }
                    else
                    {
                        this.NavigateToPage(routerUrl);
                    }
                    
                }
            }, false, DispatcherPriority.DataBind);
            
            // 启动异步任务获取节点
            TaskAsyncHelper.RunAsync(() =>
            {
                // Config files are initialized only when the node lookup succeeded and produced a
                // non-empty domain, while the time zone list is requested in every case.
                var getNodeSuccess = GetNode();
                if (getNodeSuccess && !string.IsNullOrEmpty(CommonUrl.DomainUrl))
                {
                    ConfigFileHelper.Init(CommonUrl.DomainUrl);
                }
                UnifiedTimeZoneHelper.GetTimeZoneListAsync();
            });
        }
        public override void OnUnLoad()
        {
            // Removes the status subscription for the selected device; with no selection the key
            // is just DeviceStatusChanged, since concatenating a null serial adds nothing.
            base.OnUnLoad();
            // 取消对当前设备状态的订阅
            MessageCenter.Instance.Unsubscribe("DeviceStatusChanged" + this.SelectedTreeItemModel?.SN, OnDeviceStatusChanged);
        }

        private void OnHideSmallDisplayView(object sender, EventArgs e)
        {
            IsShowScreenList = Visibility.Visible;
            IsShowSamllDisplay = Visibility.Collapsed;
        }

        /// <summary>
        /// Returns true only when the OTA URL file holds a non-blank URL and the response carries
        /// every nested level down to Calrano. On success, Domain, Manager and Oss are stored in
        /// CommonUrl; Domain may still be empty, which OnLoaded checks.
        /// </summary>
        private bool GetNode()
        {
            string otaUrl = FileManager.StringFromFile(CommonFolderHelper.OtaUrlPath);//从文件获取存储的OTAUrl
            if (string.IsNullOrWhiteSpace(otaUrl))
            {
                NLogHelper.LogInfo(LogModuleType.HttpInterface, $"GetNode otaUrl is null");
                return false;
            }
            // The response is returned directly rather than as a task, so this method waits for
            // the request before inspecting the result.
            var result = HttpsProtocol.Instance.Get<NodeResultData<Data>>(otaUrl);
            
            if (result.IsSuccess && result.Data != null && result.Data.Data != null && result.Data.Data.Calrano != null)
            {
                CommonUrl.DomainUrl = result.Data.Data.Calrano.Domain;    //保存域名
                CommonUrl.ManagerUrl = result.Data.Data.Calrano.Manager;
                CommonUrl.OssUrl = result.Data.Data.Calrano.Oss;
                return true;
            }
            else
            {
                NLogHelper.LogInfo(LogModuleType.HttpInterface, $"GetNode result.IsSuccess == false || result.Data == null || result.Data.Data == null || result.Data.Data.Calrano == null");
                return false;
            }
        }

        /// <summary>
        /// 统一页面导航：如果目标页面URL与当前页面相同则不进行导航
        /// </summary>
        /// <param name="routerUrl">目标页面路由</param>
        private void NavigateToPage(string routerUrl)
        {
            // 如果页面URL未变化，则无需重新导航
            if (!string.IsNullOrEmpty(routerUrl) && routerUrl == _currentPageUrl)
            {
                // A null or empty route never matches, so it always navigates. With
                // _currentPageUrl A, a request for A returns here, while a request for B navigates
                // and stores B.
                return;
            }

            ZoomProgramNavigateAction?.Invoke(SingleScreenRightSelector.Instance.GetPage(routerUrl));
            // The route is recorded only after the action runs, so later requests for the same
            // route are suppressed from then on.
            _currentPageUrl = routerUrl;
        }

        /// <summary>
        /// The old subscription key is built from the previous CurrentDevice before that property
        /// is overwritten; reversing these steps would leave the old device's handler subscribed.
        /// </summary>
        protected override void OnTreeItemSelectChanged(TreeItemModel model)
        {
            if (CurrentDevice is TreeDeviceItemModel oldDevice)
            {
                var oldDeviceSubscribeKey = "DeviceStatusChanged" + oldDevice.SN;
                MessageCenter.Instance.Unsubscribe(oldDeviceSubscribeKey, OnDeviceStatusChanged);
            }

            CurrentDevice = model;
            
            // 重置状态跟踪，确保新设备创建页面时能正确记录状态
            _lastDeviceStatus = null;
            _lastDeviceSn = null;
            
            // 更新状态跟踪
            if (model is TreeDeviceItemModel currentDeviceItem)
            {
                // Seeding serial and status from the new selection means the first status message
                // for this device navigates again only if its status differs from the one seen
                // here.
                _lastDeviceStatus = currentDeviceItem.DeviceModel?.Status;
                _lastDeviceSn = currentDeviceItem.SN;
                
                // 订阅新设备的状态变化
                var currentDeviceSubscribeKey = "DeviceStatusChanged" + currentDeviceItem.SN;

                MessageCenter.Instance.Subscribe(currentDeviceSubscribeKey, OnDeviceStatusChanged, true, DispatcherPriority.DataBind);
            }
            
            // Navigation happens for every selection, including non-device items, which get
            // whatever path SingleScreenRightSelector returns for them.
            this.NavigateToPage(SingleScreenRightSelector.Instance.GetPagePath(model));
        }
        
        /// <summary>
        /// Decides whether a status message should change the page. A serial different from the
        /// tracked one always navigates; the same serial with the same status does nothing; the
        /// same serial with a new status navigates. For example, with OnlineNotLogged tracked for
        /// serial S, a message for S with any other status navigates and tracks the new status.
        /// </summary>
        private void OnDeviceStatusChanged(object sender, MessageEventArgs message)
        {
            if (message.Data is not DeviceModel deviceModel)
            {
                return;
            }

            // 检查是否为设备切换
            if (_lastDeviceSn != deviceModel.Sn)
            {
                // Tracking is updated before navigation is posted, so a second message with the
                // same serial and status arriving before the UI work runs is ignored.
                _lastDeviceSn = deviceModel.Sn;
                _lastDeviceStatus = deviceModel.Status;
                NLogHelper.LogInfo($"设备切换或状态改变{deviceModel.Sn}，重定向到相应页面");
                // The page path is taken from SelectedTreeItemModel when the dispatcher runs, not
                // from the device model carried by the message.
                TaskAsyncHelper.ToUiDispatcher(() =>
                {
                    if (message.Data != null)
                    {
                        this.NavigateToPage(SingleScreenRightSelector.Instance.GetPagePath(this.SelectedTreeItemModel));
                    }
                }, false, DispatcherPriority.Normal);
                return;
            }

            // 检查设备状态是否发生变化
            if (_lastDeviceStatus == deviceModel.Status)
            {
                return; // 状态没有变化，不重定向
            }
            var lastStatus = _lastDeviceStatus;
            _lastDeviceStatus = deviceModel.Status;
            NLogHelper.LogInfo($"设备{this.SelectedTreeItemModel?.SN}状态改变{lastStatus}->{deviceModel.Status}，重定向到相应页面");
            TaskAsyncHelper.ToUiDispatcher(() =>
            {
                if (message.Data != null)
                {
                    this.NavigateToPage(SingleScreenRightSelector.Instance.GetPagePath(this.SelectedTreeItemModel));
                }
            }, false, DispatcherPriority.Normal);
        }

        /// <summary>
        /// ProgramBtnCheck and ScheduleBtnCheck form a pair: each of the two commands below sets
        /// one of them true and the other false.
        /// </summary>
        private bool _programBtnCheck;

        public bool ProgramBtnCheck
        {
            get { return _programBtnCheck; }
            set { SetProperty(ref _programBtnCheck, value); }
        }

        /// <summary>
        /// Each read of a command property builds a new DelegateCommand; this one's can-execute
        /// always returns true.
        /// </summary>
        public ICommand UCTerminalManage => new DelegateCommand<object>(OnUCTerminalManage, arg => { return true; });

        public void OnUCTerminalManage(object obj)
        {
            ProgramBtnCheck = true;
            ScheduleBtnCheck = false;
        }

        private bool _scheduleBtnCheck;

        public bool ScheduleBtnCheck
        {
            get { return _scheduleBtnCheck; }
            set { SetProperty(ref _scheduleBtnCheck, value); }
        }

        public ICommand ScheduleManage => new DelegateCommand<object>(OnScheduleManage);

        public void OnScheduleManage(object obj)
        {
            ProgramBtnCheck = false;
            ScheduleBtnCheck = true;
        }


        public ICommand HideScreenListCommand => new DelegateCommand<object>(HideScreenList);

        /// <summary>
        /// Switches to the mini display and tells the stream manager that media display is now
        /// SmallDisplay. ShowScreenList is the exact inverse.
        /// </summary>
        private void HideScreenList(object obj)
        {
            IsShowScreenList = Visibility.Collapsed;
            IsShowSamllDisplay = Visibility.Visible;
            StreamManager.Instance.DisplayState = MediaDisplayState.SmallDisplay;
            StreamManager.Instance.GetOnMediaDisplayStateChanged()?.Invoke(obj, StreamManager.Instance.DisplayState);
        }

        public ICommand ShowScreenListCommand => new DelegateCommand<object>(ShowScreenList);

        private void ShowScreenList(object obj)
        {
            IsShowScreenList = Visibility.Visible;
            IsShowSamllDisplay = Visibility.Collapsed;
            StreamManager.Instance.DisplayState = MediaDisplayState.MainDisplay;
            // The listener from GetOnMediaDisplayStateChanged is invoked only when present, with
            // the command parameter as sender and MainDisplay as the state.
            StreamManager.Instance.GetOnMediaDisplayStateChanged()?.Invoke(obj, StreamManager.Instance.DisplayState);
        }

        /// <summary>
        /// Left at default(Visibility), which is Visible, so at start the screen list shows and the
        /// mini display stays collapsed.
        /// </summary>
        private Visibility _isShowScreenList;

        public Visibility IsShowSamllDisplay
        {
            get { return _isShowSamllDisplay; }
            set { SetProperty(ref _isShowSamllDisplay, value); }
        }

        public Visibility IsShowScreenList
        {
            get { return _isShowScreenList; }
            set { SetProperty(ref _isShowScreenList, value); }
        }

        // 筛选框显示/隐藏属性
        public bool IsFilterVisible
        {
            get { return _isFilterVisible; }
            set { SetProperty(ref _isFilterVisible, value); }
        }

        // 显示筛选框命令
        public ICommand ShowFilterCommand => new DelegateCommand<object>(OnShowFilter);
        private void OnShowFilter(object obj)
        {
            IsFilterVisible = true;
        }

        // 隐藏筛选框命令  
        public ICommand HideFilterCommand => new DelegateCommand<object>(OnHideFilter);
        private void OnHideFilter(object obj)
        {
            IsFilterVisible = false;
        }

        /// <summary>
        /// Unloads the outgoing list view model, picks or creates the one for the current work
        /// mode, loads it and applies the saved filter again. The filter type is stored on the list
        /// view model instance, so the incoming one may hold a different value.
        /// </summary>
        private void UpdateDeviceListViewModel()
        {
            // 先卸载当前ViewModel
            this.CurDeviceListViewModel?.OnUnLoad();
    
            // 根据工作模式创建新的ViewModel
            if (CommonAppConfig.AppCurrentWorkModel == AppWorkModel.Demo)
            {
                // Demo模式：确保创建正确的ViewModel
                if (this._demoDeviceListViewModel == null)
                {
                    this._demoDeviceListViewModel = new DemoDeviceListViewModel();
                }
                // Choosing the same mode again unloads and reloads the same cached instance.
                this.CurDeviceListViewModel = this._demoDeviceListViewModel;
            }
            else
            {
                // 正常模式
                if (this._normalDeviceListViewModel == null)
                {
                    this._normalDeviceListViewModel = new DeviceListViewModel();
                }
                this.CurDeviceListViewModel = this._normalDeviceListViewModel;
            }
    
            // 显式调用OnLoaded加载设备数据
            this.CurDeviceListViewModel.OnLoaded();
            // 重新应用筛选类型到新的ViewModel
            RestoreFilterType();
        }
    
        public ICommand MenutypeCommand => new DelegateCommand<object>(ChangeFilterType);

        /// <summary>
        /// Handles the filter menu. The parameter must be one of the strings All, Online or
        /// Offline. A recognized value sets the list filter, the check flags and the title, saves
        /// the choice through CommonConfigSp and sends a tracking event. Any other value, or a
        /// missing list view model, changes nothing.
        /// </summary>
        private void ChangeFilterType(object obj)
        {
            // 基本参数检查移到最前面
            if (obj is not string flg || this.CurDeviceListViewModel == null)
            {
                return;
            }

            // 参数合法性确认：根据参数设置正确的筛选类型
            switch (flg)
            {
                case "All":
                    this.CurDeviceListViewModel.CurrentFilterType = AbsDeviceListViewModel.DeviceFilterType.All;
                    IsCheckAll = true;
                    IsCheckOffLine = false;
                    IsCheckOther = false;
                    TitleFormat = string.Format("{0}({1})", ResourceDictionaryManager.GetResource("Text_Screen_Myscreen"), AllCount);
                    // Saved as the raw menu string, which is one of the strings ApplyFilterType
                    // accepts.
                    CommonConfigSp.GetInstance().UpdateDeviceFilterType(flg);
                    SendHomeTabClickTracking(HomeTabClickOperationType.All);
                    break;
                case "Online":
                    // The Online menu maps to DeviceFilterType.Other and to IsCheckOther;
                    // ApplyFilterType and LangChanged use the same mapping.
                    this.CurDeviceListViewModel.CurrentFilterType = AbsDeviceListViewModel.DeviceFilterType.Other;
                    IsCheckAll = false;
                    IsCheckOffLine = false;
                    IsCheckOther = true;
                    TitleFormat = string.Format("{0}({1})", ResourceDictionaryManager.GetResource("Text_Screen_MyscreenOnline"), OnlineCount);
                    CommonConfigSp.GetInstance().UpdateDeviceFilterType(flg);
                    SendHomeTabClickTracking(HomeTabClickOperationType.Online);
                    break;
                case "Offline":
                    this.CurDeviceListViewModel.CurrentFilterType = AbsDeviceListViewModel.DeviceFilterType.Offline;
                    IsCheckAll = false;
                    IsCheckOffLine = true;
                    IsCheckOther = false;
                    TitleFormat = string.Format("{0}({1})", ResourceDictionaryManager.GetResource("Text_Screen_MyscreenOffline"), OfflineCount);
                    CommonConfigSp.GetInstance().UpdateDeviceFilterType(flg);
                    SendHomeTabClickTracking(HomeTabClickOperationType.Offline);
                    break;
                default:
                    // 未知筛选类型，不做处理
                    return;
            }
            
            
        }

        /// <summary>
        /// 恢复上次使用的筛选类型
        /// </summary>
        private void RestoreFilterType()
        {
            try
            {
                // If reading the saved type throws, the error is logged and All is applied
                // instead; restoring never sends tracking.
                var filterType = CommonConfigSp.GetInstance().GetDeviceFilterType();
                if (this.CurDeviceListViewModel != null)
                {
                    this.ApplyFilterType(filterType, false); // 恢复时不发送埋点
                }
            }
            catch (Exception ex)
            {
                NLogHelper.LogError("恢复筛选类型失败", ex);
                if (this.CurDeviceListViewModel != null)
                {
                    this.ApplyFilterType("All", false); // 恢复时不发送埋点
                }
            }
        }

        /// <summary>
        /// 应用筛选类型
        /// </summary>
        /// <param name="filterType">筛选类型 All/Online/Offline</param>
        /// <param name="sendTracking">是否发送埋点</param>
        private void ApplyFilterType(string filterType, bool sendTracking)
        {
            if (this.CurDeviceListViewModel == null) return;

            // Unlike ChangeFilterType, this does not save the choice, and an unrecognized or null
            // value falls back to the All state instead of being ignored.
            switch (filterType)
            {
                case "All":
                    this.CurDeviceListViewModel.CurrentFilterType = AbsDeviceListViewModel.DeviceFilterType.All;
                    IsCheckAll = true;
                    IsCheckOffLine = false;
                    IsCheckOther = false;
                    TitleFormat = string.Format("{0}({1})", ResourceDictionaryManager.GetResource("Text_Screen_Myscreen"), AllCount);
                    if (sendTracking)
                    {
                        SendHomeTabClickTracking(HomeTabClickOperationType.All);
                    }
                    break;
                case "Online":
                    this.CurDeviceListViewModel.CurrentFilterType = AbsDeviceListViewModel.DeviceFilterType.Other;
                    IsCheckAll = false;
                    IsCheckOffLine = false;
                    IsCheckOther = true;
                    TitleFormat = string.Format("{0}({1})", ResourceDictionaryManager.GetResource("Text_Screen_MyscreenOnline"), OnlineCount);
                    if (sendTracking)
                    {
                        SendHomeTabClickTracking(HomeTabClickOperationType.Online);
                    }
                    break;
                case "Offline":
                    this.CurDeviceListViewModel.CurrentFilterType = AbsDeviceListViewModel.DeviceFilterType.Offline;
                    IsCheckAll = false;
                    IsCheckOffLine = true;
                    IsCheckOther = false;
                    TitleFormat = string.Format("{0}({1})", ResourceDictionaryManager.GetResource("Text_Screen_MyscreenOffline"), OfflineCount);
                    if (sendTracking)
                    {
                        SendHomeTabClickTracking(HomeTabClickOperationType.Offline);
                    }
                    break;
                default:
                    this.CurDeviceListViewModel.CurrentFilterType = AbsDeviceListViewModel.DeviceFilterType.All;
                    IsCheckAll = true;
                    IsCheckOffLine = false;
                    IsCheckOther = false;
                    TitleFormat = string.Format("{0}({1})", ResourceDictionaryManager.GetResource("Text_Screen_Myscreen"), AllCount);
                    // 默认情况不发送埋点
                    break;
            }
        }

        /// <summary>
        /// 发送首页列表筛选埋点
        /// </summary>
        /// <param name="operationType">筛选类型</param>
        private void SendHomeTabClickTracking(HomeTabClickOperationType operationType)
        {
            // The tracking event carries a snapshot of the three counts at the time of the click.
            TrackingPointManager.Instance.TryTrackHomeTabClick(operationType, AllCount, OnlineCount, OfflineCount);
        }
        /// <summary>
        /// Each branch of ChangeFilterType and ApplyFilterType sets exactly one of IsCheckAll,
        /// IsCheckOffLine and IsCheckOther true; the count setters and LangChanged read these flags
        /// to choose the title.
        /// </summary>
        public bool IsCheckAll
        {
            get { return _isCheckAll; }
            set { SetProperty(ref _isCheckAll, value); }
        }
        private bool _isCheckOffLine = false;
        public bool IsCheckOffLine
        {
            get { return _isCheckOffLine; }
            set { SetProperty(ref _isCheckOffLine, value); }
        }
        private bool _isCheckOther = false;
        public bool IsCheckOther
        {
            get { return _isCheckOther; }
            set { SetProperty(ref _isCheckOther, value); }
        }

        /// <summary>
        /// Holds the list title; the filter paths and count setters write it as resource text
        /// followed by the matching count in parentheses.
        /// </summary>
        public string TitleFormat
        {
            get { return _titleFormat; }
            set { SetProperty(ref _titleFormat, value); }
        }
        /// <summary>
        /// Kept so that ShowLogin can tell whether a previously opened dialog is still visible.
        /// </summary>
        private LoginPage _loginPage;
        /// <summary>
        /// Shows the login dialog only for a selected device item whose status is OnlineNotLogged,
        /// and only when no earlier login page is still visible. ShowDialog blocks until the dialog closes.
        /// </summary>
        public void ShowLogin(object data, MessageEventArgs message)
        {
            if (CurrentDevice == null)
            {
                return;
            }

            if(!(CurrentDevice is TreeDeviceItemModel treeDeviceItemModel))
            {
                return;
            }

            if (treeDeviceItemModel.Status != DeviceStatus.OnlineNotLogged)
            {
                return;
            }
            
            if(_loginPage != null && _loginPage.IsVisible)
            {
                return;
            }
            
            // A new dialog replaces the earlier reference; it shows the device's alias name and is
            // owned by the main window.
            _loginPage = new LoginPage();
            _loginPage.UpdateDeviceName(treeDeviceItemModel.DeviceModel.AliasName);
            _loginPage.Owner = System.Windows.Application.Current.MainWindow;
            _loginPage.ShowDialog();
        }
    }
}
