/*
 * A window that collects either a single address or a start and end address in the same /24, then
 * lists found devices for the user to check. The two address boxes re-validate on every change and
 * keep the end box on the start box's first three octets. The results push flags back to the view
 * model and turn the search button on or off. Device checkboxes drive a tri-state select-all box
 * and the confirm button.
 */
using Brireria.Base.Utils.Helper;
using Brireria.UI.Common.ViewModel;
using Brireria.UI.Device.ViewModel;
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brireria.UI.Device.View
{
    /// <summary>
    /// SearchDeviceByIp.xaml 的互動邏輯
    /// </summary>
    public partial class SearchDeviceByIp : MaskWindow
    {
        /// <summary>
        /// Taken from DataContext once in the constructor, so it must already be set by the markup
        /// at that point.
        /// </summary>
        private SearchDeviceByIpViewModel _viewModel;
        /// <summary>
        /// Follows the select-all box: true only when every listed device is selected.
        /// </summary>
        private bool _allCheck = false;
        public SearchDeviceByIp()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            Width = Application.Current.MainWindow.ActualWidth;
            Height = Application.Current.MainWindow.ActualHeight;
            _viewModel = DataContext as SearchDeviceByIpViewModel;
            // Stays off until CheckBox_Click finds at least one device selected.
            btnConform.IsEnabled = false; //预设是否启用确定按钮
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Common_CloseAction();
        }

        private void IP_Checked(object sender, RoutedEventArgs e)
        {
            if (IP.IsChecked.HasValue)
            {
                if (IP.IsChecked.Value)
                {
                    specifyIP?.Focus();
                }
            }
        }
        private void IPScope_Checked(object sender, RoutedEventArgs e)
        {
            if (specifyIP != null && endIP != null)
            {
                if (specifyIP.IP != null && !string.IsNullOrEmpty(specifyIP.IP))
                {
                    endIP.IP = specifyIP.IP.Substring(0, specifyIP.IP.LastIndexOf(".") + 1);
                }
            }
            if (IPScope.IsChecked.GetValueOrDefault())
            {
                specifyIP?.Focus(); // 将焦点移动到文本框
            }
        }
        private void Common_Cancel_click(object sender, RoutedEventArgs e)
        {
            Common_CloseAction();
        }
        /// <summary>
        /// Runs the view model's CloseAction before closing; closing by a click on the backdrop
        /// grid skips it.
        /// </summary>
        private void Common_CloseAction()
        {
            (this.DataContext as SearchDeviceByIpViewModel)?.CloseAction?.Invoke();
            this.Close();
        }
        /// <summary>
        /// sip输入验证
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void specifyIP_IPValidated(object sender, string e)
        {
            // Single-address mode: the search button follows whether the start box parses as an
            // address.
            if (IP.IsChecked.GetValueOrDefault())
            {
                if (IsValidIPAddress(specifyIP.IP))
                {
                    searchConfirm.IsEnabled = true;
                }
                else
                {
                    searchConfirm.IsEnabled = false;
                }
            }
            if (IPScope.IsChecked.GetValueOrDefault())
            {
                if (specifyIP != null && endIP != null && !string.IsNullOrEmpty(specifyIP.IP))
                {
                    if (!string.IsNullOrEmpty(endIP.IP)) {
                        endIP.IP = specifyIP.IP.Substring(0, specifyIP.IP.LastIndexOf(".") + 1) + endIP.IP?.Substring(endIP.IP.LastIndexOf(".") + 1);
                    }
                    else
                    {
                        endIP.IP = specifyIP.IP.Substring(0, specifyIP.IP.LastIndexOf(".") + 1);
                    }
                    _viewModel.IsValidScopeIP = HaveSameFirstThreeOctets(specifyIP.IP, endIP.IP).Item1;
                    _viewModel.IsValidScopeRangeIP = HaveSameFirstThreeOctets(specifyIP.IP, endIP.IP).Item2;
                    // Search is allowed only for an increasing range, i.e. the end's last octet is
                    // greater than the start's.
                    if (_viewModel.IsValidScopeRangeIP)
                    {
                        searchConfirm.IsEnabled = true;
                    }
                    else
                    {
                        searchConfirm.IsEnabled = false;
                    }
                    return;
                }
                else
                {
                    searchConfirm.IsEnabled = false;
                    return;
                }
            }
        }
        /// <summary>
        /// eip输入验证
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void endIP_IPValidated(object sender, string e)
        {
            // Same rewrite and flag update as the start handler, so editing either box keeps the
            // pair consistent.
            if (IPScope.IsChecked.GetValueOrDefault())
            {
                // Unlike the start handler, this also checks that the end box is not empty,
                // besides the start box.
                if (specifyIP != null && endIP != null && !string.IsNullOrEmpty(specifyIP.IP) && !string.IsNullOrEmpty(endIP.IP))
                {
                    if (!string.IsNullOrEmpty(endIP.IP))
                    {
                        endIP.IP = specifyIP.IP.Substring(0, specifyIP.IP.LastIndexOf(".") + 1) + endIP.IP.Substring(endIP.IP.LastIndexOf(".") + 1);
                    }
                    else
                    {
                        endIP.IP = specifyIP.IP.Substring(0, specifyIP.IP.LastIndexOf(".") + 1);
                    }
                    _viewModel.IsValidScopeIP = HaveSameFirstThreeOctets(specifyIP.IP, endIP.IP).Item1;
                    _viewModel.IsValidScopeRangeIP = HaveSameFirstThreeOctets(specifyIP.IP, endIP.IP).Item2;
                    if (_viewModel.IsValidScopeRangeIP)
                    {
                        searchConfirm.IsEnabled = true;
                    }
                    else
                    {
                        searchConfirm.IsEnabled = false;
                    }
                    return;
                }
                else
                {
                    searchConfirm.IsEnabled = false;
                    return;
                }
            }
        }
        /// <summary>
        ///IP格式验证
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        public static bool IsValidIPAddress(string ipAddress)
        {
            return IPAddress.TryParse(ipAddress, out IPAddress parsedIP);
        }
        /// <summary>
        /// 最後一码是否比较大，必须大
        /// </summary>
        /// <param name="ip1"></param>
        /// <param name="ip2"></param>
        /// <returns></returns>
        public static (bool, bool) HaveSameFirstThreeOctets(string ip1, string ip2)
        {
            if (!IsValidIPAddress(ip1) || !IsValidIPAddress(ip2))
            {
                return (false, false);
            }
            IPAddress address1 = IPAddress.Parse(ip1);
            IPAddress address2 = IPAddress.Parse(ip2);
            byte[] bytes1 = address1.GetAddressBytes();
            byte[] bytes2 = address2.GetAddressBytes();
            var haveSameFirstThreeOctets = bytes1[0] == bytes2[0] && bytes1[1] == bytes2[1] && bytes1[2] == bytes2[2];
            bool haveSameFourthOctets = false;
            if (haveSameFirstThreeOctets && bytes1[3] < bytes2[3])
            {
                haveSameFourthOctets = true;
            }
            return (true, haveSameFourthOctets);
        }
        /// <summary>
        /// Counts selection across the device list to set the confirm button and the select-all
        /// box. All selected gives checked, none gives unchecked, and a mix gives the indeterminate
        /// (null) state. An empty list leaves allSelect true and isSelected false, so select-all
        /// shows checked while confirm stays disabled.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            bool isSelected = false;
            bool allSelect = true;
            foreach (var item in _viewModel?.Devicelist)
            {
                if (item.IsSelected)
                {
                    isSelected = true;
                }
                else
                {
                    allSelect = false;
                }
            }
            if (isSelected)
            {
                btnConform.IsEnabled = true;
            }
            else
            {
                btnConform.IsEnabled = false;
            }
            if (allSelect)
            {
                selectAll.IsChecked = true;
                _allCheck = true;
            }
            else if (!isSelected)
            {
                selectAll.IsChecked = false;
                _allCheck = false;
            }
            else
            {
                selectAll.IsChecked = null;
                _allCheck = false;
            }
        }
        /// <summary>
        /// Starts the window in single-address mode on the view model.
        /// </summary>
        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel.IsIPType = true;
        }
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
