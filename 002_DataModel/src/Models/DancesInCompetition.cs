namespace DataModel.Models
{
    /// <summary>
    /// A dance of a competition, in DanceOrder.
    /// </summary>
    public class DancesInCompetition
    {
        public int Id { get; set; }

        public virtual Competition Competition { get; set; }

        public virtual Dance Dance { get; set; }

        public int DanceOrder { get; set; }

        public bool IsSolo { get; set; }
    }
}
