/*
 * Wraps a JSON-over-HTTP portal behind typed calls: the public methods only build a path under
 * baseUrl and hand it to GetResource for reads, SaveResource or SaveJson for posted JSON, or
 * UploadFile for multipart PDF uploads. Each request opens a fresh WebClient, applies SetupProxy,
 * and sends Basic credentials plus a user-agent carrying the token chosen once in the constructor.
 * Reads turn server errors into exceptions. Both JSON writers instead return a string array of
 * messages for most outcomes, and UploadFile returns only when the reply contains a fixed success
 * phrase.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using CyrofenEsvModule.Model;
using DataModel.Models;
using General;
using NLog;

namespace CyrofenEsvModule
{
    /// <summary>
    /// Shape of the JSON body the server sends back after a write; SaveResource and SaveJson read
    /// only fehler and ignore code and detail.
    /// </summary>
    public class ApiResult
    {
        public int code { get; set; }
        public string fehler { get; set; }
        public string detail { get; set; }
    }


    public class ApiClient
    {
        private const string SoftwareName = "TPS.net";
        private readonly string baseUrl;
        private readonly string userName;
        private readonly string password;
        /// <summary>
        /// Default token for plain-HTTP base URLs; the constructor replaces it for HTTPS, and it is
        /// sent inside the user-agent header of every request.
        /// </summary>
        private readonly string token = "YOUR_HTTP_API_TOKEN";
        private Logger logger = LogManager.GetCurrentClassLogger();

        public ApiClient(string baseUrl, string userName, string password)
        {
            this.baseUrl = baseUrl;
            this.userName = userName;
            this.password = password;
            if (baseUrl.ToLower().StartsWith("https:"))
            {
                token = "YOUR_HTTPS_API_TOKEN";
            }
        }

        public IEnumerable<Funktionaer> GetAllFunktionaere()
        {
            const string path = "/api/v1/funktionaere";
            return GetResource<IEnumerable<Funktionaer>>(path);
        }

        public Model.Startliste GetStarterByVeranstaltung(int eventId)
        {
            string path = $"/api/v1/startliste/veranstaltung/{eventId}";
            // Passes a versioned media type that GetResource sends as both Content-Type and
            // Accept.
            return GetResource<Model.Startliste>(path, "application/vnd.tanzsport.esv.v1.startliste.l2+json");
        }

        public Model.Startliste GetStarterByCompetitionType(string competitionType)
        {
            string path = $"/api/v1/startliste/wettbewerbsart/{competitionType}";
            return GetResource<Model.Startliste>(path);
        }

        public IEnumerable<EventListElement> GetEvents()
        {
            const string path = "/api/v1/veranstaltungen";
            return GetResource<List<EventListElement>>(path);
        }

        public Model.Veranstaltung GetVeranstaltung(int eventId)
        {
            string path = $"/api/v1/turniere/{eventId}";
            return GetResource<Model.Veranstaltung>(path, "application/vnd.tanzsport.esv.v1.veranstaltung.l2+json");
        }

        public IEnumerable<Funktionaer> GetFunktionaere()
        {
            const string path = "/api/v1/funktionaere";
            return GetResource<IEnumerable<Funktionaer>>(path);
        }

        public Funktionaer GetFunktionaer(string cyrofenId)
        {
            string path = "/api/v1/funktionaer/" + cyrofenId;
            try
            {
                return GetResource<Funktionaer>(path);
            }
            catch (WebException e)
            {
                // Returns null only when a 404 reaches here still as a WebException, which happens
                // when GetResource rethrows unchanged because the error body was empty or
                // unreadable; a 404 with a non-empty body arrives as a plain Exception and escapes
                // this catch.
                if (e.Response is HttpWebResponse && ((HttpWebResponse)e.Response).StatusCode == HttpStatusCode.NotFound)
                {
                    return null;
                }
                throw;
            }
        }

        public Model.Aufstiegstabelle[] GetAufstiegstabelle()
        {
            // The year comes from the local clock, so a call at year end and one after it hit
            // different tables.
            string path = $"/api/v1/aufstiegstabelle/einzel/{DateTime.Now.Year}";
            try
            {
                return GetResource<Aufstiegstabelle[]>(path);
            }
            catch (Exception)
            {
                // Any failure, whether network, HTTP or deserialization, yields an empty array, so
                // callers cannot tell "no table" from "request failed".
                return new Aufstiegstabelle[] { };
            }
        }

        public string[] SaveResult(string json, string checksum, string cyrofenId)
        {
            string path = "/api/v1/ergebnis/" + cyrofenId;
            // The checksum string must be at least six characters, because SaveJson sends only its
            // first six as a header.
            return SaveJson(json, path, checksum);
        }

        public void UploadJudgingSheets(IEnumerable<string> files, string cyrofenId)
        {
            string path = "/api/v1/wrzettelpdf/" + cyrofenId;
            UploadFile(path, files);
        }

        public string[] SendCanceledCompetition(AusgefallenesTurnier turnier, string cyrofenId)
        {
            string path = "/api/v1/ausgefallen/" + cyrofenId;
            // False means no checksum header is added for these bodies.
            return SaveResource(turnier, path, false);
        }

        public string[] UploadDigitalJudgingSheets(DigitalJudgingSheet[] sheets, string cyrofenId, string round)
        {
            string path = "/api/v1/wrzetteldigi/" + cyrofenId+"/" +round;
            return SaveResource(sheets, path, false);
        }

        /// <summary>
        /// Performs a GET, since DownloadString issues one, and deserializes the body into T. The
        /// contentType argument doubles as the Accept header, which is how callers ask for a
        /// specific representation.
        /// </summary>
        private T GetResource<T>(string path, string contentType = "application/json")
        {
            using (var client = new WebClient())
            {
                SetupProxy(client);
                var credentialBytes = Encoding.ASCII.GetBytes(userName + ":" + password);
                client.Headers.Add("user-agent", "TPS.net/1.0; Token=" + token);
                client.Headers.Add("Content-Type", contentType);
                client.Headers.Add("Accept", contentType);
                client.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(credentialBytes));
                string url = baseUrl + path;
                string download = "";
                try
                {
                    download = client.DownloadString(url);
                }
                catch (WebException webex)
                {
                    var errorMessage = "";
                    try
                    {
                        // Reading the error body is best-effort: a missing response or stream
                        // error is swallowed, leaving errorMessage empty.
                        errorMessage = new StreamReader(webex.Response.GetResponseStream()).ReadToEnd();
                        logger.Error(errorMessage);
                    }
                    catch (Exception)
                    {
                    }

                    // A non-empty error body is logged and replaces the WebException with a plain
                    // Exception carrying that text. Otherwise the original WebException is
                    // rethrown, which keeps its status code available to callers.
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                    {
                        throw new Exception("CYROFEN Server hat einen Fehler gemeldet: " + errorMessage);
                    }
                    throw;
                }

                // Only when this directory exists is each raw response saved there; write failures
                // are logged and never stop the call.
                if (Directory.Exists(@"C:\Temp\json"))
                {
                    string fileName = url.Replace("/", "_").Replace(":", "");
                    try
                    {
                        File.WriteAllText(@"C:\Temp\json\" + fileName, download);
                    }
                    catch (Exception ex)
                    {
                        ScrutinusContext.WriteLogEntry(ex);
                    }
                }
                return JsonHelper.DeserializeData<T>(download);
            }
        }


        /// <summary>
        /// Serializes the object to JSON and posts it (UploadData defaults to POST). It reports
        /// results as a string array rather than throwing for HTTP errors.
        /// </summary>
        private string[] SaveResource(object objectToSave, string path, bool addCyrofenPruefsumme)
        {
            using (var client = new WebClient())
            {
                SetupProxy(client);
                var credentialBytes = Encoding.ASCII.GetBytes(userName + ":" + password);
                client.Headers.Add("user-agent", "TPS.net/1.0; Token=" + token);
                client.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(credentialBytes));

                string url = baseUrl + path;
                string inhalt = JsonHelper.SerializeObject(objectToSave);
                byte[] result;

                if (addCyrofenPruefsumme)
                {
                    string checksum = CalculateHash(inhalt);
                    // The header carries only the first six hex digits of the SHA-1, e.g. "3f7a9c"
                    // from "3f7a9c0e…".
                    client.Headers.Add("X-CYROFEN-Pruefsumme", checksum.Substring(0, 6));
                }

                try
                {
                    result = client.UploadData(url, Encoding.UTF8.GetBytes(inhalt));
                    var resultString = Encoding.UTF8.GetString(result);
                    try
                    {
                        // On success the single element is the fehler field, which may be null
                        // when the reply has none. A reply that is not ApiResult JSON comes back
                        // raw in the next branch.
                        var apiResult = JsonHelper.DeserializeData<ApiResult>(resultString);
                        return new[] { apiResult.fehler };
                    }
                    catch (Exception)
                    {
                        return new[] { resultString };
                    }
                }
                catch (WebException ex)
                {
                    ScrutinusContext.WriteLogEntry(ex);
                    // The error body is first tried as a JSON string array of messages; if that
                    // fails the raw text is wrapped in one message. With no response at all, only
                    // the exception message is returned.
                    if (ex.Response != null)
                    {
                        string errorMessage = new StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                        try
                        {
                            return JsonHelper.DeserializeData<string[]>(errorMessage);
                        }
                        catch (Exception ex2)
                        {
                            ScrutinusContext.WriteLogEntry(ex2);
                            return new[] { "Der CYROFEN Server hat einen Fehler zurück geliefert: " + errorMessage };
                        }
                    }

                    return new[] { "Fehler beim Zugriff auf das CYROFEN Portal: " + ex.Message };
                }
            }
        }


        /// <summary>
        /// Posts JSON that is already serialized with a checksum computed by the caller. Unlike
        /// SaveResource, a non-JSON success reply is not caught here, so a deserialization error
        /// propagates.
        /// </summary>
        private string[] SaveJson(string json, string path, string cyrofenPruefsumme)
        {
            using (var client = new WebClient())
            {
                SetupProxy(client);
                var credentialBytes = Encoding.ASCII.GetBytes(userName + ":" + password);
                client.Headers.Add("user-agent", "TPS.net/1.0; Token=" + token);
                client.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(credentialBytes));

                string url = baseUrl + path;
                client.Headers.Add("X-CYROFEN-Pruefsumme", cyrofenPruefsumme.Substring(0, 6));

                byte[] result = null;
                try
                {
                    result = client.UploadData(url, Encoding.UTF8.GetBytes(json));

                    var resultString = Encoding.UTF8.GetString(result);
                    // A reply containing this phrase counts as success and is returned verbatim
                    // without parsing.
                    if (resultString.Contains("Ergebnis wurde gespeichert"))
                    {
                        return new[] { resultString };
                    }

                    var apiResult = JsonHelper.DeserializeData<ApiResult>(resultString);
                    return new[] { apiResult.fehler };
                }
                catch (WebException ex)
                {
                    ScrutinusContext.WriteLogEntry(ex);
                    if (ex.Response != null)
                    {
                        string errorMessage = new StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                        try
                        {
                            return JsonHelper.DeserializeData<string[]>(errorMessage);
                        }
                        catch (Exception)
                        {
                            return new[] { "Der CYROFEN Server hat einen Fehler zurück geliefert: " + errorMessage };
                        }
                    }

                    return new[] { "Fehler beim Zugriff auf das CYROFEN Portal: " + ex.Message };
                }
            }
        }

        /// <summary>
        /// Also writes the input to a fixed file when the directory exists, overwriting it each
        /// call, then returns the 40-character lowercase SHA-1 hex digest.
        /// </summary>
        public string CalculateHash(string json)
        {
            if (Directory.Exists(@"c:\temp\json"))
            {
                File.WriteAllText(@"c:\temp\json.json", json);
            }

            return Hash(json);
        }

        /// <summary>
        /// Builds a multipart/form-data body in memory and posts it; files are read whole from
        /// disk, so a missing path throws before any request is sent.
        /// </summary>
        public void UploadFile(string path, IEnumerable<string> files)
        {
            using (var client = new WebClient())
            {
                SetupProxy(client);
                var credentialBytes = Encoding.ASCII.GetBytes(userName + ":" + password);
                string boundary = "Boundary121314";
                client.Headers.Add("user-agent", "TPS.net/1.0; Token=" + token);
                client.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(credentialBytes));
                client.Headers.Add("Content-Type", "multipart/form-data; boundary=" + boundary);


                var memstream = new MemoryStream();
                var sw = new StreamWriter(memstream);
                string url = baseUrl + path;
                int i = 1;
                foreach (var file in files)
                {
                    sw.WriteLine("--" + boundary);
                    sw.WriteLine("Content-Type: application/pdf");
                    // Parts are numbered from 1 in enumeration order: the first file is field wr1
                    // named WRZettel1.pdf, the second wr2, and so on.
                    sw.WriteLine($"Content-Disposition: form-data; name=\"wr{i}\"; filename=\"WRZettel{i}.pdf\"");
                    sw.WriteLine("");
                    // The flush is required because the file bytes bypass the writer and go
                    // straight to memstream; without it the buffered part headers would land after
                    // the PDF bytes.
                    sw.Flush();
                    i++;
                    byte[] fileBytes = File.ReadAllBytes(file);
                    memstream.Write(fileBytes, 0, fileBytes.Length);
                    // The line break after the bytes is buffered and reaches the stream at the
                    // next flush, before the following boundary.
                    sw.WriteLine();
                }
                // The closing boundary adds "--" after the boundary text; an empty file list
                // produces a body holding only this terminator.
                sw.WriteLine($"--{boundary}--\r\n");

                sw.Flush();

                try
                {
                    var result = client.UploadData(url, memstream.ToArray());
                    var resultString  = Encoding.ASCII.GetString(result);
                    // Success is recognised only by this phrase in the ASCII-decoded reply; any
                    // other reply, including a 200, throws with the reply text.
                    if (resultString.Contains("Das Ergebnis wurde gespeichert"))
                    {
                        return;
                    }
                    throw new Exception("Fehler beim Hochladen der Wertungsrichter-Zettel (PDF): " + resultString);
                }
                catch (WebException ex)
                {
                    string errorMessage = new StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                    throw new Exception("Fehler beim Hochladen der Wertungsrichter-Zettel (PDF): " + errorMessage);
                }
            }
        }

        string Hash(string input)
        {
            using (var sha1 = new SHA1Managed())
            {
                byte[] bytes = sha1.ComputeHash(Encoding.UTF8.GetBytes(input));
                var resultStringBuilder = new StringBuilder(bytes.Length * 2);

                foreach (byte x in bytes)
                {
                    // "x2" gives two lowercase hex digits per byte, so 20 SHA-1 bytes become 40
                    // characters.
                    resultStringBuilder.Append(x.ToString("x2"));
                }
                return resultStringBuilder.ToString();
            }
        }
        /// <summary>
        /// Uses the system default proxy only when it actually routes baseUrl elsewhere. GetProxy
        /// returns the destination itself for bypassed hosts, and the StartsWith test filters that
        /// case, leaving the WebClient's own setting untouched.
        /// </summary>
        private void SetupProxy(WebClient client)
        {
            var proxy = WebRequest.DefaultWebProxy;
            if (proxy != null)
            {
                var address = proxy.GetProxy(new Uri(baseUrl));
                if (address != null && !address.AbsoluteUri.StartsWith(baseUrl))
                {
                    client.Proxy = new WebProxy { Address = address, Credentials = proxy.Credentials };
                }
            }
        }
    }
}
