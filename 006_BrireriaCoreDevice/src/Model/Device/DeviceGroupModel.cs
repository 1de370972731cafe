/*
 * Holds one device group node for storage and display, with a Pid, level, order index, timestamps,
 * a group type and UI flags for expanding and editing the name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;


namespace brireria.Core.Device.Model.Device
{
    public class DeviceGroupModel
    {
        public DeviceGroupModel()
        {
            // Id is still null when the constructor runs, so this check always picks a fresh Guid;
            // an object initializer or deserializer can overwrite it afterwards.
            Id = string.IsNullOrEmpty(Id) ? Guid.NewGuid().ToString() : Id;
            // Pid and Name start as empty strings rather than null.
            Pid = "";
            Name = "";
        }
        public string Id { get; set; }

        public string Pid { get; set; }

        public string? Name { get; set; }

        public int Level { get; set; }
             
        /// <summary>
        /// 是否展开
        /// </summary>
        public bool Expand { get; set; }
        public int OrderIndex { get; set; }

        public DateTime CreatedTime { get; set; }
        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// 是否编辑名称
        /// </summary>
        public bool IsEditting { get; set; }

        /// <summary>
        /// 分组类型
        /// </summary>
        public GroupType GroupType { get; set; }
    }
}
