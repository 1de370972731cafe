using System;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Brireria.Base.Log;

namespace Brireria.Base.Utils.Helper
{
    public static class iJsonConvert
    {
        private static JsonSerializerSettings jsetting;

        /// <summary>
        /// formatting 1 produces indented output; any other value produces compact output. A null
        /// object gives an empty string, not "null".
        /// </summary>
        public static string SerializeObject(object obj, int formatting = 1)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            InitSettings();
            return formatting == 1 ? JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.Indented, jsetting) : JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.None, jsetting);
        }

        /// <summary>
        /// Same as the int form; Formatting.Indented is 1 and Formatting.None is 0.
        /// </summary>
        public static string SerializeObject(object obj, Newtonsoft.Json.Formatting formatting) => SerializeObject(obj, (int)formatting);

        public static object DeserializeObject(string json, Type type)
        {
            InitSettings();
            return JsonConvert.DeserializeObject(json, type, jsetting);
        }

        public static T DeserializeObject<T>(this string json)
        {
            try
            {
                if (string.IsNullOrEmpty(json))
                {
                    return default(T);
                }
                InitSettings();
                return JsonConvert.DeserializeObject<T>(json, jsetting);
            }
            catch (System.Exception ex)
            {
                NLogHelper.LogError("iJsonConvert DeserializeObject Exception", ex);
                return default(T);
            }

        }

        public static T CopyObject<T>(this T originalT)
        {
            try
            {
                // A deep copy through JSON round-tripping: null members are dropped and only
                // serializable state survives.
                return DeserializeObject<T>(SerializeObject(originalT));
            }
            catch (System.Exception ex)
            {
                NLogHelper.LogError("CopyObject Exception", ex);
                return default(T);
            }
        }




        private static void InitSettings()
        {
            if (jsetting == null)
            {
                jsetting = new JsonSerializerSettings
                {
                    ObjectCreationHandling = ObjectCreationHandling.Replace
                };
            }
            // Null members are omitted when serializing and skipped when deserializing.
            jsetting.NullValueHandling = NullValueHandling.Ignore;
        }
        /// <summary>
        /// 判断是否JSON数据
        /// </summary>
        /// <param name="json">原始数据</param>
        /// <returns></returns>
        public static bool IsJson(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return false;
            }
            json = json.Trim();
            // A shape check only: it tests the brackets at each end, not whether the JSON is
            // valid.
            string regex = @"^(\[.*\]$|\{.*\}$)";
            return RegexHelper.IsTryMatch(json, regex, RegexOptions.None);
        }


        public static string MinifyJsonWithConvert(string json, bool escapedQuotes = false)
        {
            string minified = JsonConvert.SerializeObject(JsonConvert.DeserializeObject(json), Newtonsoft.Json.Formatting.None);
            if (escapedQuotes)
            {
                // Existing escaped quotes are doubled first, then every quote is escaped, so the
                // result can be embedded inside another JSON string.
                return minified.Replace(@"\""", @"\\\""").Replace(@"""", @"\""");
            }
            return minified;
        }
        public static string MinifyJsonWithConvertV2(string json)
        {
            // Throws on invalid JSON instead of returning a fallback.
            var jt = JToken.Parse(json);

            //Indented输出带格式的定制排版，如果传入空参或true则输出带排版；
            //false则不带格式排版
            return jt.ToString(Formatting.None);
        }

        public static string? SetJsonValue(string jsonStr, string jsonKey, string jsonVluae)
        {
            JObject jsonObj = JObject.Parse(jsonStr);

            if (jsonObj.ContainsKey(jsonKey))
            {
                // Only existing top-level keys are replaced, and the new value is always stored as
                // a string; the result is indented.
                jsonObj[jsonKey] = jsonVluae;
            }

            return jsonObj.ToString();
        }
    }
}
