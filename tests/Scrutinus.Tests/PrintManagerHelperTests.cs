using System;
using System.Linq;
using DataModel;
using DataModel.Models;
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

            Assert.Equal(new[] { "AfterQualificationRound", "BeforeQualificationRound", "PageAgainstQueued", "Pairing" }, Jobs(context, second, first));
            Assert.Equal(new[] { "AfterFinalRound", "PrintCerts" }, Jobs(context, final, second));
        }

        private static string[] Jobs(ScrutinusContext context, Round round, Round previous)
        {
            return PrintManagerHelper.GetPrintJobs(context, round.Competition, round, previous)
                .Select(j => j.PrintDefinition.ReportName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }
    }
}
