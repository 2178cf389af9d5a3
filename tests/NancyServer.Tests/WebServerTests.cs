/*
 * Drives the web server of a shared sample event over HTTP and checks its JSON API, HTML pages,
 * export generator and tablet protocol against it. Every test reaches the server through the
 * fixture's Get and Send helpers and looks up ids by competition and round title. Several tests
 * also read or change the same database directly through a fresh ScrutinusContext. The carousel
 * test that changes a floor and the HttpServer statics puts them back in a finally block. Send
 * returns a tuple: its first item is the status code, and its third is compared with the path the
 * client is expected to be sent on to.
 */
using System.Linq;
using System.Net;
using System.Text;
using DataModel;
using DataModel.Models;
using mobileControl.Helper;
using Xunit;

namespace NancyServer.Tests
{
    /// <summary>
    /// xUnit builds one ServerFixture for all tests of this class, so every test here works on the
    /// same event data.
    /// </summary>
    public class WebServerTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture server;

        public WebServerTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void ApiListsTheEntitiesAsJson()
        {
            // Ids are looked up by title and start number because the database assigns them.
            var adults = this.server.CompetitionId("Adults Standard");
            int couple;
            using (var context = new ScrutinusContext())
            {
                couple = context.Participants.Single(p => p.Number == 11).Couple.Id;
            }

            Assert.Contains("Adults", this.server.Get("/api/AgeGroups"));
            Assert.Contains("Latin", this.server.Get("/api/Sections"));
            Assert.Contains("A class", this.server.Get("/api/Classes"));
            Assert.Contains("Woman26", this.server.Get("/api/Couples"));
            Assert.Contains("Seniors Standard", this.server.Get("/api/Competitions"));
            // Adults Standard has six entries, so its participants list must parse to a JSON array
            // of six. Couple 11 has exactly one start book.
            Assert.Equal(6, Newtonsoft.Json.Linq.JArray.Parse(this.server.Get("/api/Participants/" + adults)).Count);
            Assert.Single(Newtonsoft.Json.Linq.JArray.Parse(this.server.Get("/api/Startbuch/" + couple)));
        }

        [Fact]
        public void ApiSetsAParticipantsStateAndAnswers404ForAnUnknownOne()
        {
            int id;
            using (var context = new ScrutinusContext())
            {
                id = context.Participants.Single(p => p.Number == 26).Id;
            }

            // The state is sent by its enum name in a JSON body. 9999 is taken to be an id that no
            // participant has, so this post must end in 404 while the first one is stored.
            var ok = this.server.Send("/api/ParticipantState/", "POST", "{\"ParticipantId\":" + id + ",\"State\":\"Excused\"}");
            var unknown = this.server.Send("/api/ParticipantState/", "POST", "{\"ParticipantId\":9999,\"State\":\"Excused\"}");

            Assert.Equal(HttpStatusCode.OK, ok.Item1);
            Assert.Equal(HttpStatusCode.NotFound, unknown.Item1);
            using (var context = new ScrutinusContext())
            {
                // A new context reads the stored row rather than cached objects.
                Assert.Equal(CoupleState.Excused, context.Participants.Single(p => p.Id == id).State);
            }
        }

        [Fact]
        public void CheckInThroughTheApiListsAndStoresStatesBooksCouplesAndParticipants()
        {
            // Points the check-in provider factory at this server's API. The test relies on the
            // provider keeping that address once it is built, because the setting is cleared
            // straight after so that other code building a provider is not sent here.
            CheckIn.CheckInSettings.Default.ApiUrl = this.server.BaseUri + "/api";
            var provider = CheckIn.ServiceProvider.ServiceProviderFactory.GetServiceProvider();
            CheckIn.CheckInSettings.Default.ApiUrl = "";

            var participant = provider.GetParticipants().Single(p => p.Number == 23);
            var couple23 = provider.GetCouples().Single(c => c.Id == participant.Couple.Id);
            // The sample event has twelve couples, 11-16 and 21-26.
            Assert.Equal(12, provider.GetCouples().Count());
            // The couple's only participant must be the same entry the provider listed, and its
            // competition must come with title, state and section loaded. Couple 23's single book
            // holds 230 original points.
            Assert.Equal(new object[] { participant, "Youth Latin", CompetitionState.Started, "Latin", 230 },
                new object[] { couple23.Participants.Single(), participant.Competition.Title, participant.Competition.State, participant.Competition.Section.SectionName, couple23.Startbooks.Single().OriginalPoints });
            // Assert.Same: GetCompetitions must return the very Competition instance the
            // participant refers to, so the provider shares one object graph across its calls.
            Assert.Same(participant.Competition, provider.GetCompetitions().Single(c => c.Participants.Contains(participant)));
            Assert.Equal(new[] { 230 }, provider.GetStartbuchsForCouple(participant.Couple.Id).Select(b => b.OriginalPoints));

            provider.UpdateParticipantState(participant.Id, CoupleState.CheckedOut);
            // Sets the book to 250 points and 3 placings, passing the participant's current class.
            provider.UpdateStartbuchData(provider.GetStartbuchsForCouple(participant.Couple.Id).Single().Id, 250, 3, participant.Class.Id);
            var couple = provider.CreateNewCouple();
            var seniors = provider.GetCompetitions().Single(c => c.Title == "Seniors Standard");
            // A new entry for the new couple in Seniors Standard, which had no participants
            // before, as the Single on seniors.Participants below shows.
            var entry = new Participant { Couple = couple, Competition = seniors, Class = seniors.Class, AgeGroup = seniors.AgeGroup, Number = 31, TargetPoints = 400 };
            provider.CreateNewParticipant(entry);
            Assert.Contains(couple, provider.GetCouples());
            // Creating the participant must also add it to the competition's in-memory collection.
            Assert.Same(entry, seniors.Participants.Single());
            using (var context = new ScrutinusContext())
            {
                Assert.Equal(CoupleState.CheckedOut, context.Participants.Single(p => p.Number == 23).State);
                Assert.Equal(250, context.Startbuecher.Single(b => b.Couple.Id == participant.Couple.Id).OriginalPoints);
                // CreateNewParticipant fills in entry.Id, so the stored row can be found by it.
                var stored = context.Participants.Find(entry.Id);
                Assert.Equal(new object[] { couple.Id, "Seniors Standard", 400 }, new object[] { stored.Couple.Id, stored.Competition.Title, stored.TargetPoints });
            }
        }

        [Fact]
        public void HomeListsRunningAndAllCompetitions()
        {
            var running = this.server.Get("/");
            var all = this.server.Get("/Home/AllCompetitions");

            // The start page lists only competitions with a running round. Seniors Standard shows
            // up only on the page of all competitions.
            Assert.Contains("Youth Latin", running);
            Assert.DoesNotContain("Seniors Standard", running);
            Assert.Contains("Seniors Standard", all);
            Assert.Contains("Adults Standard", this.server.Get("/Home/LeftNavigation"));
        }

        [Fact]
        public void RoundPagesShowOfficialsQualifiedDrawingAndRounds()
        {
            var youth = this.server.CompetitionId("Youth Latin");
            var round = this.server.RoundId("Youth Latin", "1. Round");

            Assert.Contains("1. Round", this.server.Get("/Round/" + youth));
            Assert.Contains("Judge C", this.server.Get("/Round/Officials/" + youth));
            Assert.Contains("Man26 Miller", this.server.Get("/Round/Qualified/" + round));
            // The Cha Cha drawing splits the six couples into two heats: 21, 23, 25 and 22, 24,
            // 26.
            Assert.Contains("<th>Cha Cha</th><td>Heat 1: 21 23 25 </td><td>Heat 2: 22 24 26 </td>", this.server.Get("/Round/Drawing/" + round));
            Assert.Contains("Man25 Miller / Woman25 Miller", this.server.Get("/Round/DrawingWithNames/" + round));
            var rounds = this.server.Get("/Rounds/" + this.server.CompetitionId("Adults Standard"));
            // Rounds are listed in order, with the first round before the final.
            Assert.True(rounds.IndexOf("1. Round") < rounds.IndexOf("Final"));
            // Only a competition with a final gets a link to its final result. Youth Latin is
            // still in its first round.
            Assert.Contains("/Round/FinalResult/" + this.server.CompetitionId("Adults Standard"), rounds);
            Assert.DoesNotContain("/Round/FinalResult/", this.server.Get("/Rounds/" + youth));
            // Seniors Standard has no round to show, so /Round sends the client on to its rounds
            // list.
            Assert.Equal("/Rounds/" + this.server.CompetitionId("Seniors Standard"), this.server.Send("/Round/" + this.server.CompetitionId("Seniors Standard")).Item3);
        }

        [Fact]
        public void ResultPagesPlaceTheCouples()
        {
            var adults = this.server.CompetitionId("Adults Standard");

            var final = this.server.Get("/Round/FinalResult/" + adults);
            var results = this.server.Get("/Round/Results/" + adults);
            var byRegion = this.server.Get("/Round/ResultsByRegion/" + adults);

            // Final places appear in order: couple 11 first, couple 14 fourth.
            Assert.True(final.IndexOf("<td>1.</td><td>11</td>") < final.IndexOf("<td>4.</td><td>14</td>"));
            // Results are grouped under a heading per round. The two couples who were out after
            // the first round share place 5-6, and couple 15 is one of them.
            Assert.Contains("<th colspan=\"4\">1. Round</th></tr>\n<tr><td>5-6.</td><td>15</td>", results);
            // Grouped by region: under North, couple 12 is listed with its overall place 2.
            Assert.Contains("<th colspan=\"4\">North</th></tr>\n<tr><td>2.</td><td>12</td>", byRegion);
        }

        [Fact]
        public void CarouselPagesThroughTheRunningRounds()
        {
            var final = this.server.RoundId("Adults Standard", "Final");
            var youth = this.server.RoundId("Youth Latin", "1. Round");

            // On floor A the carousel starts at the first page of the Adults final, the first
            // running round it pages through.
            var start = this.server.Send("/Carousel?floor=A");
            var firstPage = this.server.Get($"/QualifiedCarousel/{youth}/1?floor=A");
            var lastPage = this.server.Get($"/QualifiedCarousel/{youth}/2?floor=A");

            Assert.Equal($"/QualifiedCarousel/{final}/1?floor=A", start.Item3);
            // With four couples a page, the six qualified couples of the youth round fill page 1
            // with four and page 2 with two. Page 1 therefore reads 1 / 2 and refreshes to page 2.
            Assert.Contains("1 / 2", firstPage);
            Assert.Contains($"url=/QualifiedCarousel/{youth}/2?floor=A", firstPage);
            // Couple 26 is on the last page. That page refreshes back to the final's first page,
            // closing the loop over the floor's running rounds.
            Assert.Contains("<td>26</td><td>Man26 Miller / Woman26 Miller</td><td>GER</td><td>2</td><td>2</td>", lastPage);
            Assert.Contains($"url=/QualifiedCarousel/{final}/1?floor=A", lastPage);
            // With dropped-out pages switched off, a dropped-out page sends the client straight on
            // to the next qualified page.
            Assert.Equal($"/QualifiedCarousel/{final}/1?floor=A", this.server.Send($"/DroppedOutCarousel/{youth}/1?floor=A").Item3);
            // The youth round is not on floor B, so asking for it there sends the client back to
            // the start of floor B's carousel.
            Assert.Equal("/Carousel?floor=B", this.server.Send($"/QualifiedCarousel/{youth}/2?floor=B").Item3);
        }

        [Fact]
        public void CarouselShowsTheDroppedOutPagesAfterTheLastPageOfTheOnlyRoundOfAFloor()
        {
            var final = this.server.RoundId("Adults Standard", "Final");
            // Moves the Adults final to floor B, where it is the only round. The next two lines
            // show one couple a page and switch dropped-out pages on.
            SetFloor("Adults Standard", "B");
            HttpServer.ShowCarouselDroppedOut = true;
            HttpServer.MaxCouplesPerPageInCarousel = 1;
            try
            {
                // The final's four couples give four pages. After page 4 the carousel moves on to
                // the dropped-out pages instead of looping.
                Assert.Contains($"url=/DroppedOutCarousel/{final}/1?floor=B", this.server.Get($"/QualifiedCarousel/{final}/4?floor=B"));
                // Couples 15 and 16, who were out in the first round, fill two dropped-out pages.
                // Page 2 shows couple 16 and loops back to qualified page 1.
                var lastDroppedOut = this.server.Get($"/DroppedOutCarousel/{final}/2?floor=B");
                Assert.Contains("Man16 Miller", lastDroppedOut);
                Assert.Contains($"url=/QualifiedCarousel/{final}/1?floor=B", lastDroppedOut);
            }
            finally
            {
                // The floor and both HttpServer statics are shared with the other tests, so they
                // are put back even when an assertion fails. The other carousel test's page counts
                // rely on four couples a page.
                SetFloor("Adults Standard", "A");
                HttpServer.ShowCarouselDroppedOut = false;
                HttpServer.MaxCouplesPerPageInCarousel = 4;
            }
        }

        [Fact]
        public void ProjectorPagesShowEventRoundHeatQualifiedPricesAndText()
        {
            var youth = this.server.RoundId("Youth Latin", "1. Round");
            int rumba;
            using (var context = new ScrutinusContext())
            {
                // The Rumba entry of the youth round is found by the dance's short name, because
                // the drawing URL takes the id of the dance in the round.
                rumba = context.DancesInRounds.Single(d => d.Round.Id == youth && d.Dance.ShortName == "RU").Id;
            }

            Assert.Contains("Spring Cup", this.server.Get("/projector/event"));
            Assert.Contains("Youth Latin", this.server.Get("/projector/round/" + youth));
            // heatIndex is zero-based, so 1 is the second heat, holding 22, 24 and 26. Couple 24
            // appears and couple 23 does not.
            var heat = this.server.Get($"/projector/drawing/{youth}?danceId={rumba}&heatIndex=1");
            Assert.Contains("Rumba - Heat 2", heat);
            Assert.Contains("Man24", heat);
            Assert.DoesNotContain("Man23", heat);
            // skip=4 passes over the first four of the six qualified couples, leaving 25 and 26.
            Assert.Contains("Man26", this.server.Get($"/projector/qualified/{youth}?skip=4"));
            var prices = this.server.Get($"/projector/pricepresentation/{this.server.CompetitionId("Adults Standard")}?place=2");
            // With place=2 the page shows places 3 and 4 in order, and not place 2.
            Assert.True(prices.IndexOf("<td>3.</td>") < prices.IndexOf("<td>4.</td>") && !prices.Contains("<td>2.</td>"));
            // The header comes out as a heading. The text is form-encoded, with + standing for a
            // space.
            Assert.Contains("<h1>Break</h1>", this.server.Get("/projector/general?header=Break&text=Back+soon"));
        }

        [Fact]
        public void ScoreBoardPresentsPricesAndDrawsHeatByHeat()
        {
            var youth = this.server.RoundId("Youth Latin", "1. Round");

            var prices = this.server.Get($"/ScoreBoard/PricePresentation/?CompetitionId={this.server.CompetitionId("Adults Standard")}&UpToPlace=3");
            // The ids of the round's dances in sort order: Cha Cha, then Rumba.
            var dances = Dances(youth);
            // Without a dance, the drawing starts at the first heat of the first dance. Its next
            // link points to Heat=1, the zero-based second heat, with & escaped as &amp; in the
            // HTML.
            var first = this.server.Get($"/ScoreBoard/Drawing?RoundId={youth}");
            var nextDance = this.server.Get($"/ScoreBoard/Drawing?RoundId={youth}&DanceId={dances[0]}&Heat=1");
            var last = this.server.Get($"/ScoreBoard/Drawing?RoundId={youth}&DanceId={dances[1]}&Heat=1");

            Assert.Equal(HttpStatusCode.OK, this.server.Send("/ScoreBoard").Item1);
            // UpToPlace=3 presents places 1 and 2 in order and leaves out place 3.
            Assert.True(prices.IndexOf("<td>1.</td>") < prices.IndexOf("<td>2.</td>") && !prices.Contains("<td>3.</td>"));
            Assert.Contains("Cha Cha - Heat 1", first);
            Assert.Contains($"DanceId={dances[0]}&amp;Heat=1", first);
            // After the last heat of a dance, the next link moves to heat 0 of the following
            // dance.
            Assert.Contains($"DanceId={dances[1]}&amp;Heat=0", nextDance);
            Assert.Contains("Rumba - Heat 2", last);
            // The second heat of the last dance ends the drawing, so that page has no next link.
            Assert.DoesNotContain("class=\"next\"", last);
        }

        [Fact]
        public void ExportRendersTheCompetitionPages()
        {
            var adults = this.server.CompetitionId("Adults Standard");
            var generator = new HtmlGenerator();
            // The index takes the chosen competition ids as a form value. Each competition's
            // folder is named by its id and its title, with spaces replaced by underscores.
            var index = Page(generator, "/Export", "ids", adults.ToString());
            var overview = Page(generator, "/Export/Overview/" + adults);
            Assert.Contains($"href=\"{adults} Adults_Standard/index.html\"", index);
            Assert.Contains("href=\"content/site.css\"", index);
            Assert.Contains("1. Round", overview);
            // An overview page sits one folder down, so it reaches the stylesheet through
            // ../content. The same page is also expected to carry the /Content/site.css link.
            Assert.Contains("href=\"../content/site.css\"", overview);
            Assert.Contains("href=\"/Content/site.css\"", overview);
            Assert.Contains("Man16 Miller", Page(generator, "/Export/RegisteredCouples/" + adults));
            Assert.Contains("5-6.", Page(generator, "/Export/Result/" + adults));
            Assert.Contains("<td title=\"A SW\">X</td>", Page(generator, "/Export/MarkingTable/" + adults));
            Assert.Contains("Chairman", Page(generator, "/Export/Officials/" + adults));
            Assert.Contains("<td>1.</td><td>11</td>", Page(generator, "/Export/FinalTable/" + adults));
            // A competition without a final gets a No final notice instead of a table.
            Assert.Contains("No final", Page(generator, "/Export/FinalTable/" + this.server.CompetitionId("Youth Latin")));
        }

        [Fact]
        public void TabletLogsOnByPin()
        {
            var youth = this.server.RoundId("Youth Latin", "1. Round");

            // Pin 3333 has one round, so its data comes at once. Pin 1111 has two rounds and gets
            // their ids as JSON to choose from. An unknown pin gets 404.
            var one = this.server.Get("/GetData/3333?device=tab3");
            var several = this.server.Get("/GetData/1111?device=tab1");
            var unknown = this.server.Send("/GetData/9999?device=tab9");
            var chosen = this.server.Get($"/SetDevice/1111?device=tab1&roundid={youth}");

            // The reply starts with the competition and round ids joined by _##_, then a |. After
            // that come line-based records with ;-separated fields: the round, the judge, the
            // dances, and one HEAT line per heat listing its couples by comma.
            Assert.StartsWith($"{this.server.CompetitionId("Youth Latin")}_##_{youth}|ROUND;{youth};Youth Latin;1. Round;1;;\nJUDGE;C;Judge C\nDANCE;", one);
            Assert.Contains("HEAT;1;21,23,25\nHEAT;2;22,24,26\n", one);
            Assert.Equal(2, Newtonsoft.Json.Linq.JObject.Parse(several)["roundIds"].Count());
            Assert.Equal(HttpStatusCode.NotFound, unknown.Item1);
            // Once a round is chosen, the reply also holds the marking records after a |
            // separator.
            Assert.Contains("\n|MARK;", chosen);
            using (var context = new ScrutinusContext())
            {
                // Choosing the round stores the device on the judge entry of pin 1111 for that
                // round, which belongs to judge A.
                Assert.Equal("tab1", context.EjudgeDatas.Single(e => e.Round.Id == youth && e.Judge.Sign == "A").DeviceId);
            }
        }

        [Fact]
        public void TabletTakesTheCommandsSentToItsRound()
        {
            var final = this.server.RoundId("Adults Standard", "Final");
            // Registers tab2 through pin 2222. The commands for the final are read by tab2 below,
            // so that pin has to belong to a judge of the final.
            this.server.Get("/GetData/2222?device=tab2");
            using (var context = new ScrutinusContext())
            {
                var round = context.Rounds.Single(r => r.Id == final);
                ScrutinusCommunicationHandler.SendStart(round);
                ScrutinusCommunicationHandler.MoveJudges(round, 2, 1);
            }

            // Queued commands come back as one reply, joined by new lines in the order sent.
            // Reading them empties the queue, so the second call gets an empty string.
            Assert.Equal($"START;{final}\nMOVE;2;1", this.server.Get("/GetCommands?device=tab2"));
            Assert.Equal("", this.server.Get("/GetCommands?device=tab2"));
        }

        /// <summary>
        /// Renders a page through the export generator, with one optional form key and value, and
        /// decodes the bytes as UTF-8.
        /// </summary>
        private static string Page(HtmlGenerator generator, string url, string key = "", string value = "")
        {
            return Encoding.UTF8.GetString(generator.GeneratePage(url, key, value));
        }

        /// <summary>
        /// Changes a competition's floor, found by title, and saves it. Callers must set it back
        /// because the data is shared.
        /// </summary>
        private static void SetFloor(string competition, string floor)
        {
            using (var context = new ScrutinusContext())
            {
                context.Competitions.Single(c => c.Title == competition).Floor = floor;
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Returns the ids of a round's dances in sort order, so index 0 is the first dance danced.
        /// </summary>
        private static int[] Dances(int roundId)
        {
            using (var context = new ScrutinusContext())
            {
                return context.DancesInRounds.Where(d => d.Round.Id == roundId).OrderBy(d => d.SortOrder).Select(d => d.Id).ToArray();
            }
        }
    }
}
