/*
 * Chooses the XAML page path shown in the right-hand pane for the current device-tree selection.
 * One lazily created instance keeps the latest choice in _pagePathByScreenState. GetPagePath sets
 * it from the item's group flag and device status, then CheckDeviceUpgardeState may replace an
 * offline or online choice with the upgrading page. GetRestartPage returns a fixed path apart from
 * that state.
 */
using Brireria.Base.Log;
using Brireria.Bll.Device.Maintenance;
using Brireria.Bll.Model.Device;
using brireria.Core.Device.Model.Device;

namespace Main;

public class SingleScreenRightSelector : Brireria.Base.Utils.Helper.WpfPageHelper
{
    private static readonly string PagePathScreenOffline = "/UI.Device;component/View/ScreenOfflinePage.xaml";
    public static readonly string PagePathScreenOnline = "/UI.Device;component/View/ScreenOnlineBasePage.xaml";
    private static readonly string PagePathScreenNeedUpdate = "/UI.Device;component/View/ScreenNeedUpdate.xaml";
    private static readonly string PagePathUnSelected = "/UI.Device;component/View/ScreenSelectedEmptyPage.xaml";
    private static readonly string PagePathSelectedGroup = "/UI.Device;component/View/ScreenSelectedGroupPage.xaml";

    private static readonly string PagePathRestart = "/UI.Device;component/View/ScreenRestartPage.xaml";
    private const string UPGRADING_PAGE_PATH = "/UI.Device;component/View/Subpage/UpgradingPage.xaml";

    // 成员变量：Instance：单例
    private static SingleScreenRightSelector? _instance;
    private static readonly object ObjLock = new();

    // 构造方法: 私有的构造方法
    private SingleScreenRightSelector()
    {
        GetPage(PagePathScreenOnline, "") ;
    }

    public static SingleScreenRightSelector Instance
    {
        get
        {
            // This check skips the lock once the instance exists, and the lock with ??= below
            // makes concurrent first calls build only one instance.
            if (_instance != null)
            {
                return _instance;
            }

            lock (ObjLock)
            {
                _instance ??= new SingleScreenRightSelector();
            }

            return _instance;
        }
    }


    /// <summary>
    /// The value is kept between calls, so a branch that assigns nothing returns the previous
    /// result.
    /// </summary>
    private string _pagePathByScreenState = PagePathUnSelected;

    /// <summary>
    /// Example: an OnlineLogged device gets the online page, or the upgrading page if its serial
    /// number is upgrading. A null selection always yields the unselected page and skips the final
    /// info log.
    /// </summary>
    public string GetPagePath(TreeItemModel? treeItemModel)
    {
        if (treeItemModel == null)
        {
            NLogHelper.LogDebug("右侧页面地址 , 选中为空 >>" + PagePathUnSelected);
            return _pagePathByScreenState = PagePathUnSelected;
        }
        
        if (treeItemModel.IsGroup)
        {
            _pagePathByScreenState = PagePathSelectedGroup;
            NLogHelper.LogDebug("右侧页面地址 , 选中分组 >>" + _pagePathByScreenState);
        }
        else if (treeItemModel is TreeDeviceItemModel currentItem)
        {
            if (currentItem.DeviceModel.Status == DeviceStatus.Offline)
            {
                _pagePathByScreenState = PagePathScreenOffline;
                NLogHelper.LogDebug("右侧页面地址 , 设备已离线 >>" + _pagePathByScreenState);

                CheckDeviceUpgardeState(currentItem.DeviceModel.Sn);
            }
            else if (currentItem.DeviceModel.Status == DeviceStatus.OnlineNotLogged ||
                     currentItem.DeviceModel.Status == DeviceStatus.OnlineLogged)
            {
                // An unsupported device goes to the update page only while not logged in; once it
                // is logged in it gets the online page.
                if (!currentItem.DeviceModel.IsSupport() && currentItem.DeviceModel.Status == DeviceStatus.OnlineNotLogged)
                {
                    _pagePathByScreenState = PagePathScreenNeedUpdate;
                    NLogHelper.LogDebug("右侧页面地址 , 在线需升级 >>" + _pagePathByScreenState);
                }
                else
                {
                    _pagePathByScreenState = PagePathScreenOnline;
                    NLogHelper.LogDebug("右侧页面地址 , 在线已登录 >>" + _pagePathByScreenState);

                    CheckDeviceUpgardeState(currentItem.DeviceModel.Sn);
                }
            }
        }
        else
        {
            // The previous path is kept here. A device item whose status matches none of the three
            // checks above also keeps it, without this log.
            NLogHelper.LogDebug("右侧页面地址 , 选中项类型不正确 >>" + _pagePathByScreenState);
        }


        NLogHelper.LogInfo("右侧页面地址 >>" + _pagePathByScreenState);
        return _pagePathByScreenState;
    }

    /// <summary>
    /// This overrides the path already set. The group and need-update cases never call it.
    /// </summary>
    private void CheckDeviceUpgardeState(string deviceSn)
    {
        if (UpgradeService.Instance.IsDeviceUpgrading(deviceSn))
        {
            _pagePathByScreenState = UPGRADING_PAGE_PATH;
            NLogHelper.LogDebug("右侧页面地址 , 设备升级中 >>" + _pagePathByScreenState);
        }
    }

    /// <summary>
    /// The result does not depend on the selection or on _pagePathByScreenState.
    /// </summary>
    public string GetRestartPage()
    {
        return PagePathRestart;
    }
}
