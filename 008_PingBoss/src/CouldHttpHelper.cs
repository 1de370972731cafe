/*
 * Builds a URL from a template, gets its text through one shared HttpClientbase, and deserializes
 * only the "data" property into the requested type, returning the default when the text is blank
 * or lacks "data"; downloads go through the same client.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PingBoss.Mode;
using Brireria.Base.Network.CloudHttp;

namespace PingBoss
{
    public class CouldHttpHelper
    {
        private HttpClientbase _httpClientbase;
        
        public CouldHttpHelper()
        {
            _httpClientbase = new HttpClientbase();
        }

        
        public T GetObjectResponse<T>(string template, params object[] args)
        {
            // For example, template "items/{0}" with argument 7 gives "items/7".
            string url = string.Format(template, args);
            var str_json = _httpClientbase.GetHttpResponse(url);
            if (!string.IsNullOrWhiteSpace(str_json))
            {
                var data = JObject.Parse(str_json)["data"];
                if (data == null) return default(T);
                return JsonConvert.DeserializeObject<T>(data.ToString());
            }
            else
            {
                return default(T);
            }
        }

        public bool DownLoadResponse(string desFilePath, string url)
        {
            return _httpClientbase.DownLoadFile(desFilePath, url);
        }
    }
}
