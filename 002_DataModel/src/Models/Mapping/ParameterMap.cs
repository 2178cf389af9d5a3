/*
 * Maps Parameter with Id as its primary key; other properties follow Entity Framework conventions.
 */
using System.Data.Entity.ModelConfiguration;

namespace DataModel.Models.Mapping
{
    public class ParameterMap : EntityTypeConfiguration<Parameter>
    {
        public ParameterMap()
        {
            // Primary Key
            HasKey(k => k.Id);
        }
    }
}
