namespace Brireria.UI.MonitorControl.Models;

/// <summary>
/// Explicit codes 0 to 8; keep existing numbers when adding warnings.
/// </summary>
public enum WarnInfoEnum
{
    // 主板温度
    MainboardTemp = 0, 

    // 机箱风扇状态
    ChassisFan  = 1,   

    // CPU 温度类型
    CPUChipTemp = 2, 

    // CPU 负载
    CPU         = 3,  

    // 内存
    Memory      = 4, 

    // LED FPGA的加载状态
    FPGA_Load_Status_On_SendingCard = 5,

    // DDR初始化校准的状态
    FPGA_DDR_Init_Status_On_SendingCard = 6,

    // 网口断开
    NetworkCableDisconnect = 7,

    // HDMI 断开
    HDMI_Disconnect = 8,
}
