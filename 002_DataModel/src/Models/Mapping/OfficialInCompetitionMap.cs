/*
 * Maps OfficialInCompetition as a link with its own Id between one Competition and one Official,
 * reachable from each side.
 */
using System.Data.Entity.ModelConfiguration;

namespace DataModel.Models.Mapping
{
    public class OfficialInCompetitionMap : EntityTypeConfiguration<OfficialInCompetition>
    {
        public OfficialInCompetitionMap()
        {
            HasKey(t => t.Id);

            // Both ends are required, so a link cannot be saved without a Competition and an
            // Official.
            HasRequired(t => t.Competition)
                .WithMany(t => t.Officials);

            HasRequired(t => t.Official)
                .WithMany(t => t.OfficialCompetition);

        }
    }
}
