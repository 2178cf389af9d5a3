namespace DataModel.Models
{
    /// <summary>
    /// A named setting stored in the database.
    /// </summary>
    public class Parameter
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
