using System.Collections.Generic;
using System.Linq;
using DataModel.Models;

namespace NancyServer.ViewModels
{
    /// <summary>
    /// The final of a round marked in JSkating (judging system 2): each couple by place with its total,
    /// and per dance the points (Mark20) each judge gave, "-" where none.
    /// </summary>
    public class JS2MarkingViewModel : IHasCompetition
    {
        public JS2MarkingViewModel(ScrutinusContext context, Round round)
        {
            this.Round = round;
            this.Competition = round.Competition;
            this.Judges = round.Competition.GetJudges().OrderBy(j => j.Sign).ToList();
            this.Dances = round.DancesInRound.OrderBy(d => d.SortOrder).Select(d => d.Dance).ToList();

            var markings = context.Markings.Where(m => m.Round.Id == round.Id).ToList();
            this.Couples = round.Qualifieds.OrderBy(q => q.PlaceFrom).ThenBy(q => q.Participant.Number).Select(q => new JS2CoupleMarking
            {
                Qualified = q,
                Dances = this.Dances.Select(d => new JS2DanceMarking
                {
                    Dance = d,
                    Marks = this.Judges.Select(j => markings.Where(m => m.Dance != null && m.Dance.Id == d.Id && m.Participant.Id == q.Participant.Id && m.Judge.Id == j.Id)
                        .Select(m => m.Mark20.ToString("#0.00")).LastOrDefault() ?? "-").ToList()
                }).ToList()
            }).ToList();
        }

        public Round Round { get; set; }

        public Competition Competition { get; set; }

        public IEnumerable<Competition> RunningCompetitions { get; set; }

        public List<Official> Judges { get; set; }

        public List<Dance> Dances { get; set; }

        public List<JS2CoupleMarking> Couples { get; set; }
    }

    public class JS2CoupleMarking
    {
        /// <summary>
        /// Place, total points and the participant.
        /// </summary>
        public Qualified Qualified { get; set; }

        public List<JS2DanceMarking> Dances { get; set; }
    }

    public class JS2DanceMarking
    {
        public Dance Dance { get; set; }

        /// <summary>
        /// One entry per judge, in the order of the model's Judges.
        /// </summary>
        public List<string> Marks { get; set; }
    }
}
