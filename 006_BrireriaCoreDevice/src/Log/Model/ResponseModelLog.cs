/*
 * Newtonsoft.Json request and reply bodies for LogRepository's service-status and system-log
 * configuration calls. ServiceStatusObj travels both ways, SysLogConfigPara is what the properties
 * endpoint returns, and SetSysLogConfigPara is the smaller body posted to change it, without the
 * availablePaths list.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brireria.Core.Device.Log.Model
{
	public class ServiceStatusObj
	{
		[JsonProperty("serviceStatus")]
        public List<ServiceStatus> ServiceStatuss { get; set; }

        public class ServiceStatus
        {
            [JsonProperty("state")]
            public int State { get; set; }

            /// <summary>
            /// 服务类型： WEBSERVER :Web服务 SSH :SSH服务
            /// </summary>
            [JsonProperty("type")]
            public string Type { get; set; }

            [JsonProperty("persisted")]
            public bool Persisted { get; set; }
        }
    }
	
	public class GetServiceStatusData
	{
		 /// <summary>
		 /// A public field without JsonProperty, so Newtonsoft serializes it under the name value;
		 /// it holds the strings sent in the status query.
		 /// </summary>
		 public List<string> value;
    }

    public class SysLogConfigPara
    {
        [JsonProperty("basePath")]
        public string BasePath { get; set; }

        [JsonProperty("mode")]
        public string Mode { get; set; }

        [JsonProperty("level")]
        public string Level { get; set; }

        /// <summary>
        /// Both limits are int, unlike the long disk sizes in AvailablePath; the demo uses 1024 for
        /// the single limit and 10240 for the total.
        /// </summary>
        [JsonProperty("totalLimitSize")]
        public int TotalLimitSize { get; set; }

        [JsonProperty("singleLimitSize")]
        public int SingleLimitSize { get; set; }

        [JsonProperty("availablePaths")]
        public List<AvailablePath> AvailablePaths { get; set; }

        public class AvailablePath
        {
            [JsonProperty("freeSize")]
            public long FreeSize { get; set; }


            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("path")]
            public string Path { get; set; }

            [JsonProperty("totalSize")]
            public long TotalSize { get; set; }

            [JsonProperty("type")]
            public string Type { get; set; }
        }
    }

    /// <summary>
    /// With DataContract present, Newtonsoft serializes only opted-in members, and each property
    /// here opts in through its JsonProperty.
    /// </summary>
    [DataContract]
    public class SetSysLogConfigPara
    {
        [JsonProperty("basePath")]
        public string BasePath { get; set; }

        [JsonProperty("mode")]
        public string Mode { get; set; }

        [JsonProperty("level")]
        public string Level { get; set; }

        [JsonProperty("totalLimitSize")]
        public int TotalLimitSize { get; set; }

        [JsonProperty("singleLimitSize")]
        public int SingleLimitSize { get; set; }
    }
}
