using System.Collections.Generic;

namespace DataModel.Models
{
    /// <summary>
    /// Section (e.g. Standard, Latin) of competitions and start books.
    /// </summary>
    public class Section
    {
        public Section()
        {
            this.AgeGroupClassesMappings = new List<AgeGroupClassesMapping>();
        }

        public int Id { get; set; }

        public string SectionName { get; set; }

        public string ShortName { get; set; }

        public bool IsTeam { get; set; }

        public virtual ICollection<AgeGroupClassesMapping> AgeGroupClassesMappings { get; set; }
    }
}
