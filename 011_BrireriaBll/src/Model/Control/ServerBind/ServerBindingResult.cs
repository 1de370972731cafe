/*
 * Model for a server-binding progress report parsed from JSON: total stage count, current stage,
 * status code and cloud code.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brireria.Bll.Model.Control.ServerBind
{
    public class ServerBindingResult
    {
        [JsonProperty("totalStatge")]
        public int TotalStatge { get; set; }
        [JsonProperty("stage", ItemConverterType = typeof(ServerBindingResultConverter))]
        public ServerBindingState CurrentStage { get; set; }
        [JsonProperty("statusCode")]
        public int StatusCode { get; set; }
        [JsonProperty("cloudCode")]
        public int CloudCode { get; set; }
    }

    /// <summary>
    /// Converts ServerBindingState to and from its integer value in JSON.
    /// </summary>
    internal class ServerBindingResultConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            if (value is ServerBindingState myEnum)
            {
                writer.WriteValue((int)myEnum);
            }
            else
            {
                writer.WriteNull();
            }
        }

        public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            // Only an integer token is turned into the enum; any other token, including a string
            // name, yields null. The cast keeps integers that match no defined member, so 99
            // becomes (ServerBindingState)99.
            if (reader.TokenType == JsonToken.Integer)
            {
                int value = Convert.ToInt32(reader.Value);
                return (ServerBindingState)value;
            }

            return null;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ServerBindingState);
        }
    }
}
