/*
 * Binding model for one GPS enable flag under the enable key; writes to Enable go through the
 * inherited SetProperty with the private _enable field instead of a plain assignment.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using System.Runtime.Serialization;

namespace Brireria.Core.Device.Control.NetWork.model
{
    /// <summary>
    /// GPS定位信息
    /// </summary>
    [DataContract]
    public class GPSLocationInfo : ViewModelBase
    {
        /// <summary>
        /// GPD定位
        /// </summary>
        [JsonProperty("enable")]
        public bool Enable
        {
            get { return _enable; }
            set { SetProperty(ref _enable, value); }
        }
                
        /// <summary>
        /// GPD定位
        /// </summary>
        private bool _enable;


    }
}
