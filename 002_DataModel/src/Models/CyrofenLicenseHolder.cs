namespace DataModel.Models
{
    /// <summary>
    /// A licence holder known to the CYROFEN portal.
    /// </summary>
    public class CyrofenLicenseHolder
    {
        public int Id { get; set; }

        public string CyrofenId { get; set; }

        public string LicensesAsString { get; set; }
    }
}
