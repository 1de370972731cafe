/*
 * Names of tracking events. Through StringEnumConverter, Json.NET writes each member as its
 * identifier text rather than its number, so renaming a member changes the emitted string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Brireria.Base.TrackingPoint.Models.Enums
{
    /// <summary>
    /// 埋点事件名称枚举
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TrackingEventName
    {
        pjlpc_start,
        pjlpc_exit,
        pjlpc_home_tab_click,
        pjlpc_connect_terminal,
        pjlpc_terminal_control,
        pjlpc_publish,
        pjlpc_super_program,
        pjlpc_program_management,
        pjlpc_settings,
        pjlpc_device_tab_click,
        pjlpc_connect_list
    }
}
