using System.Collections.Generic;
using System.Linq;
using DataModel.Models;

namespace DataModel.Rules
{
    /// <summary>
    /// The default dances of a competition: the dances of its section in their default order.
    /// </summary>
    public class DanceRules
    {
        private readonly ScrutinusContext context;

        public DanceRules(ScrutinusContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Age group and class do not change the dances of a section.
        /// </summary>
        public List<Dance> GetDances(int sectionId, int ageGroupId, int classId)
        {
            return this.context.Dances.Where(d => d.Section.Id == sectionId).OrderBy(d => d.DefaultOrder).ToList();
        }
    }
}
