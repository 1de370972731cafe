namespace Brireria.UI.MonitorControl.Models;

/// <summary>
/// 枚举页面跳转
/// </summary>
public enum EnterEnum
{
    /// <summary>
    /// Main is 0, the default value of an uninitialised EnterEnum.
    /// </summary>
    [EnumOperationTag("", "")]
    Main,

    BlackScreen, // 屏幕关

    Restart, // 重启

    Back, // 上一级

    Picture, // 图像控制

    NetWork, // 网络控制

    CloudServer, // 云服务

    ControlPlay, // 节目管理

    ControlBase, // 图像基础控制

    ControlSingle, // 单屏控制

    ControlMutiScreen, // 多屏拼接

    InputSource, // 信号源模式

    WiFi, // WiFi控制

    AP, // AP控制

    FourG, // 4G网络控制

    NetworkDetection, // 网络侦测

    TimeManager, // 时间管理

    OnLine, // 联网校准

    GPS, // GPS 授时

    Peripheral, // 外设控制

    MultiFunctionCard, // 功能卡

    PeripheralSensor, // 温湿度传感器控制

    PeripheralRF, // RF模块

    Power, // 上下电时间

    Brightness, // 亮度控制

    ColorTemperature, // 色温设置

    ScreenState, // 屏幕状态

    ProgramControl, // 节目控制

    /// <summary>
    /// Pinned to 30, so 28 and 29 stay unused and the members after it follow on: SetLEDScreen 31,
    /// TextBox 32, VirtualConnection 33, ConfigFiles 34. Inserting a member above this one shifts
    /// only the values before 30.
    /// </summary>
    AboutScreen = 30, // 关于屏幕
    
    SetLEDScreen, // LED屏幕设置界面
    
    TextBox, // 通用输入框界面
    VirtualConnection, //2025-03-05 添加变量虚拟连接功能界面
    ConfigFiles, // 2025-12-08 添加配置文件界面

    SingleScreen, // 单屏

    DualScreen, // 双屏

    MultiScreen, // 多屏

    AutoSplice, // 自动拼接

    PictureAdjustment, // 画面调节

    UdiskPlay, // U盘播放

    SimpleUDiskprogram, // 简易U盘节目

    ChildHandle, // 子页面操作

    ChildProgramControl, // 子页面节目控制

    ChildDevice, // 子页面设备
}
