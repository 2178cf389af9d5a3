namespace DataModel.Models
{
    /// <summary>
    /// Which officials a kind of competition requires.
    /// </summary>
    public class CompetitionRule
    {
        public int Id { get; set; }

        public bool ChairmanRequired { get; set; }

        public bool AssosiateRequired { get; set; }

        public bool SupervisorRequired { get; set; }
    }
}
