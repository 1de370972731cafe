/*
 * Generic result envelope that pairs a numeric status code with an optional payload, serialized by
 * Newtonsoft.Json as statusCode and data. Success, Error and Create are factory shortcuts. Success
 * passes SUCCESS_CODE with the given data, Error passes the caller's code with a default payload,
 * and both go through Create into the public constructor, which sets StatusCode and Data.
 */
namespace brireria.Core.Program.Protocol
{
    public class NodeResultData<T>
    {
        /// <summary>
        /// 成功的状态码固定为0
        /// </summary>
        private const int SUCCESS_CODE = 0;

        public NodeResultData(int code, T? data = default, string? originalMessage = null, string? originalData = null, string? sn = null)
        {
            StatusCode = code;
            Data = data;
        }

        /// <summary>
        /// 构造成功的返回结果
        /// </summary>
        /// <param name="data">响应数据</param>
        /// <returns></returns>
        public static NodeResultData<T> Success(
            T? data = default,
            string? originalMessage = null, string? originalData = null, string? sn = null)
        {
            // The status code here is always SUCCESS_CODE, whatever data is passed.
            return Create(SUCCESS_CODE, data, originalMessage, originalData, sn);
        }


        /// <summary>
        /// 构造错误的返回结果
        /// </summary>
        /// <returns></returns>
        public static NodeResultData<T> Error(int code, string? originalMessage = null, string? originalData = null, string? sn = null)
        {
            // Error carries no payload: Data becomes default(T), for example null for reference
            // types and 0 for int.
            return Create(code, default, originalMessage, originalData, sn);
        }

        /// <summary>
        /// 创建 Result<T> 对象（通用方法）
        /// </summary>
        /// <param name="code">状态码</param>
        /// <param name="data">响应数据（可选）</param>
        /// <returns>Result<T> 对象</returns>
        public static NodeResultData<T> Create(int code, T? data = default, string? originalMessage = null, string? originalData = null, string? sn = null)
        {
            // Create is the single path from both factories to the constructor, so any change to
            // construction goes here.
            return new NodeResultData<T>(code, data, originalMessage, originalData, sn);
        }

        /// <summary>
        /// 状态码
        /// </summary>
        [Newtonsoft.Json.JsonProperty("statusCode")]
        public int StatusCode { get; set; }

        /// <summary>
        /// 响应数据（成功时返回）
        /// </summary>
        [Newtonsoft.Json.JsonProperty("data")]
        public T? Data { get; set; }



        /// <summary>
        /// 是否成功
        /// </summary>
        public bool IsSuccess=>StatusCode == 10000;

    }


}
