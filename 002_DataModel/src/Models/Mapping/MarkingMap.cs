/*
 * Links each Marking to a required Participant, Round and Judge, and to an optional Dance.
 */
using System.Data.Entity.ModelConfiguration;

namespace DataModel.Models.Mapping
{
    public class MarkingMap : EntityTypeConfiguration<Marking>
    {
        public MarkingMap()
        {
            HasKey(t => t.Id);

            // Participant and Round list their markings through Markings, while Judge and Dance
            // have no inverse collection named here.
            HasRequired(t => t.Participant)
                .WithMany(t => t.Markings);
            HasRequired(t => t.Round)
                .WithMany(t => t.Markings);
            HasRequired(t => t.Judge);
            HasOptional(t => t.Dance);
        }
    }
}
