using System.Collections.Generic;

namespace DataModel.Models
{
    /// <summary>
    /// A team (formation) entered like a couple; its members are persons.
    /// </summary>
    public class Team : Couple
    {
        public Team()
        {
            this.TeamMembers = new List<Person>();
        }

        public string TeamName { get; set; }

        public string Theme { get; set; }

        public string Trainer { get; set; }

        public virtual ICollection<Person> TeamMembers { get; set; }
    }
}
