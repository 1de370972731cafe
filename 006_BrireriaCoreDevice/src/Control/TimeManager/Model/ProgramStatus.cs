using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Brireria.Core.Device.Control.TimeManager.Model
{
    /// <summary>
    /// StringEnumConverter writes member names, so renaming MASTER or SLAVE changes the JSON text
    /// the device sees.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ModeType
    {
        /// <summary>
        /// 主机
        /// </summary>
        MASTER,
        /// <summary>
        /// 从机
        /// </summary>
        SLAVE
    }

    /// <summary>
    /// Serialized by name like ModeType, so the member names are the wire values and must not be
    /// renamed.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum RFModel
    {
        /// <summary>
        /// 主机
        /// </summary>
        MASTER,
        /// <summary>
        /// 从机
        /// </summary>
        SLAVE
    }
}
