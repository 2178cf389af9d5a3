namespace DataModel.Models
{
    /// <summary>
    /// Places a participant in a heat of a dance of a round; Heat counts from 0.
    /// </summary>
    public class Drawing
    {
        public int Id { get; set; }

        public virtual Round Round { get; set; }

        public virtual DanceInRound DanceRound { get; set; }

        public virtual Participant Participant { get; set; }

        public int Heat { get; set; }
    }
}
