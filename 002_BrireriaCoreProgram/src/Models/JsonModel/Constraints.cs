using Newtonsoft.Json;

namespace Brireria.Core.Program.Models.JsonModel
{
    /// <summary>
    /// Time constraint for a schedule. The setters store values as given, except EndTime.
    /// </summary>
    [Serializable]
    public class Constraints
    {
        private int? _id;

        [JsonProperty("id")]
        public int? Id
        {
            get => _id;
            set
            {
                _id = value;
            }
        }

        private int? _priority;

        [JsonProperty("priority")]
        public int? Priority
        {
            get => _priority;

            set
            {
                _priority = value;

            }
        }

        private string _name;

        [JsonProperty("name")]
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
            }
        }

        private string _startTime;

        [JsonProperty("startTime")]
        public string StartTime
        {
            get => _startTime;
            set
            {
                _startTime = value;
            }
        }

        private string _endTime;

        [JsonProperty("endTime")]
        public string EndTime
        {
            get => _endTime;
            set
            {
                // With two or more "+" signs, only the parts before the first and after the second
                // are kept, joined by "Z+". For example, "a+b+c" becomes "aZ+c", and any parts
                // past the third are dropped. A null value is stored as is.
                if (value != null && value.Split("+").Length > 2)
                {
                    _endTime = value.Split("+")[0] + "Z+" + value.Split("+")[2];
                }
                else
                {
                    _endTime = value;
                }

            }
        }

        /// <summary>
        /// 是否非永久排期
        /// </summary>
        public bool? isNotForever { get; set; } = false;


        private List<string> _cron;

        [JsonProperty("cron")]
        public List<string> Cron
        {
            set
            {
                _cron = value;
            }
            get
            {
                return _cron;
            }
        }
    }
}
