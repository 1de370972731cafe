/*
 * Defines upgrade-related enums. PackageType, ExecutionType and UpdateType use
 * StringEnumConverter, so Json.NET writes member names such as "OS_DIF" instead of numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Brireria.Core.Device.Model.Upgrade
{

    /// <summary>
    /// There is no converter here, so it serializes as 0 or 1.
    /// </summary>
    public enum PlantformType
    {
        /// <summary>
        /// 第三方平台
        /// </summary>
        ThirdPartPlantform,
        /// <summary>
        /// NOVA平台
        /// </summary>
        NovaPlanform,
    }

    public enum Terminal
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no member. The later members are
        /// 2, 3 and 4.
        /// </summary>
        MobileTerminal = 1,
        ComputerTerminal,
        TabletPCTerminal,
        WebTerminal
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum PackageType
    {
        APP,
        /// <summary>
        /// OS (1) and OS_DIF (2) are separate members that share one line.
        /// </summary>
        OS, OS_DIF,
        FPGA,
        NUZIP,
        AUTO //自动判断包类型
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum ExecutionType
    {
        IMMEDIATELY,
        BY_CONDITIONS
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum UpdateType
    {
        UPDATE
        ,REPLACE
        ,DEMOTE
    }

}
