/*
 * Holds a device's licence state as read from JSON: a numeric status code, the licence text and an
 * overdue flag. Each setter writes through SetProperty inherited from ViewModelBase rather than
 * assigning the field directly.
 */
using System.Runtime.Serialization;
using Brireria.Base.Uitls.Models;
using Newtonsoft.Json;

namespace Brireria.Core.Device.Control.TimeManager.Model
{
    /// <summary>
    /// With DataContract on the class, Json.NET serializes only members that carry JsonProperty or
    /// DataMember, so a new property needs one of those attributes to appear in JSON.
    /// </summary>
    [DataContract]
    public class AuthorizationManageInfo : ViewModelBase
    {
        private int _statusCode;
        private string _licenceInfo;
        private bool _overDue;

        /// <summary>
        /// 授权书状态
        /// </summary>
        [JsonProperty("statusCode")]
        public int StatusCode
        {
            get { return _statusCode; }
            set
            {
                SetProperty(ref _statusCode, value);
            }
        }

        /// <summary>
        /// 授权书信息
        /// </summary>
        [JsonProperty("licenceInfo")]
        public string LicenceInfo
        {
            get { return _licenceInfo; }
            set
            {
                SetProperty(ref _licenceInfo, value);
            }
        }

        /// <summary>
        /// 授权书逾期与否
        /// </summary>
        [JsonProperty("overDue")]
        public bool OverDue
        {
            get { return _overDue; }
            set
            {
                SetProperty(ref _overDue, value);
            }
        }
    }
}
