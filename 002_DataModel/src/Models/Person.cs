namespace DataModel.Models
{
    /// <summary>
    /// A member of a team.
    /// </summary>
    public class Person
    {
        public int Id { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public Gender Gender { get; set; }

        public string Nationality { get; set; }
    }
}
