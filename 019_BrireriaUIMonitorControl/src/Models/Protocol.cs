/*
 * Plain classes that Newtonsoft.Json fills from camel-case JSON keys. A Protocol holds a read
 * command string and one ReplyRegular. That ReplyRegular holds the header, length and verification
 * settings plus a list of FunctionRegular entries, each with a start index, length, unit and two
 * integer fields. No behaviour lives here: the types only carry values between the JSON text and
 * the code that reads them.
 */
using Newtonsoft.Json;


namespace Brireria.UI.MonitorControl.Models
{
    public class Protocol
    {
        [JsonProperty("commandRead")]
        public string CommandRead { get; set; }

        [JsonProperty("replyRegular")]
        public ReplyRegular ReplyRegular { get; set; }
    }

    public class ReplyRegular
    {
        [JsonProperty("frameHeader")]
        public string FrameHeader { get; set; }

        [JsonProperty("headerIndex")]
        public int HeaderIndex { get; set; }

        [JsonProperty("headerLen")]
        public int HeaderLen { get; set; }

        [JsonProperty("replyLen")]
        public int ReplyLen { get; set; }

        /// <summary>
        /// There is no initializer, so a JSON document without this key leaves the list null rather
        /// than empty.
        /// </summary>
        [JsonProperty("aFunctionRegular")]
        public List<FunctionRegular> AFunctionRegular { get; set; }

        [JsonProperty("verifyIndex")]
        public int VerifyIndex { get; set; }

        [JsonProperty("verifyLen")]
        public int VerifyLen { get; set; }

        [JsonProperty("verifyDataUnit")]
        public int VerifyDataUnit { get; set; }

        [JsonProperty("verificationMode")]
        public int VerificationMode { get; set; }
    }

    /// <summary>
    /// Each entry describes one slice of a reply, starting at DataStartIndex and running DataLen
    /// units.
    /// </summary>
    public class FunctionRegular
    {
        [JsonProperty("subProtocolFunction")]
        public int SubProtocolFunction { get; set; }

        [JsonProperty("dataStartIndex")]
        public int DataStartIndex { get; set; }

        [JsonProperty("dataLen")]
        public int DataLen { get; set; }

        [JsonProperty("dataUnit")]
        public string DataUnit { get; set; }

        [JsonProperty("dataInd")]
        public int DataInd { get; set; }
    }
}
