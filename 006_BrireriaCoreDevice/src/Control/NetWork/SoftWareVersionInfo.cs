/*
 * Describes one installed package: its name, version name, numeric version code, a network
 * permission flag, a label and a status. The class has [DataContract], so Json.NET writes only
 * members marked with JsonProperty.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace brireria.Core.Device.Control.NetWork
{
    [DataContract]
    public class SoftwareVersionInfo
    {
        [JsonProperty("packageName")]
        public string PackageName
        {
            get { return _packageName; }
            set { _packageName = value; }
        }

        /// <summary>
        /// The C# name Version maps to the key versionName; the number is kept separately in
        /// VersionCode.
        /// </summary>
        [JsonProperty("versionName")]
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        [JsonProperty("versionCode")]
        public int VersionCode
        {
            get { return _versionCode; }
            set { _versionCode = value; }
        }

        [JsonProperty("isNetWorkPermission")]
        public bool IsNetWorkPermission
        {
            get { return _isNetWorkPermission; }
            set { _isNetWorkPermission = value; }
        }

        [JsonProperty("label")]
        public string Label { get; set; }

        /// <summary>
        /// Has no JsonProperty, so under the DataContract opt-in rule it is left out of JSON.
        /// </summary>
        public SoftwareStatus Status { get; set; }

        string _packageName;
        string _version;
        int _versionCode;
        bool _isNetWorkPermission;
    }
}
