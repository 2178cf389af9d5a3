using System.Linq;
using DataModel.Models;

namespace General.Rules.PointCalculation
{
    public static class CYROFENPointCalculator
    {
        /// <summary>
        /// Gives every participant of the couple in competitions of the same section (and their
        /// start books) the original points and placings, and the class unless keepClass is set.
        /// </summary>
        public static void UpdateAllParticipants(ScrutinusContext context, int participantId, int originalPoints, int originalPlacings, Class danceClass, bool keepClass, bool saveChanges)
        {
            var participant = context.Participants.Single(p => p.Id == participantId);
            var coupleId = participant.Couple.Id;
            var sectionId = participant.Competition.Section.Id;

            foreach (var other in context.Participants.Where(p => p.Couple.Id == coupleId && p.Competition.Section.Id == sectionId).ToList())
            {
                other.OriginalPoints = originalPoints;
                other.OriginalPlacings = originalPlacings;
                if (!keepClass)
                {
                    other.Class = danceClass;
                }

                if (other.Startbuch != null)
                {
                    other.Startbuch.OriginalPoints = originalPoints;
                    other.Startbuch.OriginalPlacings = originalPlacings;
                    if (!keepClass)
                    {
                        other.Startbuch.Class = danceClass;
                    }
                }
            }

            if (saveChanges)
            {
                context.SaveChanges();
            }
        }
    }
}
