namespace DataModel.Models
{
    /// <summary>
    /// Age group of competitions and start books.
    /// </summary>
    public class AgeGroup
    {
        public int Id { get; set; }

        public string AgeGroupName { get; set; }

        public string ShortName { get; set; }
    }
}
