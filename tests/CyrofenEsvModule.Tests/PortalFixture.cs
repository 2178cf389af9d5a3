/*
 * Starts a server for the event tests on a loopback port, then fills a new SQLite file in a
 * private temporary folder with event 1001, which the constructor fetches over the API and
 * imports. The data source is set through a static property, so contexts opened later in the
 * process use that file too. Tests reach the server through Url or Client, the stored data through
 * Context, and uploaded files through Received.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using CyrofenEsvModule;
using CyrofenPortal;
using DataModel;
using DataModel.Models;

namespace CyrofenEsvModule.Tests
{
    /// <summary>
    /// The portal stand-in on a free loopback port with the sample data, and a new database into
    /// which its event 1001 is imported once.
    /// </summary>
    public class PortalFixture : IDisposable
    {
        public const string User = "scrutinus";
        public const string Password = "secret";

        private readonly PortalServer server;

        public PortalFixture()
        {
            this.Folder = Path.Combine(Path.GetTempPath(), "cyrofen-tests-" + Guid.NewGuid());
            Directory.CreateDirectory(this.Folder);
            // The server serves the data folder under the test's base directory. It writes what it
            // receives to the received folder, which Received resolves paths against.
            this.server = new PortalServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), Path.Combine(this.Folder, "received"), FreePort(), User, Password);
            this.server.Start();

            ScrutinusContext.CurrentDataSource = "Data Source=" + Path.Combine(this.Folder, "event.db");
            this.Context = new ScrutinusContext();
            this.Importer = new CyrofenApiImporter(this.Url, User, Password, this.Context);
            // Wait blocks until the import ends, so no test sees a half-filled database; a failed
            // import surfaces here wrapped in an AggregateException.
            this.Importer.ImportAsync(null, this.Client.GetVeranstaltung(1001), MarkingTypes.Binary).Wait();
        }

        /// <summary>
        /// A loopback port that is free at the time of the call.
        /// </summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public string Url => this.server.Url;

        public string Folder { get; }

        public ApiClient Client => new ApiClient(this.Url, User, Password);

        public ScrutinusContext Context { get; }

        public CyrofenApiImporter Importer { get; }

        public string Received(string path)
        {
            return Path.Combine(this.Folder, "received", path);
        }

        public void Dispose()
        {
            this.Context.Dispose();
            this.server.Dispose();
        }
    }
}
