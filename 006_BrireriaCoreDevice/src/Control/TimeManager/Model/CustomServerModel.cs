/*
 * Records a custom time server entry for one device serial: address, numeric type, service kind
 * and last update time.
 */
using System;
using Brireria.Core.Device.Model.Device;

namespace Brireria.Core.Device.Control.TimeManager.Model
{
    [Serializable]
    public class CustomServerModel
    {
       public string address { get; set; }
       public int type { get; set; }
       public DateTime UpdateTime { get; set; }
       public string DeviceSN { get; set; }
       public NTPServiceType ServiceType { get; set; }
    }
}
