using System.Collections.Generic;
using System.Linq;
using DataModel.Models;

namespace DataModel.ModelHelper
{
    public static class HeatsHelper
    {
        /// <summary>
        /// The drawing of a round: for each dance (by sort order) its heats (by heat index, from 0), each
        /// heat's couples ordered by number.
        /// </summary>
        public static Dictionary<DanceInRound, List<List<Participant>>> GetHeats(ScrutinusContext context, int roundId)
        {
            var drawings = context.Drawings.Where(d => d.Round.Id == roundId).ToList();
            return context.DancesInRounds.Where(d => d.Round.Id == roundId).OrderBy(d => d.SortOrder).ToList().ToDictionary(
                dance => dance,
                dance => drawings.Where(d => d.DanceRound.Id == dance.Id).GroupBy(d => d.Heat).OrderBy(g => g.Key)
                    .Select(g => g.Select(d => d.Participant).OrderBy(p => p.Number).ToList()).ToList());
        }
    }
}
