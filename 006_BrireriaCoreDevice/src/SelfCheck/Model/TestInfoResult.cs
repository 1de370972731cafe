using Newtonsoft.Json;
using System.Collections.Generic;

namespace Brireria.Core.Device.SelfCheck.Model
{

    /// <summary>
    /// Progress of a self-check; the numbers of completed and total checks can be compared to show
    /// progress, e.g. 10 of 10 is finished.
    /// </summary>
    public class TestInfoResult
    {
        /// <summary>
        /// 检测时间
        /// </summary>
        [JsonProperty("checkTime")]
        public string CheckTime { get; set; }

        /// <summary>
        /// 已完成的检测项数
        /// </summary>
        [JsonProperty("completedCheckNum")]
        public int CompletedCheckNum { get; set; }

        /// <summary>
        /// 各模块检测结果列表
        /// </summary>
        [JsonProperty("moduleResultList")]
        public List<ModuleResult> ModuleResultList { get; set; }

        /// <summary>
        /// 检测状态：0 未开始，1 进行中，2 已完成，3 异常结束
        /// </summary>
        [JsonProperty("state")]
        public int State { get; set; }

        /// <summary>
        /// 总检测项数
        /// </summary>
        [JsonProperty("totalCheckNum")]
        public int TotalCheckNum { get; set; }
    }

    /// <summary>
    /// ModuleState 4 and 5 are kept for the older protocol, alongside the finer codes.
    /// </summary>
    public class ModuleResult
    {
        /// <summary>
        /// 模块id
        /// </summary>
        [JsonProperty("moduleId")]
        public int ModuleId { get; set; }

        /// <summary>
        /// 检测结果：0 未检测，1 活体，2 翘边，3 变形，4 成功(兼容原来的协议)，5 失败(兼容原来的协议)，6 暗亮点，7 亮暗点，8 A2，9 A3，10 检测中，11 传感器故障
        /// </summary>
        [JsonProperty("moduleState")]
        public int ModuleState { get; set; }
    }



}
