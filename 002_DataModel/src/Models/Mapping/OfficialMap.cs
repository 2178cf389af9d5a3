/*
 * Maps Official to the Official table: Sign is required and short, the name and club fields have
 * length limits, and every column is named explicitly.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;

namespace DataModel.Models.Mapping
{
    public class OfficialMap : EntityTypeConfiguration<Official>
    {
        public OfficialMap()
        {
            HasKey(t => t.Id);

            // Sign must be non-null and at most 10 characters, while Firstname, Lastname and Club
            // may be null.
            Property(t => t.Sign)
                .IsRequired()
                .HasMaxLength(10);

            Property(t => t.Firstname)
                .HasMaxLength(50);

            Property(t => t.Lastname)
                .HasMaxLength(50);

            Property(t => t.Club)
                .HasMaxLength(100);

            ToTable("Official");
            Property(t => t.Id).HasColumnName("Id");
            Property(t => t.Sign).HasColumnName("Sign");
            Property(t => t.Firstname).HasColumnName("Firstname");
            Property(t => t.Lastname).HasColumnName("Lastname");
            // Club is stored in a column named Country, so raw SQL must use Country while code
            // uses Club.
            Property(t => t.Club).HasColumnName("Country");
            Property(t => t.MIN).HasColumnName("MIN");
        }
    }
}
