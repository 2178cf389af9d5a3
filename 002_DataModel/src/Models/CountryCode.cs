namespace DataModel.Models
{
    /// <summary>
    /// Country with its long name and IOC code.
    /// </summary>
    public class CountryCode
    {
        public int Id { get; set; }

        public string LongName { get; set; }

        public string IocCode { get; set; }
    }
}
