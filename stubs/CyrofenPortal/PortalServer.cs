// Stand-in for the CYROFEN/ESV portal web API (/api/v1/...), which cannot be reached here.
// A loopback HTTP server (127.0.0.1) with Basic authentication that answers the routes the
// CyrofenEsvModule ApiClient calls from the data files of a folder and stores what is sent to it:
//   veranstaltung-<id>.json   an event with its competitions and officials (/api/v1/turniere/<id>;
//                             the event list /api/v1/veranstaltungen is built from these files)
//   startliste-<id>.json      the start list of event <id>
//   funktionaere.json         all officials (/api/v1/funktionaere, /api/v1/funktionaer/<id>)
//   aufstiegstabelle-<wettbewerbsart>.json  the promotion table, served for every year
// Uploads are stored under <received folder>/ergebnis, wrzettelpdf, wrzetteldigi, ausgefallen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyrofenPortal
{
    public class PortalServer : IDisposable
    {
        private readonly string dataFolder;
        private readonly string receivedFolder;
        private readonly string expectedAuthorization;
        private readonly HttpListener listener = new HttpListener();
        private Thread thread;

        public PortalServer(string dataFolder, string receivedFolder, int port, string user, string password)
        {
            this.dataFolder = dataFolder;
            this.receivedFolder = receivedFolder;
            this.expectedAuthorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
            this.Url = $"http://127.0.0.1:{port}";
            this.listener.Prefixes.Add(this.Url + "/");
        }

        public string Url { get; }

        public void Start()
        {
            this.listener.Start();
            this.thread = new Thread(this.Serve) { IsBackground = true };
            this.thread.Start();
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
                    this.Handle(context);
                }
                catch (Exception ex)
                {
                    Reply(context, 500, JsonConvert.SerializeObject(new[] { ex.Message }));
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            if (request.Headers["Authorization"] != this.expectedAuthorization)
            {
                Reply(context, 401, JsonConvert.SerializeObject(new[] { "Nicht autorisiert" }));
                return;
            }

            var path = request.Url.AbsolutePath.TrimEnd('/');
            Match m;
            if (request.HttpMethod == "GET")
            {
                if (path == "/api/v1/veranstaltungen")
                {
                    Reply(context, 200, this.EventList().ToString());
                }
                else if ((m = Regex.Match(path, @"^/api/v1/turniere/(\d+)$")).Success)
                {
                    this.ReplyFile(context, $"veranstaltung-{m.Groups[1].Value}.json");
                }
                else if ((m = Regex.Match(path, @"^/api/v1/startliste/veranstaltung/(\d+)$")).Success)
                {
                    this.ReplyFile(context, $"startliste-{m.Groups[1].Value}.json");
                }
                else if ((m = Regex.Match(path, @"^/api/v1/startliste/wettbewerbsart/(\w+)$")).Success)
                {
                    Reply(context, 200, this.StartListOfType(m.Groups[1].Value).ToString());
                }
                else if (path == "/api/v1/funktionaere")
                {
                    this.ReplyFile(context, "funktionaere.json");
                }
                else if ((m = Regex.Match(path, @"^/api/v1/funktionaer/(\w+)$")).Success)
                {
                    var official = this.Load("funktionaere.json")?.Children<JObject>().FirstOrDefault(o => (string)o["id"] == m.Groups[1].Value);
                    Reply(context, official == null ? 404 : 200, official?.ToString());
                }
                else if ((m = Regex.Match(path, @"^/api/v1/aufstiegstabelle/(\w+)/\d{4}$")).Success)
                {
                    this.ReplyFile(context, $"aufstiegstabelle-{m.Groups[1].Value}.json");
                }
                else
                {
                    Reply(context, 404, null);
                }

                return;
            }

            byte[] body;
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                body = memory.ToArray();
            }

            if (request.HttpMethod != "POST" || !(m = Regex.Match(path, @"^/api/v1/(ergebnis|wrzettelpdf|ausgefallen|wrzetteldigi)/(\d+)(?:/(\w+))?$")).Success)
            {
                Reply(context, 404, JsonConvert.SerializeObject(new[] { "Unbekannte Adresse " + path }));
                return;
            }

            var kind = m.Groups[1].Value;
            var competitionId = int.Parse(m.Groups[2].Value);
            if (!this.CompetitionExists(competitionId))
            {
                Reply(context, 404, JsonConvert.SerializeObject(new[] { $"Turnier {competitionId} nicht gefunden" }));
                return;
            }

            var folder = Path.Combine(this.receivedFolder, kind);
            Directory.CreateDirectory(folder);
            switch (kind)
            {
                case "ergebnis":
                    var checksum = request.Headers["X-CYROFEN-Pruefsumme"];
                    if (checksum == null || checksum != Sha1(body).Substring(0, 6))
                    {
                        Reply(context, 400, JsonConvert.SerializeObject(new[] { "Die Prüfsumme stimmt nicht mit dem Ergebnis überein" }));
                        return;
                    }

                    JToken.Parse(Encoding.UTF8.GetString(body));
                    File.WriteAllBytes(Path.Combine(folder, competitionId + ".json"), body);
                    Reply(context, 200, "Das Ergebnis wurde gespeichert");
                    return;
                case "wrzettelpdf":
                    var files = ParseMultipart(request.ContentType, body);
                    if (files == null || files.Count == 0 || files.Values.Any(f => Encoding.ASCII.GetString(f, 0, Math.Min(5, f.Length)) != "%PDF-"))
                    {
                        Reply(context, 400, JsonConvert.SerializeObject(new[] { "Ungültiger Upload: erwartet werden PDF-Dateien als multipart/form-data" }));
                        return;
                    }

                    var pdfFolder = Path.Combine(folder, competitionId.ToString());
                    Directory.CreateDirectory(pdfFolder);
                    foreach (var file in files)
                    {
                        File.WriteAllBytes(Path.Combine(pdfFolder, Path.GetFileName(file.Key)), file.Value);
                    }

                    Reply(context, 200, "Das Ergebnis wurde gespeichert");
                    return;
                default:
                    JToken.Parse(Encoding.UTF8.GetString(body));
                    var name = m.Groups[3].Success ? $"{competitionId}-{m.Groups[3].Value}.json" : competitionId + ".json";
                    File.WriteAllBytes(Path.Combine(folder, name), body);
                    Reply(context, 200, JsonConvert.SerializeObject(new { code = 200, fehler = (string)null, detail = "Gespeichert" }));
                    return;
            }
        }

        /// <summary>
        /// Parts of a multipart/form-data body by file name. Null when the body does not end with the
        /// closing boundary (only line breaks may follow it).
        /// </summary>
        private static Dictionary<string, byte[]> ParseMultipart(string contentType, byte[] body)
        {
            var boundaryMatch = Regex.Match(contentType ?? "", "boundary=\"?([^\";]+)");
            if (!boundaryMatch.Success)
            {
                return null;
            }

            var latin = Encoding.GetEncoding(28591);
            var text = latin.GetString(body);
            var delimiter = "--" + boundaryMatch.Groups[1].Value;
            var end = text.LastIndexOf(delimiter + "--", StringComparison.Ordinal);
            if (end < 0 || text.Substring(end + delimiter.Length + 2).Trim('\r', '\n').Length > 0)
            {
                return null;
            }

            var result = new Dictionary<string, byte[]>();
            var parts = text.Substring(0, end).Split(new[] { delimiter }, StringSplitOptions.None).Skip(1);
            foreach (var part in parts)
            {
                var headerEnd = Regex.Match(part, @"\r?\n\r?\n");
                var headers = part.Substring(0, headerEnd.Index);
                var content = part.Substring(headerEnd.Index + headerEnd.Length);
                // The line break that ends the file content before the next boundary (CRLF or LF).
                content = content.Substring(0, content.Length - (content.EndsWith("\r\n") ? 2 : content.EndsWith("\n") ? 1 : 0));
                var fileName = Regex.Match(headers, "filename=\"([^\"]+)\"");
                if (!fileName.Success || !headers.Contains("application/pdf"))
                {
                    return null;
                }

                result[fileName.Groups[1].Value] = latin.GetBytes(content);
            }

            return result;
        }

        private JArray EventList()
        {
            var list = new JArray();
            foreach (var file in Directory.GetFiles(this.dataFolder, "veranstaltung-*.json").OrderBy(f => f))
            {
                var ev = Read(file);
                list.Add(new JObject
                {
                    ["id"] = ev["id"], ["datumVon"] = ev["datumVon"], ["datumBis"] = ev["datumBis"],
                    ["ort"] = ev["turnierstaette"]?["ort"], ["titel"] = ev["titel"]
                });
            }

            return list;
        }

        private JObject StartListOfType(string competitionType)
        {
            var starters = new JArray();
            foreach (var file in Directory.GetFiles(this.dataFolder, "startliste-*.json"))
            {
                foreach (var starter in Read(file)["starter"].Children<JObject>())
                {
                    if (starter["startbuch"].Any(s => (string)s["wettbewerbsart"] == competitionType))
                    {
                        starters.Add(starter);
                    }
                }
            }

            return new JObject { ["status"] = 1, ["nachmeldungen"] = new JArray(), ["starter"] = starters };
        }

        private bool CompetitionExists(int competitionId)
        {
            return Directory.GetFiles(this.dataFolder, "veranstaltung-*.json")
                .Any(f => Read(f)["turniere"].Any(t => (int)t["id"] == competitionId));
        }

        private JToken Load(string fileName)
        {
            var file = Path.Combine(this.dataFolder, fileName);
            return File.Exists(file) ? Read(file) : null;
        }

        /// <summary>
        /// Dates stay as the file writes them.
        /// </summary>
        private static JToken Read(string file)
        {
            using (var reader = new JsonTextReader(new StreamReader(file)) { DateParseHandling = DateParseHandling.None })
            {
                return JToken.ReadFrom(reader);
            }
        }

        private void ReplyFile(HttpListenerContext context, string fileName)
        {
            var data = this.Load(fileName);
            Reply(context, data == null ? 404 : 200, data?.ToString());
        }

        private static void Reply(HttpListenerContext context, int status, string body)
        {
            context.Response.StatusCode = status;
            var bytes = Encoding.UTF8.GetBytes(body ?? "");
            if (body != null)
            {
                context.Response.ContentType = body.StartsWith("{") || body.StartsWith("[") ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
            }

            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static string Sha1(byte[] data)
        {
            using (var sha1 = SHA1.Create())
            {
                return string.Concat(sha1.ComputeHash(data).Select(b => b.ToString("x2")));
            }
        }
    }
}
