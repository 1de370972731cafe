/*
 * Holds the values of a Wi-Fi IP settings dialog: network name and security, DHCP versus a static
 * address, and the address, mask, gateway and two DNS values bound to the view. OnApply checks the
 * static address and mask with IsValidNetParam when DHCP is off, then builds a WifiIPConfigInfo
 * from the properties. The DHCP checkbox sets the window height through OnDHCPOpra and whether the
 * address fields can be edited through UpdateUIEnabled. Sn, Ssid and Security are plain fields,
 * and OnApply does nothing until Sn is set.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using brireria.Core.Device.Control.NetWork;
using brireria.Core.Device.Model.Protocol;
using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode
{
    public class WifiIPConfigViewModel:ViewModelBase
    {
        #region 参数定义
        private bool _isParamEnabled;
        private string _sn;

        private string _ip;
        private string _subnetMask;
        private string _gateway;
        private string _dns;


        private Action<bool, bool> _onGetResult;

       

        private string _wifiAccount;
        
        private string _wifiPassword;
        
        private string _dnsT;
        private bool _isSupportMultiDns;
        #endregion

        #region 构造函数
        public WifiIPConfigViewModel() 
        {
           
        }

        /// <summary>
        /// Has no value until assigned from outside. OnLoaded calls GetWifiIPConfigInfo only for a
        /// non-null parameter.
        /// </summary>
        public ICommand Loaded { get; set; }

        public void OnLoaded(object obj)
        {
            if (obj != null)
            {
                GetWifiIPConfigInfo();
            }
        }
        #endregion

        #region 属性
        public bool ShowPassword
        {
            get { return _showPassword; }
            set { SetProperty(ref _showPassword, value); }
        }
        public string WiFiAccount
        {
            get { return _wifiAccount; }
            set { SetProperty(ref _wifiAccount, value); }
        }
        public string WiFiPassword
        {
            get { return _wifiPassword; }
            set { SetProperty(ref _wifiPassword, value); }
        }
        public bool IsDHCPChecked
        {
            get { return _enableDHCP; }
            set { SetProperty(ref _enableDHCP, value); }
        }
        public bool IsParamEnabled
        {
            get { return _isParamEnabled; }
            set { SetProperty(ref _isParamEnabled, value); }
        }
        public string Ip
        {
            get { return _ip; }
            set { SetProperty(ref _ip, value); }
        }
        public string SubnetMask
        {
            get { return _subnetMask; }
            set { SetProperty(ref _subnetMask, value); }
        }
        public string Gateway
        {
            get { return _gateway; }
            set { SetProperty(ref _gateway, value); }
        }
        public string Dns
        {
            get { return _dns; }
            set { SetProperty(ref _dns, value); }
        }

       
        public string DnsT
        {
            get { return _dnsT; }
            set { SetProperty(ref _dnsT, value); }
        }

        public bool IsSupportMultiDns { get => _isSupportMultiDns; set => SetProperty(ref _isSupportMultiDns, value); }

        /// <summary>
        /// These five setters bypass SetProperty, so bound views are not notified when Sn, Ssid,
        /// HiddenSSID, Password or Security change.
        /// </summary>
        public string Sn { get => _sn; set => _sn = value; }
        public string Ssid { get => ssid; set => ssid = value; }
        public string HiddenSSID { get => hiddenSSID; set => hiddenSSID = value; }
        public string Password { get => password; set => password = value; }
        public string Security { get => security; set => security = value; }
        #endregion

        #region 函数
        public void GetWifiIPConfigInfo()
        {
        }

        /// <summary>
        /// Clears all five address fields to empty strings and disables their editing, whatever the
        /// DHCP flag is.
        /// </summary>
        public void SetDefaultParameter()
        {
            this.Ip = "";
            this.SubnetMask = "";
            this.Gateway = "";
            this.Dns = "";
            this.DnsT = "";
            this.IsParamEnabled = false;
        }
        #endregion

        #region 命令函数
        public ICommand DHCPOpra => new DelegateCommand<object>(OnDHCPOpra, (arg) =>
        {
            return true;
        });

        /// <summary>
        /// Does the same as the connect dialog: it shrinks the Window parameter by 200 while DHCP
        /// is checked and grows it by 200 otherwise.
        /// </summary>
        public void OnDHCPOpra(object obj)
        {

            win = (Window)obj;
            if (IsDHCPChecked)
            {
                win.Height -= 200;
            }
            else
            {
                win.Height += 200;
            }
        }

        public ICommand Apply => new DelegateCommand<object>(OnApply, (arg) => { return true; });

        public void OnApply(object obj)
        {
            // Without a serial number, nothing is checked or built. The address and mask are
            // checked only when DHCP is off, and gateway and DNS are not checked here.
            if (string.IsNullOrEmpty(_sn))
                return;
            if (!IsDHCPChecked && !IsValidNetParam(_ip))
            {
                ResourceDictionaryManager.GetResource("ScreenCtl_NetConfig_IllegalIP");
                return;
            }
            if (!IsDHCPChecked && !IsValidNetParam(_subnetMask))
            {
                ResourceDictionaryManager.GetResource("ScreenCtl_NetConfig_IllegalMask");
                return;
            }

            WifiIPConfigInfo config = new WifiIPConfigInfo();
            config.ssid = Ssid;
            config.security = Security;
            // The value passed is the inverse of the DHCP checkbox state.
            config.isStaticIp = !IsDHCPChecked;
            config.ip = Ip;
            config.mask = SubnetMask;
            config.gateWay = Gateway;
            // The dns array always has two slots, Dns then DnsT, even when either value is empty
            // or null.
            config.dns = new string[] { Dns, DnsT };
        }

        private void OnGetWifiIPConfigInfoSuccess(ResultData<WifiIPConfigInfo> obj)
        {
            if (obj != null && obj.IsSuccess)
            {
                DnsT = Dns = Gateway = SubnetMask = Ip = "0.0.0.0";
            }
            UpdateUIEnabled();
        }

        private void OnGetWifiIPConfigError(ResultData<object> obj)
        {
            _onGetResult.Invoke(false, false);//取消掉
            SetDefaultParameter();
        }

        private void OnSetWifiIPConfigInfoSuccess(ResultData<object> obj)
        {
        }

        private void OnSetWifiIPConfigError(ResultData<object> obj)
        {
        }

        /// <summary>
        /// 检测是否是有效的ip地址
        /// </summary>
        /// <param name="ipAddr"></param>
        /// <returns></returns>
        private bool IsValidIpAddress(string ipAddr)
        {
            IPAddress ip;
            return IPAddress.TryParse(ipAddr, out ip);
        }

        private void UpdateUIEnabled()
        {
            if (IsDHCPChecked)//如果是DHCP
            {
                IsParamEnabled = false;//那么参数失效
            }
            else
            {
                IsParamEnabled = true;
            }
        }

        /// <summary>
        /// 验证网关和dns输入的格式
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private bool IsValidGatewayDns(string str)
        {
            // Only the exact empty string passes. Null goes on to IsValidNetParam, which rejects
            // it.
            if (str == string.Empty)//没有输入，Dns那么也可以直接通过
                return true;
            return IsValidNetParam(str);
        }

        private bool IsValidNetParam(string str)
        {
            string[] split = (str ?? string.Empty).Split('.');           
            IPAddress ip;
            if (IPAddress.TryParse(str, out ip))//解析IP
            {
                if (split.Count() != 4 || split[0] == "0")
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        

        #endregion

        #region 变量定义
        /// <summary>
        /// DHCP starts checked, which fits IsParamEnabled starting as false.
        /// </summary>
        bool _enableDHCP = true;
        bool _showPassword = true;
        Window win;
        string ssid = "";
        string hiddenSSID = "";
        string password = "";
        string security = "";
        #endregion
    }
}
