/*
 * Collects the numbers for the event statistics report in one pass over the context. It builds one
 * row per competition, ordered by start time, and a grouping of all participants by their couple's
 * region.
 */
using System.Collections.Generic;
using System.Linq;
using DataModel;
using DataModel.Models;

namespace Scrutinus.Reports.PrintModels
{
    /// <summary>
    /// Participant counts of the event: per competition by state, and per region.
    /// </summary>
    public class StatisticPrintModel
    {
        public StatisticPrintModel(ScrutinusContext context)
        {
            // All competitions are loaded first, then sorted and counted in memory. Registered
            // counts every participant, so Dancing + Excused + Missing can be lower when
            // participants have other states.
            CompetitionStatistics = context.Competitions.ToList()
                .OrderBy(c => c.StartTime)
                .Select(c => new CompetitionStatistic
                {
                    Competition = c,
                    Registered = c.Participants.Count,
                    Dancing = c.Participants.Count(p => p.State == CoupleState.Dancing),
                    Excused = c.Participants.Count(p => p.State == CoupleState.Excused),
                    Missing = c.Participants.Count(p => p.State == CoupleState.Missing)
                }).ToList();

            // Participants without a couple or region fall under the empty key, which sorts first.
            CouplesByRegions = context.Participants.ToList()
                .GroupBy(p => p.Couple?.Region ?? "")
                .OrderBy(g => g.Key)
                .ToList();
        }

        public List<CompetitionStatistic> CompetitionStatistics { get; }

        public IList<IGrouping<string, Participant>> CouplesByRegions { get; }
    }

    public class CompetitionStatistic
    {
        public Competition Competition { get; set; }
        /// <summary>
        /// Not filled by StatisticPrintModel.
        /// </summary>
        public string Text { get; set; }
        public int Registered { get; set; }
        public int Dancing { get; set; }
        public int Excused { get; set; }
        public int Missing { get; set; }
    }
}
