/*
 * Wraps a single licence text string under the JSON key licenceinfo, all lowercase, which differs
 * in case from the licenceInfo key used by AuthorizationManageInfo.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using System.Runtime.Serialization;

namespace Brireria.Core.Device.Control.TimeManager.Model
{
    [DataContract]
    public class LicenceInfo:ViewModelBase
    {
        private string _licenceinfo;

        /// <summary>
        /// 授权信息
        /// </summary>
        [JsonProperty("licenceinfo")]
        public string Licenceinfo
        {
            get { return _licenceinfo; }
            set
            {
                SetProperty(ref _licenceinfo, value);
            }
        }
    }
}
