/*
 * Backs a dialog that searches for devices by a single IP, or by a range whose ends share their
 * first three dotted parts, lists what it finds, and returns the chosen IP addresses. The search
 * command checks the input on a worker thread, stops any running search and starts a new one
 * through DeviceListService. Each result callback is marshalled onto the UI dispatcher, filtered
 * by serial number and address, and appended to Devicelist. Appending a device enables the OK
 * button and recomputes IsSelectedAll. The confirm command calls CloseAction, hands the selected
 * IPs to ConfirmAction, then closes the Window passed as its parameter.
 */
using Brireria.Base.Uitls.Models;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device;
using Brireria.UI.Device.Models;
using Microsoft.Practices.Composite.Presentation.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace Brireria.UI.Device.ViewModel;

public class SearchDeviceByIpViewModel : ViewModelBase
{
    /// <summary>
    /// 关闭弹窗
    /// </summary>
    public Action CloseAction { get; set; }

    /// <summary>
    /// 确认添加设备
    /// </summary>
    public Action<List<string>> ConfirmAction { get; set; }

    private string _ip;

    private bool _isIPType;
    /// <summary>
    /// Range mode is the default. Only IsIPType decides which validation path OnSearchConfirm
    /// takes, and IsIPScopeType is not read anywhere in this class.
    /// </summary>
    private bool _isIPScopeType = true;

    private string _endIP;

    private ObservableCollection<AppointIpDeviceModel> _devicelist = new ObservableCollection<AppointIpDeviceModel>();

    private AppointIpDeviceModel _deviceByIp;

    private bool _isEnableOKBtn;

    private bool _isSearchBtnClick;

    private bool _isShowLoadingPic;

    private bool _isValidScopeIP;
    private bool _isValidScopeRangeIP;

    /// <summary>
    /// IP地址
    /// </summary>
    public string IP
    {
        get => _ip;
        set
        {
            SetProperty(ref _ip, value);
            // IsEmptyIp is computed from IP, so its change notification is raised here by hand
            // whenever IP is set.
            RaisePropertyChanged(nameof(IsEmptyIp));
        }
    }

    /// <summary>
    /// 指定IP
    /// </summary>
    public bool IsIPType
    {
        get => _isIPType;
        set => SetProperty(ref _isIPType, value);
    }

    /// <summary>
    /// 范围IP
    /// </summary>
    public bool IsIPScopeType
    {
        get => _isIPScopeType;
        set => SetProperty(ref _isIPScopeType, value);
    }

    /// <summary>
    /// 范围IP：结束地址
    /// </summary>
    public string EndIP
    {
        get => _endIP;
        set => SetProperty(ref _endIP, value);
    }

    /// <summary>
    /// 设备列表
    /// </summary>
    public ObservableCollection<AppointIpDeviceModel> Devicelist
    {
        get => _devicelist;
        set => SetProperty(ref _devicelist, value);
    }

    /// <summary>
    /// 应用根据Ip列表
    /// </summary>
    public AppointIpDeviceModel DeviceByIp
    {
        get => _deviceByIp;
        set => SetProperty(ref _deviceByIp, value);
    }

    /// <summary>
    /// 开启确认按钮
    /// </summary>
    public bool IsEnableOKBtn
    {
        get => _isEnableOKBtn;
        set => SetProperty(ref _isEnableOKBtn, value);
    }

    /// <summary>
    /// 查询按钮点击了
    /// </summary>
    public bool IsSearchBtnClick
    {
        get => _isSearchBtnClick;
        set => SetProperty(ref _isSearchBtnClick, value);
    }

    /// <summary>
    /// 显示加载动态图片
    /// </summary>
    public bool IsShowLoadingPic
    {
        get => _isShowLoadingPic;
        set => SetProperty(ref _isShowLoadingPic, value);
    }

    /// <summary>
    /// 是否是空Ip
    /// </summary>
    public bool IsEmptyIp => string.IsNullOrEmpty(IP) || IP == "...";

    /// <summary>
    /// 是不是正确的IP格式
    /// </summary>
    public bool IsValidScopeIP
    {
        get => _isValidScopeIP;
        set => SetProperty(ref _isValidScopeIP, value);
    }

    /// <summary>
    /// 是不是正确的IP范围
    /// </summary>
    public bool IsValidScopeRangeIP
    {
        get => _isValidScopeRangeIP;
        set => SetProperty(ref _isValidScopeRangeIP, value);
    }

    /// <summary>
    /// 查询
    /// </summary>
    public ICommand SearchConfirmCmd { get; set; }

    /// <summary>
    /// 确认
    /// </summary>
    public ICommand ConfirmCmd { get; set; }

    public SearchDeviceByIpViewModel()
    {
        // Both commands can always execute, so input checks happen inside the handlers instead.
        SearchConfirmCmd = new DelegateCommand<object>(OnSearchConfirm, _ => true);
        ConfirmCmd = new DelegateCommand<object>(OnConfirm, _ => true);

        IsShowLoadingPic = false;
        // 订阅集合变化事件
        Devicelist.CollectionChanged += Devicelist_CollectionChanged;
    }

    /// <summary>
    /// 确认
    /// </summary>
    /// <param name="obj">Owner</param>
    private void OnConfirm(object obj)
    {
        // CloseAction runs first. Then the IP of every item whose IsSelected is true is collected
        // in list order and passed to ConfirmAction, even when none are selected.
        CloseAction?.Invoke();

        // 选中的设备
        var selectDevice = new List<string>();
        // 多设备
        foreach (var item in Devicelist)
        {
            if (item.IsSelected)
            {
                selectDevice.Add(item.IpAddress);
            }
        }

        ConfirmAction?.Invoke(selectDevice);

        // The command parameter is closed only when it is a Window; any other value is ignored.
        if (obj is Window window)
        {
            window.Close();
        }
    }

    /// <summary>
    /// 查询
    /// </summary>
    /// <param name="obj">Owner</param>
    private void OnSearchConfirm(object obj)
    {
        IsShowLoadingPic = true;
        Thread thread = new Thread(() =>
        {
            if (IsIPType)
            {
                if (!SearchIP())
                {
                    IsShowLoadingPic = false;
                    return;
                }
            }
            else
            {
                if (!SearchIPs())
                {
                    IsShowLoadingPic = false;
                    return;
                }
            }

            // This point is reached only after a search was started. Four one-second sleeps hold
            // the loading indicator about four seconds, unless a result has already cleared it.
            for (var i = 0; i < 4; i++)
            {
                Thread.Sleep(1000);
            }

            IsShowLoadingPic = false;
        });

        thread.Start();
    }

    /// <summary>
    /// 搜索指定的IP
    /// </summary>
    /// <returns></returns>
    private bool SearchIP()
    {
        // Null, whitespace, or input that ValidHelper rejects returns false without starting a
        // search. A valid address searches the range from itself to itself.
        if (string.IsNullOrWhiteSpace(IP) ||(!ValidHelper.IsValidIPParam(IP)))
        {
            return false;
        }

        SearchDevices(IP, IP);
        return true;
    }

    /// <summary>
    /// 搜索范围的IP
    /// </summary>
    /// <returns></returns>
    private bool SearchIPs()
    {
        if (string.IsNullOrWhiteSpace(IP) || string.IsNullOrWhiteSpace(EndIP))
        {
            return false;
        }

        if (!ValidHelper.IsValidIPParam(IP) || !ValidHelper.IsValidIPParam(EndIP))
        {
            return false;
        }

        var startIps = IP.Split(separator);
        var start = EndIP.Split(separator);

        if (startIps[0] != start[0] || startIps[1] != start[1] || startIps[2] != start[2])
        {
            return false;
        }

        if (Convert.ToInt32(startIps[3]) > Convert.ToInt32(start[3]))
        {
            return false;
        }

        SearchDevices(IP, EndIP);

        return true;
    }

    /// <summary>
    /// 搜索
    /// </summary>
    /// <param name="startIp"></param>
    /// <param name="endIp"></param>
    private void SearchDevices(string startIp, string endIp)
    {
        // Any search already running is stopped before the new one starts.
        DeviceListService.StopSearchDevices();

        // 开始搜设备
        DeviceListService.StartSearchByIps(startIp, endIp, (res) =>
        {
            // The callback may arrive off the UI thread, so the list update runs through the
            // dispatcher. Invoke blocks the caller until the result is handled.
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                // 判断设备是否已存在
                if (!Devicelist.Any(x => x.Sn == res.Sn))
                {
                    // A result is dropped when a device with the same Sn is already listed. Equal
                    // start and end values mark a single-IP search, and then the device address
                    // must match exactly.
                    if (startIp == endIp)
                    {
                        if (res.IpAddress == startIp)
                        {
                            // An accepted device gets Devicelist.Count + 1 as its row number, so
                            // rows are numbered 1, 2, 3 in arrival order. Adding a device also
                            // enables the OK button.
                            NLogHelper.LogDebug($"指定搜索{startIp}到设备{res.Sn}");
                            // 序号、设备ID(sn)、别名、设备类型、IP地址
                            Devicelist.Add(new AppointIpDeviceModel(res.Sn, Devicelist.Count + 1, res.AliasName,
                                res.ProductName, res.IpAddress));
                            IsEnableOKBtn = true;
                        }
                        else
                        {
                            NLogHelper.LogDebug($"指定搜索{startIp}到设备{res.Sn}，IP不匹配：{res.IpAddress}");
                        }
                    }
                    else
                    {
                        var ip = res.IpAddress;

                        // 网段部分
                        var onlyIp = ip.Substring(0, ip.LastIndexOf("."));
                        var startOnly = startIp.Substring(0, startIp.LastIndexOf("."));
                        var endOnly = endIp.Substring(0, endIp.LastIndexOf("."));

                        var shortIp = ip.Substring(ip.LastIndexOf(".") + 1);
                        var startShortIp = startIp.Substring(startIp.LastIndexOf(".") + 1);
                        var endShortIp = endIp.Substring(endIp.LastIndexOf(".") + 1);

                        var intShortIp = int.Parse(shortIp);
                        var intStartShortIp = int.Parse(startShortIp);
                        var intEndShortIp = int.Parse(endShortIp);

                        if (onlyIp == startOnly && onlyIp == endOnly)
                        {
                            if (intShortIp >= intStartShortIp && intShortIp <= intEndShortIp)
                            {
                                NLogHelper.LogDebug($"范围搜索{startIp}-{endIp}到设备{res.Sn}");
                                // 序号、设备ID(sn)、别名、设备类型、IP地址
                                Devicelist.Add(new AppointIpDeviceModel(res.Sn, Devicelist.Count + 1, res.AliasName,
                                    res.ProductName, res.IpAddress));
                                IsEnableOKBtn = true;
                            }
                            else
                            {
                                NLogHelper.LogDebug($"范围搜索{startIp}-{endIp}，IP不匹配：{res.IpAddress}");
                            }
                        }
                        else
                        {
                            NLogHelper.LogDebug($"范围搜索{startIp}-{endIp}，IP前缀不匹配：{res.IpAddress}");
                        }
                    }
                }
                else
                {
                    NLogHelper.LogDebug("搜索到设备，已存在不处理：" + res.Sn);
                }

                // Every result, whether added or skipped, clears the loading indicator.
                IsShowLoadingPic = false;
            }));
        });
    }

    /// <summary>
    /// SearchIPs uses this to split addresses into their dotted parts.
    /// </summary>
    private static readonly char[] separator = new char[] { '.' }; // 定义分隔符

    private bool? _isSelectedAll;

    /// <summary>
    /// Null means the list is empty or mixed, true means every row is selected, and false means
    /// none is.
    /// </summary>
    public bool? IsSelectedAll
    {
        get { return _isSelectedAll; }
        set { SetProperty(ref _isSelectedAll, value); }
    }

    /// <summary>
    /// This runs on each add, remove, replace, move or reset of Devicelist.
    /// </summary>
    private void Devicelist_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        UpdateIsSelectedAll();
    }

    private void UpdateIsSelectedAll()
    {
        if (Devicelist == null || Devicelist.Count == 0)
        {
            // An empty list maps to null, the same as a mixed selection.
            this.IsSelectedAll = null;
        }
        else if (Devicelist.All(d => d.IsSelected))
        {
            this.IsSelectedAll = true;
        }
        else if (Devicelist.All(d => !d.IsSelected))
        {
            this.IsSelectedAll = false;
        }
        else
        {
            this.IsSelectedAll = null;
        }
    }
}
