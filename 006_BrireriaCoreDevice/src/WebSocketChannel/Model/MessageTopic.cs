namespace Brireria.Core.Device.WebSocketChannel.Model
{
    /// <summary>
    /// Members are snake_case, so the names are likely used as topic strings; a rename changes the
    /// topic matched.
    /// </summary>
    public enum MessageTopic
    {
        /// <summary>
        /// 订阅消息
        /// </summary>
        subscriptions_topic,
        /// <summary>
        /// 移除订阅
        /// </summary>
        unsubscriptions_topic,
        /// <summary>
        /// 切源进度
        /// </summary>
        source_switch_step,
        /// <summary>
        /// 当前屏源切走
        /// </summary>
        screen_source_change,
        /// <summary>
        /// 屏源状态变化
        /// </summary>
        screen_source_state_change,
        /// <summary>
        /// 设备网络eth
        /// </summary>
        device_net_eth,
        /// <summary>
        /// 设备网络
        /// </summary>
        device_net,
        /// <summary>
        /// 设备网络wifi
        /// </summary>
        device_net_wifi,
        /// <summary>
        /// 设备网络AP
        /// </summary>
        device_net_ap,
        /// <summary>
        /// 设备当前的4g信号强度
        /// </summary>
        device_net_mobile_level,
        /// <summary>
        /// 设备播放状态发生变更
        /// </summary>
        play_sync_state_change,
        /// <summary>
        /// 播放事件
        /// </summary>
        play_event,
        /// <summary>
        /// 播放出错
        /// </summary>
        media_error,
        /// <summary>
        /// U盘插入/拔出监听
        /// </summary>
        monitor_udisk_mount,
        /// <summary>
        /// 内存使用情况实时变化监听
        /// </summary>
        monitor_memory_info,
        /// <summary>
        /// 板卡CPU温度
        /// </summary>
        monitor_cpu_temperature,
        /// <summary>
        /// U盘重新挂载监听
        /// </summary>
        monitor_udisk_remount,
        /// <summary>
        /// Soc板卡温度
        /// </summary>
        monitor_board_temperature,
        /// <summary>
        /// 风扇转速
        /// </summary>
        monitor_fan_speed,
        /// <summary>
        /// 设备输出端网络连接及分辨率实时状态信息
        /// </summary>
        devive_out_port_net,
        /// <summary>
        /// fpga 状态
        /// </summary>
        monitor_fpga_status,
        /// <summary>
        /// 综合卡传感器数据
        /// </summary>
        monitor_multifunction_card_sensor_data,
        /// <summary>
        /// SOC板传感器数据
        /// </summary>
        monitor_board_sensor_data,
        /// <summary>
        /// 设备lora连接状态
        /// </summary>
        serial_device_lora_status,
        /// <summary>
        /// 串口设备lora信息
        /// </summary>
        serial_device_lora_info,
        /// <summary>
        /// 实时获取经纬信息
        /// </summary>
        monitor_gps_data,
        /// <summary>
        /// vnnox绑定状态
        /// </summary>
        bind_calrano_status_result,
        /// <summary>
        /// 监测亮灯连接口负载情况
        /// </summary>
        monitor_led_ports_load_info,
        /// <summary>
        /// 监测接收卡恢复状态
        /// </summary>
        monitor_receiveCard_recovery_status,
        /// <summary>
        /// wifi连接状态变更通知
        /// </summary>
        wifi_connect_state_changed,
        /// <summary>
        /// 输入端分辨率配置
        /// </summary>
        screen_display_configScreen_result,
        /// <summary>
        /// 升级状态变更
        /// </summary>
        upgrade_status,
        /// <summary>
        /// 接收卡实时分辨率
        /// </summary>
        screen_display_realScreenResolution,
        /// <summary>
        /// 屏幕分辨率
        /// </summary>
        screenSize,
        /// <summary>
        /// 接收卡参数备份下发结果
        /// </summary>
        TPMessageTopicSetRCParamBackup,
    }
}
