namespace Brireria.Bll.Model.FourG;

/// <summary>
/// 获取4G配置信息基础结果
/// </summary>
public abstract class GetFourGInfoBaseResult
{ }

/// <summary>
/// SIM卡未识别
/// </summary>
public class SimCardNotRecognizedResult : GetFourGInfoBaseResult
{
    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="mobileNetworkModuleInfo">移动网络模块信息</param>
    public SimCardNotRecognizedResult(MobileNetworkModuleInfo mobileNetworkModuleInfo)
    {
        // Carries only module information, since a SIM that is not recognized leaves no network
        // configuration to read.
        this.MobileNetworkModuleInfo = mobileNetworkModuleInfo;
    }

    /// <summary>
    /// 移动网络模块信息
    /// </summary>
    public MobileNetworkModuleInfo MobileNetworkModuleInfo { get; set; }
}

/// <summary>
/// 全部信息的结果
/// </summary>
public class AllInfoResult : SimCardNotRecognizedResult
{
    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="moduleInfo">移动模块信息</param>
    /// <param name="mobileNetworkConfigInfo">移动网络配置信息</param>
    /// <param name="isEntitySim">是否为实体卡</param>
    public AllInfoResult(MobileNetworkModuleInfo moduleInfo, MobileNetworkConfigInfo mobileNetworkConfigInfo, bool isEntitySim) : base(moduleInfo)
    {
        // Deriving from SimCardNotRecognizedResult lets callers read module information from
        // either result through the base type; test for AllInfoResult first, because it also
        // matches the base type check.
        this.MobileNetworkConfigInfo = mobileNetworkConfigInfo;
        this.IsEntitySim = isEntitySim;
    }

    /// <summary>
    /// 移动网络配置信息
    /// </summary>
    public MobileNetworkConfigInfo MobileNetworkConfigInfo { get; set; }

    /// <summary>
    /// 是否为实体卡
    /// </summary>
    public bool IsEntitySim { get; set; }
}
