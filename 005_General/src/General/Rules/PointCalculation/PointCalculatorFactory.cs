using System.Collections.Generic;
using System.Linq;
using DataModel.Models;

namespace General.Rules.PointCalculation
{
    public static class PointCalculatorFactory
    {
        public static IRankingPointCalculator GetCalculator(Competition competition)
        {
            return new PlacePointCalculator();
        }
    }

    /// <summary>
    /// In a competition with ranking points a placed couple gets one point per couple placed behind it.
    /// The place counts as a placing when it is not behind PlacingsUpto and the points reach MinimumPoints.
    /// Added to the original points and placings, a couple reaching its target points and placings
    /// climbs up to its target class and gets the competition's generated climb-up (once). What it
    /// computes is stored through the context it is handed.
    /// </summary>
    public class PlacePointCalculator : IRankingPointCalculator
    {
        public void CalculateRankingPoints(IEnumerable<Participant> participants, ScrutinusContext context)
        {
            foreach (var competition in participants.ToList().GroupBy(p => p.Competition).Where(c => c.Key.HasRankingPoints))
            {
                var placed = competition.Where(p => p.PlaceFrom > 0).ToList();
                foreach (var participant in placed)
                {
                    participant.RankingPoints = placed.Count(p => p.PlaceFrom > (participant.PlaceTo ?? participant.PlaceFrom));
                    var isPlacing = participant.PlaceFrom <= participant.PlacingsUpto && participant.RankingPoints >= (participant.MinimumPoints ?? 0);
                    participant.NewPoints = (participant.OriginalPoints ?? 0) + participant.RankingPoints;
                    participant.NewPlacings = (participant.OriginalPlacings ?? 0) + (isPlacing ? 1 : 0);
                    participant.ClimbUp = participant.TargetPoints.HasValue && participant.TargetPlacings.HasValue &&
                                          participant.NewPoints >= participant.TargetPoints && participant.NewPlacings >= participant.TargetPlacings;
                    participant.NewClass = participant.ClimbUp ? participant.TargetClass : null;
                    if (participant.ClimbUp && competition.Key.ClimbUps.All(c => c.Couple != participant.Couple))
                    {
                        competition.Key.ClimbUps.Add(new ClimbUp { Competition = competition.Key, Couple = participant.Couple, NewClass = participant.NewClass, ClimbupType = ClimbupType.Regular });
                    }
                }
            }

            context?.SaveChanges();
        }
    }
}
