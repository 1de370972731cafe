/*
 * Mobile network modes, serialized by name rather than number; the values run from 0 to 4 in
 * declaration order.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Brireria.Core.Device.Control.NetWork.model
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum MobileNetworkType
    {
        /// 模式0：自动优先4G
        Auto = 0,
        /// 模式1：移动2G（GSM）
        CM2G,      
        /// 模式2：移动4G（LTE）
        CM4G,      
        /// 模式3：联通2G（GSM）
        CU2G,      
        /// 模式4：联通4G（LTE）
        CU4G,      
    }
}
