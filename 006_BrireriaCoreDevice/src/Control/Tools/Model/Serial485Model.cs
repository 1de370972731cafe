/*
 * Carries the Serial485 state value: SERIAL_485_ENABLE is 1, SERIAL_485_DISABLE is 2, and the
 * default 0 matches neither.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;

namespace Brireria.Core.Device.Control.Tools.Model
{
    public class Serial485Model : ViewModelBase
    {
        public static readonly int SERIAL_485_ENABLE = 1;
        public static readonly int SERIAL_485_DISABLE = 2;
        [JsonProperty("value")]
        public int Value { get; set; }
    }
}
