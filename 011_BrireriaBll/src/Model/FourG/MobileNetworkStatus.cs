/*
 * Mobile network states numbered 0 to 10, covering module presence or faults, SIM recognition,
 * APN, SoftSim and EntitySim outcomes, and read failure.
 */
namespace Brireria.Bll.Model.FourG
{
    /// <summary>
    /// 移动网络状态
    /// </summary>
    public enum MobileNetworkStatus
    {
        ModuleNotInstalled = 0,
        ModuleAbnormality = 1,
        SimCardNotRecognized = 2,
        ApnNotApplication = 3,
        SoftSimSuccess = 4,
        SoftSimFailed = 5,
        SoftSimUnknown = 6,
        EntitySimSuccess = 7,
        EntitySimFailed = 8,
        EntitySimUnknown = 9,
        ReadFailed = 10,
    }
}
