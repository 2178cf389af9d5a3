using DataModel.Models;
using System.Collections.Generic;
using System.Linq;

namespace DataModel.ReportModels
{
    public class MarkingV2Model
    {
        /// <summary>
        /// The marks of a round in the judging system 2: per dance of the round (in its order) one
        /// row per couple by start number with the points (Mark20) each judge gave, "-" where none.
        /// </summary>
        public MarkingV2Model(ScrutinusContext context, Round round)
        {
            Round = round;
            Judges = round.Competition.GetJudges();
            var markings = context.Markings.Where(m => m.Round.Id == round.Id).ToList();
            Markings = round.DancesInRound.OrderBy(d => d.SortOrder).ToDictionary(d => d.Dance.DanceName, d => round.Qualifieds
                .OrderBy(q => q.Participant.Number).Select(q => new MarkingV2PrintModel
                {
                    Number = q.Participant.Number,
                    Marks = Judges.Select(j => markings.Where(m => m.Dance != null && m.Dance.Id == d.Dance.Id && m.Participant.Id == q.Participant.Id && m.Judge.Id == j.Id)
                        .Select(m => m.Mark20.ToString("#0.00")).LastOrDefault() ?? "-").ToArray()
                }).ToList());
        }

        public Round Round { get; }

        public List<Official> Judges { get; }

        /// <summary>
        /// Holds the marking sheets grouped under a string key, such as a dance.
        /// </summary>
        public Dictionary<string, List<MarkingV2PrintModel>> Markings { get; set; }

    }
}
