/*
 * Configures how Entity Framework maps DrawingType: Id is the key, DrawingName is required with at
 * most 50 characters, and table and column names are set explicitly.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace DataModel.Models.Mapping
{
    public class DrawingTypeMap : EntityTypeConfiguration<DrawingType>
    {
        public DrawingTypeMap()
        {
            HasKey(t => t.Id);

            // The database does not generate Id, so each new DrawingType must be given a unique Id
            // before saving.
            Property(p => p.Id).HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            Property(t => t.DrawingName).IsRequired().HasMaxLength(50);

            ToTable("DrawingType");
            Property(t => t.Id).HasColumnName("Id");
            Property(t => t.DrawingName).HasColumnName("DrawingName");
        }
    }
}
