/*
 * Runs the WDSG export on small rounds built by AddRound and compares the CSV files it writes line
 * by line. The files go into one folder per round and dance under the competition's WG1 folder,
 * plus the Current and Overall standings; a last test checks the sample heats. Each test opens a
 * new TestDatabase, creates the Overall folder the export writes into, exports, and reads the
 * files back. The Database collection keeps these tests from running in parallel with the other
 * tests of that collection.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using DataModel.Export;
using DataModel.Models;
using DataModel.ReportModels;
using Xunit;

namespace DataModel.Tests
{
    /// <summary>
    /// The export joins its paths with backslashes: under Mono the tests need MONO_IOMAP=all.
    /// </summary>
    [Collection("Database")]
    public class ExportTests
    {
        /// <summary>
        /// Builds round 1 of a new competition with WG folder code WG1, the given stored round type
        /// and marking type, one new dance per name, and two participants qualified into it.
        /// Everything is saved so the export can read it by round id.
        /// </summary>
        private static Round AddRound(ScrutinusContext context, int roundTypeId, MarkingTypes markingType, params string[] dances)
        {
            var competition = new Competition { WGFolderCode = "WG1", CompetitionType = new CompetitionType() };
            var round = new Round { Number = 1, Competition = competition, RoundType = context.RoundTypes.Find(roundTypeId), MarksInputType = markingType };
            foreach (var dance in dances)
            {
                round.DancesInRound.Add(new DanceInRound { Round = round, Dance = new Dance { DanceName = dance } });
            }

            // The expected rows show the couple's Germany as GER, the team's Greenland unchanged,
            // and the team named only by its FirstMan.
            var couples = new[] { new Couple { FirstMan = "Max", LastMan = "Berg", FirstWoman = "Eva", LastWoman = "Dahl", Country = "Germany" }, new Couple { FirstMan = "Team", IsTeam = true, Country = "Greenland" } };
            for (var i = 0; i < couples.Length; i++)
            {
                // Participant 10 (the couple) gets place 2 and 2.5 points, and participant 11 (the
                // team) gets place 1 and 0 points; these give the rank and score columns the tests
                // expect.
                var participant = new Participant { Number = 10 + i, Couple = couples[i], Competition = competition, PlaceFrom = 2 - i, Points = 2.5 * (1 - i) };
                competition.Participants.Add(participant);
                round.Qualifieds.Add(new Qualified { Round = round, Participant = participant, PlaceFrom = 2 - i, Points = 2.5 * (1 - i) });
            }

            context.Rounds.Add(round);
            context.SaveChanges();
            return round;
        }

        private static string[] Lines(string folder, params string[] path)
        {
            return File.ReadAllLines(Path.Combine(folder, Path.Combine(path)));
        }

        [Fact]
        public void FinalIsWrittenPerDanceWithTheOverallStanding()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // With a comma as decimal separator, a score written in the current culture would come
            // out as 2,5 and break both the expected rows and the comma-separated columns.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            using (var database = new TestDatabase())
            using (var context = new ScrutinusContext())
            {
                // With round type 4 the files go to a Final folder; with type 1, in the tests
                // below, they go to Round 1.
                var round = AddRound(context, 4, MarkingTypes.Skating, "Samba", "Jive");
                Directory.CreateDirectory(Path.Combine(database.Folder, "WG1", "Overall"));

                ExportWDSG.ExportWDSGFile(context, round.Id, database.Folder);

                var samba = Lines(database.Folder, "WG1", "Final", "Samba", "data.csv");
                // The per-dance files keep the participant order and write the scores unformatted,
                // 2.5 and 0, while the standings below use three decimals.
                Assert.Equal(new[] { "Start number,Rank,Name,Country,Score", "10,2,Max_Berg/Eva_Dahl,GER,2.5", "11,1,Team,Greenland,0" }, samba);
                Assert.Equal(samba, Lines(database.Folder, "WG1", "Final", "Jive", "data.csv"));
                // The round's and the competition's standings in rank order (skating sums: lower is better).
                var standing = new[] { "Start number,Rank,Name,Country,Score", "11,1,Team,Greenland,0.000", "10,2,Max_Berg/Eva_Dahl,GER,2.500" };
                Assert.Equal(standing, Lines(database.Folder, "WG1", "Final", "Current", "data.csv"));
                Assert.Equal(standing, Lines(database.Folder, "WG1", "Overall", "data.csv"));
                // The numbers are written in en-US format and the caller keeps its culture.
                Assert.Equal("de-DE", Thread.CurrentThread.CurrentCulture.Name);
            }

            // Restores the culture saved above so later tests on this thread are not affected.
            Thread.CurrentThread.CurrentCulture = culture;
        }

        [Fact]
        public void JudgingSystemOneWritesOneColumnPerComponent()
        {
            using (var database = new TestDatabase())
            using (var context = new ScrutinusContext())
            {
                var round = AddRound(context, 1, MarkingTypes.NewJudgingSystemV1, "Samba");
                round.Competition.CompetitionType.JudgingComponents.Add(new JudgingComponent { Id = 1, Order = 1, Code = "TQ", Weight = 1 });
                round.Competition.CompetitionType.JudgingComponents.Add(new JudgingComponent { Id = 2, Order = 2, Code = "MM", Weight = 2 });
                var participant = round.Qualifieds.First().Participant;
                foreach (var mark in new[] { 5.0, 6.0, 7.0, 8.0 })
                {
                    // Each mark comes from its own official, whose sign is the mark's text. The
                    // couple is thus judged by four officials with 5, 6, 7 and 8 in both MarkA and
                    // MarkB.
                    context.Markings.Add(new Marking(participant, round, round.DancesInRound.Single().Dance, new Official { Sign = mark.ToString() }) { MarkA = mark, MarkB = mark });
                }

                context.SaveChanges();
                Directory.CreateDirectory(Path.Combine(database.Folder, "WG1", "Overall"));

                // Score is the weighted sum 6.5 × 1 + 6.5 × 2 = 19.5; the team has no markings,
                // gets zeros and still keeps rank 1.
                ExportWDSG.ExportWDSGFile(context, round.Id, database.Folder);

                // Highest and lowest marks are dropped: (6 + 7) / 2 = 6.5, weighted 1 and 2.
                Assert.Equal(new[] { "Start number,Rank,Name,Country,Score,TQ,MM", "10,2,Max_Berg/Eva_Dahl,GER,19.500,6.500,13.000", "11,1,Team,Greenland,0.000,0.000,0.000" },
                    Lines(database.Folder, "WG1", "Round 1", "Samba", "data.csv"));
            }
        }

        [Fact]
        public void JudgingSystemTwoWritesComponentsWithoutMarksAsZero()
        {
            using (var database = new TestDatabase())
            using (var context = new ScrutinusContext())
            {
                // No judging components are added here, yet the expected header lists TQ, MM, PS
                // and CP, so with this marking type these columns do not come from the competition
                // type.
                var round = AddRound(context, 1, MarkingTypes.NewJudgingSystemV2, "Samba");
                var participant = round.Qualifieds.First().Participant;
                foreach (var mark in new[] { 6.0, 7.0, 8.0 })
                {
                    // Three officials each give component 1 a Mark20 of 6, 7 or 8; no other
                    // component is marked.
                    context.Markings.Add(new Marking(participant, round, round.DancesInRound.Single().Dance, new Official { Sign = mark.ToString() }) { MarkingComponent = 1, Mark20 = mark });
                }

                context.SaveChanges();
                Directory.CreateDirectory(Path.Combine(database.Folder, "WG1", "Overall"));

                ExportWDSG.ExportWDSGFile(context, round.Id, database.Folder);

                // TQ: (2 * 21 - 6 - 8) / 4 = 7; the other components and the couple without marks get 0.
                Assert.Equal(new[] { "Start number,Rank,Name,Country,Score,TQ,MM,PS,CP", "10,2,Max_Berg/Eva_Dahl,GER,7.000,7.000,0.000,0.000,0.000", "11,1,Team,Greenland,0.000,0.000,0.000,0.000,0.000" },
                    Lines(database.Folder, "WG1", "Round 1", "Samba", "data.csv"));
            }
        }

        [Fact]
        public void SampleHeatsUseTheFirstCouple()
        {
            using (new TestDatabase())
            using (var context = new ScrutinusContext())
            {
                context.Couples.Add(new Couple { FirstMan = "Max" });
                context.SaveChanges();

                var heats = Heat.GenerateSampleData(context);

                Assert.Equal(9, heats.Count);
                // The three Jive heats hold 14, 14 and 2 participants, 30 in all, each backed by
                // the single stored couple.
                Assert.Equal(new[] { 14, 14, 2 }, heats.Where(h => h.Dance == "Jive").Select(h => h.Participants.Count));
                Assert.Equal("28", heats.Last().P1);
                Assert.All(heats.SelectMany(h => h.Participants), p => Assert.Equal("Max", p.Couple.FirstMan));
            }
        }
    }
}
