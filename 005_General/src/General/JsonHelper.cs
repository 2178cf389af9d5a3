using Newtonsoft.Json;

namespace General
{
    public static class JsonHelper
    {
        public static T DeserializeData<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Without settings, references back to an object already being written (the entities'
        /// navigation properties) are skipped instead of failing.
        /// </summary>
        public static string SerializeObject(object data, JsonSerializerSettings settings = null)
        {
            return JsonConvert.SerializeObject(data, settings ?? new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
        }
    }
}
