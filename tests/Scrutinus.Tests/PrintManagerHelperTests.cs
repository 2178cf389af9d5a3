/*
 * Checks the print manager helper: which report definitions it turns into print jobs for a round,
 * and the constructor arguments it builds for each report class it offers. Both tests seed a
 * TestDatabase context. Jobs reduces the jobs to report names in ordinal order, so the expected
 * lists have a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DataModel;
using DataModel.Models;
using DataModel.ReportModels;
using Scrutinus.Helper;
using Xunit;

namespace Scrutinus.Tests
{
    public class PrintManagerHelperTests
    {
        [Fact]
        public void PrintJobsAreTheReportsOfTheRoundsStage()
        {
            var context = TestDatabase.Create();
            // One definition per collection stage, named after the stage, so each job's report
            // name tells which stage it came from.
            foreach (PrintCollectionType stage in Enum.GetValues(typeof(PrintCollectionType)))
            {
                context.PrintReportDefinitions.Add(new PrintReportDefinition { ReportName = stage.ToString(), PrintReportType = stage.ToString(), PrintCollectionType = stage, Copies = 1 });
            }

            context.SaveChanges();
            var competition = new Competition();
            var first = new Round { Number = 1, Competition = competition, RoundType = context.RoundTypes.Find(1) };
            var second = new Round { Number = 2, Competition = competition, RoundType = context.RoundTypes.Find(1) };
            var final = new Round { Number = 3, Competition = competition, RoundType = context.RoundTypes.Find((int)RoundTypeEnum.Final) };
            final.Markings.Add(new Marking { Mark = 1 });

            // A second qualification round after the first gets the before- and
            // after-qualification reports plus the pairing and page-against reports. A final gets
            // the after-final and certificate reports.
            Assert.Equal(new[] { "AfterQualificationRound", "BeforeQualificationRound", "PageAgainstQueued", "Pairing" }, Jobs(context, second, first));
            Assert.Equal(new[] { "AfterFinalRound", "PrintCerts" }, Jobs(context, final, second));
        }

        [Fact]
        public void EveryReportThePrintManagerOffersGetsItsConstructorArguments()
        {
            var context = TestDatabase.Create();
            var competition = new Competition { Title = "Cup" };
            var judgeA = new Official { Sign = "A" };
            // Judges are added B first, so the sorted order expected below is not the insertion
            // order.
            foreach (var judge in new[] { new Official { Sign = "B" }, judgeA })
            {
                competition.Officials.Add(new OfficialInCompetition { Competition = competition, Official = judge, Role = context.Roles.Find(1) });
            }

            var round = new Round { Number = 1, Competition = competition, RoundType = context.RoundTypes.Find(1) };
            var participant = new Participant { Number = 7, Competition = competition, Couple = new Couple() };
            var dance = new Dance { DanceName = "Samba" };
            round.DancesInRound.Add(new DanceInRound { Dance = dance, Round = round, SortOrder = 1 });
            round.Qualifieds.Add(new Qualified { Participant = participant, Round = round });
            // Only judge A marks, so the JS2 model has a mark for A and a dash for B.
            context.Markings.Add(new Marking(participant, round, dance, judgeA) { Mark20 = 7.5 });
            context.Competitions.Add(competition);
            context.SaveChanges();

            Type[] types;
            try
            {
                // GetTypes throws if some types cannot be loaded. The exception still carries the
                // types that did load, with null in place of the rest.
                types = typeof(PrintManagerHelper).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }

            // The reports the print manager offers; winner certificates open the certificate dialog instead.
            var offered = types.Where(t => t.Namespace?.StartsWith("Scrutinus.Reports.BasicPrinting") == true && t.Name != "WinnerCertificatePrinter"
                                           && t.GetCustomAttributes(false).Any(a => a.GetType().Namespace == "Scrutinus.Reports.Attributes"));
            // The helper fills each report's first constructor from the context, competition,
            // round and participant. Keying by name needs the names to be distinct.
            var arguments = offered.ToDictionary(t => t.Name, t => PrintManagerHelper.GetConstructorArguments(t.GetConstructors().First(), context, competition, round, participant));

            Assert.Equal(new object[] { competition, participant }, arguments["LaufzettelPrinter"]);
            // The printing pages' variants (sorted by place, seeded couples, competition report) are optional
            // arguments: the print manager prints the plain report.
            Assert.Equal(new object[] { competition, false, null }, arguments["CouplesResultPrinter"]);
            Assert.Equal(new object[] { null, null }, arguments["RegisteredCouplesPrinter"].Skip(1));
            Assert.Equal(new object[] { competition, false }, arguments["OfficialsPrinter"]);
            // The judges come sorted by sign, A before B.
            Assert.Equal(new[] { "A", "B" }, ((IEnumerable<Official>)arguments["WdsfChecksumsEventPrinter"][1]).Select(j => j.Sign));
            var marks = (MarkingV2Model)arguments["Js2MarkingPrinter"].Single();
            // Judge A's 7.5 is formatted with two decimals in the current culture; judge B, who
            // gave no mark, gets a dash.
            Assert.Equal(new[] { 7.5.ToString("#0.00"), "-" }, marks.Markings["Samba"].Single().Marks);
        }

        private static string[] Jobs(ScrutinusContext context, Round round, Round previous)
        {
            // Returns the report names of the jobs for round after previous, sorted ordinally.
            return PrintManagerHelper.GetPrintJobs(context, round.Competition, round, previous)
                .Select(j => j.PrintDefinition.ReportName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }
    }
}
