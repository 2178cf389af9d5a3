namespace DataModel.Models
{
    /// <summary>
    /// One row of the promotion table: points and placings needed to climb from Class to TargetClass.
    /// </summary>
    public class ClimbUpTable
    {
        public int Id { get; set; }

        public virtual Section Section { get; set; }

        public virtual AgeGroup AgeGroup { get; set; }

        public virtual Class Class { get; set; }

        public virtual Class TargetClass { get; set; }

        public string LTV { get; set; }

        public int Points { get; set; }

        public int Placings { get; set; }

        public int MinimumPlace { get; set; }

        public int MinPoints { get; set; }
    }
}
