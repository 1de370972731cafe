/*
 * Request envelope: a Source identifying the sender, plus a list of TaskItem entries. Each task
 * carries a type string, an action byte, a status byte, a short error code and free-form data.
 * Error pairs an error code with its description.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace brireria.Core.Device.Control.NetWork
{
    [DataContract]
    public class RequestData
    {
        public RequestData()
        {
            // Keeps TaskArray non-null, so tasks can be added straight away.
            TaskArray = new List<TaskItem>();
        }
        [JsonProperty("source")]
        public Source Source
        {
            // Get-only with an initializer, so every RequestData carries Nova_PlatForm and
            // ComputerTerminal, unlike the MobileTerminal default that Source itself uses.
            get;
        } = new Source(PlatFormType.Nova_PlatForm, brireria.Core.Device.Control.NetWork.PlatForm.ComputerTerminal);

        [JsonProperty("taskArray")]
        public List<TaskItem> TaskArray
        {
            get;
            set;
        }
    }
    [DataContract]
    public class TaskItem
    {
        public TaskItem() 
        {
            // A plain object serializes as an empty JSON object, so data is never null by default.
            Data = new object();
        }
        public TaskItem(string type, byte action, object data)
        {
            Type = type;
            Action = action;
            Data = data;
        }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("action")]
        public byte Action { get; set; }
        [JsonProperty("status")]
        public byte State { get; set; }

        [JsonProperty("errorCode")]
        public short ErrorCode { get; set; }

        [JsonProperty("data")]
        public object Data { get; set; }

    }

    [DataContract]
    public class Error
    {
        [JsonProperty("errorCode")]
        public short Type { get; set; }
        /// <summary>
        /// The key is spelled errorDiscription, as written, on the wire.
        /// </summary>
        [JsonProperty("errorDiscription")]
        public string ErrorDiscription { get; set; }
    }
}
