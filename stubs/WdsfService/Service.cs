// Stand-in for the WDSF web service that Wdsf.Api.Client talks to: a loopback HTTP service on
// HttpListener. It stores the JSON entries the client sends (officials, couple and team
// participants with their rounds, dances and scores, couples, competitions) per collection and
// answers reads from that store:
//   GET {collection}?field=value   entries whose fields match (text fields: contained, any case)
//   GET {collection}/{id}          one entry, 404 if missing
//   POST {collection}              stores a new entry with the next Id, 201 with Location
//   PUT {collection}/{id}          replaces an entry, keeping its Id
//   DELETE {collection}/{id}       removes an entry
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace WdsfService
{
    public class Service : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, SortedDictionary<int, JObject>> store = new Dictionary<string, SortedDictionary<int, JObject>>(StringComparer.OrdinalIgnoreCase);
        private int nextId = 1;

        /// <summary>
        /// Starts serving at a prefix such as http://127.0.0.1:5180/.
        /// </summary>
        public Service(string prefix)
        {
            this.listener.Prefixes.Add(prefix);
            this.listener.Start();
            new Thread(this.Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            this.listener.Close();
        }

        private void Serve()
        {
            while (this.listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = this.listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    lock (this.store)
                    {
                        this.Handle(context.Request, context.Response);
                    }
                }
                catch (Exception e)
                {
                    Reply(context.Response, 400, e.Message);
                }
            }
        }

        /// <summary>
        /// Requests are answered whatever their Authorization header holds, whereas the WDSF
        /// service turns away calls that lack valid credentials.
        /// </summary>
        private void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            var segments = request.Url.AbsolutePath.Trim('/').Split('/');
            if (!this.store.TryGetValue(segments[0], out var entries))
            {
                entries = new SortedDictionary<int, JObject>();
                this.store[segments[0]] = entries;
            }

            if (segments.Length == 1)
            {
                if (request.HttpMethod == "POST")
                {
                    var entry = ReadBody(request);
                    entry["Id"] = this.nextId;
                    entries[this.nextId] = entry;
                    response.Headers[HttpResponseHeader.Location] = segments[0] + "/" + this.nextId++;
                    Reply(response, 201, entry.ToString());
                    return;
                }

                var found = entries.Values.Where(e => request.QueryString.AllKeys.All(k => Matches(e, k, request.QueryString[k])));
                Reply(response, 200, new JArray(found).ToString());
                return;
            }

            var id = int.Parse(Uri.UnescapeDataString(segments[1]).Split('-').Last());
            if (!entries.ContainsKey(id))
            {
                Reply(response, 404, segments[0] + " " + id + " not found");
                return;
            }

            switch (request.HttpMethod)
            {
                case "GET":
                    Reply(response, 200, entries[id].ToString());
                    break;
                case "PUT":
                    var entry = ReadBody(request);
                    entry["Id"] = id;
                    entries[id] = entry;
                    Reply(response, 200, entry.ToString());
                    break;
                case "DELETE":
                    entries.Remove(id);
                    Reply(response, 200, "");
                    break;
                default:
                    Reply(response, 405, request.HttpMethod + " not allowed");
                    break;
            }
        }

        private static bool Matches(JObject entry, string field, string value)
        {
            var token = entry.GetValue(field, StringComparison.OrdinalIgnoreCase);
            if (token == null)
            {
                return false;
            }

            return token.Type == JTokenType.String
                ? token.ToString().IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0
                : token.ToString() == value;
        }

        private static JObject ReadBody(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                return JObject.Parse(reader.ReadToEnd());
            }
        }

        private static void Reply(HttpListenerResponse response, int status, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = "application/json";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
