/*
 * Defines the JSON body for reboot commands and reboot policies, written with the Newtonsoft
 * property names given on each member. A new RebootData describes an immediate reboot. Its type is
 * REBOOT, its source is the Nova platform from a computer terminal, its reason is "User Restart"
 * and its condition list starts empty. Condition entries carry cron expressions and a start and
 * end time for policy rules.
 */
using brireria.Core.Device.Control.CommonModel;
using brireria.Core.Device.Model.Device;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace brireria.Core.Device.Control.Reboot.Model
{
    [DataContract]
    public class RebootData
    {
        [Newtonsoft.Json.JsonProperty("type")]
        public readonly string Type;
        [Newtonsoft.Json.JsonProperty("source")]
        public Source source;
        [Newtonsoft.Json.JsonProperty("executionType")]
        public string ExecutionType;
        [Newtonsoft.Json.JsonProperty("reason")]
        public string Reason;
        [Newtonsoft.Json.JsonProperty("conditions")]
        public List<Condition> Conditions;
        public RebootData()
        {
            // The enum member name is upper-cased, giving "REBOOT".
            Type = CommonEnum.ModuleType.REBOOT.ToString().ToUpper();
            source = new Source()
            {
                Type = CommonEnum.PlatFormType.Nova_PlatForm,
                PlatForm = CommonEnum.PlatForm.ComputerTerminal
            };
            ExecutionType = ExecutionTypeEnum.IMMEDIATELY.ToString().ToUpper();
            Reason = "User Restart";
            Conditions = new List<Condition>();
        }
    }

    [DataContract]
    public class Condition
    {
        public Condition()
        {
            // Cron starts as an empty list, so a new condition serializes as an empty array rather
            // than null.
            Cron = new List<string>();
        }

        [Newtonsoft.Json.JsonProperty("cron")]
        public List<string> Cron { get; set; }

        [Newtonsoft.Json.JsonProperty("enable")]
        public bool Enable { get; set; }

        /// <summary>
        /// Written as "IsSelected" with a capital I, unlike the camelCase keys around it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("IsSelected")]
        public bool IsSelected { get; set; }

        [Newtonsoft.Json.JsonProperty("startTime")]
        public string StartTime { get; set; }

        [Newtonsoft.Json.JsonProperty("endTime")]
        public string EndTime { get; set; }
    }

}
