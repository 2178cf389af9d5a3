namespace DataModel.Models
{
    /// <summary>
    /// Performance class of competitions and start books.
    /// </summary>
    public class Class
    {
        public int Id { get; set; }

        public string ClassLongName { get; set; }

        public string ClassShortName { get; set; }

        public int OrderWhenCombined { get; set; }
    }
}
