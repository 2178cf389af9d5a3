/*
 * Holds what a price presentation view shows: a set of participants and one round, FinalRound.
 */
using System.Collections.Generic;

using DataModel.Models;

namespace NancyServer.ViewModels.Presentation
{
    public class PricePresentationViewModel
    {

        public IEnumerable<Participant> Participants
        {
            get;
            set;
        }

        public Round FinalRound
        {
            get;
            set;
        }
        
    }
}
