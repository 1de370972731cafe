namespace brireria.Core.Device.Model.Protocol
{
    /// <summary>
    /// 接口返回码：超时，以及设备已作为 LORA 插排发送码板时的 37
    /// </summary>
    public enum ApiResultCode
    {
        ResponseTimeout = ResultDataCode.ERROR_TIMEOUT,
        LoraSyncError = 37
    }
}
