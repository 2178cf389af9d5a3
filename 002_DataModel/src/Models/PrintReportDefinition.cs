namespace DataModel.Models
{
    /// <summary>
    /// A report the print manager prints, with its printer and copies.
    /// </summary>
    public class PrintReportDefinition
    {
        public int Id { get; set; }

        public string ReportName { get; set; }

        public string PrintReportType { get; set; }

        public PrintCollectionType PrintCollectionType { get; set; }

        public virtual Printer Printer { get; set; }

        public int Copies { get; set; }
    }
}
