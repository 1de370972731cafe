/*
 * Defines the scroll-animation settings model and a Newtonsoft converter that coerces its speed to
 * an integer. ScrollEffect follows the same pattern as CopyOfScrollEffect: SetProperty-backed
 * properties, a constructor hook on its own PropertyChanged that calls PropertyChangedAction for
 * the five serialized names, and a finalizer that detaches both. Here Speed is an int defaulting
 * to 3, and it is read and written through ObjectToIntTypeConverter so that both numeric and
 * numeric-string JSON values load.
 */
using Newtonsoft.Json;
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Models.Enums;
using System;

namespace Brireria.Core.Program.Models.JsonModel
{
    [Serializable]
    public class ScrollEffect: ViewModelBase
    {
        [JsonIgnore]
        public Action PropertyChangedAction;
        public ScrollEffect()
        {
            PropertyChanged += ScrollEffect_PropertyChanged;
        }
        ~ScrollEffect()
        {
            PropertyChanged -= ScrollEffect_PropertyChanged;
            if (PropertyChangedAction != null)
                PropertyChangedAction = null;
        }
        private void ScrollEffect_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Speed):
                case nameof(MoveType):
                case nameof(SpeedByPixelEnable):
                case nameof(IsHeadTail): 
                case nameof(HeadTailSpacing): 
                    if (PropertyChangedAction != null)
                        PropertyChangedAction();
                    break;
            }
        }

        /// <summary>
        /// The default 3 applies when the JSON lacks "speed", since Newtonsoft runs the
        /// parameterless constructor before filling in values.
        /// </summary>
        private int speed = 3;
        [JsonProperty("speed")]
        [JsonConverter(typeof(ObjectToIntTypeConverter))]
        public int Speed
        {
            set
            {
                SetProperty(ref speed, value);
            }
            get
            {
                return speed;
            }
        }
        private MoveType moveType;
        [JsonProperty("animation")]
        public MoveType MoveType
        {
            set
            {
                SetProperty(ref moveType, value);
            }
            get
            {
                return moveType;
            }
        }
        private bool _isHeadTail = false;
        [JsonProperty("isHeadTail")]
        public bool IsHeadTail
        {
            set
            {
                SetProperty(ref _isHeadTail, value);
            }
            get
            {
                return _isHeadTail;
            }
        }

        private string _headTailSpacing = "10";
        [JsonProperty("headTailSpacing")]
        public string HeadTailSpacing
        {
            set
            {
                SetProperty(ref _headTailSpacing, value);
            }
            get
            {
                return _headTailSpacing;
            }
        }
        private bool _speedByPixelEnable = false;
        [JsonProperty("speedByPixelEnable")]
        public bool SpeedByPixelEnable
        {
            set
            {
                // Unlike the other setters, this one passes false as a third argument to
                // SetProperty.
                SetProperty(ref _speedByPixelEnable, value, false);
            }
            get
            {
                return _speedByPixelEnable;
            }
        }
    }

    /// <summary>
    /// Converts JSON numbers and whole-number strings to int on read, and writes int, float, double
    /// or numeric-string values as a JSON integer; anything else becomes null.
    /// </summary>
    public class ObjectToIntTypeConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is int || value is float || value is double)
            {
                // Convert.ToInt32 rounds to the nearest integer with ties to even, so 3.7 is
                // written as 4 and 2.5 as 2.
                writer.WriteValue(System.Convert.ToInt32(value));
            }
            else if (value is string strValue && int.TryParse(strValue, out int convertedValue))
            {
                writer.WriteValue(convertedValue);
            }
            else
            {
                writer.WriteNull();
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {
            // Integer tokens arrive as long and Float tokens as double; a double 2.5 reads as 2,
            // and a long beyond int range makes Convert.ToInt32 throw OverflowException.
            if (reader.TokenType == JsonToken.Integer || reader.TokenType == JsonToken.Float)
            {
                return System.Convert.ToInt32(reader.Value);
            }
            else if (reader.TokenType == JsonToken.String)
            {
                // Only whole-number strings parse: "12" gives 12, while "12.5" or "abc" fail and
                // return null; a null token value is treated as "0".
                if (int.TryParse((string)(reader.Value ?? "0"), out int convertedValue))
                {
                    return convertedValue;
                } 
                else
                {
                    return null;
                }
            }
            // Booleans, null tokens, objects and arrays fall through to null.
            return null;
        }
        /// <summary>
        /// Reports int, float and double as the handled types.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(int) || objectType == typeof(float) || objectType == typeof(double);
        }
    }
}
