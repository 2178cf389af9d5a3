namespace DataModel.Models
{
    /// <summary>
    /// Links an official with a role to a competition.
    /// </summary>
    public class OfficialInCompetition
    {
        public int Id { get; set; }

        public virtual Competition Competition { get; set; }

        public virtual Official Official { get; set; }

        public virtual Role Role { get; set; }

        public string ExternalId { get; set; }

        public string WdsfId { get; set; }
    }
}
