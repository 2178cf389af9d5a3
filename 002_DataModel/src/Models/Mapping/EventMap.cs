/*
 * Sets Entity Framework rules for Event: Id is the key, Title is required, and the text fields
 * have length limits.
 */
using System.Data.Entity.ModelConfiguration;

namespace DataModel.Models.Mapping
{
    public class EventMap : EntityTypeConfiguration<Event>
    {
        public EventMap()
        {
            HasKey(t => t.Id);

            // Title must be non-null and at most 500 characters, while Place, Organizer and
            // Federation may be null.
            Property(t => t.Title).IsRequired().HasMaxLength(500);
            Property(t => t.Place).HasMaxLength(150);
            Property(t => t.Organizer).HasMaxLength(250);
            Property(t => t.Federation).HasMaxLength(150);
        }
    }
}
