/*
 * Runs the web server for the tests. The constructor points ScrutinusContext at a fresh temp
 * database, fills it with the example's sample data, and finds a free loopback port. It then sets
 * the server's static display options and starts the host, and Dispose stops it. RoundId and
 * CompetitionId each open a short-lived context to look up ids in the sample data. Send and Get
 * make raw HTTP requests against BaseUri.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using DataModel.Models;
using NancyServer;
using NancyServerExample;

namespace NancyServer.Tests
{
    /// <summary>
    /// The web server on 127.0.0.1 and a free port, over a new database file filled with the example's
    /// sample event.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        private readonly HttpServer server;

        /// <summary>
        /// A new file name is made for each fixture instance.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), "nancyserver-tests-" + Guid.NewGuid() + ".db");

        public ServerFixture()
        {
            ScrutinusContext.CurrentDataSource = "Data Source=" + this.file;
            using (var context = new ScrutinusContext())
            {
                // The sample data is written before the server starts, so the first request
                // already sees it.
                SampleData.Fill(context);
            }

            // Port 0 asks the operating system for a free port. The listener stops before
            // HttpServer binds that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            this.BaseUri = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
            listener.Stop();

            // The server gets the same connection string as the lookup contexts below.
            this.server = new HttpServer(new[] { new Uri(this.BaseUri) }, ScrutinusContext.CurrentDataSource, new SimpleNancyUserManager());
            // These are static settings set before StartHost. They hold for every HttpServer in
            // the process.
            HttpServer.ApplicationLocale = "en";
            HttpServer.ShowCarouselDroppedOut = false;
            HttpServer.MaxCouplesPerPageInCarousel = 4;
            this.server.StartHost();
        }

        public string BaseUri { get; }

        /// <summary>
        /// Id of the round of that name in the competition of that title.
        /// </summary>
        public int RoundId(string competition, string round)
        {
            using (var context = new ScrutinusContext())
            {
                // ToList loads all rounds, so the match on competition title and round name runs
                // in memory. Single throws unless exactly one round matches.
                return context.Rounds.ToList().Single(r => r.Competition.Title == competition && r.Name == round).Id;
            }
        }

        public int CompetitionId(string title)
        {
            using (var context = new ScrutinusContext())
            {
                return context.Competitions.Single(c => c.Title == title).Id;
            }
        }

        /// <summary>
        /// Status, body and Location of a request; redirects are not followed.
        /// </summary>
        public Tuple<HttpStatusCode, string, string> Send(string path, string method = "GET", string json = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(this.BaseUri + path);
            request.Method = method;
            // Redirects are not followed, so tests can read the 3xx status and the Location header
            // themselves.
            request.AllowAutoRedirect = false;
            if (json != null)
            {
                request.ContentType = "application/json";
                var bytes = Encoding.UTF8.GetBytes(json);
                request.GetRequestStream().Write(bytes, 0, bytes.Length);
            }

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }

            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                // The Location entry is null when the response has no such header.
                return Tuple.Create(response.StatusCode, reader.ReadToEnd(), response.Headers["Location"]);
            }
        }

        public string Get(string path)
        {
            var response = this.Send(path);
            // Fails the test on any status other than 200, with the path, status and body in the
            // message.
            Xunit.Assert.True(response.Item1 == HttpStatusCode.OK, path + ": " + response.Item1 + " " + response.Item2);
            return response.Item2;
        }

        public void Dispose()
        {
            this.server.StopHost();
        }
    }
}
