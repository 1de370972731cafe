/*
 * Newtonsoft.Json shapes for a channel list reply: ChannelList holds the autoChannel value plus a
 * result list of ChannelResult entries, each carrying four int fields.
 */
using Newtonsoft.Json;

namespace Brireria.Core.Device.Control.NetWork.model
{
   public class ChannelResult
   {
       [JsonProperty("value")]
       public int Value { get; set; }

       [JsonProperty("frequency")]
       public int Frequency { get; set; }

       [JsonProperty("apChannel")]
       public int ApChannel { get; set; }

       [JsonProperty("apBand")]
       public int ApBand{ get; set; }

   }
    public class ChannelList
    {
        /// <summary>
        /// Result has no initializer, so it stays null when the reply lacks a result key.
        /// </summary>
        [JsonProperty("result")]
        public List<ChannelResult> Result { get; set; }

        [JsonProperty("autoChannel")]
        public int AutoChannel { get; set; }
    }
}
