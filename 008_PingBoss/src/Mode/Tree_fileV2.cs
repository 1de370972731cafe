/*
 * Models one file entry of the tree as read from JSON, with two extra path fields kept out of
 * serialization for local use.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PingBoss.Mode
{
    public class Tree_fileV2
    {
        public int id { get; set; }
        public int tree_id { get; set; }
        public int type { get; set; }
        public string sn { get; set; }
        public string lct_version { get; set; }
        public string file_path { get; set; }
        public string lamp_id { get; set; }
        public string file_size { get; set; }
        public string describe { get; set; }
        public string model { get; set; }
        public long create_time { get; set; }
        public long update_time { get; set; }
        public string parsed_decode_ic { get; set; }
        public string parsed_driver_ic { get; set; }
        public List<string> lamp_number_list { get; set; }

        /// <summary>
        /// JsonIgnore keeps local_path and original_path out of JSON reading and writing, so only
        /// code assigns them.
        /// </summary>
        [JsonIgnore]
        public string local_path { get; set; }
        
        [JsonIgnore]
        public string original_path { get; set; }
    }
}
