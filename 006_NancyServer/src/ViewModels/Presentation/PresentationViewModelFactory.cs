/*
 * Builds the view models for the presentation screens from a ScrutinusContext that the caller
 * supplies and keeps: the event, a round, one heat of one dance, a page of qualified couples, and
 * the couples placed after a given place in a competition's final. Each method finds a round or
 * event and wraps the entities it needs. Lookups that use First throw when nothing matches. The
 * price presentation instead returns an empty model when the competition has no final round.
 */
using System.Linq;
using DataModel.Models;


namespace NancyServer.ViewModels.Presentation
{
    public static class PresentationViewModelFactory
    {
        public static EventViewModel GetEventViewModel(ScrutinusContext context)
        {
            // Takes whatever event the context yields first, with no ordering or filter.
            return new EventViewModel
            {
                Event = context.Events.First()
            };
        }





        public static RoundViewModel GetRoundViewModel(ScrutinusContext context, int roundId)
        {


            Round round = context.Rounds.First(r => r.Id == roundId);

            return new RoundViewModel
            {
                Competition = round.Competition,
                Round = round
            };
        }

        public static HeatViewModel GetHeatViewModel(ScrutinusContext context, int roundId, int danceId, int heatIndex)
        {
            Round round = context.Rounds.First(r => r.Id == roundId);

            // Picks the heats entry whose key Id equals danceId. heatIndex is zero-based, so an
            // index past the heat count throws, and HeatNumber shifts it to one-based: index 0 is
            // shown as heat 1.
            var danceHeats = DataModel.ModelHelper.HeatsHelper
                .GetHeats(context, roundId)
                .First(h => h.Key.Id == danceId);

            return new HeatViewModel
            {
                Dance = danceHeats.Key.Dance,
                Heat = danceHeats.Value[heatIndex],
                HeatNumber = heatIndex + 1,
                Round = round
            };
        }        

        public static QualifiedCouplesViewModel GetQualifiedViewModel(ScrutinusContext context, int roundId, int skip)
        {
            var round = context.Rounds.First(r => r.Id == roundId);
            // Couples are paged eight at a time in start-number order: skip 8 gives the ninth to
            // sixteenth couples, and a skip past the end gives an empty list.
            var participants = round.Qualifieds.Select(p => p.Participant);

            return new QualifiedCouplesViewModel
            {
                Qualified = participants.OrderBy(p => p.Number).Skip(skip).Take(8).ToList(),
                Round = round
            };
        }


        public static PricePresentationViewModel GetPricePresentationViewModel(ScrutinusContext context, int competitionId, int place)
        {
            // FirstOrDefault, so a competition without a final yields an empty model rather than
            // an exception.
            Round finalRound = context.Rounds.FirstOrDefault(r => r.Competition.Id == competitionId && r.RoundType.IsFinal);

            if(finalRound == null)
            {
                return new PricePresentationViewModel();
            }

            // Keeps couples whose PlaceFrom is greater than place, lowest first: with place 3,
            // places 4, 5 and so on. This stays a deferred query and runs only when the view
            // enumerates it.
            return new PricePresentationViewModel
            {
                FinalRound = finalRound,
                Participants = finalRound.Qualifieds.Where(q => q.PlaceFrom > place).OrderBy(q => q.PlaceFrom).Select(q => q.Participant)
            };
        }
    }
}
