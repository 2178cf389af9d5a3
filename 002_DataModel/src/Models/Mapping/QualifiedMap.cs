/*
 * Links each Qualified row to a required Participant and Round, and each of them lists these rows
 * in Qualifieds.
 */
using System.Data.Entity.ModelConfiguration;

namespace DataModel.Models.Mapping
{
    public class QualifiedMap : EntityTypeConfiguration<Qualified>
    {
        public QualifiedMap()
        {
            HasKey(t => t.Id);

            HasRequired(t => t.Participant)
                .WithMany(t => t.Qualifieds);
            HasRequired(t => t.Round)
                .WithMany(t => t.Qualifieds);
        }
    }
}
