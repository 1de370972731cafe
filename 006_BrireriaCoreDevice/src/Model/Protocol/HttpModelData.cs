/*
 * Defines the JSON request envelope RequestParam<T> and the response carrier ResultData<T>.
 * RequestParam<T> wraps a payload with a fixed source and a task list of TaskItem entries.
 * ResultData<T> treats a Code of 0 as success. Its static helpers all go through Create, so
 * Success fixes the code to 0 and Error leaves Data at its default.
 */
using Newtonsoft.Json;
using brireria.Core.Device.Control.NetWork;
using Brireria.Base.Utils.Helper;
using System.Collections.Generic;

namespace brireria.Core.Device.Model.Protocol;

/// <summary>
/// 请求体参数
/// </summary>
public class RequestParam<T>
{
    public RequestParam(T? data = default)
    {
        ReqData = data;
        // TaskArray starts as an empty list, so Newtonsoft writes [] instead of null when no tasks
        // are added.
        TaskArray = [];
    }

    /// <summary>
    /// 描述来源信息
    /// </summary>
    [JsonProperty("source")]
    public Source Source { get; } = new Source(PlatFormType.Nova_PlatForm, PlatForm.ComputerTerminal);

    /// <summary>
    /// 请求数据
    /// </summary>
    public T? ReqData { get; set; }

    /// <summary>
    /// 任务队列
    /// </summary>
    [JsonProperty("taskArray")]
    public List<TaskItem>? TaskArray { get; set; }

    public class TaskItem
    {
        public TaskItem()
        {
            // Data defaults to a bare object, which serializes as {} rather than null.
            Data = new object();
        }

        /// <summary>
        /// Fills type, action and data; State and ErrorCode stay 0 until they are set.
        /// </summary>
        public TaskItem(string type, byte action, object data)
        {
            Type = type;
            Action = action;
            Data = data;
        }

        /// <summary>
        /// 模块类型
        /// </summary>
        [JsonProperty("type")]
        public string? Type { get; set; }

        /// <summary>
        /// 执行操作类型
        /// </summary>
        [JsonProperty("action")]
        public byte Action { get; set; }

        /// <summary>
        /// 执行结果
        /// </summary>
        [JsonProperty("status")]
        public byte State { get; set; }

        /// <summary>
        /// 错误行标
        /// </summary>
        [JsonProperty("errorCode")]
        public short ErrorCode { get; set; }

        /// <summary>
        /// 数据深处
        /// </summary>
        [JsonProperty("data")]
        public object? Data { get; set; }
    }

    public class Error
    {
        /// <summary>
        /// 错误类型
        /// </summary>
        [JsonProperty("errorCode")]
        public short Type { get; set; }

        /// <summary>
        /// 错误描述
        /// </summary>
        [JsonProperty("errorDiscription")]
        public string? ErrorDiscription { get; set; }
    }
};

/// <summary>
/// The primary constructor parameters seed the properties below, and those properties stay settable
/// afterwards.
/// </summary>
public class ResultData<T>(int code, T? data = default, string? originalMessage = null, string? originalData = null, string? sn = null)
{
    #region Static Methods

    public static ResultData<T> Success(T? data = default, string? originalMessage = null, string? originalData = null, string? sn = null)
    {
        return Create(0, data, originalMessage, originalData, sn);
    }

    /// <summary>
    /// Error(0) still yields IsSuccess true, because success depends only on Code.
    /// </summary>
    public static ResultData<T> Error(int code, string? originalMessage = null, string? originalData = null, string? sn = null)
    {
        return Create(code, default, originalMessage, originalData, sn);
    }

    public static ResultData<T> Create(int code, T? data = default, string? originalMessage = null, string? originalData = null, string? sn = null)
    {
        return new ResultData<T>(code, data, originalMessage, originalData, sn);
    }

    #endregion

    public int Code { get; set; } = code;

    public T? Data { get; set; } = data;

    public string? Sn { get; set; } = sn;

    public string? OriginalMessage { get; set; } = originalMessage;

    public string? OriginalData { get; set; } = originalData;

    public bool IsSuccess => Code == 0;

    /// <summary>
    /// Builds a diagnostic text and serializes Data again on every read, so reading it repeatedly
    /// repeats that cost.
    /// </summary>
    public string Message => $"Code:{Code} OriginalMessage:{OriginalMessage} OriginalData:{OriginalData} Data:{iJsonConvert.SerializeObject(Data)}";
}
