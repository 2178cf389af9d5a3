/*
 * Runs the program's exporters and the MyHeats upload against the web server fixture's sample
 * event. It checks the files written to a temporary folder and the data the upload stores. Each
 * test gets its own folder and context and reads the two competitions that have a current round,
 * ordered by start time, so index 0 is Adults Standard and index 1 is Youth Latin. Read joins path
 * parts under that folder and returns the file's text.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using DataModel.Models;
using General;
using MyHeats;
using NancyServer.Tests;
using Scrutinus.Export;
using Scrutinus.MyHeats;
using Xunit;

namespace Scrutinus.Tests
{
    /// <summary>
    /// The exports and uploads of the web server's sample event: "Adults Standard" (final marked,
    /// couples 11-16) and "Youth Latin" (first round running, couples 21-26).
    /// </summary>
    public class ExportTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// One folder per test instance, since xUnit creates the class anew for every test.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "scrutinus-export-" + Guid.NewGuid());

        private readonly ScrutinusContext context = new ScrutinusContext();

        private readonly List<Competition> competitions;

        public ExportTests(ServerFixture server)
        {
            Directory.CreateDirectory(this.folder);
            // Only competitions with a current round are read. Their StartTime order puts Adults
            // Standard first, as the tests index them.
            this.competitions = this.context.Competitions.Where(c => c.CurrentRound != null).OrderBy(c => c.StartTime).ToList();
        }

        [Fact]
        public void PressTextHoldsEachCompetitionAndARoundAloneReplacesIt()
        {
            var exporter = new CyrofenPressExporter();

            // Writes one press text file covering both competitions. Each ExportRound below writes
            // the same file again for a single competition.
            exporter.ExportCompetitions(this.competitions, this.folder, null);
            var both = this.Read("presseinfo.txt");
            // Adults Standard is written last, so the file left over holds it alone and no longer
            // mentions Youth Latin.
            exporter.ExportRound(this.competitions[1], null, this.folder);
            exporter.ExportRound(this.competitions[0], null, this.folder);

            Assert.Contains("Adults A Standard (Adults Standard)", both);
            Assert.Contains("1.\tMan11 Miller - Woman11 Miller, AUT", both);
            Assert.Contains("Latin (Youth Latin)", both);
            Assert.DoesNotContain("Youth Latin", this.Read("presseinfo.txt"));
        }

        [Fact]
        public void DanceSportEuropeGetsTheFinalOfACompetitionOrTheRoundAsked()
        {
            var exporter = new DanceSportEuropeExporter();

            // Writes a CSV per competition only from a final, so Youth Latin, still in its first
            // round, gets no file. Asking for its current round then writes one line per couple,
            // six in all.
            exporter.ExportCompetitions(this.competitions, this.folder, (progress, message) => { });
            var youthFinal = File.Exists(Path.Combine(this.folder, "Youth Latin.csv"));
            exporter.ExportRound(this.competitions[1], this.competitions[1].CurrentRound, this.folder);

            // The first line is the winner, couple 11. TrimEnd drops a carriage return in case
            // lines end with CRLF.
            Assert.Equal(";Man11 Miller;;Woman11 Miller;1;Adults Standard;;;AUT", this.Read("Adults Standard.csv").Split('\n')[0].TrimEnd('\r'));
            Assert.False(youthFinal);
            Assert.Equal(6, File.ReadAllLines(Path.Combine(this.folder, "Youth Latin.csv")).Length);
        }

        [Fact]
        public void DanceSportEuropeNamesTheFileWithoutTheCharactersAFileNameCannotHold()
        {
            // Changed in memory only. The slash cannot be part of a file name and comes out as an
            // underscore.
            this.competitions[0].Title = "Adults 1/2 Standard";

            new DanceSportEuropeExporter().ExportRound(this.competitions[0], this.competitions[0].CurrentRound, this.folder);

            Assert.StartsWith(";Man11 Miller;", this.Read("Adults 1_2 Standard.csv"));
        }

        [Fact]
        public void HtmlSiteHasAnIndexAndTheWebServersPagesPerCompetition()
        {
            // Makes sure a Scripts folder exists in the base directory before the exporter runs.
            Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scripts"));

            new HtmlExporter().ExportCompetitions(this.competitions, this.folder, (progress, message) => { });

            Assert.Contains("Youth Latin", this.Read("index.html"));
            // Each competition gets a folder named by its id and its title with underscores for
            // spaces, holding the web server's pages as files.
            Assert.Contains("Man16 Miller", this.Read($"{this.competitions[0].Id} Adults_Standard", "registeredcouples.html"));
            Assert.Contains("<td>1.</td><td>11</td>", this.Read($"{this.competitions[0].Id} Adults_Standard", "finaltable.html"));
            Assert.Contains("Man26 Miller", this.Read($"{this.competitions[1].Id} Youth_Latin", "registeredcouples.html"));
            Assert.True(File.Exists(Path.Combine(this.folder, "content", "site.css")));
        }

        [Fact]
        public void MyHeatsGetsTheCompetitionsAndPlacingsAndAFailedUploadIsReported()
        {
            // Binds port 0 to get a free port from the system, then frees it again for HeatsServer
            // to listen on.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var ids = this.competitions.Select(c => c.Id).ToList();
            // The program's settings are internal to it: its MyHeatsBaseUrl is set through their base.
            var settings = (SettingsBase)typeof(MyHeatsService).Assembly.GetType("Scrutinus.Properties.Settings").GetProperty("Default").GetValue(null);
            // Points the uploads at the local HeatsServer.
            settings["MyHeatsBaseUrl"] = "http://127.0.0.1:" + port;

            using (var heats = new HeatsServer(port))
            {
                Assert.True(new MyHeatsService(new NoStatus()).UploadCompetitions(ids));
                Assert.True(new MyHeatsService(new NoStatus()).UploadPlacings());
                // The server stores the competitions in the order given, each with its current
                // round, and six placings.
                Assert.Equal(new[] { "Final", "1. Round" }, heats.Stored("competitions").Select(c => (string)c["Round"]));
                Assert.Equal(6, heats.Stored("placings").Count);
            }

            // Once HeatsServer is disposed, nothing listens on the port, and the failed upload is
            // reported as false rather than thrown.
            Assert.False(new MyHeatsService(new NoStatus()).UploadCompetitions(ids));
        }

        private string Read(params string[] path)
        {
            return File.ReadAllText(Path.Combine(this.folder, Path.Combine(path)));
        }

        /// <summary>
        /// Discards progress reports, which the tests do not check.
        /// </summary>
        private class NoStatus : IStatusReporter
        {
            public void ReportStatus(string message, int progress, int max)
            {
            }
        }
    }
}
