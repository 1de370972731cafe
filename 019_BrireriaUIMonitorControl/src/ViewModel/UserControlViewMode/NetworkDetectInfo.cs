/*
 * Bindable row for one network inspection address, with enable, edit and delete flags and a UUID
 * and Index that tell rows apart. Setting Address revalidates it into ValidError, and IsValidURL
 * checks the format only when IsURLEdit is set. DeepClone copies every field into a new row, and
 * EqualsByAddressAndEnable compares only the address and the enabled state.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Brireria.UI.MonitorControl.Models;

namespace Brireria.UI.MonitorControl.ViewModel.UserControlViewMode;

public class NetworkDetectInfo : Base.Uitls.Models.ViewModelBase
{
    /// <summary>
    /// Starts empty, and validation runs only when SetProperty reports a change, so ValidError
    /// stays false until a different address is assigned.
    /// </summary>
    private string _address = "";

    public string Address
    {
        get => _address;
        set
        {
            if (SetProperty(ref _address, value))
            {
                // Uses IsURLEdit as it stands at this moment; changing IsURLEdit later does not
                // revalidate the current address.
                ValidError = !IsValidURL(value);
            }
        }
    }

    private bool _enable;

    public bool Enable
    {
        get => _enable;
        set => SetProperty(ref _enable, value);
    }

    private int _type;

    public int Type
    {
        get => _type;
        set => SetProperty(ref _type, value);
    }

    private bool _isEdit;

    public bool IsEdit
    {
        get => _isEdit;
        set => SetProperty(ref _isEdit, value);
    }

    private bool _isDelete;
    public bool IsDelete
    {
        get => _isDelete;
        set => SetProperty(ref _isDelete, value);
    }
    private bool _isURLEdit;

    public bool IsURLEdit
    {
        get => _isURLEdit;
        set => SetProperty(ref _isURLEdit, value);
    }

    //特殊值，用于标识不同的巡检行
    private Guid _uuid;

    public Guid UUID
    {
        get => _uuid;
        set => SetProperty(ref _uuid, value);
    }

    private int _index;

    public int Index
    {
        get => _index;
        set => SetProperty(ref _index, value);
    }

    private bool _validError;

    public bool ValidError
    {
        get => _validError;
        set => SetProperty(ref _validError, value);
    }

    /// <summary>
    /// When the row is editable, null or empty fails and any other text must match the IP-or-domain
    /// pattern. Non-editable rows always pass.
    /// </summary>
    public bool IsValidURL(string url)
    {
        // 如果是可编辑属性，首先验证为空
        if (IsURLEdit)
        {
            if (string.IsNullOrEmpty(url))
            {
                Base.Log.NLogHelper.LogDebug("URL为空:" + url);
                return false;
            }
            // 正则表达式匹配域名或IPv4地址
            return UI.Common.Component.Controls.IpAddressControl.IpOrDomain.IsMatch(url);
        }

        Base.Log.NLogHelper.LogDebug("URL不可编辑:" + url);
        return true;
    }

    public NetworkDetectInfo DeepClone()
    {
        // Address is assigned while the clone's IsURLEdit is still false, so validation passes and
        // ValidError is set to false; the explicit ValidError copy afterwards restores the
        // source's value.
        return new NetworkDetectInfo
        {
            Address = this.Address,
            Enable = this.Enable,
            Type = this.Type,
            IsEdit = this.IsEdit,
            IsDelete = this.IsDelete,
            IsURLEdit = this.IsURLEdit,
            UUID = this.UUID,
            Index = this.Index,
            ValidError = this.ValidError
        };
    }

    /// <summary>
    /// 判断地址和启用状态是否相同
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public bool EqualsByAddressAndEnable(NetworkDetectInfo other)
    {
        // A null argument is never equal. Addresses use ordinal string equality, so a difference
        // only in case counts as different.
        if (other is null) return false;
        return this.Address == other.Address &&
               this.Enable == other.Enable;
    }

}
