/*
 * Keeps four device-state counts (total, online and logged in, online but not logged in, offline)
 * in bindable properties that a screen can show. The constructor subscribes one handler per
 * message-center topic. Each handler copies an int payload into its property, whose setter raises
 * change notification through SetProperty. The finalizer unsubscribes the same four handler and
 * topic pairs, and tree selection changes are ignored.
 */
using System;
using System.Windows.Threading;
using Base.MessageCenter;
using Brireria.Bll.Model.Device;
using Brireria.UI.Common.ViewModel;

namespace Brireria.UI.Device.ViewModel;

/// <summary>
/// 空类型查看模型
/// </summary>
public class ScreenSelectedEmptyViewModel : UiDeviceSelectedViewModel
{
    /// <summary>
    /// 构造函数
    /// </summary>
    public ScreenSelectedEmptyViewModel() : base(true)
    {
        // Handlers are delivered at DataBind dispatcher priority. Each topic name must match the
        // sender's string exactly, or that count is never updated.
        MessageCenter.Instance.Subscribe("DeviceStateChanged_AllCount",
            OnAllCountAction, priority: DispatcherPriority.DataBind);
        MessageCenter.Instance.Subscribe("DeviceStateChanged_OnlineLoggedCount",
            OnOnlineLoggedCountAction, priority: DispatcherPriority.DataBind);
        MessageCenter.Instance.Subscribe("DeviceStateChanged_OnlineNotLoggedCount",
            OnOnlineNotLoggedCountAction, priority: DispatcherPriority.DataBind);
        MessageCenter.Instance.Subscribe("DeviceStateChanged_OfflineCount",
            OnOfflineAction, priority: DispatcherPriority.DataBind);
    }

    /// <summary>
    /// 析构函数
    /// </summary>
    ~ScreenSelectedEmptyViewModel()
    {
        // Each Unsubscribe pairs a topic with the same method group that the constructor passed to
        // Subscribe.
        MessageCenter.Instance.Unsubscribe("DeviceStateChanged_AllCount", OnAllCountAction);
        MessageCenter.Instance.Unsubscribe("DeviceStateChanged_OnlineLoggedCount", OnOnlineLoggedCountAction);
        MessageCenter.Instance.Unsubscribe("DeviceStateChanged_OnlineNotLoggedCount", OnOnlineNotLoggedCountAction);
        MessageCenter.Instance.Unsubscribe("DeviceStateChanged_OfflineCount", OnOfflineAction);
    }

    private int _allCount;
    private int _onlineLoggedCount;
    private int _onlineNotLoggedCount;

    private int _offlineCount;

    /// <summary>
    /// 设备总数
    /// </summary>
    public int AllCount
    {
        get => _allCount;
        // SetProperty stores the value and raises the change notification that bound views rely
        // on.
        set => SetProperty(ref _allCount, value);
    }

    /// <summary>
    /// 在线已登录数
    /// </summary>
    public int OnlineLoggedCount
    {
        get => _onlineLoggedCount;
        set => SetProperty(ref _onlineLoggedCount, value);
    }

    /// <summary>
    /// 在线未登录数
    /// </summary>
    public int OnlineNotLoggedCount
    {
        get => _onlineNotLoggedCount;
        set => SetProperty(ref _onlineNotLoggedCount, value);
    }

    /// <summary>
    /// 离线数
    /// </summary>
    public int OfflineCount
    {
        get => _offlineCount;
        set => SetProperty(ref _offlineCount, value);
    }

    private void OnAllCountAction(object sender, MessageEventArgs message)
    {
        // 处理整数类型的消息
        if (message.Data is int count)
        {
            // A payload that is not a boxed int, including null, is skipped and the previous count
            // stays; for example, Data = 12 sets AllCount to 12.
            AllCount = count;
        }
    }

    private void OnOnlineLoggedCountAction(object sender, MessageEventArgs message)
    {
        // 处理整数类型的消息
        if (message.Data is int count)
        {
            OnlineLoggedCount = count;
        }
    }

    private void OnOnlineNotLoggedCountAction(object sender, MessageEventArgs message)
    {
        // 处理整数类型的消息
        if (message.Data is int count)
        {
            OnlineNotLoggedCount = count;
        }
    }

    private void OnOfflineAction(object sender, MessageEventArgs message)
    {
        // 处理整数类型的消息
        if (message.Data is int count)
        {
            OfflineCount = count;
        }
    }

    /// <summary>
    /// The body is empty, so selecting a tree item leaves the counts unchanged.
    /// </summary>
    protected override void OnTreeItemSelectChanged(TreeItemModel model)
    {
    }
}
