/*
 * Wraps a list of package names serialized under the key packageName; the list starts empty rather
 * than null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace brireria.Core.Device.Control.NetWork
{
    [DataContract]
    public class PackageNames
    {
        [JsonProperty("packageName")]
        public List<string> Names
        {
            get { return _names; }
            set { _names = value; }
        }
        List<string> _names = new List<string>();
    }
}
