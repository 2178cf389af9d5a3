using System.Collections.Generic;

namespace DataModel.Models
{
    /// <summary>
    /// The classes offered for an age group in a section.
    /// </summary>
    public class AgeGroupClassesMapping
    {
        public AgeGroupClassesMapping()
        {
            this.Classes = new List<Class>();
        }

        public int Id { get; set; }

        public virtual Section Section { get; set; }

        public virtual AgeGroup AgeGroup { get; set; }

        public virtual ICollection<Class> Classes { get; set; }
    }
}
