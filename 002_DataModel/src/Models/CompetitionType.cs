using System.Collections.Generic;

namespace DataModel.Models
{
    /// <summary>
    /// Kind of competition with its title text and the judging components it uses.
    /// </summary>
    public class CompetitionType
    {
        public CompetitionType()
        {
            this.JudgingComponents = new List<JudgingComponent>();
        }

        public int Id { get; set; }

        public string TypeString { get; set; }

        public string Federation { get; set; }

        public bool IsFormation { get; set; }

        public bool IsJMD { get; set; }

        public virtual CompetitionRule CompetitionRule { get; set; }

        public virtual ICollection<JudgingComponent> JudgingComponents { get; set; }
    }
}
