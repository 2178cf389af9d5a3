using System;
using System.Collections.Generic;
using System.Linq;
using DataModel.Models;

namespace Helpers.Skating
{
    /// <summary>
    /// The rules of the skating system: rules 5 to 8 place the couples of one dance (and, on all
    /// marks of all dances, rule 11), rule 10 breaks ties of the rule 9 sums.
    /// </summary>
    public static class SkatingHelper
    {
        /// <summary>
        /// Builds the final's skating tables from the marks in the database and places the couples
        /// (writing PlaceFrom, PlaceTo and Points to the participants).
        /// </summary>
        public static SkatingViewModel CreateViewModel(ScrutinusContext context, Round round)
        {
            var model = new SkatingViewModel(
                context,
                round,
                round.Qualifieds.Select(q => q.Participant).OrderBy(p => p.Number),
                round.DancesInRound.OrderBy(d => d.SortOrder),
                round.Competition.GetJudges());
            model.DoCalculations();
            return model;
        }

        /// <summary>
        /// Places the results from firstPlace on. Rule 5: a couple with a majority (majority marks
        /// of the place looked at or better) gets the place; rule 6: of several, the greater
        /// majority first; rule 7: on equal majorities the lower sum, and on equal sums the next
        /// column decides; rule 8: with no majority the next column is taken in.
        /// markUsedColumns: records in CalculationUsed and SumsUsed which columns and sums decided.
        /// keepUnbrokenTies: couples still tied after the last column stay unplaced instead of
        /// sharing their places. onlyFirstPlace (rule 11): only the place firstPlace is given, and
        /// equal majorities with equal sums stay tied; 0 is returned when nobody got it.
        /// Returns the next place to give.
        /// </summary>
        public static int CalculateSkating(int majority, int firstPlace, int coupleCount, List<SkatingModelBase> results, bool markUsedColumns, bool keepUnbrokenTies, bool onlyFirstPlace)
        {
            foreach (var result in results)
            {
                result.IsResolved = false;
                for (int i = 0; markUsedColumns && i < coupleCount; i++)
                {
                    result.CalculationUsed[i] = true;
                    result.SumsUsed[i] = false;
                }
            }

            int placeToGive = firstPlace;
            var open = results.ToList();
            int column = firstPlace;
            while (open.Count > 0 && column <= coupleCount)
            {
                var withMajority = open.Where(r => r.NumberPlaces[column - 1] >= majority).ToList();
                if (withMajority.Count > 0)
                {
                    int nextPlace = PlaceGroup(withMajority.ToList(), column, coupleCount, placeToGive, markUsedColumns, keepUnbrokenTies, onlyFirstPlace);
                    if (onlyFirstPlace)
                    {
                        return nextPlace == placeToGive ? 0 : nextPlace;
                    }

                    placeToGive = nextPlace;
                    open.RemoveAll(withMajority.Contains);
                }

                column = Math.Max(column + 1, placeToGive);
            }

            return onlyFirstPlace ? 0 : placeToGive;
        }

        private static int PlaceGroup(List<SkatingModelBase> group, int column, int coupleCount, int placeToGive, bool markUsedColumns, bool keepUnbrokenTies, bool onlyFirstPlace)
        {
            while (group.Count > 0)
            {
                if (column > coupleCount)
                {
                    // No column separates them: they share their places.
                    foreach (var result in group.Where(r => !keepUnbrokenTies))
                    {
                        Resolve(result, placeToGive, placeToGive + group.Count - 1, markUsedColumns, column - 1);
                    }

                    return keepUnbrokenTies ? placeToGive : placeToGive + group.Count;
                }

                int most = group.Max(r => r.NumberPlaces[column - 1]);
                var best = group.Where(r => r.NumberPlaces[column - 1] == most).ToList();
                if (best.Count > 1)
                {
                    double lowest = best.Min(r => r.Sums[column - 1]);
                    best.ForEach(r => r.SumsUsed[column - 1] |= markUsedColumns);
                    best = best.Where(r => r.Sums[column - 1] == lowest).ToList();
                }

                if (best.Count == 1)
                {
                    Resolve(best[0], placeToGive, placeToGive, markUsedColumns, column);
                    placeToGive++;
                }
                else if (!onlyFirstPlace)
                {
                    placeToGive = PlaceGroup(best.ToList(), column + 1, coupleCount, placeToGive, markUsedColumns, keepUnbrokenTies, false);
                }

                if (onlyFirstPlace)
                {
                    return placeToGive;
                }

                group.RemoveAll(best.Contains);
            }

            return placeToGive;
        }

        private static void Resolve(SkatingModelBase result, int placeFrom, int placeTo, bool markUsedColumns, int column)
        {
            result.Place = (placeFrom + placeTo) / 2.0;
            result.PlaceFrom = placeFrom;
            result.PlaceTo = placeTo;
            result.IsResolved = true;
            for (int i = column; markUsedColumns && i < result.CalculationUsed.Count; i++)
            {
                result.CalculationUsed[i] = false;
            }
        }

        /// <summary>
        /// Rule 10 for couples with equal rule 9 sums: place placeToGive goes to the couple that
        /// has it or a better one in the most dances, on equal counts to the lower sum of those
        /// places; if nobody has it, the next place is taken in. Stops at a tie that only rule 11
        /// can break and returns the next place to give.
        /// </summary>
        public static int CalculateRule10(List<CoupleResult> candidates, int placeToGive, int coupleCount)
        {
            var open = candidates.Where(c => !c.IsResolved).ToList();
            int column = placeToGive;
            while (open.Count > 0 && column <= coupleCount)
            {
                foreach (var candidate in open)
                {
                    candidate.NumberPlaces[column - 1] = candidate.Marks.Count(m => m <= column);
                    candidate.Sums[column - 1] = candidate.Marks.Where(m => m <= column).Sum();
                }

                int most = open.Max(c => c.NumberPlaces[column - 1]);
                if (most == 0)
                {
                    column++;
                    continue;
                }

                double lowest = open.Where(c => c.NumberPlaces[column - 1] == most).Min(c => c.Sums[column - 1]);
                var best = open.Where(c => c.NumberPlaces[column - 1] == most && c.Sums[column - 1] == lowest).ToList();
                if (best.Count > 1)
                {
                    break;
                }

                Resolve(best[0], placeToGive, placeToGive, false, column);
                open.Remove(best[0]);
                placeToGive++;
                column = Math.Max(column, placeToGive);
            }

            return placeToGive;
        }

        /// <summary>
        /// Clears the counts and sums of a placed couple from column place on.
        /// </summary>
        public static void ResetSkatingSumsAndPlaces(int place, int coupleCount, CoupleResult coupleResult)
        {
            for (int i = Math.Max(place, 1) - 1; i < coupleCount; i++)
            {
                coupleResult.NumberPlaces[i] = 0;
                coupleResult.Sums[i] = 0;
            }
        }
    }
}
