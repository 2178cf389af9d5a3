/*
 * Ranks couples over several dances by skating rules and writes the places back onto the
 * participants. The constructor builds one per-dance view model for each dance; DoCalculations
 * clears old places, recalculates each dance that has all its marks, sums each couple's dance
 * places (Rule9) and places unique sums in order. Tied sums go to Rule10 through SkatingHelper,
 * and couples still tied there go to Rule11, which re-ranks them from every judge's mark across
 * all dances. The placeToGive field carries the next free place through these steps, so tie groups
 * must be handled from the lowest sum upward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataModel.Models;

namespace Helpers.Skating
{
    public class SkatingViewModel
    {
        private int placeToGive;

        /// <summary>
        /// Rule9ViewModels stays null until DoCalculations runs, while the Rule10 and Rule11 lists
        /// start empty.
        /// </summary>
        public SkatingViewModel(ScrutinusContext context, Round round, IEnumerable<Participant> participants, IEnumerable<DanceInRound> dances, IEnumerable<Official> judges)
        {
            DanceSkating = new List<DanceSkatingViewModel>();
            Rule11ViewModel = new List<CoupleResult>();
            Rule10ViewModel = new List<CoupleResult>();

            Participants = participants.ToList();
            Judges = judges.ToList();
            Round = round;

            foreach (DanceInRound danceInRound in dances)
            {
                DanceSkating.Add(new DanceSkatingViewModel(context, round, participants, danceInRound, Judges));
            }
        }

        public Round Round { get; set; }

        public List<DanceSkatingViewModel> DanceSkating { get; set; }

        public List<Rule9ViewModel> Rule9ViewModels { get; set; }

        public List<CoupleResult> Rule10ViewModel { get; set; }

        public List<CoupleResult> Rule11ViewModel { get; set; }

        public List<Participant> Participants { get; set; }

        public List<Official> Judges { get; set; }

        public void DoCalculations()
        {
            Rule9ViewModels = new List<Rule9ViewModel>();

            // Places are cleared first so a couple this pass leaves unresolved shows no place
            // rather than a stale one.
            foreach (Participant participant in Participants)
            {
                participant.PlaceFrom = null;
                participant.PlaceTo = null;
            }

            foreach (DanceSkatingViewModel danceSkatingViewModel in DanceSkating)
            {
                // Dances still missing marks are not recalculated, but Rule9 still reads their
                // existing couple results.
                if (danceSkatingViewModel.HasAllMarks())
                {
                    danceSkatingViewModel.DoCalculations();
                    danceSkatingViewModel.RaiseChangedEvent();
                }
            }

            // Rule10 and Rule11 results from an earlier call are dropped before the rules run
            // again.
            Rule9ViewModels.Clear();
            Rule10ViewModel.Clear();
            Rule11ViewModel.Clear();

            CalculateRule9();
            ApplyPlacesToParticipants();
        }

        private void ApplyPlacesToParticipants()
        {
            // Both the participant held by the Rule9 entry and the one in Participants with the
            // same Number get the place; Single throws unless exactly one participant has that
            // number.
            foreach (var rule9ViewModel in Rule9ViewModels.Where(r => r.IsResolved))
            {
                rule9ViewModel.Participant.PlaceFrom = rule9ViewModel.Place;
                rule9ViewModel.Participant.PlaceTo = rule9ViewModel.Place;

                var participant = Participants.Single(p => p.Number == rule9ViewModel.Participant.Number);
                participant.PlaceFrom = rule9ViewModel.Place;
                participant.PlaceTo = rule9ViewModel.Place;
            }

            foreach (var coupleResult in Rule10ViewModel.Where(r => r.IsResolved))
            {
                coupleResult.Participant.PlaceFrom = Convert.ToInt32(coupleResult.PlaceFrom);
                coupleResult.Participant.PlaceTo = Convert.ToInt32(coupleResult.PlaceTo);
            }
            
            foreach (var coupleResult in Rule11ViewModel.Where(r => r.IsResolved).ToList())
            {
                coupleResult.Participant.PlaceFrom = coupleResult.PlaceFrom;
                coupleResult.Participant.PlaceTo = coupleResult.PlaceTo;
            }

            // Every couple, resolved or not, gets its sum of dance places as points.
            foreach (var rule9ViewModel in Rule9ViewModels)
            {
                rule9ViewModel.Participant.Points = rule9ViewModel.Sum;
            }
        }

        private void CalculateRule9()
        {
            Rule10ViewModel = new List<CoupleResult>();

            foreach (var participant in Participants)
            {
                // One value per dance: the place this couple got in that dance.
                List<double> results = DanceSkating.SelectMany(p => p.CoupleResults.Where(c => c.Participant.Id == participant.Id)).Select(r => r.Place).ToList();

                Rule9ViewModels.Add(new Rule9ViewModel(participant, results));
            }

            // Example: sums 5, 7, 7 and 10 give place 1 to the 5 and send both 7s to Rule10
            // starting at place 2; the 10 then takes the place Rule10 leaves in placeToGive, which
            // is 4 once both tied couples are placed.
            var groupsBySum = Rule9ViewModels.OrderBy(r => r.Sum).GroupBy(r => r.Sum);
            placeToGive = 1;
            
            foreach (var group in groupsBySum)
            {
                if (group.Count() == 1)
                {
                    group.First().Place = placeToGive;
                    group.First().IsResolved = true;
                    placeToGive++;
                }
                else
                {
                    CalculateRule10(group);
                }
            }
        }

        private void CalculateRule10(IEnumerable<Rule9ViewModel> group)
        {
            var candidates = new List<CoupleResult>();
            foreach (var rule9ViewModel in group)
            {
                List<double> marks =
                    DanceSkating.SelectMany(
                        p => p.CoupleResults.Where(c => c.Participant.Id == rule9ViewModel.Participant.Id))
                        .Select(r => r.Place)
                        .ToList();
                // Here Marks holds dance places, not judges' marks, so Rule10 compares couples by
                // how they placed in each dance.
                candidates.Add(new CoupleResult(rule9ViewModel.Participant, Participants.Count(), Judges.Count) { Marks = marks });
            }

            // The loop ends when a pass resolves nobody, so the count stops falling, or when no
            // couple is left.
            int lastCount = int.MaxValue;
            var candidatesNotYetResolved = candidates.Where(r => r.IsResolved == false).ToList();
                
            while (candidatesNotYetResolved.Count < lastCount && candidatesNotYetResolved.Count > 0)
            {
                lastCount = candidatesNotYetResolved.Count;
                // SkatingHelper returns the next free place after the couples it placed.
                placeToGive = SkatingHelper.CalculateRule10(candidatesNotYetResolved, placeToGive, Participants.Count());

                if (candidatesNotYetResolved.Any(r => r.IsResolved == false))
                {
                    var rule11Candidates = new List<CoupleResult>();

                    // Still-tied couples are ordered by their count of places at or better than
                    // the current place, then by the sum of those places. Only the group with the
                    // highest count and lowest sum goes on to Rule11 in this pass.
                    var tiedGroups = candidates.Where(c => c.IsResolved == false).OrderByDescending(o => o.NumberPlaces[placeToGive - 1]).ThenBy(o => o.Sums[placeToGive - 1]).GroupBy(r => new { Count = r.NumberPlaces[placeToGive - 1], Sum = r.Sums[placeToGive - 1] });
                    // Only the first, best tie group goes through Rule11 in each pass, and the
                    // place it returns replaces placeToGive.
                    placeToGive = HandleRule11(tiedGroups.First().ToList(), rule11Candidates);
                    // Each couple placed by Rule11 is flagged on the Rule10 side and its Rule10
                    // counts are reset from the new place, so the next pass works only on the
                    // rest.
                    rule11Candidates.Where(c => c.IsResolved).ToList().ForEach(c =>
                    {
                        var placedCandidate = candidatesNotYetResolved.First(ca => ca.Participant.Number == c.Participant.Number);
                        placedCandidate.IsResolvedRule11 = true;
                        SkatingHelper.ResetSkatingSumsAndPlaces(placeToGive, Participants.Count, placedCandidate);
                    });
                }

                candidatesNotYetResolved = candidates.Where(r => r.IsResolved == false && r.IsResolvedRule11 == false).ToList();

                // A single leftover couple needs no further rule and takes the next place.
                if (candidatesNotYetResolved.Count == 1)
                {
                    candidatesNotYetResolved[0].IsResolved = true;
                    candidatesNotYetResolved[0].PlaceFrom = placeToGive;
                    candidatesNotYetResolved[0].PlaceTo = placeToGive;
                    candidatesNotYetResolved[0].Place = placeToGive;
                    candidatesNotYetResolved[0].IsResolved = true;
                    placeToGive++;
                    break;
                }
            }
            
            // All candidates are kept, resolved or not, and ApplyPlacesToParticipants later uses
            // only the resolved ones.
            Rule10ViewModel.AddRange(candidates);
        }

        /// <summary>
        /// Applies Rule11 to one tie group. A result of 0 means Rule11 placed nobody, so the whole
        /// group shares the range of places. For example, 3 couples at place 5 each get 5–7, and
        /// the next place to give is 8.
        /// </summary>
        private int HandleRule11(List<CoupleResult> candidates, IList<CoupleResult> rule11Candidates )
        {
            int nextPlace = CalculateRule11(candidates, placeToGive, rule11Candidates);
            if (nextPlace == 0)
            {
                foreach (var coupleResult in candidates)
                {
                    coupleResult.PlaceFrom = placeToGive;
                    coupleResult.PlaceTo = placeToGive + candidates.Count - 1;
                    coupleResult.Place = placeToGive;
                    coupleResult.IsResolved = true;
                }
                return placeToGive + candidates.Count;
            }
            return nextPlace;
        }

        private void RemovePlacedCouplesAfterRule11(List<CoupleResult> rule10List)
        {
            // Each couple resolved by Rule11 moves from rule10List into Rule10ViewModel; couples
            // missing from rule10List are skipped.
            foreach (CoupleResult coupleResult in Rule11ViewModel.Where(r => r.IsResolved))
            {
                CoupleResult resultNoLongerNeeded = rule10List.FirstOrDefault(r => r.Participant.Id == coupleResult.Participant.Id);
                if (resultNoLongerNeeded != null)
                {
                    Rule10ViewModel.Add(resultNoLongerNeeded);
                    rule10List.Remove(resultNoLongerNeeded);
                }
            }
        }

        private int CalculateRule11(IEnumerable<CoupleResult> candidates, int placeToGive, IList<CoupleResult> rule11Candidates)
        {
            // The majority of all marks a couple has across the dances: with 3 dances and 5 judges
            // it is 15 / 2 + 1 = 8, using integer division.
            int maxPlace = DanceSkating.Count* Judges.Count/2 + 1;
            int numberOfCouples = Participants.Count();

            foreach (var candidate in candidates)
            {
                // Unlike Rule10, these are the individual judges' marks from every dance,
                // converted to double.
                List<double> marks =
                    DanceSkating.SelectMany(
                        p => p.CoupleResults.First(r => r.Participant.Id == candidate.Participant.Id).Marks.Select(m => Convert.ToDouble(m.Mark)))
                        .ToList();
                var coupleResult = new CoupleResult(candidate.Participant, Participants.Count(), Judges.Count) { Marks = marks };

                // Removing an earlier entry keeps each couple in Rule11ViewModel once, even when
                // it reaches Rule11 in several passes.
                var alreadyThere = Rule11ViewModel.FirstOrDefault(r => r.Participant.Id == candidate.Participant.Id);
                if (alreadyThere != null)
                {
                    Rule11ViewModel.Remove(alreadyThere);
                }
                Rule11ViewModel.Add(coupleResult);
                
                rule11Candidates.Add(coupleResult);

                // For marks 1, 2, 2 and 4, place 2 gives a count of 3 and a sum of 5; entries for
                // places before placeToGive are left unchanged.
                for (int place = placeToGive; place <= Participants.Count; place ++)
                {
                    coupleResult.NumberPlaces[place - 1] = coupleResult.Marks.Count(m => m <= place);
                    coupleResult.Sums[place - 1] = coupleResult.Marks.Where(m => m <= place).Sum(m => m);
                }
            }

            // A couple left over goes back to Rule10 with the rest of its tie group (when it is
            // the last one there, it takes the next place).
            return SkatingHelper.CalculateSkating(maxPlace, placeToGive, numberOfCouples, rule11Candidates.Cast<SkatingModelBase>().ToList(), false, false, true);
        }
    }
}
