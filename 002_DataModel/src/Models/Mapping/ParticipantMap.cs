/*
 * Maps Participant as the link between one required Competition and one required Couple, which
 * both list it in Participants.
 */
using System.Data.Entity.ModelConfiguration;

namespace DataModel.Models.Mapping
{
    public class ParticipantMap : EntityTypeConfiguration<Participant>
    {
        public ParticipantMap()
        {
            HasKey(t => t.Id);

            HasRequired(t => t.Competition)
                .WithMany(t => t.Participants);
            HasRequired(t => t.Couple)
                .WithMany(t => t.Participants);
        }
    }
}
