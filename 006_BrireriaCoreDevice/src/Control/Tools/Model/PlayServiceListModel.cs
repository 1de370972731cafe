/*
 * Wraps the serviceInfos array of service states; the list stays null when the JSON lacks that
 * key.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using System.Collections.Generic;

namespace Brireria.Core.Device.Control.Tools.Model
{
    public class PlayServiceListModel : ViewModelBase
    {
        [JsonProperty("serviceInfos")]
        public List<ServiceModel> ServiceInfos { get; set; }
    }
}
