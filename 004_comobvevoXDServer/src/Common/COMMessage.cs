using System.Text;
using Newtonsoft.Json;

namespace com.obvevo.Common
{
    /// <summary>
    /// Message exchanged with the eJudge devices as UTF-8 JSON; AppID tells its kind (COMAppId).
    /// </summary>
    public class COMMessage
    {
        public int AppID { get; set; }

        public static T FromJson<T>(byte[] data) where T : COMMessage
        {
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data));
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
