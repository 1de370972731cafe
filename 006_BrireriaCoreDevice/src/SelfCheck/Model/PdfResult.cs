/*
 * Data shapes for the self-check result fetched as PdfResult: the outer object holds a
 * CheckResult, which wraps the check summary (ChkResult) and a PDF path, and ChkResult carries the
 * same five JSON fields as TestInfoResult.
 */
using Newtonsoft.Json;

namespace Brireria.Core.Device.SelfCheck.Model
{
    public class PdfResult
    {
        /// <summary>
        /// Has no JsonProperty attribute, so Json.NET matches it by property name. The nested
        /// CheckResult maps its own members to camelCase keys.
        /// </summary>
        public CheckResult CheckResult { get; set; }

        /// <summary>
        /// 服务器下载PDF文件Path
        /// </summary>
        public string PdfPath { get; set; }
    }
    public class CheckResult
    {
        [JsonProperty("checkResult")]
        public ChkResult ChkResult { get; set; }

        /// <summary>
        /// 服务器下载PDF文件Path
        /// </summary>
        [JsonProperty("pdfPath")]
        public string PdfPath { get; set; }
    }
    public class ChkResult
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

}
