/*
 * Reports usage events to a remote tracking endpoint. Track fills the caller's properties object
 * with machine and app details in BuildTrackingEvent and wraps it in a TrackingEvent. EncodeData
 * turns the event into a gzip-compressed, Base64, URL-escaped string, and SendTrackingData posts
 * it as a form body. The post waits synchronously for the response, so Track blocks its caller for
 * up to the client timeout. Failures at any stage are logged and are not passed back to the
 * caller.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Net.Http;
using Newtonsoft.Json;
using Config;
using Brireria.Base.Log;
using Brireria.Base.TrackingPoint.Config;
using Brireria.Base.TrackingPoint.Helper;
using Brireria.Base.TrackingPoint.Models;
using Brireria.Base.TrackingPoint.Models.Enums;
using Brireria.Base.TrackingPoint.Models.Properties;

namespace Brireria.Base.TrackingPoint.Services
{
    /// <summary>
    /// 埋点服务实现类
    /// </summary>
    public class TrackingPointServices : ITrackingPointServices
    {
        /// <summary>
        /// One client per service instance is reused for every post. Its 10-second timeout bounds
        /// how long Track can block.
        /// </summary>
        private readonly HttpClient _httpClient;

        public TrackingPointServices()
        {
            _httpClient = new HttpClient
            {
                Timeout = TimeSpan.FromSeconds(10)
            };
        }
        /// <summary>
        /// 统一埋点接口
        /// </summary>
        /// <typeparam name="T">埋点属性类型</typeparam>
        /// <param name="eventName">埋点事件名称</param>
        /// <param name="properties">埋点属性</param>
        public void Track<T>(TrackingEventName eventName, T properties) where T : BaseTrackingProperties
        {
            try
            {
                NLogHelper.LogInfo(LogModuleType.TrackingPoint, $"Track 开始: {eventName}");
                // The event holds a reference to the same properties object, so changes made to
                // properties after this line still appear in the serialized payload.
                var trackingEvent = BuildTrackingEvent(properties, eventName);

                // 如果是 ExpressStartProperties，设置 ExpressTime
                if (properties is ExpressStartProperties expressProps)
                {
                    // This must run before EncodeData, because serialization captures the value.
                    // It makes express_time equal to the outer event time.
                    expressProps.ExpressTime = trackingEvent.Time;
                }

                var encodedData = EncodeData(trackingEvent);
                SendTrackingData(encodedData);
                NLogHelper.LogInfo(LogModuleType.TrackingPoint, $"Track 结束: {eventName}");
            }
            catch (Exception ex)
            {
                // Exceptions from building, encoding or logging end here, so Track never throws to
                // its caller.
                NLogHelper.LogError(LogModuleType.TrackingPoint, $"发送埋点失败: {eventName}", ex);
            }
        }
        /// <summary>
        /// 构建埋点事件
        /// </summary>
        private static TrackingEvent BuildTrackingEvent<T>(
            T baseTrackingProperties, 
            TrackingEventName trackingEventName) where T : BaseTrackingProperties
        {
            // 获取当前系统的MAC地址
            var macAddresses = SystemInfoHelper.GetMacAddresses();
            // The first MAC address becomes the distinct_id for this machine, while the full list
            // goes into MacVar.
            var macAddress = SystemInfoHelper.GetFirstMacAddress();
            
            // 获取本机IP地址
            var ipAddresses = SystemInfoHelper.GetIpAddresses();
            
            var osInfo = SystemInfoHelper.GetOperatingSystem();
            var versionName = CommonAppConfig.VersionName;
            var workModelName = CommonAppConfig.AppCurrentWorkModel.GetAppWorkModelName();
            // The time is in Unix milliseconds (UTC) and is shared by the event time and, for
            // express events, ExpressTime.
            var currentTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

            baseTrackingProperties.MacVar = macAddresses ?? [];
            // Addresses are comma-joined, so two addresses give "a,b", and an empty list gives an
            // empty string.
            baseTrackingProperties.IpVar = ipAddresses.Count > 0 ? string.Join(",", ipAddresses) : string.Empty;
            baseTrackingProperties.OsVar = osInfo ?? string.Empty;
            baseTrackingProperties.ExpressVersionCode = versionName;
            baseTrackingProperties.ExpressWorkMode = workModelName ?? string.Empty;
            baseTrackingProperties.IsDemoVar = OperationTypeConverter.ToYesNoString(CommonAppConfig.IsHighLevelLogin);
            return new TrackingEvent
            {
                DistinctId = macAddress,
                Time = currentTime,
                Event = trackingEventName,
                Type = TrackingEventType.track,
                Properties = baseTrackingProperties
            };
        }
        /// <summary>
        /// 编码数据
        /// </summary>
        private string EncodeData(TrackingEvent trackingEvent)
        {
            // A one-element list makes the JSON an array, which is the form the data_list field
            // carries.
            var events = new[] { trackingEvent }.ToList();
            var jsonString = JsonConvert.SerializeObject(events, Formatting.None);
            var jsonBytes = Encoding.UTF8.GetBytes(jsonString);

            // 进行GZIP压缩
            using var memoryStream = new MemoryStream();
            // The inner using closes the gzip stream before ToArray so the compressed trailer is
            // written. Reading the buffer earlier would give incomplete data.
            using (var gzipStream = new System.IO.Compression.GZipStream(memoryStream, 
                System.IO.Compression.CompressionMode.Compress))
            {
                gzipStream.Write(jsonBytes, 0, jsonBytes.Length);
            }

            // 获取压缩后的数据并进行Base64编码
            var compressedData = memoryStream.ToArray();
            var base64String = Convert.ToBase64String(compressedData);
            // Base64 can contain '+', '/' and '=', which form decoding would alter, so they are
            // percent-escaped.
            return Uri.EscapeDataString(base64String);
        }

        /// <summary>
        /// 发送埋点数据
        /// </summary>
        private void SendTrackingData(string encodedData)
        {
            try
            {
                // 构建完整的POST数据（按照Android实现格式：gzip=1&data_list=...）
                var postData = $"gzip=1&data_list={encodedData}";

                // The URL is read on every call, so a changed URL takes effect on the next event.
                var trackingUrl = TrackingPointConfig.Instance.TrackingUrl;
                var content = new StringContent(postData, Encoding.UTF8, "application/x-www-form-urlencoded");
                
                var response = _httpClient.PostAsync(trackingUrl, content).GetAwaiter().GetResult();

                // A non-success status is only logged, and nothing is retried.
                if (!response.IsSuccessStatusCode)
                {
                    NLogHelper.LogError(LogModuleType.TrackingPoint, $"埋点发送失败，状态码: {response.StatusCode}");
                }
            }
            catch (Exception ex)
            {
                // Timeouts and network errors are caught here, so send failures are logged by this
                // method rather than by Track.
                NLogHelper.LogError(LogModuleType.TrackingPoint, "发送埋点数据异常", ex);
            }
        }
    }
}
