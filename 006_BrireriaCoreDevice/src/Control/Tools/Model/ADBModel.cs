/*
 * Carries a single numeric USB state compared against USB_UNAVAILABLE 1 and USB_AVAILABLE 2; the
 * default 0 matches neither.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Device.Control.Tools.Model
{
    public class ADBModel : ViewModelBase
    {
        public static readonly double USB_UNAVAILABLE = 1;
        public static readonly double USB_AVAILABLE = 2;

        [JsonProperty("value")]
        public double Value { get; set; }
    }
}
