// Stand-in for the MyHeats web service, which cannot be reached here: a loopback HTTP server
// (127.0.0.1) for the paths the desktop program's MyHeatsService posts to. Each path keeps the
// JSON entries posted to it, a later entry replacing the one of the same key (Id, or
// CompetitionId/CoupleId for placings):
//   POST /competitions, /couples, /placings   stores the posted array, answers the path's entries
//   GET  the same paths                       answers the path's entries
// Usage: MyHeats [port]   (default 8092, the port of the program's default MyHeatsBaseUrl)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace MyHeats
{
    public class HeatsServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        private readonly Dictionary<string, Dictionary<string, JObject>> entries = new Dictionary<string, Dictionary<string, JObject>>
        {
            { "competitions", new Dictionary<string, JObject>() },
            { "couples", new Dictionary<string, JObject>() },
            { "placings", new Dictionary<string, JObject>() }
        };

        public HeatsServer(int port)
        {
            this.Url = $"http://127.0.0.1:{port}";
            this.listener.Prefixes.Add(this.Url + "/");
            this.listener.Start();
            new Thread(this.Serve) { IsBackground = true }.Start();
        }

        public string Url { get; }

        public static void Main(string[] args)
        {
            using (var server = new HeatsServer(args.Length > 0 ? int.Parse(args[0]) : 8092))
            {
                Console.WriteLine($"MyHeats stand-in on {server.Url}; Ctrl+C stops it.");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        /// <summary>
        /// The entries stored under a path, e.g. "competitions".
        /// </summary>
        public JArray Stored(string path)
        {
            lock (this.entries)
            {
                return new JArray(this.entries[path].Values);
            }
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

                var path = context.Request.Url.AbsolutePath.Trim('/');
                if (!this.entries.ContainsKey(path))
                {
                    Reply(context.Response, 404, path + " not found");
                    continue;
                }

                try
                {
                    if (context.Request.HttpMethod == "POST")
                    {
                        using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        {
                            lock (this.entries)
                            {
                                foreach (JObject entry in JArray.Parse(reader.ReadToEnd()))
                                {
                                    this.entries[path][(string)entry["Id"] ?? entry["CompetitionId"] + "/" + entry["CoupleId"]] = entry;
                                }
                            }
                        }
                    }

                    Reply(context.Response, 200, this.Stored(path).ToString());
                }
                catch (Exception e)
                {
                    Reply(context.Response, 400, e.Message);
                }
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
