namespace Brireria.UI.MonitorControl.Helpers
{
    /// <summary>
    /// 控制页面使用的语言资源键
    /// </summary>
    public static class ResourceDefine
    {
        public const string Control_Brightness_mode_Set_fail = nameof(Control_Brightness_mode_Set_fail);
        public const string Control_ClickStart = nameof(Control_ClickStart);
        public const string Control_ClickStop = nameof(Control_ClickStop);
        public const string Control_ColorTemperature = nameof(Control_ColorTemperature);
        public const string Control_Light = nameof(Control_Light);
        public const string Control_MFN_Grid_Btn_Close = nameof(Control_MFN_Grid_Btn_Close);
        public const string Control_MFN_Grid_Btn_Open = nameof(Control_MFN_Grid_Btn_Open);
        public const string Control_NormalDisplay = nameof(Control_NormalDisplay);
        public const string Control_ReStatrWarning = nameof(Control_ReStatrWarning);
        public const string Control_ReStatrWarningTip = nameof(Control_ReStatrWarningTip);
        public const string Control_RelayPowerSupply = nameof(Control_RelayPowerSupply);
        public const string Control_RelayPowerSupplySetFailed = nameof(Control_RelayPowerSupplySetFailed);
        public const string Control_RelayPowerSupplyStatrWarning = nameof(Control_RelayPowerSupplyStatrWarning);
        public const string Control_RelayPowerSupplyStatrWarningTip = nameof(Control_RelayPowerSupplyStatrWarningTip);
        public const string Control_RelayPowerSupplyStopWarning = nameof(Control_RelayPowerSupplyStopWarning);
        public const string Control_RelayPowerSupplyStopWarningTip = nameof(Control_RelayPowerSupplyStopWarningTip);
        public const string Control_ScreenState = nameof(Control_ScreenState);
        public const string Control_ScreenStateSetFailed = nameof(Control_ScreenStateSetFailed);
        public const string Control_ScreenTopology = nameof(Control_ScreenTopology);
        public const string Control_SetBrightnessDetail = nameof(Control_SetBrightnessDetail);
        public const string Control_SetColorTemperatureDetail = nameof(Control_SetColorTemperatureDetail);
        public const string Control_SetScreenStateDetail = nameof(Control_SetScreenStateDetail);
        public const string Control_SetVolumeDetail = nameof(Control_SetVolumeDetail);
        public const string Control_Volume = nameof(Control_Volume);
    }
}
