using DataModel.Models;
using System.Collections.Generic;
using System.Linq;

namespace Helpers.Calculation
{
    public static class PlaceCalculation
    {
        /// <summary>
        /// Calculates the place count for the qualified participants. This method expects that the qualifieds are
        /// sorted by points in descending order.
        /// </summary>
        /// <param name="qualifieds">Qualified participants which should be sorted descending by points</param>
        /// <param name="placeOffset">The place offset, i.e. for a second round with 10 qualified participant need an offset of 9.</param>
        /// <returns>List of qualified participants with place counts</returns>
        public static IEnumerable<Qualified> CalculatePlaces(IEnumerable<Qualified> qualifieds, int placeOffset, bool isLatvianMode = false)
        {
            foreach (Qualified qualified in qualifieds)
            {
                qualified.PlaceFrom = 0;
                qualified.PlaceTo = 0;
            }

            return isLatvianMode
                 ? CalculatePlacesLatviaInternal(qualifieds)
                 : CalculatePlacesInternal(qualifieds, placeOffset);
        }

        /// <summary>
        /// Calculates the places for the participants.
        /// </summary>
        /// <param name="qualifieds">List of qualified particiants</param>
        /// <param name="placeOffset">Place offset. F.e the first round have 10 qualified particitants, this value is then 9 because the place should begin from 10 in the second round and not after the next participant who is not qualified</param>
        /// <returns>List of qualifieds with place numbers</returns>
        private static IEnumerable<Qualified> CalculatePlacesInternal(
            IEnumerable<Qualified> qualifieds,
            int placeOffset)
        {
            // The list is re-sorted here, so callers' ordering is not actually relied on.
            var qualifiedList = qualifieds.OrderByDescending(q => q.Points).ToList();

            var counter = 1;

            // Stops one short of the end because each step compares with the next entry; a last
            // entry not covered by a tie is placed after the loop.
            for (int i = 0; i < qualifiedList.Count -1; i++)
            {
                qualifiedList[i].PlaceFrom = counter + placeOffset;
                qualifiedList[i].PlaceTo = counter + placeOffset;

                // Tied couples share a place range. For example, at counter 2 with offset 0 and
                // three equal scores, all three get places 2 to 4, and the next couple gets place
                // 5.
                if (qualifiedList[i + 1].Points == qualifiedList[i].Points)
                {
                    var j = i + 1;
                    var innerCounter = 1;

                    while (j < qualifiedList.Count && qualifiedList[i].Points == qualifiedList[j].Points)
                    {
                        j++;
                        innerCounter++;
                    }

                    for (int y = i; y < j; y++)
                    {
                        qualifiedList[y].PlaceFrom = counter + placeOffset;
                        qualifiedList[y].PlaceTo = counter + innerCounter + placeOffset - 1;
                    }

                    // Skips past the tied block; the loop's i++ then moves to the first entry
                    // after it.
                    i = j - 1;
                    counter += innerCounter - 1;
                }

                counter++;
            }

            // Also covers a single couple: the loop body never runs and that couple gets place 1 +
            // offset.
            if (qualifiedList.Count > 0 && qualifiedList[qualifiedList.Count - 1].PlaceFrom == 0)
            {
                qualifiedList[qualifiedList.Count - 1].PlaceFrom = counter + placeOffset;
                qualifiedList[qualifiedList.Count - 1].PlaceTo = counter + placeOffset;
            }

            return qualifiedList;
        }

        /// <summary>
        /// Assigns fixed places 1, 2 or 3 by point bands that depend on the dance count, ignoring
        /// any offset. Expects at least one qualified entry.
        /// </summary>
        private static IEnumerable<Qualified> CalculatePlacesLatviaInternal(IEnumerable<Qualified> qualifieds)
        {
            var numberOfDancesInRound = qualifieds.First().Round.DancesInRound.Count;
            var qualifiedList = qualifieds
                .ToList();

            // The bands are 38.5 and 35.5 points per dance (77 and 71 for 2 dances, 154 and 142 for
            // 4, 231 and 213 for 6). A fractional value between two bands, such as 70.5 with 2
            // dances, takes the lower band.
            IEnumerable<Qualified> firsts = qualifiedList.Where(q => q.Points >= 38.5 * numberOfDancesInRound);
            IEnumerable<Qualified> seconds = qualifiedList.Where(q => q.Points >= 35.5 * numberOfDancesInRound && q.Points < 38.5 * numberOfDancesInRound);
            IEnumerable<Qualified> thirds = qualifiedList.Where(q => q.Points < 35.5 * numberOfDancesInRound);

            foreach (var qualified in firsts)
            {
                qualified.PlaceFrom = 1;
                qualified.PlaceTo = 1;
            }

            foreach (var qualified in seconds)
            {
                qualified.PlaceFrom = 2;
                qualified.PlaceTo = 2;
            }

            foreach (var qualified in thirds)
            {
                qualified.PlaceFrom = 3;
                qualified.PlaceTo = 3;
            }

            // Sorted by place and then by couple number, so couples sharing a band are listed in
            // number order.
            return qualifiedList.OrderBy(q => q.PlaceFrom)
                .ThenBy(q => q.Participant.Number);
        }
    }
}
