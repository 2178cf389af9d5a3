/*
 * Runs each job of the rules library end to end against values worked out by hand. Each test
 * builds a fresh database through TestData, enters marks or points, calls the calculator, drawer,
 * checksum, sender or helper, and compares what it returns or writes back. The WDSF tests start an
 * in-process WdsfService.Service on a loopback port found by FreeUrl, talk to it through the
 * Wdsf.Api.Client, and dispose it at the end of the using block. Checksum recomputes a judge's
 * checksum from per-dance strings, so the expected value is not taken from the code under test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using DataModel;
using DataModel.Models;
using General.ApiClient;
using General.Drawing;
using General.NewJudgingSystem;
using General.Rules.PointCalculation;
using General.WdsfApi;
using Helpers;
using Helpers.Calculation;
using Helpers.Checksum;
using Helpers.Skating;
using Wdsf.Api.Client;
using Wdsf.Api.Client.Models;
using Xunit;

namespace General.Tests
{
    /// <summary>
    /// One test for each job of the rules library, through the classes as the program calls them.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Worked by hand (couples 11..15 = a..e, majority 3):
        /// SW: a 1 (three 1st), b 2, c 3, d 4, e 5. TG: the same with c and d swapped.
        /// QS: b 1, e 2, a 3; c and d have 3 marks of 4th or better with sum 11 each and all
        /// marks equal up to 5th: they share 4.5.
        /// Rule 9: a 5, b 5, c 11.5, d 11.5, e 12. Rule 10: a has two 1st places to b's one: a 1,
        /// b 2. c and d have one 3rd place each (sum 3): rule 11 on all 15 marks (majority 8):
        /// both have 6 marks of 3rd or better and 13 (sum 46) of 4th or better: they tie 3-4,
        /// and e is 5th.
        /// </summary>
        [Fact]
        public void SkatingFinalIsPlacedByRules5To11()
        {
            // A final with five couples, five judges and three dances. Each digit string is one
            // judge's places, one digit per couple from 11 to 15.
            var data = new TestData(5, 5, new[] { "Slow Waltz", "Tango", "Quickstep" }, true, MarkingTypes.Skating);
            data.Places(0, "12345", "12345", "21345", "13245", "21435");
            data.Places(1, "12435", "12435", "21435", "13425", "21345");
            data.Places(2, "31452", "31542", "51432", "31542", "41352");

            // The assertions below read the participants, so CreateViewModel must write PlaceFrom,
            // PlaceTo and Points back onto them as well as filling the per-dance results.
            var model = SkatingHelper.CreateViewModel(data.Context, data.Round);

            // The Slow Waltz places are whole numbers and are cast to int. The Quickstep list
            // stays double so the shared 4.5 of couples 13 and 14 can be compared.
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, model.DanceSkating[0].CoupleResults.Select(c => (int)c.Place));
            Assert.Equal(new[] { 3, 1, 4.5, 4.5, 2 }, model.DanceSkating[2].CoupleResults.Select(c => c.Place));
            // Points are the sums of the dance places. Couple 11 has 1 + 1 + 3 = 5, couple 13 has
            // 3 + 4 + 4.5 = 11.5, and couple 15 has 5 + 5 + 2 = 12.
            var places = data.Participants.Select(p => $"{p.Number}:{p.PlaceFrom}-{p.PlaceTo}:{p.Points}");
            Assert.Equal(new[] { "11:1-1:5", "12:2-2:5", "13:3-4:11.5", "14:3-4:11.5", "15:5-5:12" }, places);
        }

        [Fact]
        public void PlacesFollowPointsWithTiesAndLatvianBands()
        {
            var data = new TestData(5, 1, new[] { "Samba", "Rumba" }, false, MarkingTypes.Marking);
            var points = new[] { 80.0, 76, 76, 71, 60 };
            // The qualifieds are ordered by number, so points[i] belongs to couple 11 + i.
            var qualifieds = data.Round.Qualifieds.OrderBy(q => q.Participant.Number).ToList();
            for (int i = 0; i < points.Length; i++)
            {
                qualifieds[i].Points = points[i];
            }

            // The second argument offsets the places, so with 6 the five couples take places 7 to
            // 11. The two couples on 76 points share 8-9.
            var places = PlaceCalculation.CalculatePlaces(qualifieds, 6).Select(q => $"{q.PlaceFrom}-{q.PlaceTo}");
            Assert.Equal(new[] { "7-7", "8-9", "8-9", "10-10", "11-11" }, places);

            // With the Latvian flag the same points fall into bands. 80 is band 1; 76, 76 and 71
            // share band 2; 60 is band 3.
            var latvian = PlaceCalculation.CalculatePlaces(qualifieds, 6, true).Select(q => $"{q.Participant.Number}:{q.PlaceFrom}");
            Assert.Equal(new[] { "11:1", "12:2", "13:2", "14:2", "15:3" }, latvian);
        }

        /// <summary>
        /// V2 (3 judges per component): couple 11 has 8, 9, 10 in each component: (2*27-8-10)/4 = 9,
        /// four components 36; couple 12 has 7, 7, 10: 31/4 each, 31.
        /// JS3 (group dance, two components doubled, window 1.5): couple 11 has 5, 6, 9 (median 6,
        /// the 9 is left out: 5.5) and 8, 8, 8: 27; couple 12 has 7s: 28.
        /// </summary>
        [Fact]
        public void NewJudgingSystemGivesPointsAndPlaces()
        {
            // One round holds both kinds of marks: Mark20 per component for V2, and MarkA and
            // MarkB for JS3. The two results below show that each calculator uses its own fields.
            var data = new TestData(2, 3, new[] { "Samba" }, true, MarkingTypes.Js3);
            // The arrays are indexed [couple][judge], so v2[0] gives couple 11 the marks 8, 9 and
            // 10 from judges A, B and C.
            var v2 = new[] { new[] { 8, 9, 10 }, new[] { 7, 7, 10 } };
            var js3A = new[] { new[] { 5, 6, 9 }, new[] { 7, 7, 7 } };
            var js3B = new[] { new[] { 8, 8, 8 }, new[] { 7, 7, 7 } };
            for (int c = 0; c < 2; c++)
            {
                for (int j = 0; j < 3; j++)
                {
                    for (int component = 1; component <= 4; component++)
                    {
                        // The lambda runs inside Add straight away. It therefore sees the current
                        // values of component, c and j, even though for-loop variables are shared
                        // across iterations.
                        data.Add(j, 0, c, m => { m.MarkingComponent = component; m.Mark20 = v2[c][j]; });
                    }

                    data.Add(j, 0, c, m => { m.MarkA = js3A[c][j]; m.MarkB = js3B[c][j]; });
                }
            }

            data.Context.SaveChanges();
            // There are four components with weight 1 and orders 1 to 4. For V2, couple 11 sums 4
            // * 9 = 36.
            var components = Enumerable.Range(1, 4).Select(i => new JudgingComponent { Order = i, Weight = 1 }).ToList();

            var v2Result = PointPlaceCalculatorFactory.GetPointPlaceCalculator(NewJudgingSystemCaluclationType.V2, 0)
                .CalculatePointsAndPlaces(data.Context, data.Round, components);
            // V2 is checked on the qualified's own Points.
            Assert.Equal(new[] { "11:36:1", "12:31:2" }, v2Result.Select(q => $"{q.Participant.Number}:{q.Points}:{q.PlaceFrom}"));

            var js3Result = PointPlaceCalculatorFactory.GetPointPlaceCalculator(NewJudgingSystemCaluclationType.JS3, 1.5)
                .CalculatePointsAndPlaces(data.Context, data.Round, components);
            // JS3 is checked on Participant.Points. The result comes in place order, so couple 12,
            // with 28, is listed first.
            Assert.Equal(new[] { "12:28:1", "11:27:2" }, js3Result.Select(q => $"{q.Participant.Number}:{q.Participant.Points}:{q.PlaceFrom}"));
        }

        /// <summary>
        /// V2 with two components: 8, 9, 10 in each gives 9 + 9; the missing components count 0.
        /// </summary>
        [Fact]
        public void NewJudgingSystemV2TakesFewerThanFourComponents()
        {
            var data = new TestData(1, 3, new[] { "Samba" }, true, MarkingTypes.NewJudgingSystemV2);
            for (int j = 0; j < 3; j++)
            {
                // Judge j gives 8 + j, which is 8, 9 and 10 for j = 0, 1, 2, in each of the two
                // components.
                data.Add(j, 0, 0, m => { m.MarkingComponent = 1; m.Mark20 = 8 + j; });
                data.Add(j, 0, 0, m => { m.MarkingComponent = 2; m.Mark20 = 8 + j; });
            }

            data.Context.SaveChanges();
            var components = Enumerable.Range(1, 2).Select(i => new JudgingComponent { Order = i, Weight = 1 }).ToList();

            var result = PointPlaceCalculatorFactory.GetPointPlaceCalculator(NewJudgingSystemCaluclationType.V2, 0)
                .CalculatePointsAndPlaces(data.Context, data.Round, components);
            Assert.Equal(18, result.Single().Points);
        }

        [Fact]
        public void DrawingsPutEveryCoupleInOneHeatPerDance()
        {
            // Seven couples and three dances. The third name ends in "Solo", so TestData marks
            // that dance IsSolo and gives it the short name "Ru".
            var data = new TestData(7, 1, new[] { "Samba", "Cha Cha Cha", "Rumba Solo" }, false, MarkingTypes.Marking);
            var participants = data.Participants;

            // This is a random drawing over the first two dances with three heats. The seven
            // couples split into heats of 3, 2 and 2, and the heats of each dance hold every
            // couple exactly once.
            var random = new RandomDrawer().CreateDrawing(participants, data.Dances.Take(2).ToList(), 3);
            Assert.All(random.Values, heats => Assert.Equal(new[] { 3, 2, 2 }, heats.Select(h => h.Count)));
            Assert.All(random.Values, heats => Assert.Equal(participants.Select(p => p.Number), heats.SelectMany(h => h).Select(p => p.Number).OrderBy(n => n)));

            // A single drawing keyed "All Dances" covers all three dances. The larger heat holds
            // the highest numbers and the heats count down from there.
            var ordered = new OrderedDrawer(false).CreateDrawing(participants, data.Dances, 3)["All Dances"];
            Assert.Equal(new[] { "15 16 17", "13 14", "11 12" }, ordered.Select(h => string.Join(" ", h.Select(p => p.Number))));

            // The heat count is 0 here. The drawing is keyed by each dance's two-letter short
            // name: Samba puts all seven couples in one heat, and the solo Rumba gives each couple
            // its own heat.
            var grandSlam = new GrandSlamDrawing().CreateDrawing(participants, data.Dances, 0);
            Assert.Equal("11 12 13 14 15 16 17", string.Join(" ", grandSlam["Sa"].Single().Select(p => p.Number)));
            Assert.Equal(participants.Select(p => p.Number), grandSlam["Ru"].Select(h => h.Single().Number).OrderBy(n => n));
        }

        /// <summary>
        /// Per dance (by name) the judge's couples are joined (by number for crosses, by mark in
        /// a final, by number with their four marks in JS 2.0) and hashed with SHA-1; the hash of
        /// those hashes gives (byte 18 * 256 + byte 19) mod 10000.
        /// </summary>
        [Fact]
        public void JudgesChecksumCoversTheirMarks()
        {
            var marking = new TestData(4, 2, new[] { "Tango", "Slow Waltz" }, false, MarkingTypes.Marking);
            marking.Places(0, "1010", "0110");
            marking.Places(1, "0011", "1100");
            // Dances go in name order, so Slow Waltz comes before Tango. Judge A marks 13 and 14
            // in Slow Waltz ("1314") and 11 and 13 in Tango ("1113"). Couples with mark 0 are left
            // out.
            Assert.Equal(Checksum("1314", "1113"), ChecksumHelper.CalculateChecksum(marking.Round, marking.Judges[0]));

            var final = new TestData(3, 2, new[] { "Tango", "Slow Waltz" }, true, MarkingTypes.Skating);
            final.Places(0, "231", "123");
            final.Places(1, "312", "213");
            // Within each dance a final lists couples by their mark. Slow Waltz "312" gives 12
            // (1), 13 (2), 11 (3), which makes "121311". Tango "231" gives "131112".
            Assert.Equal(Checksum("121311", "131112"), ChecksumHelper.CalculateChecksum(final.Round, final.Judges[0]));

            var js2 = new TestData(2, 2, new[] { "Tango", "Slow Waltz" }, true, MarkingTypes.Js2);
            for (int c = 0; c < 2; c++)
            {
                for (int d = 0; d < 2; d++)
                {
                    // Judge B's marks are entered too, showing that the checksum takes only the
                    // given judge's marks.
                    js2.Add(1, d, c, m => { m.MarkA = 9; });
                    js2.Add(0, d, c, m => { m.MarkA = 7.5 + c; m.MarkB = 8; m.MarkC = 6.25 + d; m.MarkD = 9; });
                }
            }

            js2.Context.SaveChanges();
            // Slow Waltz (d = 1, so MarkC is 7.25) comes first. Each couple is written as
            // number:MarkA,MarkB,MarkC,MarkD, and couples are joined by ';'.
            Assert.Equal(Checksum("11:7.5,8,7.25,9;12:8.5,8,7.25,9", "11:7.5,8,6.25,9;12:8.5,8,6.25,9"), ChecksumHelper.CalculateChecksum(js2.Round, js2.Judges[0]));
        }

        /// <summary>
        /// The URL of a loopback port that is free at the time of the call.
        /// </summary>
        private static string FreeUrl()
        {
            // Port 0 lets the operating system choose a free port. The listener is stopped before
            // returning, so the service can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            return url;
        }

        private static string Checksum(params string[] perDance)
        {
            using (var sha1 = SHA1.Create())
            {
                // Each per-dance string is hashed on its own. The 20-byte hashes are then
                // concatenated in argument order and hashed again.
                var hash = sha1.ComputeHash(perDance.SelectMany(d => sha1.ComputeHash(Encoding.UTF8.GetBytes(d))).ToArray());
                // Bytes 18 and 19 form a big-endian number from 0 to 65535, which is reduced to at
                // most four digits. For example, 0xFF and 0xFF give 65535 % 10000 = 5535.
                return ((hash[18] << 8 | hash[19]) % 10000).ToString();
            }
        }

        [Fact]
        public void RoundResultsAreSentToTheWdsfService()
        {
            var url = FreeUrl();
            // The service runs until the using block ends, and the client below reaches it at the
            // same URL.
            using (new WdsfService.Service(url))
            {
                var data = new TestData(2, 3, new[] { "Samba", "Rumba" }, false, MarkingTypes.PointsJudgingSystem2);
                for (int c = 0; c < 2; c++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        for (int d = 0; d < 2; d++)
                        {
                            for (int component = 1; component <= 4; component++)
                            {
                                // Every score encodes couple, dance and component. For example,
                                // couple 12 (c = 1) in Rumba (d = 1), component 3, gets 10 + 1 +
                                // 0.3 = 11.3.
                                data.Add(j, d, c, m => { m.MarkingComponent = component; m.Mark20 = 10 * c + d + component / 10.0; });
                            }
                        }
                    }
                }

                data.Context.SaveChanges();
                var client = new Client("user", "secret", url);

                // SendResult works from the round id. NoStatus drops all progress reports.
                new WdsfResultSender(client, data.Context, new NoStatus()).SendResult(data.Round.Id);

                // 77 is the ExternalId that TestData gives the competition. Its three officials
                // come back carrying the adjudicator characters A, B and C.
                Assert.Equal(new[] { "A", "B", "C" }, client.GetOfficials(77).Select(o => client.GetOfficial(o.Id).AdjudicatorChar));
                var officials = data.Competition.Officials.Select(o => int.Parse(o.ExternalId)).ToList();
                foreach (var participant in data.Participants)
                {
                    // TestData sets no participant ExternalId, so the id parsed here is the one
                    // stored during the send.
                    var wdsf = client.GetCoupleParticipant(int.Parse(participant.ExternalId));
                    Assert.Equal(participant.Couple.ExternalId, wdsf.CoupleId);
                    var round = wdsf.Rounds.Single(r => r.Name == "1");
                    Assert.Equal(new[] { "Samba", "Rumba" }, round.Dances.Select(d => d.Name));
                    // Couple numbers start at 11, so c is the same index that was used when the
                    // marks were written.
                    int c = participant.Number - 11;
                    foreach (var dance in round.Dances)
                    {
                        int d = dance.Name == "Samba" ? 0 : 1;
                        var scores = dance.Scores.Cast<OnScale2Score>().ToList();
                        // Each official has four scores, one per component, in the order of the
                        // competition's officials.
                        Assert.Equal(officials.SelectMany(o => Enumerable.Repeat(o, 4)), scores.Select(s => s.OfficialId));
                        // Within each group of four, index 2 is component 3 and is read as PS, and
                        // index 3 is component 4 and is read as CP. For couple 11 in Samba these
                        // are 0.3 and 0.4.
                        Assert.All(scores.Where((s, i) => i % 4 == 2), s => Assert.Equal(10 * c + d + 0.3m, s.PS));
                        Assert.All(scores.Where((s, i) => i % 4 == 3), s => Assert.Equal(10 * c + d + 0.4m, s.CP));
                    }
                }
            }
        }

        [Fact]
        public void ARoundBeforeARedanceIsSentUnderItsNumber()
        {
            var url = FreeUrl();
            using (new WdsfService.Service(url))
            {
                var data = new TestData(1, 1, new[] { "Samba" }, false, MarkingTypes.Marking);
                // The marked round becomes number 2. A round 1 is placed before it and a redance
                // round 3 after it, and the only round reported back must be named "2".
                data.Round.Number = 2;
                data.Competition.Rounds.Add(new DataModel.Models.Round { Number = 1, Competition = data.Competition, RoundType = data.Context.RoundTypes.Find(1) });
                data.Competition.Rounds.Add(new DataModel.Models.Round { Number = 3, Competition = data.Competition, RoundType = data.Context.RoundTypes.Find(2), IsRedanceRound = true });
                data.Places(0, "1");
                var client = new Client("user", "secret", url);

                new WdsfResultSender(client, data.Context, new NoStatus()).SendResult(data.Round.Id);

                Assert.Equal("2", client.GetCoupleParticipant(int.Parse(data.Participants[0].ExternalId)).Rounds.Single().Name);
            }
        }

        [Fact]
        public void JsonIsPostedAndTheReplyRead()
        {
            var url = FreeUrl();
            using (new WdsfService.Service(url))
            {
                // The anonymous object is posted as JSON, and the reply is read as a string
                // dictionary. The first couple comes back with Id 1.
                var reply = ApiClientBase.PostDataAsync<Dictionary<string, string>>(url + "couples", new { Name = "Ann" }, null, "user", "secret", true).Result;
                Assert.Equal("Ann 1", reply["Name"] + " " + reply["Id"]);

                // This post to couples/99, without credentials, returns null rather than throwing.
                Assert.Null(ApiClientBase.PostDataAsync<Dictionary<string, string>>(url + "couples/99", new { Name = "Bo" }, null, null, null, false).Result);
            }
        }

        /// <summary>
        /// Four couples, the last two sharing 3-4: the winner beats three, the 3-4 couples none. The
        /// winner's place counts as a placing and, with its earlier points and placings, reaches its
        /// target: it climbs up into its target class.
        /// </summary>
        [Fact]
        public void RankingPointsCountTheCouplesBeatenAndLeadToClimbUp()
        {
            var competition = new Competition { HasRankingPoints = true };
            var targetClass = new Class { ClassShortName = "A" };
            // The winner's new points are 8 + 3 couples beaten = 11, and its new placings are 1 +
            // 1 = 2. Both meet its targets of 10 and 2.
            var winner = new Participant { Competition = competition, PlaceFrom = 1, PlacingsUpto = 2, OriginalPoints = 8, OriginalPlacings = 1, TargetPoints = 10, TargetPlacings = 2, TargetClass = targetClass };
            var second = new Participant { Competition = competition, PlaceFrom = 2, PlacingsUpto = 2, MinimumPoints = 3 };
            var shared = new[] { 3, 3 }.Select(p => new Participant { Competition = competition, PlaceFrom = p, PlaceTo = 4 }).ToList();

            Rules.PointCalculation.PointCalculatorFactory.GetCalculator(competition).CalculateRankingPoints(new[] { winner, second }.Concat(shared), null);

            // Each couple scores the couples placed behind it. The winner beats three and the
            // second beats two. The two couples sharing 3-4 beat nobody.
            Assert.Equal(new int?[] { 3, 2, 0, 0 }, new[] { winner, second }.Concat(shared).Select(p => p.RankingPoints));
            Assert.Equal(new int?[] { 11, 2 }, new[] { winner.NewPoints, winner.NewPlacings });
            Assert.Equal(0, second.NewPlacings);
            Assert.True(winner.ClimbUp);
            Assert.Same(targetClass, winner.NewClass);
            Assert.False(second.ClimbUp);
        }

        /// <summary>
        /// New points, placings and class reach all entries of the couple in that section and
        /// their start book; its entry in another section keeps its own.
        /// </summary>
        [Fact]
        public void StartBookDataReachesTheCouplesEntriesOfTheSection()
        {
            var data = new TestData(1, 1, new[] { "Slow Waltz" }, false, MarkingTypes.Marking);
            var standard = new Section { SectionName = "Standard", ShortName = "Std" };
            var latin = new Section { SectionName = "Latin", ShortName = "Lat" };
            var classD = new Class { ClassShortName = "D" };
            var first = data.Participants[0];
            // The same couple has two start books, one per section. Both start at class D with 10
            // points and 1 placing.
            var standardBook = new Startbuch { Couple = first.Couple, Section = standard, Class = classD, OriginalPoints = 10, OriginalPlacings = 1 };
            var latinBook = new Startbuch { Couple = first.Couple, Section = latin, Class = classD, OriginalPoints = 10, OriginalPlacings = 1 };
            data.Competition.Section = standard;
            first.Startbuch = standardBook;
            first.Class = classD;
            // Adds a further entry of the same couple in a new competition of the given section,
            // linked to the given start book.
            Participant Enter(Section section, Startbuch book)
            {
                var competition = new Competition { Section = section };
                competition.Participants.Add(new Participant { Couple = first.Couple, Competition = competition, Startbuch = book, Class = classD, OriginalPoints = 10, OriginalPlacings = 1 });
                return data.Context.Competitions.Add(competition).Participants.Single();
            }

            // second shares the Standard section and start book with first, while other is the
            // couple's Latin entry.
            var second = Enter(standard, standardBook);
            var other = Enter(latin, latinBook);
            data.Context.SaveChanges();

            // The call uses first's id, 120 points, 4 placings and class C.
            CYROFENPointCalculator.UpdateAllParticipants(data.Context, first.Id, 120, 4, new Class { ClassShortName = "C" }, false, true);

            var entries = new[] { first, second, other }.Select(p => $"{p.Class.ClassShortName} {p.OriginalPoints}/{p.OriginalPlacings}");
            Assert.Equal(new[] { "C 120/4", "C 120/4", "D 10/1" }, entries);
            Assert.Equal("C 120/4 D 10/1", $"{standardBook.Class.ClassShortName} {standardBook.OriginalPoints}/{standardBook.OriginalPlacings} {latinBook.Class.ClassShortName} {latinBook.OriginalPoints}/{latinBook.OriginalPlacings}");
            // No changes are pending afterwards, so the update has already saved the edited
            // entries and start books.
            Assert.False(data.Context.ChangeTracker.HasChanges());
        }

        /// <summary>
        /// Status reporter that ignores every report, for use with WdsfResultSender.
        /// </summary>
        private class NoStatus : IStatusReporter
        {
            public void ReportStatus(string message, int progress, int max)
            {
            }
        }

        [Fact]
        public void JsonEncryptionAndHashHelpersWork()
        {
            var data = new TestData(1, 1, new[] { "Jive" }, false, MarkingTypes.Marking);
            // A JSON round trip of a Dance entity, checked on its name.
            var json = JsonHelper.SerializeObject(data.Dances[0].Dance, null);
            Assert.Equal("Jive", JsonHelper.DeserializeData<DataModel.Models.Dance>(json).DanceName);

            // Encryption must change the text, including its non-ASCII letters. Decrypting with
            // the same pass phrase must restore it exactly.
            var secret = EncryptionHelper.Encrypt("Zugangsdaten äöü", "pass phrase");
            Assert.NotEqual("Zugangsdaten äöü", secret);
            Assert.Equal("Zugangsdaten äöü", EncryptionHelper.Decrypt(secret, "pass phrase"));

            // Expected as the lowercase hex of the MD5 digest.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", SecurityHelper.CalculateMd5Hash("abc"));
        }
    }
}
