namespace DataModel.Models
{
    /// <summary>
    /// A promotion (climb-up) reached by a couple in a competition.
    /// </summary>
    public class ClimbUp
    {
        public int Id { get; set; }

        public virtual Competition Competition { get; set; }

        public virtual Couple Couple { get; set; }

        public virtual Class NewClass { get; set; }

        public ClimbupType ClimbupType { get; set; }
    }
}
