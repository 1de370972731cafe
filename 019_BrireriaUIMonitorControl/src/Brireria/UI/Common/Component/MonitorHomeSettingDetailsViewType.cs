namespace Brireria.UI.Common.Component
{
  /// <summary>
  /// Values are explicit and 5 is unused; keys the detail page mapping, so a member with no
  /// registered view opens nothing (Sensor has none registered here).
  /// </summary>
  public  enum MonitorHomeSettingDetailsViewType
    {
        /// <summary>
        /// 输入源页面
        /// </summary>
        InputSource=0,
        /// <summary>
        /// 云服务器设置页面
        /// </summary>
        CloudServer=1,
        /// <summary>
        /// 关于屏幕页面
        /// </summary>
        AboutScreen=2,
        /// <summary>
        /// 多屏拼控
        /// </summary>
        MultiScreenPiecing=3,
        /// <summary>
        /// 外设
        /// </summary>
        ExternalDevces=4,
        /// <summary>
        /// 屏幕配置
        /// </summary>
        ScreenConfigContent=5,
        /// <summary>
        /// 屏幕模式（平铺）
        /// 屏幕模式（转发）
        /// </summary>
        ScreenMode=6,
        /// <summary>
        /// 网络模式
        /// </summary>
        NetworkMode=7,
        /// <summary>
        /// 屏幕控制设置页面
        /// </summary>
        ScreenControlSettingPage=8,
        /// <summary>
        /// 节目单元页面
        /// </summary>
        ProgramControl = 9,
        /// <summary>
        /// 开关机
        /// </summary>
        PowerOnOffControl = 10,
        /// <summary>
        /// 警报
        /// </summary>
        WarningControl = 11,
        /// <summary>
        /// 传感器
        /// </summary>
        Sensor = 12,
        /// <summary>
        /// 重启
        /// </summary>
        RestartContent = 13,
        /// <summary>
        /// 屏幕状态
        /// </summary>
        ScreenStateContent = 14,
        /// <summary>
        /// 继电器供电设置
        /// </summary>
        RelayPowerSupplyContent = 15
    }
}
