namespace Brireria.UI.Device.Models.Upgrade;

/// <summary>
/// LocalUpgrade is value 0, the default when no method is set.
/// </summary>
public enum UpgradeMethodType
{
    LocalUpgrade, //本地升级
    OnLine, //在线升级
    LocalDegrade,//本地降级
    Stm32UpgradeMethod,//第三方控制器STM32升级
}
