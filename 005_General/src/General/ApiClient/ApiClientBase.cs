using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace General.ApiClient
{
    public class ApiClientBase
    {
        /// <summary>
        /// Posts data as JSON and reads the JSON reply as T. With a user the request carries basic
        /// authentication. A failed request throws a WebException, or gives default(T) when
        /// throwOnError is false.
        /// </summary>
        public static async Task<T> PostDataAsync<T>(string url, object data, IWebProxy proxy, string user, string password, bool throwOnError)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/json";
            request.Proxy = proxy;
            if (user != null)
            {
                request.Credentials = new NetworkCredential(user, password);
                request.PreAuthenticate = true;
            }

            try
            {
                var body = Encoding.UTF8.GetBytes(JsonHelper.SerializeObject(data));
                using (var stream = await request.GetRequestStreamAsync())
                {
                    await stream.WriteAsync(body, 0, body.Length);
                }

                using (var response = await request.GetResponseAsync())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    return JsonHelper.DeserializeData<T>(await reader.ReadToEndAsync());
                }
            }
            catch (WebException) when (!throwOnError)
            {
                return default(T);
            }
        }
    }
}
