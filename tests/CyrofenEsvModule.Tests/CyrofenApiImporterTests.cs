/*
 * Runs CyrofenApiImporter and ApiClient against the portal that PortalFixture provides; the
 * fixture's data context already holds the imported competitions 5001 and 5002. Each test reads a
 * competition from that context, changes or extends it, then calls the importer or client. It
 * checks what the portal stored by reading the file that Received maps a portal path to, such as
 * ergebnis/5001.json. Tests that add a round remove it again after the call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using DataModel.Models;
using Xunit;

namespace CyrofenEsvModule.Tests
{
    /// <summary>
    /// IClassFixture makes xUnit build one PortalFixture for all tests here and hand it to each
    /// constructor. xUnit sets no fixed test order, so the places set on 5001 and the cancelling of
    /// 5002 persist into whichever tests run later.
    /// </summary>
    public class CyrofenApiImporterTests : IClassFixture<PortalFixture>
    {
        private readonly PortalFixture portal;

        public CyrofenApiImporterTests(PortalFixture portal)
        {
            this.portal = portal;
        }

        /// <summary>
        /// Single throws unless exactly one competition has this external id, so a missing or
        /// duplicated import fails here.
        /// </summary>
        private Competition Competition(string externalId)
        {
            return this.portal.Context.Competitions.Single(c => c.ExternalId == externalId);
        }

        [Fact]
        public void PortalListsItsEvents()
        {
            var ev = this.portal.Client.GetEvents().Single();

            Assert.Equal(1001, ev.id);
            Assert.Equal("Frühjahrspokal Musterstadt", ev.titel);
            // Only the date is compared, so any time of day on datumVon passes.
            Assert.Equal(new DateTime(2026, 4, 18), ev.datumVon.Date);
        }

        [Fact]
        public void ImportStoresCompetitionsCouplesWithStartBooksAndOfficials()
        {
            var context = this.portal.Context;
            var standard = this.Competition("5001");

            // Sorting by external id makes both checks independent of the order the context
            // returns: 5001 must have ranking points and 5002 must not.
            Assert.Equal(new[] { "5001", "5002" }, context.Competitions.Select(c => c.ExternalId).OrderBy(i => i).ToArray());
            Assert.Equal(new[] { true, false }, context.Competitions.OrderBy(c => c.ExternalId).Select(c => c.HasRankingPoints).ToArray());
            Assert.Equal(new DateTime(2026, 4, 18, 10, 0, 0), standard.StartTime);
            // The age group, class and section short names are joined with spaces, so one string
            // checks all three.
            Assert.Equal("Hgr C Std", standard.AgeGroup.ShortName + " " + standard.Class.ClassShortName + " " + standard.Section.ShortName);
            Assert.Equal(new[] { "224401", "224402" }, standard.Participants.Select(p => p.Couple.ExternalId).OrderBy(i => i).ToArray());
            var books = context.Couples.Single(c => c.ExternalId == "224402").Startbooks.OrderBy(s => s.Section.ShortName).ToList();
            // Each start book is formatted as class>next class followed by its original points,
            // and the books are sorted by section short name.
            Assert.Equal(new[] { "B>A 150", "C>B 80" }, books.Select(b => $"{b.Class.ClassShortName}>{b.NextClass.ClassShortName} {b.OriginalPoints}").ToArray());
            Assert.Equal(new[] { "DE100001", "DE100002", "DE100003" }, standard.Officials.Where(o => o.Role.Id == 1).Select(o => o.Official.ExternalId).OrderBy(i => i).ToArray());
            // The role 5 official's surname matches the one that GetFunktionaer returns for
            // DE100010, the id that the result JSON lists under tl.
            Assert.Equal("Thiel", standard.Officials.Single(o => o.Role.Id == 5).Official.Lastname);
        }

        [Fact]
        public void ResultIsSentWithItsChecksumHeader()
        {
            var competition = this.Competition("5001");
            // Places 1, 2, … are handed out in start-number order with PlaceFrom equal to PlaceTo,
            // so the second participant's place 2 must show up as platzGesamtVon.
            var place = 1;
            foreach (var participant in competition.Participants.OrderBy(p => p.Number))
            {
                participant.PlaceFrom = participant.PlaceTo = place++;
            }

            var messages = this.portal.Importer.SaveResult(competition);

            Assert.Equal("Das Ergebnis wurde gespeichert", messages.Single());
            // The JSON kept on the competition must match, character for character, the body that
            // the portal received under the external id.
            Assert.Equal(competition.CyrofenJson, File.ReadAllText(this.portal.Received("ergebnis/5001.json")));
            Assert.Contains("\"platzGesamtVon\":2", competition.CyrofenJson);
            Assert.Contains("\"tl\":[{\"id\":\"DE100010\"", competition.CyrofenJson);
        }

        [Fact]
        public void JudgingSheetPdfsAreUploadedAsMultipart()
        {
            var competition = this.Competition("5001");
            // A minimal PDF body. The second file adds the byte 0xE4, which lies above the ASCII
            // range, so the comparisons below show the upload passes binary content through
            // unchanged.
            var pdf = Encoding.ASCII.GetBytes("%PDF-1.4\n1 0 obj\n<< >>\nendobj\n%%EOF\n");
            var second = pdf.Concat(new byte[] { 0xE4 }).ToArray();
            File.WriteAllBytes(Path.Combine(this.portal.Folder, "A.pdf"), pdf);
            File.WriteAllBytes(Path.Combine(this.portal.Folder, "B.pdf"), second);
            competition.JudgingSheets.Add(new JudgingSheetData { Competition = competition, FileName = Path.Combine(this.portal.Folder, "A.pdf") });
            competition.JudgingSheets.Add(new JudgingSheetData { Competition = competition, FileName = Path.Combine(this.portal.Folder, "B.pdf") });

            this.portal.Importer.SendJudgingSheets(competition);

            // Files are stored under the external id and renamed WRZettel1 and WRZettel2 in the
            // order the sheets were added, not by their names A and B.
            Assert.Equal(pdf, File.ReadAllBytes(this.portal.Received("wrzettelpdf/5001/WRZettel1.pdf")));
            Assert.Equal(second, File.ReadAllBytes(this.portal.Received("wrzettelpdf/5001/WRZettel2.pdf")));
        }

        [Fact]
        public void JudgingSheetUploadThatThePortalDoesNotConfirmFails()
        {
            // A one-off listener on a free port answers only the first request, with
            // HttpListener's default status 200 and a plain text body that confirms nothing.
            var url = $"http://127.0.0.1:{PortalFixture.FreePort()}/";
            using (var listener = new HttpListener { Prefixes = { url } })
            {
                listener.Start();
                listener.GetContextAsync().ContinueWith(t =>
                {
                    var reply = Encoding.UTF8.GetBytes("Turnier ist bereits abgeschlossen");
                    t.Result.Response.OutputStream.Write(reply, 0, reply.Length);
                    t.Result.Response.Close();
                });
                File.WriteAllBytes(Path.Combine(this.portal.Folder, "C.pdf"), Encoding.ASCII.GetBytes("%PDF-1.4\n"));

                // Assert.Throws requires the exact type Exception, not a subclass, and the message
                // must end with the text the listener sent.
                var ex = Assert.Throws<Exception>(() => new ApiClient(url.TrimEnd('/'), PortalFixture.User, PortalFixture.Password).UploadJudgingSheets(new[] { Path.Combine(this.portal.Folder, "C.pdf") }, "5001"));
                Assert.EndsWith("Turnier ist bereits abgeschlossen", ex.Message);
            }
        }

        [Fact]
        public void CancelledCompetitionIsReportedInsteadOfAResult()
        {
            var competition = this.Competition("5002");
            // This changes the shared competition 5002, which stays cancelled for any test that
            // runs afterwards.
            competition.Canceled = true;
            competition.Report = "Zu wenige Paare";

            this.portal.Importer.SaveResult(competition);

            var sent = File.ReadAllText(this.portal.Received("ausgefallen/5002.json"));
            // The body carries Report as grund and null as kombiniertMit, in exactly this field
            // order and with no spacing.
            Assert.Equal("{\"kombiniertMit\":null,\"grund\":\"Zu wenige Paare\",\"anzahlStarter\":2}", sent);
            Assert.False(File.Exists(this.portal.Received("ergebnis/5002.json")));
        }

        [Fact]
        public void ChecksumIsTheSha1HexOfTheResultJson()
        {
            // A competition that has only an external id is enough. CalculateChecksum must fill
            // both CyrofenJson and CyrofenChecksum, and the check below relies on both.
            var competition = new Competition { ExternalId = "7" };

            this.portal.Importer.CalculateChecksum(competition);

            // Pins CalculateHash to lowercase hex SHA-1 by using "abc", whose SHA-1 is a standard
            // check value.
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", this.portal.Client.CalculateHash("abc"));
            using (var sha1 = SHA1.Create())
            {
                // The x2 format gives two lowercase hex digits per byte, so the 20-byte SHA-1 of
                // the UTF-8 JSON becomes a 40-character string.
                var expected = string.Concat(sha1.ComputeHash(Encoding.UTF8.GetBytes(competition.CyrofenJson)).Select(b => b.ToString("x2")));
                Assert.Equal(expected, competition.CyrofenChecksum);
            }
        }

        [Fact]
        public void UnknownOfficialIsNull()
        {
            Assert.Null(this.portal.Client.GetFunktionaer("DE999999"));
            Assert.Equal("Thiel", this.portal.Client.GetFunktionaer("DE100010").nachname);
        }

        [Fact]
        public void ErrorRepliesReachTheCallerAsMessages()
        {
            var unknown = new Competition { ExternalId = "9999" };

            // SaveResult returns a portal error as a message instead of throwing it. Here an
            // unknown external id yields one message that names it.
            Assert.Equal(new[] { "Turnier 9999 nicht gefunden" }, this.portal.Importer.SaveResult(unknown));
            // A wrong password makes GetEvents throw a plain Exception whose message prefixes the
            // portal's JSON reply.
            var ex = Assert.Throws<Exception>(() => new ApiClient(this.portal.Url, "scrutinus", "wrong").GetEvents());
            Assert.Equal("CYROFEN Server hat einen Fehler gemeldet: [\"Nicht autorisiert\"]", ex.Message);
        }

        [Fact]
        public void DigitalJudgingSheetsAreSentPerRound()
        {
            var competition = this.Competition("5001");
            var judge = competition.Officials.First(o => o.Role.Id == 1).Official;
            var participant = competition.Participants.OrderBy(p => p.Number).First();
            // Round 2 gets one ejudge entry for the first role 1 official, holding one signature
            // rectangle, plus one mark 1 for the lowest start number in dance LW.
            var round = new Round { Number = 2, Competition = competition };
            round.EjudgeData = new List<EjudgeData> { new EjudgeData { Round = round, Judge = judge, SignatureCoordinates = { new Coordinate { X1 = 1, Y1 = 2, X2 = 3, Y2 = 4 } } } };
            round.Markings.Add(new Marking { Round = round, Judge = judge, Participant = participant, Dance = new Dance { ShortName = "LW" }, Mark = 1 });
            competition.Rounds.Add(round);

            this.portal.Importer.SendDigitalJudgingSheets(competition);
            // The round is taken out after the call, so later tests see the shared competition's
            // rounds unchanged.
            competition.Rounds.Remove(round);

            // The body has one object per judge, holding the id, the sign, each mark with its
            // start number and dance short name, and the coordinates written as 1.0 and so on. The
            // file name joins the external id and the round number.
            var expected = $"[{{\"wr\":\"{judge.ExternalId}\",\"kuerzel\":\"{judge.Sign}\",\"wertungen\":[{{\"startNr\":{participant.Number},\"tanz\":\"LW\",\"wertung\":1}}],"
                           + "\"unterschrift\":[{\"x1\":1.0,\"y1\":2.0,\"x2\":3.0,\"y2\":4.0}]}]";
            Assert.Equal(expected, File.ReadAllText(this.portal.Received("wrzetteldigi/5001-2.json")));
        }

        [Fact]
        public void MobileControlMarksAreSentAsDigitalJudgingSheets()
        {
            var competition = this.Competition("5001");
            var judge = competition.Officials.First(o => o.Role.Id == 1).Official;
            // The empty EjudgeData list gives no signature, which is why unterschrift is [] in the
            // expected body.
            var round = new Round { Number = 3, Competition = competition, EjudgeData = new List<EjudgeData>() };
            round.DancesInRound.Add(new DanceInRound { Round = round, Dance = new Dance { Id = 1, ShortName = "SW" } });
            competition.Rounds.Add(round);
            // The file is named from the competition's Id padded to four digits, so Id 12 gives
            // 0012_3_S_Wt.dat. Its one row gives start number 7 an X from this judge's sign.
            File.WriteAllLines(Path.Combine(this.portal.Folder, $"{competition.Id:0000}_3_S_Wt.dat"), new[] { "Nr;WR;Kürzel;Kreuze", $"7;1;{judge.Sign};X" });

            this.portal.Importer.SendDigitalJudgingSheetsFromMobileControl(this.portal.Folder, competition);
            competition.Rounds.Remove(round);

            // The X becomes wertung 1 in SW, the round's only dance.
            var expected = $"[{{\"wr\":\"{judge.ExternalId}\",\"kuerzel\":\"{judge.Sign}\",\"wertungen\":[{{\"startNr\":7,\"tanz\":\"SW\",\"wertung\":1}}],\"unterschrift\":[]}}]";
            Assert.Equal(expected, File.ReadAllText(this.portal.Received("wrzetteldigi/5001-3.json")));
        }

        [Fact]
        public void PromotionTableRowIsFetchedForAParticipant()
        {
            var participant = this.Competition("5001").Participants.Single(p => p.Couple.ExternalId == "224401");

            var row = CyrofenApiImporter.GetAufstiegstabelleIfNotFound(this.portal.Context, participant);

            // The row must hold class C, target class B, LTV HTV, Points 200, Placings 7,
            // MinimumPlace 3 and MinPoints 2.
            Assert.Equal("C>B HTV 200/7 bis 3, min 2", $"{row.Class.ClassShortName}>{row.TargetClass.ClassShortName} {row.LTV} {row.Points}/{row.Placings} bis {row.MinimumPlace}, min {row.MinPoints}");
        }
    }
}
