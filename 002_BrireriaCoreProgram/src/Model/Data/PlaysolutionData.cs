/*
 * Serialization model for a play solution: version, source, layout, identifier, target list, item
 * list, name, pick type and count, mapped to JSON names through Newtonsoft.Json attributes. It
 * does not derive from ViewModelBase, so no property raises change notifications, and the backed
 * properties only read and write their fields.
 */
using Brireria.Core.Program.Models.JsonModel;
using System;
using System.Collections.Generic;

namespace Brireria.Core.Program.Model.Data
{
    public class PlaysolutionData
    {
        private int _id;
        private string _name;
        private string _pickType;
        private int? _itemCount;
        [Newtonsoft.Json.JsonProperty("version")]
        public string Version { get; set; }
        [Newtonsoft.Json.JsonProperty("source")]
        public Source Source { get; set; }
        [Newtonsoft.Json.JsonProperty("layout")]
        public Layout Layout { get; set; }
        [Newtonsoft.Json.JsonProperty("uuid")]
        public Guid Uuid { get; set; }
        [Newtonsoft.Json.JsonProperty("items")]
        public List<DesPlaySolution> Items { get; set; }

        [Newtonsoft.Json.JsonProperty("target")]
        public int[] Target { get; set; }
        [Newtonsoft.Json.JsonProperty("name")]
        public string Name
        {
            get => _name;
            set => _name = value;
        }
        /// <summary>
        /// Mapped to the lowercase JSON key "picktype".
        /// </summary>
        [Newtonsoft.Json.JsonProperty("picktype")]
        public string PickType
        {
            get => _pickType;
            set => _pickType = value;
        }
        /// <summary>
        /// Nullable, so an unset count stays null rather than 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("itemCount")]
        public int? ItemCount
        {
            get => _itemCount;
            set => _itemCount = value;
        }
        [Newtonsoft.Json.JsonProperty("id")]
        public int Id
        {
            get => _id;
            set => _id = value;
        }

    }
}
