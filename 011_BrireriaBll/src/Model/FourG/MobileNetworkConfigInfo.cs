/*
 * Holds the mobile network settings shown for a 4G module: airplane mode, mobile data, roaming,
 * signal level and APN entries. The constructor takes raw values and derives two display values
 * from them: a localized roaming text and a signal image from Device4GSingalHelper. Bindable
 * members go through the base SetProperty. DataRoamingState and SignalStrength are plain
 * auto-properties, so changing them later does not recompute the derived text or image.
 * IsCanAddApn counts the user-defined entries in ApnInfos and allows adding while there are fewer
 * than five; four gives true and five gives false.
 */
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Core.Device.Control.NetWork.model;
using Brireria.Core.Device.Util;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace Brireria.Bll.Model.FourG;

/// <summary>
/// 移动配置信息
/// </summary>
public class MobileNetworkConfigInfo : ViewModelBase
{
    #region Fields

    /// <summary>
    /// 是否启用飞行模式
    /// </summary>
    private bool _isAirplaneModeEnable;

    /// <summary>
    /// 是否打开移动数据
    /// </summary>
    private bool _isMobileDataOpen;

    /// <summary>
    /// 数据漫游状态字符串
    /// </summary>
    private string _dataRoamingStateStr;

    /// <summary>
    /// 信号强度图片资源
    /// </summary>
    private ImageSource _signalStrengthSource;

    /// <summary>
    /// APN信息的集合
    /// </summary>
    private ObservableCollection<ApnInfo> _apnInfos;

    /// <summary>
    /// Backs ApnInfo, a single APN entry held apart from the ApnInfos collection.
    /// </summary>
    private ApnInfo _apnInfo;

    #endregion
    #region Properties

    /// <summary>
    /// 数据漫游状态
    /// </summary>
    public bool DataRoamingState { get; set; }

    /// <summary>
    /// 信号强度
    /// </summary>
    public int SignalStrength { get; set; }

    /// <summary>
    /// 是否启用飞行模式
    /// </summary>
    public bool IsAirplaneModeEnable
    {
        get => _isAirplaneModeEnable;
        set => SetProperty(ref _isAirplaneModeEnable, value, true);
    }

    /// <summary>
    /// 是否打开移动数据
    /// </summary>
    public bool IsMobileDataOpen
    {
        get => _isMobileDataOpen;
        set => SetProperty(ref _isMobileDataOpen, value, true);
    }

    /// <summary>
    /// 数据漫游状态字符串
    /// </summary>
    public string DataRoamingStateStr
    {
        get => _dataRoamingStateStr;
        set => SetProperty(ref _dataRoamingStateStr, value, true);
    }

    /// <summary>
    /// 信号强度图片资源
    /// </summary>
    public ImageSource SignalStrengthSource
    {
        get => _signalStrengthSource;
        set => SetProperty(ref _signalStrengthSource, value, true);
    }

    /// <summary>
    /// APN信息的集合
    /// </summary>
    public ObservableCollection<ApnInfo> ApnInfos
    {
        get => _apnInfos;
        set => SetProperty(ref _apnInfos, value, true);
    }

    /// <summary>
    /// APN信息
    /// </summary>
    public ApnInfo ApnInfo
    {
        get => _apnInfo;
        set => SetProperty(ref _apnInfo, value, true);
    }

    /// <summary>
    /// 是否可以添加APN
    /// </summary>
    public bool IsCanAddApn => ApnInfos.Count(x => x.IsUserDefined) < 5;
    #endregion
    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="isAirplaneModeEnable">是否启用飞行模式</param>
    /// <param name="isMobileDataOpen">是否打开移动数据</param>
    /// <param name="signalStrength">信号强度</param>
    /// <param name="dataRoamingState">数据漫游状态</param>
    /// <param name="apnInfos">APN信息集合</param>
    public MobileNetworkConfigInfo(bool isAirplaneModeEnable, bool isMobileDataOpen, int signalStrength, bool dataRoamingState, ObservableCollection<ApnInfo> apnInfos)
    {
        // These two are set first because the roaming text and signal image below read the
        // properties, not the parameters.
        this.DataRoamingState = dataRoamingState;
        this.SignalStrength = signalStrength;

        // Backing fields are written directly here rather than through the setters, so
        // construction does not go through SetProperty for these values.
        _isAirplaneModeEnable = isAirplaneModeEnable;
        _isMobileDataOpen = isMobileDataOpen;
        // Picks the Default_Open resource text when roaming is on and the Close text when it is
        // off.
        _dataRoamingStateStr = DataRoamingState ? ResourceDictionaryManager.GetResource("Default_Open") : ResourceDictionaryManager.GetResource("Close");
        // Unlike its neighbours, this assignment uses the property setter, so it goes through
        // SetProperty.
        SignalStrengthSource = Device4GSingalHelper.GetSignal4GResource(SignalStrength);
        _apnInfos = apnInfos;
    }
}
