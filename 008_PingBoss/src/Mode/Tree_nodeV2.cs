/*
 * Models a tree node read from JSON plus local-only state; assigning a newer update_time marks the
 * node as needing modification.
 */
using Newtonsoft.Json;

namespace PingBoss.Mode
{
    public class Tree_nodeV2
    {
        private long _update_time = 0L;

        public int id { get; set; }
        public int uid { get; set; }
        public int pid { get; set; }
        public string name { get; set; }
        public int level { get; set; }
        public int is_parent { get; set; }
        public long create_time { get; set; }

        public long update_time
        {
            get => _update_time;
            set
            {
                // A value above the stored one, such as 150 after 100, sets IsNeedModify; since
                // the field starts at 0, deserializing any positive time sets it too, while
                // smaller values are stored without clearing it.
                if (value > _update_time)
                {
                    IsNeedModify = true;
                }

                _update_time = value;
            }
        }

        [JsonIgnore]
        public LocationType  LocationType { get; set; }
        [JsonIgnore]
        public bool IsNeedModify { get; set; }
        [JsonIgnore]
        public bool IsDownload { get; set; } = false;
    }

    public enum LocationType
    {
        Cloud,
        Local,
    }
}
