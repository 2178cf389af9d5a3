namespace DataModel.Models
{
    /// <summary>
    /// One scored component of the new judging system; the Id is given, not generated.
    /// </summary>
    public class JudgingComponent
    {
        public int Id { get; set; }

        public int Order { get; set; }

        public double Weight { get; set; }

        public string Code { get; set; }

        public string Description { get; set; }
    }
}
