/*
 * Checks a server address typed into a form and passes it to a callback on save. Setting Address
 * raises change notification, and the view then asks the IDataErrorInfo indexer, which checks the
 * format and looks for duplicates in AddressList. The indexer also sets IsConfirm, so confirmation
 * is allowed only while the address passes both checks.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace Brireria.UI.MonitorControl.ViewModel
{
    /// <summary>
    /// 添加服务器模型
    /// </summary>
    public class AddServerViewModel : ViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// 是否可以确认
        /// </summary>
        private bool _isConfirm;

        /// <summary>
        /// 确认回调
        /// </summary>
        public Action<string> ConfirmCallback { get; set; }
        /// <summary>
        /// 保存指令
        /// </summary>
        public ICommand SaveCommand => new DelegateCommand<object>(OnSaveCommand, obj => true);

        /// <summary>
        /// 触发saveCommand
        /// </summary>
        /// <param name="obj"></param>
        public void OnSaveCommand(object obj)
        {
            // A null command parameter or a missing callback makes save do nothing.
            if (obj != null && ConfirmCallback != null)
            {
                ConfirmCallback(Address);
            }
        }

        /// <summary>
        /// 远程服务器地址
        /// </summary>
        public List<string> AddressList { get; set; } = new List<string>();
        /// <summary>
        /// ip地址
        /// </summary>
        public string Address
        {
            get => _address;
            set
            {
                SetProperty(ref _address, value);
                // Clearing the flag on the first assignment lets the indexer start reporting
                // errors, so an untouched empty field shows none.
                isFristIn = false;
            }
        }


        /// <summary>
        /// 是否有效
        /// </summary>
        public bool IsConfirm { get => _isConfirm; set => SetProperty(ref _isConfirm, value); }

        /// <summary>
        /// 参数报错提示
        /// </summary>
        public string Error { get => string.Empty; }
        /// <summary>
        /// While true, the indexer returns no error and leaves IsConfirm unchanged.
        /// </summary>
        private bool isFristIn = true;
        private string _address = string.Empty;

        /// <summary>
        /// 地址校验提示
        /// </summary>
        /// <param name="columnName">属性索引器</param>
        /// <returns></returns>
        public string this[string columnName]
        {
            get
            {
                if (isFristIn)
                {
                    return string.Empty;
                }

                if (columnName == nameof(Address))
                {
                    if (string.IsNullOrEmpty(Address) || !Regex.IsMatch(Address, @"^(https?:\/\/)?(?:(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)(:\d{1,5})?$|^(https?:\/\/)?(?=.{1,256}$)(?:[a-zA-Z0-9-]+\.)+[a-zA-Z]{2,}(:\d{1,5})?$", RegexOptions.None, TimeSpan.FromSeconds(3)))
                    {
                        IsConfirm = false;
                        return ResourceDictionaryManager.GetResource("Time_AddressErrTip");
                    }
                }

                // 判断IP是否已经存在
                if (AddressList.Contains(Address))
                {
                    IsConfirm = false;
                    return ResourceDictionaryManager.GetResource("Time_AddressErrTip1");
                }

                // The AddressList lookup is exact and case-sensitive, so "Host.com" and "host.com"
                // both pass.
                IsConfirm = true;

                return string.Empty;
            }
        }
    }
}
