/*
 * Copies a participant's competition id, couple id and place into plain settable properties;
 * participant.Competition and participant.Couple are read at once, so both must be loaded.
 */
using DataModel.Models;
using Scrutinus.ViewModels;

namespace Scrutinus.MyHeats
{
    public class PlacingDto
    {
        public PlacingDto(Participant participant)
        {
            CompetitionId = participant.Competition.Id;
            CoupleId = participant.Couple.Id;
            PlaceInCompetition = participant.Place;
        }

        public int CoupleId { get; set; }
        public int CompetitionId { get; set; }
        public string PlaceInCompetition { get; set; }
    }
}
