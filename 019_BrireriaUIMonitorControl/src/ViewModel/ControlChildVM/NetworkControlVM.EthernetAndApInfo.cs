/*
 * A view-model part for the network settings screen that handles wired Ethernet settings and the
 * wireless access point (AP). OnDHCPSet checks the static-address fields, builds one Ethernet
 * configuration and, after an optional warning dialog, hands it to SetEthernetInfo, which sends it
 * through NetWorkService and updates the button state on the UI dispatcher. onLoadAPInfo starts
 * one channel-list request and four counted AP requests; each counted reply goes to its own
 * handler and then calls DecrementLoadingCount, so the loading indicator clears when _loadingCount
 * drops back to zero. Most AP values come in pairs, and each load writes the device value into
 * both the live property and its "Back" copy.
 */
using NodaTime;
using Brireria.Base.Log;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Device;
using Brireria.Bll.Model.Device;
using Brireria.Core.Device.Control.NetWork;
using Brireria.Core.Device.Control.NetWork.model;
using brireria.Core.Device.Control.NetWork;
using brireria.Core.Device.Model.Protocol;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.MonitorControl.ViewModel.Home;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace Brireria.UI.MonitorControl.ViewModel.ControlChildVM
{
    /// <summary>
    /// 网络配置ViewModel
    /// </summary>
    public partial class NetworkControlVM : AbsSettingControlViewModel
    {
        #region 公共方法

        /// <summary>
        /// 设置以太网信息
        /// </summary>
        /// <param name="obj"></param>
        public void OnDHCPSet(object obj)
        {
            // 判断mValue不为0的情况
            if (DHCPSelect.Mvalue != 0)
            {
                // 判断IP格式是否合理
                if (!ValidHelper.IsValidIPParam(Ip))
                {
                    NLogHelper.LogDebug("IP参数不合法", "OnDHCPSet");
                    BatchOperationResultManager.Instance.ShowPopup(
                        BatchOperationResultBox.OperationStatus.Failed,
                        string.Format(ResourceDictionaryManager.GetResource("ParameterError"), ResourceDictionaryManager.GetResource("ScreenCtl_NetConfig_IP")));
                    return;
                }
                // 判断子网掩码格式是否合理
                if (!ValidHelper.IsValidIPParam(SubnetMask))
                {
                    NLogHelper.LogDebug("子网掩码参数不合法", "OnDHCPSet");
                    BatchOperationResultManager.Instance.ShowPopup(
                        BatchOperationResultBox.OperationStatus.Failed,
                        string.Format(ResourceDictionaryManager.GetResource("ParameterError"), ResourceDictionaryManager.GetResource("ScreenCtl_NetConfig_Mask")));
                    return;
                }
                // 判断网关格式是否合理
                if (!ValidHelper.IsValidIPParam(Gateway))
                {
                    NLogHelper.LogDebug("网关参数不合法", "OnDHCPSet");
                    BatchOperationResultManager.Instance.ShowPopup(
                        BatchOperationResultBox.OperationStatus.Failed,
                        string.Format(ResourceDictionaryManager.GetResource("ParameterError"), ResourceDictionaryManager.GetResource("ScreenCtl_NetConfig_Gateway")));
                    return;
                }
            }

            // Both DNS strings pass through the helper but are never checked by IsValidIPParam.
            // They are sent as a two-element array in primary, secondary order.
            string dns = StringHelper.FixIPAddressEmptySegments(Dns);
            string dnsT = StringHelper.FixIPAddressEmptySegments(DnsT);

            List<EthernetConfiguration> lists = new List<EthernetConfiguration>()
            {
                new EthernetConfiguration()
                {
                    // GetDHCPList maps Mvalue 0 to dynamic and 1 to static, so DHCP is on only for
                    // the first entry. This is also why the field checks above run for any nonzero
                    // Mvalue.
                    DHCPEnabled = DHCPSelect.Mvalue == 0,
                    SubnetMask = SubnetMask,
                    IpAddress = Ip,
                    DefaultGateway = Gateway,
                    Dns = new string[]{dns, dnsT},

                }
            };
            // The request wraps a list, but it always holds exactly this one entry.
            // SetEthernetInfo later reads it back with First().
            EthernetListData ethernetCfg = new EthernetListData(lists);
            if (DeviceModel != null)
            {
                // When this check is true, the change is held behind a warning dialog. Confirming
                // sends the configuration, and cancelling only logs.
                if (IsSpecificConnection((int)ConnectionCategory.WiredSettings))
                {
                    //提示对话框
                    ShowDialogWindow(
                        DialogType.Warning,
                        ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarning"),
                        ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarningmsg"),
                        () =>
                        {
                            SetEthernetInfo(ethernetCfg);
                            return;
                        },
                        () =>
                        {
                            NLogHelper.LogDebug("用户取消有线", "OnDHCPSet");
                            return;
                        }
                    );
                    // This return stops the direct send below from also running while the dialog
                    // is pending.
                    return;
                }
                SetEthernetInfo(ethernetCfg);
            }
            else
            {
                NLogHelper.LogDebug("未选中设备，无法设置网络参数", "OnDHCPSet");
            }
        }

        /// <summary>
        /// The result callback may run off the UI thread. Every property change is therefore posted
        /// through the dispatcher. The button is disabled and spinning until the reply arrives.
        /// </summary>
        private void SetEthernetInfo(EthernetListData ethernetCfg)
        {
            IsOnLineBtnRotating = true;
            IsOnLineBtnEnabled = false;
            NetWorkService.Instance.SetEthernetInfo(ethernetCfg, (result) =>
            {
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    IsOnLineBtnRotating = false;
                    if (result != null && result.IsSuccess)
                    {
                        NLogHelper.LogDebug("设置有线成功", "SetEthernetInfo");
                        BatchOperationResultManager.Instance.ShowPopup(
                            BatchOperationResultBox.OperationStatus.Success,
                            ResourceDictionaryManager.GetResource("Control_NetWire") + ResourceDictionaryManager.GetResource("Debug_SetSuccessTip"));
                        // On success the button stays disabled. The configuration that was sent
                        // becomes EthernetConfigBack.
                        EthernetConfigBack = ethernetCfg.EthernetList.First();
                    }
                    else
                    {
                        // Only a failure re-enables the button, so the user can retry without
                        // editing a field.
                        IsOnLineBtnEnabled = true;
                        NLogHelper.LogDebug("设置有线失败", "SetEthernetInfo");
                        // A null result has a null Code, so it falls through to the general error
                        // message. Only code -1004 gets the timeout text.
                        if (result?.Code == -1004)
                        {
                            BatchOperationResultManager.Instance.ShowPopup(
                            BatchOperationResultBox.OperationStatus.Failed,
                            ResourceDictionaryManager.GetResource("Control_NetWire") + ResourceDictionaryManager.GetResource("ScreenCtl_SetErrorTimeout"));
                        }
                        else
                        {
                            BatchOperationResultManager.Instance.ShowPopup(
                            BatchOperationResultBox.OperationStatus.Failed,
                            ResourceDictionaryManager.GetResource("Control_NetWire") + ResourceDictionaryManager.GetResource("ScreenCtl_SetReturnErrorCode"));
                        }
                    }
                });
            });
        }

        /// <summary>
        /// The getter builds a new command on every read, and the command can always execute.
        /// </summary>
        public ICommand IPChangedCommand => new DelegateCommand<object>(OnIPChanged, (arg) => true);

        /// <summary>
        /// IP地址输入框内容变化
        /// </summary>
        /// <param name="obj"></param>
        private void OnIPChanged(object obj)
        {
            // Any IP edit re-enables the send button. The new text is only logged.
            IsOnLineBtnEnabled = true;
            string newIpAddress = obj.ToString();
            NLogHelper.LogDebug($"新的IP地址是: {newIpAddress}", "OnIPChanged");
        }

        public ICommand MouseEnterCommand => new DelegateCommand<ScrollViewer>(OnMouseEnter, (arg) => true);
        public ICommand MouseLeaveCommand => new DelegateCommand<ScrollViewer>(OnMouseLeave, (arg) => true);

        private void OnMouseEnter(ScrollViewer scrollViewer)
        {
        }

        private void OnMouseLeave(ScrollViewer scrollViewer)
        {
        }
        /// <summary>
        /// A new list is built on each call. The Mvalue entries 0 (dynamic) and 1 (static) are the
        /// values that OnDHCPSet tests.
        /// </summary>
        public ObservableCollection<MemberValue> GetDHCPList()
        {
            return new ObservableCollection<MemberValue>
            {
                new MemberValue{ Member = ResourceDictionaryManager.GetResource("ScreenCtl_NetConfig_DHCPdynamicsIP"), Mvalue =0},
                new MemberValue{ Member = ResourceDictionaryManager.GetResource("ScreenCtl_NetConfig_DHCPstaticIP"), Mvalue =1},
            };
        }

        /// <summary>
        /// 密码是否可见
        /// </summary>
        public bool PWDVisable
        {
            get { return _pwdVisable; }
            set
            {
                SetProperty(ref _pwdVisable, value);
            }
        }

        /// <summary>
        /// 无线热点名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                // The limit counts UTF-8 bytes of the trimmed text, not characters. For example,
                // 10 Chinese characters are 30 bytes and are accepted, while 11 are 33 bytes and
                // are ignored. An accepted value is stored untrimmed, and a rejected one leaves
                // the old name and raises no notification.
                if (Encoding.UTF8.GetBytes(value.Trim()).Length > 32)
                    return;
                SetProperty(ref _name, value);
            }
        }
        /// <summary>
        /// 无线热点名称备份
        /// </summary>
        public string NameBack
        {
            get { return _nameBack; }
            set
            {
                SetProperty(ref _nameBack, value);
            }
        }

        /// <summary>
        /// 无线热点密码
        /// </summary>
        public string PassWord
        {
            get { return _passWord; }
            set
            {
                // 如果密码中出现非法字符则不能继续输入
                if (RegexHelper.IsTryMatch(value, @"[^\u0020-\u007E]", RegexOptions.None))
                {
                    return;
                }

                SetProperty(ref _passWord, value);
            }
        }
        /// <summary>
        /// 无线热点密码备份
        /// </summary>
        public string PassWordBack
        {
            get { return _passWordBack; }
            set
            {
                SetProperty(ref _passWordBack, value);
            }
        }

        /// <summary>
        /// 是否开启WIFI
        /// </summary>
        public bool IsAPOpen
        {
            get { return _isAPOpen; }
            set
            {
                SetProperty(ref _isAPOpen, value);
            }
        }
        /// <summary>
        /// 是否开启WIFI(缓存,设置失败时恢复原来的数值)
        /// </summary>
        public bool IsAPOpenBack
        {
            get { return _isAPOpenBack; }
            set
            {
                SetProperty(ref _isAPOpenBack, value);
            }
        }
        /// <summary>
        /// AP隔离是否开启
        /// </summary>
        public bool IsApWallOpen
        {
            get { return _isApWallOpen; }
            set
            {
                SetProperty(ref _isApWallOpen, value);
            }
        }
        /// <summary>
        /// AP隔离是否开启(缓存,设置失败时恢复原来的数值)
        /// </summary>
        public bool IsApWallOpenBack
        {
            get { return _isApWallOpenBack; }
            set
            {
                SetProperty(ref _isApWallOpenBack, value);
            }
        }

        /// <summary>
        /// 信道
        /// </summary>
        public ObservableCollection<MemberValue> ChannelList
        {
            get { return _channelList; }
            set
            {
                // The selection resets only when the list instance actually changes. First() needs
                // at least one item, and every list built in onLoadAPInfo starts with the
                // automatic entry, so that entry becomes both Channel and ChannelBack.
                if (SetProperty(ref _channelList, value))
                {
                    Channel = ChannelBack = _channelList.First();
                }
            }
        }


        /// <summary>
        /// 当前显示的信道
        /// </summary>
        public MemberValue Channel
        {
            get { return _channel; }
            set
            {
                // A null value or an unchanged Mvalue leaves _channelMValueRecord as it was.
                if (value != null && value.Mvalue != _channelMValueRecord)
                {
                    _channelMValueRecord = value.Mvalue;
                }
                SetProperty(ref _channel, value);
            }
        }
        /// <summary>
        /// 信道(缓存,设置失败时恢复原来的数值)
        /// </summary>
        public MemberValue ChannelBack
        {
            get { return _channelBack; }
            set { SetProperty(ref _channelBack, value); }
        }
        /// <summary>
        /// 信道是否显示
        /// </summary>
        public bool IsChannelDisplay
        {
            get { return _isChannelDisplay; }
            set
            {
                SetProperty(ref _isChannelDisplay, value);
            }
        }
        /// <summary>
        /// 是否支持ap功率显示
        /// </summary>
        public bool IsApPowerDisplay
        {
            get { return _IsApPowerDisplay; }
            set
            {
                SetProperty(ref _IsApPowerDisplay, value);
            }
        }
        /// <summary>
        /// AP功率设置
        /// </summary>
        public ObservableCollection<MemberValue> ApPowerModeList
        {
            get { return _apPowerModeList; }
            set
            {
                SetProperty(ref _apPowerModeList, value);
            }
        }
        /// <summary>
        /// AP功率设置
        /// </summary>
        public MemberValue ApPowerMode
        {
            get { return _apPowerMode; }
            set
            {
                SetProperty(ref _apPowerMode, value);
            }
        }
        /// <summary>
        /// AP功率设置（备份）
        /// </summary>
        public MemberValue ApPowerModeBack
        {
            get { return _apPowerModeBack; }
            set
            {
                SetProperty(ref _apPowerModeBack, value);
            }
        }

        /// <summary>
        /// 同步按钮是否可用
        /// </summary>
        public bool IsAPBtnEnabled
        {
            get { return _isAPBtnEnabled; }
            set
            {
                SetProperty(ref _isAPBtnEnabled, value);
            }
        }

        /// <summary>
        /// 按钮是否正在加载中
        /// </summary>
        public bool IsAPBtnRotating
        {
            get { return _isAPBtnRotating; }
            set
            {
                SetProperty(ref _isAPBtnRotating, value);
            }
        }

        /// <summary>
        /// 无线信息是否正在加载中
        /// </summary>
        public bool IsAPLoading
        {
            get { return _isAPLoading; }
            set
            {
                SetProperty(ref _isAPLoading, value);
            }
        }

        /// <summary>
        /// 无线信息加载是否出错
        /// </summary>
        public bool IsAPError
        {
            get { return _isAPError; }
            set
            {
                SetProperty(ref _isAPError, value);
            }
        }
        /// <summary>
        /// 无线信息加载出错提示
        /// </summary>
        public string APErrorMsg
        {
            get { return _APErrorMsg; }
            set
            {
                SetProperty(ref _APErrorMsg, value);
            }
        }


        /// <summary>
        /// The password is hidden again on each load. No request is made when no device is
        /// selected.
        /// </summary>
        public void onLoadAPInfo()
        {
            //隐藏密码
            PWDVisable = false;

            if (DeviceModel != null)
            {
                //显示加载中
                IsAPLoading = true;
                //重置计数器
                _loadingCount = 0;

                //支持设置功能，可直接设置信道
                if ((DeviceModel as TreeDeviceItemModel).DeviceModel.SFConfig != null)
                {
                    // The channel list is fetched only when the device configuration reports
                    // support for it. This request is not counted in _loadingCount, so the loading
                    // indicator can clear before it returns.
                    if ((DeviceModel as TreeDeviceItemModel).DeviceModel.SFConfig.ConfigInfo.Network.IsSupportChannelList)
                    {
                        NetWorkService.Instance.GetChannelList((result) =>
                        {
                            if (result != null && result.IsSuccess)
                            {
                                NLogHelper.LogDebug("获取信道列表成功", "onLoadAPInfo");
                                //解析返回结果
                                ObservableCollection<MemberValue> values = new ObservableCollection<MemberValue>();
                                // The first entry is the automatic channel: it shows the auto
                                // label and carries the channel number the device reports for
                                // auto.
                                values.Add(new MemberValue()
                                {
                                    Member = ResourceDictionaryManager.GetResource("ScreenCtl_APauto"),
                                    Svalue = result.Data.AutoChannel.ToString(),
                                    Mvalue = result.Data.AutoChannel,
                                });
                                foreach (var item in result.Data.Result)
                                {
                                    // The auto channel number is skipped so it appears only once.
                                    // For example, if AutoChannel is 6 and the device returns 1, 6
                                    // and 11, the list becomes auto(6), 1, 11.
                                    if (item.ApChannel != result.Data.AutoChannel)
                                    {
                                        values.Add(new MemberValue()
                                        {
                                            Member = item.ApChannel.ToString(),
                                            Svalue = item.ApChannel.ToString(),
                                            Mvalue = item.ApChannel,
                                        });
                                    }
                                }
                                // 如果有老的选中项，需要找到选择框中对应的项并设置
                                // 拷贝备份，刷完信道再重置
                                if (Channel != null)
                                {
                                    // The old selection must be looked up before ChannelList is
                                    // assigned, because the ChannelList setter replaces Channel
                                    // with the first item.
                                    MemberValue oldSelect = values.FirstOrDefault(x => x.Mvalue == Channel?.Mvalue);
                                    if (oldSelect != null)
                                    {
                                        // Assigning the list first resets the selection to auto.
                                        // The matching item from the new list is then written back
                                        // to both ChannelBack and Channel, so the selection points
                                        // at an object inside the new list.
                                        ChannelList = values;
                                        MemberValue nInfo = ChannelList?.FirstOrDefault(x => x.Mvalue == oldSelect.Mvalue);
                                        ChannelBack = nInfo;
                                        Channel = nInfo;
                                    }
                                    else
                                    {
                                        // When the old channel is not in the new list, the
                                        // setter's reset to the automatic entry stands.
                                        ChannelList = values;
                                    }
                                }
                                else
                                {
                                    ChannelList = values;
                                }
                            }
                            else
                            {
                                NLogHelper.LogDebug("获取信道列表失败", "onLoadAPInfo");
                            }
                        });
                    }
                }

                // This is true only when every part of the chain is present and ApPower is true. A
                // missing SFConfig or device gives false.
                IsApPowerDisplay = NetWorkService.Instance.DeviceModel?.SFConfig?.ConfigInfo.Network.ApPower == true ? true : false;
                // Each counter increment happens before its request, so the count already includes
                // the request when its callback decrements. After these four calls the counter is
                // 4, and the fourth reply to arrive clears the loading state.
                IncrementLoadingCount();
                NetWorkService.Instance.GetWifiApAccount((info) =>
                {
                    OnGetApInfoResult(info);
                });

                IncrementLoadingCount();
                NetWorkService.Instance.GetApStatu((info) =>
                {
                    OnGetApStatuResult(info);
                });

                IncrementLoadingCount();
                NetWorkService.Instance.GetApWallStatu((info) => { OnGetApWallStatuResult(info); });

                IncrementLoadingCount();
                NetWorkService.Instance.GetApPowerInfo((info) => { OnGetApPowerInfoResult(info); });

                // The AP button starts disabled after a reload, and DecrementLoadingCount disables
                // it again when loading ends.
                IsAPBtnEnabled = false;
            }
        }

        /// <summary>
        /// 增加加载计数器
        /// </summary>
        private void IncrementLoadingCount()
        {
            _loadingCount++;
        }

        /// <summary>
        /// 减少加载计数器，如果归零，隐藏加载中
        /// </summary>
        private void DecrementLoadingCount()
        {
            _loadingCount--;
            // The test uses <= 0 rather than == 0, so extra decrements still clear the indicator
            // instead of leaving it on.
            if (_loadingCount <= 0)
            {
                IsAPLoading = false;
                IsAPBtnEnabled = false;
            }
        }

        private void OnGetApPowerInfoResult(ResultData<ApPowerInfo> info)
        {
            // Unlike the other handlers, this one checks for data rather than IsSuccess. A
            // reported value with no matching Mvalue in ApPowerModeList sets both properties to
            // null.
            if (info != null && info.Data != null)
            {
                ApPowerModeBack = ApPowerMode = ApPowerModeList.FirstOrDefault(x => x.Mvalue == info.Data.value);
                NLogHelper.LogDebug("获取AP功率信息成功", "OnGetApPowerInfoResult");
            }
            else
            {
                // 失败则以低来对应
                ApPowerModeBack = ApPowerMode = ApPowerModeList.FirstOrDefault(x => x.Mvalue == 0);
                NLogHelper.LogDebug("获取AP功率信息失败", "OnGetApPowerInfoResult");
            }
            DecrementLoadingCount();
        }

        private void OnGetApWallStatuResult(ResultData<ApWallStatu> obj)
        {
            if (obj != null && obj.IsSuccess)
            {
                // Both the live value and the backup take the device state, so the backup matches
                // what the device reported.
                IsApWallOpenBack = IsApWallOpen = obj.Data.state;
                NLogHelper.LogDebug("获取AP隔离状态成功", "OnGetApWallStatuResult");
            }
            else
            {
                // 失败则关闭
                IsApWallOpenBack = IsApWallOpen = false;
                NLogHelper.LogDebug("获取AP隔离状态失败", "OnGetApWallStatuResult");
            }
            DecrementLoadingCount();
        }

        private void OnGetApStatuResult(ResultData<APStatu> info)
        {
            if (info != null && info.IsSuccess)
            {
                // The Back copy is filled in the same statement, so it holds the last value read
                // from the device.
                IsAPOpenBack = IsAPOpen = info.Data.enable;
                NLogHelper.LogDebug("获取AP状态成功:" + IsAPOpen, "OnGetApStatuResult");
            }
            else
            {
                // On failure the AP is shown as off in both the live value and the backup.
                IsAPOpenBack = IsAPOpen = false;
                NLogHelper.LogDebug("获取AP状态失败", "OnGetApStatuResult");
            }
            DecrementLoadingCount();
        }

        private void OnGetApInfoResult(ResultData<WifiApDescription> info)
        {
            if (info != null && info.IsSuccess)
            {
                // _isSettingPassword is true only while these assignments run.
                _isSettingPassword = true;
                _apInfo = info.Data;
                // A chained assignment passes on the right-hand value, not the getter's result. So
                // NameBack and PassWordBack always receive the device values, even when the Name
                // or PassWord setter rejects them, for example a name over 32 bytes.
                NameBack = Name = _apInfo.AliasName;
                PassWordBack = PassWord = _apInfo.Password;
                // The match uses whatever ChannelList holds when this reply arrives. If
                // ChannelList is null or has no matching Mvalue, both Channel and ChannelBack
                // become null.
                Channel = ChannelBack = ChannelList?.FirstOrDefault(x => x.Mvalue == info.Data.ChannelId);
                _suffix = _apInfo.Suffix;
                NLogHelper.LogDebug("获取AP信息成功", "OnGetApInfoResult");
                _isSettingPassword = false;
            }
            else
            {
                // On failure only IsAPOpen is cleared. Name, password, channel and IsAPOpenBack
                // keep their earlier values.
                IsAPOpen = false;
                NLogHelper.LogDebug("获取AP信息解析失败", "OnGetApInfoResult");
            }
            DecrementLoadingCount();
        }

        /// <summary>
        /// AP操作方法
        /// </summary>
        public ICommand APStatuOper => new DelegateCommand<object>(OnAPStatuOper, (arg) => true);
        /// <summary>
        /// This is an async void command handler. The two settings calls are awaited one after the
        /// other, so the AP status call starts only after the Wi-Fi call completes.
        /// </summary>
        private async void OnAPStatuOper(object obj)
        {
            if (DeviceModel != null)
            {
                if (IsSpecificConnection((int)ConnectionCategory.WifiSettings))
                {
                    //提示对话框
                    ShowDialogWindow(
                        DialogType.Warning,
                        ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarning"),
                        ResourceDictionaryManager.GetResource("ScreenCtl_WIFIChangeWarningmsg"),
                        async () =>
                        {
                            NLogHelper.LogDebug("用户确认更改Wi-Fi", "OnAPStatuOper");
                            await SetWifiApStatusAsync(true);
                            await SetApStatusAsync();
                            return;
                        },
                        () =>
                        {
                            NLogHelper.LogDebug("用户取消更改Wi-Fi", "OnAPStatuOper");
                            //取消则恢复开关按钮的状态
                            IsAPOpen = !IsAPOpen;
                            return;
                        }
                    );
                }
                else // 不是则直接保存
                {
                    // Without the special connection, the same two calls run in the same order
                    // with no dialog.
                    await SetWifiApStatusAsync(true);
                    await SetApStatusAsync();
                }
            }
            else
            {
                NLogHelper.LogDebug("未选中设备，无法设置AP开关", "OnAPStatuOper");
            }
        }
        #endregion
    }
}
