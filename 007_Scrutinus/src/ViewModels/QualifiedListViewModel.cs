/*
 * Loads the round by id, where Single throws if no round or more than one round matches. Exposes
 * the round's qualified couples as a list ordered by start number. Validation never blocks.
 */
using System.Collections.Generic;
using System.Linq;
using DataModel.Models;

namespace Scrutinus.ViewModels
{
    /// <summary>
    /// The couples qualified for a round, by start number.
    /// </summary>
    public class QualifiedListViewModel : BaseViewModel
    {
        public QualifiedListViewModel(ScrutinusContext context, int roundId)
        {
            this.context = context;
            Round = context.Rounds.Single(r => r.Id == roundId);
            // ToList takes a snapshot, so later additions to Round.Qualifieds do not appear here.
            Qualifieds = Round.Qualifieds.OrderBy(q => q.Participant.Number).ToList();
        }

        public Round Round { get; }

        public List<Qualified> Qualifieds { get; }

        public override bool Validate()
        {
            return true;
        }
    }
}
