using Newtonsoft.Json;

namespace brireria.Core.Device.Model.Publish;

/// <summary>
/// 结束传输的请求体
/// </summary>
public struct EndTransferRequestData
{
    /// <summary>
    /// 数据来源
    /// </summary>
    public Source source;
    /// <summary>
    /// 发布的现场类型ID
    /// </summary>
    /*"1:正常节目现场，2：正常节目温油现场，3：正常文件现场，
    4：正常门现场，5：开始应答恢复现场，6：结束应答现场，7：预约定时现场，
    8：客户端升级，9：桌面现场，10：桌面重启现场，11：桌面升级现场，12：桌面播放现场，
    13：预约节目。注：发布节目、发布应急节目、预约节目可混合请求"*/
    //确认：spotsType值域[1~9]
    public string? spotsType;
    /// <summary>
    /// 启动正常节目播放更改节目接口使用，标识是停止还是继续
    /// 注：为空或null表示继续，当其为 false 时停止播放该节目。
    /// </summary>
    public string? normalProgramStatus;
    /// <summary>
    /// 延迟播放时间
    /// </summary>
    public long delayTime;
    /// <summary>
    /// 开始播放时间               
    /// </summary>
    public long playTime;
    /// <summary>
    /// 是否立即播放 
    /// </summary>
    public bool playImmediately;
    /// <summary>
    /// 确认成功的成员
    /// </summary>
    public TransferSolutionlData? confirmedInfos;

    /// <summary>
    /// 终端是否支持md5校验
    /// </summary>
    public bool isSupportMd5Checkout;

    /// <summary>
    /// A struct's parameterless constructor runs only with explicit new;
    /// default(EndTransferRequestData) skips it and leaves source unset and isSupportMd5Checkout
    /// false.
    /// </summary>
    public EndTransferRequestData()
    {
        this.spotsType = null;
        this.normalProgramStatus = null;
        this.delayTime = 0;
        this.playTime = 0;
        this.playImmediately = false;
        this.confirmedInfos = default(TransferSolutionlData);
        // Identifies this client as the request origin with platform 2 and type 1.
        this.source = new Source
        {
            platform = 2,
            type = 1,
        };
        // Defaults to true, so the device is told MD5 checks are supported unless the caller
        // clears it.
        this.isSupportMd5Checkout = true;
    }
}

public class programInfoData
{
    /// <summary>
    /// 节目ID
    /// </summary>
    public string? uuid;

    /// <summary>
    /// 节目大小
    /// </summary>
    public long size;

    /// <summary>
    /// 节目时长
    /// </summary>
    public long duration;

    /// <summary>
    /// 节目名称
    /// </summary>
    public string? programName;

    /// <summary>
    /// 节目宽度
    /// </summary>
    public int width;

    /// <summary>
    /// 节目高度
    /// </summary>    
    public int height;
    /// <summary>
    /// 节目发布时间
    /// </summary>
    public long publishTime;
    /// <summary>
    /// 是否是预约节目
    /// </summary>
    public bool isSchedule;
}

/// <summary>
/// Response to the end-of-transfer request, read from the keys errorStr and errorType.
/// </summary>
public class EndTransferResponseData
{
    [JsonProperty("errorStr")]
    public string? ErrorStr { get; set; }

    [JsonProperty("errorType")]
    public int ErrorType { get; set; }
}
