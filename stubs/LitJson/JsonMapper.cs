// Stand-in for LitJson's JsonMapper, handing on to Newtonsoft.Json. src/ names the namespace only (`using LitJson;`);
// the mapper writes public fields and properties, as LitJson does, and reads them back.
using Newtonsoft.Json;

namespace LitJson
{
    public static class JsonMapper
    {
        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj); }
        public static T ToObject<T>(string json) { return JsonConvert.DeserializeObject<T>(json); }
    }
}
