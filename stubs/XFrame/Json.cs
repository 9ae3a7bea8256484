// Stand-in for XFrame.Json of the XFrame framework, handed on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace XFrame.Json
{
    public static class JsonExtensions
    {
        public static string ObjectToJson(this object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
