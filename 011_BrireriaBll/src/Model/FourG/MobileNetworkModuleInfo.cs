using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using System;

namespace Brireria.Bll.Model.FourG;

/// <summary>
/// 移动网络模块信息
/// </summary>
public class MobileNetworkModuleInfo : ViewModelBase
{
    #region Fields

    /// <summary>
    /// Model string compared exactly, case-sensitive, to decide IsShowSelf.
    /// </summary>
    private const string EC20F = "EC20F";

    /// <summary>
    /// 型号
    /// </summary>
    private string _type;

    /// <summary>
    /// 模块IMEI
    /// </summary>
    private string _mobileImei;

    /// <summary>
    /// 设备密钥
    /// </summary>
    private string _deviceKey;

    /// <summary>
    /// 是否显示设备密钥错误信息
    /// </summary>
    private bool _isShowDeviceKeyErrorInfo;

    #endregion

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="type">型号</param>
    /// <param name="mobileImei">模块IMEI</param>
    /// <param name="aliasName">别名</param>
    public MobileNetworkModuleInfo(string type, string mobileImei, string aliasName)
    {
        _type = type;
        _mobileImei = mobileImei;
        AliasName = aliasName;
    }

    #region Properties
    /// <summary>
    /// 别名
    /// </summary>
    public string AliasName { get; set; }

    /// <summary>
    /// 是否是EC20模块
    /// </summary>
    public bool IsShowSelf => _type == EC20F;

    /// <summary>
    /// 型号
    /// </summary>
    public string Type
    {
        get => _type;
        set => SetProperty(ref _type, value, true);
    }

    /// <summary>
    /// 模块IMEI
    /// </summary>
    public string MobileImei
    {
        get => _mobileImei;
        set => SetProperty(ref _mobileImei, value, true);
    }

    /// <summary>
    /// 设备密钥
    /// </summary>
    public string DeviceKey
    {
        get => _deviceKey;
        set
        {
            SetProperty(ref _deviceKey, value, true);
            // Flags the key whenever it is null, empty or holds anything besides ASCII letters and
            // digits, because the pattern needs at least one character. The flag is recomputed on
            // every set, including when the value is unchanged.
            IsShowDeviceKeyErrorInfo = value == null || !RegexHelper.IsTryMatch(value, "^[a-zA-Z0-9]+$");
        }
    }

    /// <summary>
    /// 是否显示设备密钥错误信息
    /// </summary>
    public bool IsShowDeviceKeyErrorInfo
    {
        get => _isShowDeviceKeyErrorInfo;
        set => SetProperty(ref _isShowDeviceKeyErrorInfo, value, true);
    }

    #endregion
}
