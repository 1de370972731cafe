/*
 * Groups preset server address lists by language key, with one list each for en, zh-cn, jp, kr, es
 * and fr, all read from a single JSON object. No list is created up front, so any language key
 * missing from the JSON leaves its property null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Brireria.Core.Device.Control.TimeManager.Model
{
    public class ServerAddressList
    {
        /// <summary>
        /// Each setter replaces the field with the list it is given and does not copy or merge it,
        /// so the caller and this object share that list instance.
        /// </summary>
        private List<ServerAddress> _enAddressList;
        private List<ServerAddress> _cnAddressList;
        private List<ServerAddress> _jpAddressList;
        private List<ServerAddress> _krAddressList;
        private List<ServerAddress> _esAddressList;
        private List<ServerAddress> _frAddressList;

        [JsonProperty("en")]
        public List<ServerAddress> EnAddressList
        {
            get { return _enAddressList; }
            set
            {
                _enAddressList = value;
            }
        }

        /// <summary>
        /// zh-cn is the only key with a region suffix; the other keys are bare two-letter codes.
        /// </summary>
        [JsonProperty("zh-cn")]
        public List<ServerAddress> CnAddressList
        {
            get { return _cnAddressList; }
            set
            {
                _cnAddressList = value;
            }
        }

        [JsonProperty("jp")]
        public List<ServerAddress> JPAddressList
        {
            get { return _jpAddressList; }
            set
            {
                _jpAddressList = value;
            }
        }

        [JsonProperty("kr")]
        public List<ServerAddress> KRAddressList
        {
            get { return _krAddressList; }
            set
            {
                _krAddressList = value;
            }
        }

        [JsonProperty("es")]
        public List<ServerAddress> ESAddressList
        {
            get { return _esAddressList; }
            set
            {
                _esAddressList = value;
            }
        }

        [JsonProperty("fr")]
        public List<ServerAddress> FRAddressList
        {
            get { return _frAddressList; }
            set
            {
                _frAddressList = value;
            }
        }
    }
}
