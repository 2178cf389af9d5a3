/*
 * Maps JudgingComponent with Id as its primary key.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace DataModel.Models.Mapping
{
    class JudgingComponentMap : EntityTypeConfiguration<JudgingComponent>
    {
        public JudgingComponentMap()
        {
            HasKey(k => k.Id);

            // The database does not generate Id values, so the application assigns them and must
            // keep them unique.
            Property(p => p.Id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
        }
    }
}
