/*
 * Checks StatisticPrintModel on a database holding two competitions: one with four couples in
 * different states, and one without couples that starts earlier. The expectations show statistics
 * ordered by start time, every participant counted as registered whatever its state, and couples
 * grouped by region, with a missing region keyed as an empty string.
 */
using System;
using System.Linq;
using DataModel;
using DataModel.Models;
using Scrutinus.Reports.PrintModels;
using Xunit;

namespace Scrutinus.Tests
{
    public class StatisticPrintModelTests
    {
        [Fact]
        public void CountsParticipantsPerCompetitionByStateAndPerRegion()
        {
            var context = TestDatabase.Create();
            var late = new Competition { StartTime = new DateTime(2026, 5, 1, 18, 0, 0) };
            var early = new Competition { StartTime = new DateTime(2026, 5, 1, 10, 0, 0) };
            var states = new[] { CoupleState.Dancing, CoupleState.Dancing, CoupleState.Excused, CoupleState.Missing };
            for (int i = 0; i < states.Length; i++)
            {
                // Only the first couple has no region, which yields the groups of 1 and 3 asserted
                // below.
                var couple = new Couple { FirstMan = "Man", LastMan = "M" + i, FirstWoman = "Woman", LastWoman = "W" + i, Region = i == 0 ? null : "North" };
                late.Participants.Add(new Participant { Couple = couple, Competition = late, Number = 11 + i, State = states[i] });
            }

            context.Competitions.Add(late);
            context.Competitions.Add(early);
            context.SaveChanges();

            var model = new StatisticPrintModel(context);

            Assert.Equal(new[] { early, late }, model.CompetitionStatistics.Select(s => s.Competition));
            // Index 1 is the later competition, the one with couples, once sorted by start time.
            var statistic = model.CompetitionStatistics[1];
            Assert.Equal(new[] { 4, 2, 1, 1 }, new[] { statistic.Registered, statistic.Dancing, statistic.Excused, statistic.Missing });
            Assert.Equal(new[] { "", "North" }, model.CouplesByRegions.Select(g => g.Key));
            Assert.Equal(new[] { 1, 3 }, model.CouplesByRegions.Select(g => g.Count()));
        }
    }
}
