/*
 * IJsonConverter on Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace Elnorex.Services
{
    public class JsonConverter : IJsonConverter
    {
        public T DeserializeJson<T>(string json)
        {
            // No settings are passed, so Newtonsoft's global default settings apply.
            return JsonConvert.DeserializeObject<T>(json);
        }

        public string SerializeObject(object o, bool indent = false)
        {
            // With indent set the output is indented over several lines; otherwise it is one
            // compact line.
            return JsonConvert.SerializeObject(o, indent ? Formatting.Indented : Formatting.None);
        }
    }
}
